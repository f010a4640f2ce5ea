/*
 * Keeps a text item laid out along a path in step with its box, and builds the text used to draw
 * it. Edits to the curved fields, or to the transform, mark the box stale. UpdateSize then
 * remeasures the text, rebuilds Item.SourcePath as the box rectangle and resets the two control
 * points. ApplyTransform bakes scale and translate into TextPath and SourcePath, keeps the angle
 * apart, and clears the transform. For drawing, CreateAdvancedText converts the path to pixels and
 * gives it to a path text frame as its baseline; the flags _handlingTransformChanged and
 * PreventUpdate stop these steps from re-entering each other.
 */
using System;
using System.ComponentModel;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Обработчик объекта "Искривленный текст".
    /// </summary>
    public class CurvedTextItemHandler : BaseTextItemHandler
    {
        /// <summary>
        /// Инициализация новый экземпляр класса
        /// </summary>
        /// <param name="configuration">Конфигурация.</param>
        /// <param name="fileCache">Объект для работы с кэшем.</param>
        /// <param name="colorManagement">Работа с цветовыми профилями.</param>
        /// <param name="logger">Логгер.</param>
        /// <param name="gmColorConverter">Конвертер, работающий с GM, не привязанными к CanvasContext-у</param>
        /// <param name="colorPreviewService">Сервис, определяющий тип цвета(RGB, CMYK, Lab), для отображения в редакторе</param>
        /// <param name="item">Объект описывающий текст.</param>
        public CurvedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger logger, IFontService fontService, IUnsupportedGlyphService unsupportedGlyphService,
            IGmColorConverter gmColorConverter, IColorPreviewService colorPreviewService, CurvedTextItem item)
            : base(configuration, fileCache, colorManagement, logger, fontService, unsupportedGlyphService,
                gmColorConverter, colorPreviewService, item)
        {
            // TextMode is set after the base constructor has run, so the base sees its default
            // mode while it initializes.
            TextMode = TextMode.Curved;
        }

        /// <summary>
        /// An as-cast: it yields null instead of throwing when the base item is not a
        /// CurvedTextItem, and every forwarding property below reads and writes through it.
        /// </summary>
        public CurvedTextItem Item => base.Item as CurvedTextItem;

        #region Properties of ItemWrapper

        /// <summary>
        /// Runs the base handling first, then marks the box stale for the five fields that change
        /// the curved layout, so the next UpdateSize rebuilds SourcePath and the control points
        /// instead of returning early.
        /// </summary>
        protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "TextPath":
                case "FitToPath":
                case "Stretch":
                case "Start":
                case "End":
                    ValidRect = false;
                    break;
            }
        }

        public Path TextPath
        {
            get { return Item.TextPath; }
            set { Item.TextPath = value; }
        }

        public bool FitToPath
        {
            get { return Item.FitToPath; }
            set { Item.FitToPath = value; }
        }

        public bool Stretch
        {
            get { return Item.Stretch; }
            set { Item.Stretch = value; }
        }

        public float Start
        {
            get { return Item.Start; }
            set { Item.Start = value; }
        }

        public float End
        {
            get { return Item.End; }
            set { Item.End = value; }
        }

        #endregion

        /// <summary>
        /// Set by the first UpdateSize pass that measures non-empty text. Until then the measured
        /// box is turned about the drawing rotation center; afterwards it is shifted relative to
        /// the previous SourcePath.
        /// </summary>
        public bool FirstUpdateIsComplete;

        /// <summary>
        /// The flag keeps nested calls from re-entering while the transform is being rewritten, and
        /// the finally block resets it even on an early return or an exception.
        /// </summary>
        protected internal override void OnTransformChanged(object sender, EventArgs e)
        {
            using (_methodMeasurer?.MeasureMethodPart("Transform_TransformChanged(Curved)"))
            {
                if (_handlingTransformChanged)
                    return;

                try
                {
                    _handlingTransformChanged = true;
                    // Works on the clone, with the fifth Update argument set to 0; if nothing is
                    // left, the change is ignored and the live Transform is left as it is.
                    var transform = Transform.Clone();
                    transform.Update(null, null, null, null, 0);
                    if (transform.IsEmpty)
                        return;

                    // A stale box is remeasured first. Transform is set to (1, 1, 0, 0, 0) while
                    // UpdateSize runs, so the measurement uses those values and not the pending
                    // ones, and it is restored from the saved clone afterwards.
                    if (!ValidRect)
                    {
                        var oldTransform = Transform.Clone();
                        Transform.Update(1, 1, 0, 0, 0);
                        UpdateSize();
                        Transform.Copy(oldTransform);
                    }

                    // The change, taken from the clone made above, is baked into the paths.
                    // Transform is then cleared and the box marked stale, so the next UpdateSize
                    // remeasures the transformed text.
                    ApplyTransform(transform);
                    Transform.Clear(true);
                    ValidRect = false;
                }
                finally
                {
                    _handlingTransformChanged = false;
                }
            }
        }

        protected internal override void ApplyTransform(Transform transform)
        {
            using (_methodMeasurer?.MeasureMethodPart("ApplyTransform(Curved)"))
            {
                var transformClone = transform.Clone(); //Не хотим портить оригинал

                // Rotation is dropped here: only scale and translate go into the paths, and the
                // angle stays on the item. A change that is only a rotation leaves the clone empty
                // and returns before the passed transform is cleared.
                transformClone.Angle = 0;
                if (transformClone.IsEmpty) return;
                // TextPath and SourcePath move about the same center, so the text and its box stay
                // aligned.
                var rotationCenter = GetDrawingRotationCenter();
                TextPath.Transform(transformClone, rotationCenter);
                Item.SourcePath.Transform(transformClone, rotationCenter);

                if (transformClone.HasScale)
                {
                    // The font factor is the smaller absolute scale. ScaleX 2 with ScaleY 1.5
                    // gives 1.5, and a mirrored ScaleX of -2 with ScaleY 2 gives 2.
                    var newFontSize = (float) Math.Min(Math.Abs(transformClone.ScaleY), Math.Abs(transformClone.ScaleX));

                    ScaleItem(newFontSize);
                }

                UpdateMask(transformClone);
                // важно сделать это после применения изменений, иначе будет "наслоение" изменений трансформации
                transform.Clear(true);
            }
        }

        /// <summary>
        /// Returns at once when the box is current or an update is already running.
        /// </summary>
        public override void UpdateSize()
        {
            using (_methodMeasurer?.MeasureMethodPart("UpdateSize(Curved)"))
            {
                if (ValidRect || PreventUpdate)
                    return;

                // Measures at the canvas screen resolution, so zoom 1.5 gives 144 dpi. With no
                // canvas or a zoom of 0 it falls back to 72, where one point is one pixel.
                var dpi = Canvas != null && Canvas.Zoom != 0 ? 96f * Canvas.Zoom : 72f;
                // A pending scale or translate is baked in before measuring. The transform guard
                // is set, so this step does not recurse through OnTransformChanged.
                if (Transform.HasScale || Transform.HasTranslate)
                {
                    try
                    {
                        _handlingTransformChanged = true;
                        ApplyTransform(Transform);
                        Transform.Clear(true);
                    }
                    finally
                    {
                        _handlingTransformChanged = false;
                    }
                }

                PreventUpdate = true;
                try
                {


                var textSizeF = MeasureText(dpi);
                var textSize = new RotatedRectangleF(
                    textSizeF,
                    0);

                //Если dpi отличается от 72, то конвертируем textSize
                if (!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi))
                {
                    // Brings the measurement back to points: at 144 dpi a box 200 wide becomes 100
                    // wide.
                    textSize.Scale(72f / dpi, 72f / dpi);
                }

                PointF rotationCenter = GetDrawingRotationCenter();
                if (textSize.IsEmpty)
                {
                    textSize.Center = rotationCenter;
                }
                else if (FirstUpdateIsComplete) 
                {
                    // Center of the previous box. The box, the path and the rotation center are
                    // turned by Angle about it, then the box and path are turned back by -Angle
                    // about the moved center. Together the two turns are a pure shift, equal to
                    // how far the rotation center moved when it was turned.
                    var textCenter = new RotatedRectangleF(Item.SourcePath.GetBounds(), 0).Center;

                    textSize.RotateAt(Angle, textCenter);
                    TextPath.RotateAt(Angle, textCenter);
                    rotationCenter.RotateAt(Angle, textCenter);

                    textSize.RotateAt(-Angle, rotationCenter);
                    TextPath.RotateAt(-Angle, rotationCenter);

                }
                else
                {
                    // First pass: the box is only turned by Angle about the rotation center, and
                    // later passes take the shifting branch above.
                    textSize.RotateAt(Angle, rotationCenter);
                    FirstUpdateIsComplete = true;
                }

                // SourcePath becomes the rectangle of the measured box. The Path getter returns
                // it, so the bounds and control points below come from this new rectangle.
                Item.SourcePath = Path.CreateRectanglePath(textSize.ToRectangleF()) ;
                // отталкиваемся от фактических размеров строки
                var rect = Path.CalculateBounds();
                  ControlPoints = new[]
                  {
                      new PointF(rect.Left, rect.Top),
                      new PointF(rect.Right, rect.Bottom)
                  };

                // Marks the box current. The finally block releases PreventUpdate even if
                // measuring throws.
                ValidRect = true;
                }
                finally
                {
                    PreventUpdate = false;
                }
            }
        }

        /// <summary>
        /// Gives the origin for an empty path, the first path point for empty text, and otherwise
        /// the center of the text measured at dpi.
        /// </summary>
        protected internal override PointF GetDrawingRotationCenter(float dpi= 72f)
        {
            if (TextPath.IsEmpty)
            {
                return new PointF();
            }

            var textSize = new RotatedRectangleF(
		        MeasureText(dpi),
                0);

            if (textSize.IsEmpty)
            {
                // For another dpi the first point is scaled by dpi/72, so at 144 dpi (10, 20)
                // becomes (20, 40). The measured center below is returned at the given dpi without
                // scaling.
                var resultX = new PointF(TextPath.GetFirstPoint());
                if(!Model.Math.Utils.EqualsOfFloatNumbers(72, dpi))
                {
                    return resultX.Scale(dpi / 72, dpi / 72);
                }

                return resultX;
            }

            return textSize.Center;
        }

        public override Path Path
        {
            get
            {
                // Reads return the box rectangle that UpdateSize stores in SourcePath.
                return Item.SourcePath;
            }
            set
            {
                // Здесь не обрабатывается, потому что у каждого объекта свой подход для изменения
            }
        }

        protected override Dalrivex.GraphicsMill.AdvancedDrawing.Text CreateAdvancedText(string text, Graphics graphics, bool isVector, FontRegistry fontRegistry)
        {
            using (_methodMeasurer?.MeasureMethodPart("CreateAdvancedText(Curved)"))
            {
                // A missing or empty path throws InvalidOperationException before any font work is
                // done.
                if (TextPath == null || TextPath.IsEmpty)
                {
                    throw new InvalidOperationException("Path for CurvedText cannot be empty");
                }

                var dpi = graphics.DpiX;

                // The text is passed by ref, so CreateGmFont may replace it; the string put into
                // the Text below is whatever comes back.
                var font = CreateGmFont(graphics, fontRegistry, isVector, ref text);

                // FitToPath picks one of two frame modes. When true, AutoExtend is off and the
                // text is fitted with AutoFit copyfitting; when false, the frame may extend and no
                // copyfitting is done.
                var curvedListFrame = new PathTextFrame
                {
                    Start = Start,
                    End = End,
                    AutoExtend = !FitToPath,
                    Stretch = Stretch,
                    CopyfittingMode = FitToPath ? CopyfittingMode.AutoFit : CopyfittingMode.None,
                };

                var textVersion2 = new Dalrivex.GraphicsMill.AdvancedDrawing.Text
                {
                    String = text,
                        ParagraphStyle = { Alignment = GetBasicTextAlignment(JustificationConverter.FromModelToGm(Alignment))},
                    
                    CharStyle =
                    {
                        FauxBold = Item.Font.FauxBold,
                        FauxItalic = Item.Font.FauxItalic,
                        Tracking = Tracking,
                        PostScriptName = font.PostscriptName,
                        Size = font.Size,
                        AllCaps = (Item.Font.AllCaps)
                    },
 
                    Frames = { curvedListFrame },
                };

                var curvedTextPath = GetDrawingTextPath(dpi);

                //Если был сделан скейл текста, то нужно скейлить теперь путь, чтобы не было смещений
                if (!Model.Math.Utils.EqualsOfFloatNumbers(1, HorizontalScale) ||
                    !Model.Math.Utils.EqualsOfFloatNumbers(1, VerticalScale))
                {
                    // The path is divided by the scale and the text transform multiplies by it.
                    // The baseline therefore lands where the unscaled path was while the glyphs
                    // stretch: with HorizontalScale 2, a path point at x 100 becomes 50 and is
                    // drawn back at 100.
                    curvedTextPath.Scale(1 / HorizontalScale, 1 / VerticalScale);
                    textVersion2.Transform.Scale(HorizontalScale, VerticalScale);
                }

                curvedListFrame.Baseline =  curvedTextPath.ToAdvancedPath();
                return textVersion2;
            }
        }

        /// <summary>
        /// These are the extra bytes for the curved fields. The path, FitToPath, Stretch, Start and End all
        /// affect output, so they must change the byte key.
        /// </summary>
        protected override System.Collections.Generic.List<byte> GetBytes()
        {
            var result = base.GetBytes();
            // The order and sizes below make up the key. After the base bytes come the path as
            // UTF-8 SVG text, each bool as one byte and each float as four.
            result.AddRange(System.Text.Encoding.UTF8.GetBytes(TextPath.ToSvgString()));
            result.AddRange(BitConverter.GetBytes(FitToPath));
            result.AddRange(BitConverter.GetBytes(Stretch));
            result.AddRange(BitConverter.GetBytes(Start));
            result.AddRange(BitConverter.GetBytes(End));
            return result;
        }

        protected internal override System.Drawing.RectangleF MeasureText(out bool? textCropped, float dpi = 72, bool includeMargins = true)
        {
            // Delegates to the other base overload and never reports cropping: textCropped is
            // always null.
            var result = base.MeasureText(dpi, includeMargins);
            textCropped = null;
            return result;
        }

        /// <summary>
        /// Возвращает копию пути текста, переведенную в пиксели
        /// </summary>
        /// <param name="dpi">return path with according to dpi</param>
        private Path GetDrawingTextPath(float dpi = 72f)
        {
            // Cloned so that the pixel conversion leaves TextPath in points.
            var result = (Path)TextPath.Clone();

            result = Model.Math.Utils.ConvertPointsToPixels(dpi, result);
            return result;
        }

        public override ItemHandlerData GetItemHandlerData()
        {
            return new CurvedTextHandlerData(this);
        }

        public override string GetItemHandlerDataType()
        {
            // Returns the name of the class built in GetItemHandlerData, so the type string
            // matches the data object.
            return nameof(CurvedTextHandlerData);
        }
    }
}
