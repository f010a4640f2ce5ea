/*
 * Copies the values of an ItemData onto design items by visiting them. Each Visit override runs
 * the Apply steps that suit that kind of item, and each step changes the item only when the
 * matching ItemData value is non-null. Groups and clipart pass the same data down to every child
 * through a fresh handler. A placeholder builds new image or barcode content, then visits that
 * content with a handler for the nested ItemData.Content. Size and location become changes to each
 * item's Transform, measured from its SourceRectangle. Image references resolve to gallery files
 * or a remote image cache, and an exception is thrown when none is found.
 */
using System;
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.DesignAtoms.Exceptions;
using NLog;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;

namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Instances keep no state beyond their constructor arguments, so a fresh handler per child
    /// behaves like this one. The ItemData is only read, except in ApplyContent, which writes
    /// barcode defaults back into it.
    /// </summary>
    public class ItemDataHandler : ItemVisitor
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of every value applied. A null member means the matching item property is left as
        /// it is.
        /// </summary>
        private readonly ItemData _itemData;
        /// <summary>
        /// Root folders for "public:" and "user:" image references. The first constructor passes
        /// empty strings, which GetGalleryFilePath resolves to the current directory.
        /// </summary>
        private readonly string _publicGalleryFolderPath;
        private readonly string _userGalleryFolderPath;
        private readonly IFileCache _fileCache;
        private readonly IConfiguration _configuration;
        private readonly IImageLoader _imageLoader;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        /// <summary>
        /// May be null. ApplyImage then skips the remote cache lookup for http references.
        /// </summary>
        private readonly IRemoteImageLoader _remoteImageLoader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        /// <summary>
        /// Delegates to the full constructor with empty gallery folder paths.
        /// </summary>
        public ItemDataHandler(IConfiguration configuration, IFileCache fileCache, IImageLoader imageLoader, IItemHandlerFactory itemHandlerFactory,
            IRemoteImageLoader remoteImageLoader, IFileCacheImageParamsReader fileCacheImageParamsReader, ItemData itemData, Configuration.RenderingConfig.RenderingConfig renderingConfig = null)
            : this(configuration, fileCache, imageLoader, itemHandlerFactory, remoteImageLoader, fileCacheImageParamsReader, itemData, string.Empty, string.Empty)
        { }

        public ItemDataHandler(IConfiguration configuration, IFileCache fileCache, IImageLoader imageLoader, IItemHandlerFactory itemHandlerFactory,
            IRemoteImageLoader remoteImageLoader, IFileCacheImageParamsReader fileCacheImageParamsReader, ItemData itemData, string publicGalleryFolderPath, string userGalleryFolderPath)
        {
            // Only itemData is checked here; the other dependencies are stored exactly as given.
            if (itemData == null)
                throw new ArgumentNullException(nameof(itemData));

            _itemHandlerFactory = itemHandlerFactory;
            _configuration = configuration;
            _fileCache = fileCache;
            _imageLoader = imageLoader;
            _publicGalleryFolderPath = publicGalleryFolderPath;
            _itemData = itemData;
            _remoteImageLoader = remoteImageLoader;
            _userGalleryFolderPath = userGalleryFolderPath;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
        }

        /// <summary>
        /// Smart items are left unchanged by item data.
        /// </summary>
        public override void Visit(SmartItem smart)
        {
        }

        /// <summary>
        /// The barcode value comes from BarcodeData.BarcodeValue. Size and location are applied
        /// through the item's Transform, measured from its SourceRectangle.
        /// </summary>
        public override void Visit(BarcodeItem barcode)
        {
            ApplyBarcodeContent(barcode);
            ApplySize(barcode);
            ApplyLocation(barcode);
            ApplyOpacity(barcode);
            ApplyBorderWidth(barcode);
            ApplyBorderColor(barcode);
            ApplyBarcodeColor(barcode);
            ApplyOverprintStroke(barcode);
            ApplyOverprintFill(barcode);
        }


        /// <summary>
        /// Here ApplyColor resolves to the ImageItem overload, which tints through an
        /// OverlayEffect. ApplyImage throws when a referenced image cannot be found.
        /// </summary>
        public override void Visit(ImageItem image)
        {
            ApplySize(image);
            ApplyLocation(image);
            ApplyImage(image);
            ApplyOpacity(image);
            ApplyBorderWidth(image);
            ApplyBorderColor(image);
            ApplyColor(image);
            ApplyFillColor(image);
            ApplyOverprintStroke(image);
            ApplyOverprintFill(image);
        }

        /// <summary>
        /// Adds a second color and dash widths to the plain line steps. There is no size or
        /// location step, because the two source points place the line.
        /// </summary>
        public override void Visit(DashedLineItem dashedLine)
        {
            ApplyOpacity(dashedLine);
            ApplyColor(dashedLine);
            ApplyWidth(dashedLine);
            ApplyAltColor(dashedLine);
            ApplyDashWidth(dashedLine);
            ApplyAltDashWidth(dashedLine);
            ApplySourcePoint0(dashedLine);
            ApplySourcePoint1(dashedLine);
            ApplyOverprintStroke(dashedLine);
        }

        public override void Visit(LineItem line)
        {
            ApplyOpacity(line);
            ApplyColor(line);
            ApplyWidth(line);
            ApplySourcePoint0(line);
            ApplySourcePoint1(line);
            ApplyOverprintStroke(line);
        }

        public override void Visit(EllipseItem ellipse)
        {
            ApplyBorderWidth(ellipse);
            ApplyBorderColor(ellipse);
            ApplyFillColor(ellipse);
            ApplyOpacity(ellipse);
            ApplyLocation(ellipse);
            ApplySize(ellipse);
            ApplyOverprintStroke(ellipse);
            ApplyOverprintFill(ellipse);
        }

        /// <summary>
        /// Polylines take only opacity, color and width; their points and overprint are untouched.
        /// </summary>
        public override void Visit(PolylineItem polyline)
        {
            ApplyOpacity(polyline);
            ApplyColor(polyline);
            ApplyWidth(polyline);
        }

        public override void Visit(RectangleItem rectangle)
        {
            ApplyBorderWidth(rectangle);
            ApplyBorderColor(rectangle);
            ApplyFillColor(rectangle);
            ApplyOpacity(rectangle);
            ApplyLocation(rectangle);
            ApplySize(rectangle);
            ApplyOverprintStroke(rectangle);
            ApplyOverprintFill(rectangle);
        }

        /// <summary>
        /// Plain text gets the shared text steps plus the vertical flag; bounded text below also
        /// gets vertical alignment.
        /// </summary>
        public override void Visit(PlainTextItem plainText)
        {
            ApplyBaseTextProperties(plainText);
            ApplyIsVertical(plainText);
        }

        public override void Visit(BoundedTextItem boundedText)
        {
            ApplyBaseTextProperties(boundedText);
            ApplyIsVertical(boundedText);
            ApplyTextVerticalAlign(boundedText);
        }

        /// <summary>
        /// Curved text is resized by its handler around the property changes, because the shared
        /// steps alter text, font and transform.
        /// </summary>
        public override void Visit(CurvedTextItem curvedText)
        {
            // If the factory returns some other handler type, the cast yields null and both size
            // updates are skipped.
            var curvedTextItemHandler = _itemHandlerFactory.CreateItemHandler(curvedText) as CurvedTextItemHandler;
            // This first update syncs the handler's size with the item as it stands before any
            // property is written.
            curvedTextItemHandler?.UpdateSize();

            ApplyBaseTextProperties(curvedText);

            // Runs after the shared steps, so RemoveUnderline sees the text that ApplyText just
            // set, including FormattedText.
            curvedText.Text = RichTextBuilder.RemoveUnderline(curvedText.Text);

            if (curvedTextItemHandler != null)
            {
                // Marks the cached rectangle stale so the second UpdateSize recomputes from the
                // new text, font and transform.
                curvedTextItemHandler.ValidRect = false;
                curvedTextItemHandler.UpdateSize();
            }
        }

        public override void Visit(PathBoundedTextItem pathBoundedText)
        {
            ApplyBaseTextProperties(pathBoundedText);
            ApplyIsVertical(pathBoundedText);
        }

        public override void Visit(AutoScaledTextItem autoScaledText)
        {
            ApplyBaseTextProperties(autoScaledText);
            ApplyIsVertical(autoScaledText);
        }

        /// <summary>
        /// Shared by every text item kind. Each step is skipped when its ItemData value is null.
        /// </summary>
        private void ApplyBaseTextProperties(BaseTextItem text)
        {
            ApplyText(text);
            ApplyFont(text);
            ApplyUnderline(text);
            ApplyColor(text);
            ApplyTextAlign(text);
            ApplyLeading(text);
            ApplyTracking(text);
            ApplySize(text);
            ApplyLocation(text);
            ApplyShadow(text);
            ApplyStroke(text);
            ApplyOpacity(text);
            ApplyBorderColor(text);
            // TextFillColor takes precedence: when it is set, the general FillColor is ignored for
            // text items.
            if (_itemData.TextFillColor != null)
                ApplyTextFillColor(text);
            else
                ApplyFillColor(text);
            ApplyBorderWidth(text);
            ApplyOverprintText(text);
            ApplyOverprintStroke(text);
            ApplyOverprintFill(text);
        }

        private void ApplyOverprintText(BaseTextItem text)
        {
            if (!_itemData.OverprintText.HasValue)
                return;

            text.OverprintText = _itemData.OverprintText.Value;
        }
        
        /// <summary>
        /// LineItem has its own overload below, so line items also receive OverprintStroke.
        /// </summary>
        private void ApplyOverprintStroke(ShapeItem shapeItem)
        {
            if (!_itemData.OverprintStroke.HasValue)
                return;

            shapeItem.OverprintStroke = _itemData.OverprintStroke.Value;
        }

        private void ApplyOverprintStroke(LineItem lineItem)
        {
            if (!_itemData.OverprintStroke.HasValue)
                return;

            lineItem.OverprintStroke = _itemData.OverprintStroke.Value;
        }
        
        private void ApplyOverprintFill(ShapeItem shapeItem)
        {
            if (!_itemData.OverprintFill.HasValue)
                return;

            shapeItem.OverprintFill = _itemData.OverprintFill.Value;
        }

        public override void Visit(GridItem grid)
        {
            ApplyOpacity(grid);
            ApplyColor(grid);
        }

        /// <summary>
        /// Size and location come first because ApplyContent builds new image content from the
        /// placeholder handler's current rectangle. Opacity and fill color come after it so they
        /// also reach that new content.
        /// </summary>
        public override void Visit(PlaceholderItem placeholder)
        {
            ApplySize(placeholder);
            ApplyLocation(placeholder);
            ApplyContent(placeholder);
            ApplyOpacity(placeholder);
            ApplyBorderWidth(placeholder);
            ApplyBorderColor(placeholder);
            ApplyFillColor(placeholder);

            // Applies the nested _itemData.Content, not this data, to the content just created.
            // Nothing happens when the placeholder has no content.
            if (_itemData.Content != null)
                placeholder.Content?.Accept(new ItemDataHandler(_configuration, _fileCache, _imageLoader, _itemHandlerFactory, _remoteImageLoader, _fileCacheImageParamsReader, _itemData.Content,
                    _publicGalleryFolderPath, _userGalleryFolderPath));
        }

        public override void Visit(ShapeItem shape)
        {
            ApplyBorderWidth(shape);
            ApplyBorderColor(shape);
            ApplyFillColor(shape);
            ApplyOpacity(shape);
            ApplyLocation(shape);
            ApplySize(shape);
            ApplyOverprintStroke(shape);
            ApplyOverprintFill(shape);
        }

        public override void Visit(ClipartItem clipartItem)
        {
            // The cast selects the GroupItem overload, so every child first gets the same data
            // before group colors are set.
            Visit((GroupItem)clipartItem);

            if (_itemData.ClipartColors == null)
                return;

            // Colors pair with color groups by index up to the shorter count; for example, 3
            // colors and 2 groups set only the first 2 groups.
            for (var i = 0; i < Math.Min(_itemData.ClipartColors.Length, clipartItem.ColorGroups.Count()); ++i)
            {
                var color = _itemData.ClipartColors[i];
                // A null entry skips its group, which lets a caller change group 2 without
                // touching group 1.
                if (color == null)
                    continue;

                Dalrivex.GraphicsMill.Color clr = ColorUtils.ParseWebColor(color);
                // A string that ParseWebColor turns into null is skipped, leaving that group's
                // color as it was.
                if (clr == null)
                    continue;

                clipartItem.SetColor(clipartItem.ColorGroups[i], clr);
            }
        }

        public override void Visit(GroupItem groupItem)
        {
            // Each child gets its own handler with identical arguments. Nested groups, clipart and
            // placeholders recurse through their own Visit overloads.
            var items = groupItem.Items;

            if (items == null)
                return;

            items.ForEach(item => item.Accept(new ItemDataHandler(_configuration, _fileCache, _imageLoader, _itemHandlerFactory, _remoteImageLoader, _fileCacheImageParamsReader, _itemData,
                _publicGalleryFolderPath, _userGalleryFolderPath)));
        }

        private void ApplyBarcodeContent(BarcodeItem barcode)
        {
            // Without BarcodeData or a BarcodeValue, the barcode's content is kept.
            if (_itemData.BarcodeData?.BarcodeValue == null)
                return;

            barcode.BarcodeContent = _itemData.BarcodeData.BarcodeValue;
        }

        /// <summary>
        /// When the current content or the placeholder's ContentEffect is CmykImage, the fill goes
        /// to ContentFillColor and the content instead of the placeholder. ContentEffect is pinned
        /// to CmykImage so content built from it keeps the effect.
        /// </summary>
        private void ApplyFillColor(PlaceholderItem placeholder)
        {
            // An empty string counts as no color here. The ShapeItem overload parses any non-null
            // string.
            if (string.IsNullOrEmpty(_itemData.FillColor))
                return;

            //process CmykImage-specific fill color
            if ((placeholder.Content as ImageItem)?.Effect == ImageEffect.CmykImage || placeholder.ContentEffect == ImageEffect.CmykImage)
            {
                placeholder.ContentEffect = ImageEffect.CmykImage;
                if (!string.IsNullOrEmpty(_itemData.FillColor))
                {
                    placeholder.ContentFillColor = ColorUtils.ParseWebColor(_itemData.FillColor);
                    if (placeholder.Content != null)
                        ((ShapeItem)placeholder.Content).FillColor = placeholder.ContentFillColor;
                }
            }
            else
                ApplyFillColor((ShapeItem)placeholder);
        }

        private void ApplyFillColor(ShapeItem shape)
        {
            // Unlike the placeholder overload, an empty string still reaches ParseWebColor.
            if (_itemData.FillColor == null)
                return;

            shape.FillColor = ColorUtils.ParseWebColor(_itemData.FillColor);
        }

        private void ApplyTextFillColor(BaseTextItem text)
        {
            if (_itemData.TextFillColor == null)
                return;

            text.FillColor = ColorUtils.ParseWebColor(_itemData.TextFillColor);
        }

        /// <summary>
        /// Each concrete type is cast separately because IsVertical is set through it. Any other
        /// BaseTextItem is left unchanged.
        /// </summary>
        private void ApplyIsVertical(BaseTextItem baseText)
        {
            if (_itemData.IsVertical == null)
                return;

            if (baseText is PlainTextItem)
                ((PlainTextItem)baseText).IsVertical = _itemData.IsVertical.Value;

            else if (baseText is BoundedTextItem)
                ((BoundedTextItem)baseText).IsVertical = _itemData.IsVertical.Value;

            else if (baseText is PathBoundedTextItem)
                ((PathBoundedTextItem)baseText).IsVertical = _itemData.IsVertical.Value;

            else if (baseText is AutoScaledTextItem)
                ((AutoScaledTextItem)baseText).IsVertical = _itemData.IsVertical.Value;
        }

        private void ApplyUnderline(BaseTextItem textItem)
        {
            if (_itemData.Underline != null)
                textItem.Underline = _itemData.Underline.Value;
        }

        private void ApplyFont(BaseTextItem textItem)
        {
            if (_itemData.Font == null)
                return;

            // Only the font fields given in ItemData change; the rest keep the item's current
            // values. The font is then assigned back through the Font setter.
            var font = textItem.Font;

            if (_itemData.Font.PostScriptName != null)
                font.PostScriptName = _itemData.Font.PostScriptName;
            if (_itemData.Font.Size != null)
                font.Size = _itemData.Font.Size.Value;
            if (_itemData.Font.FauxBold != null)
                font.FauxBold = _itemData.Font.FauxBold.Value;
            if (_itemData.Font.FauxItalic != null)
                font.FauxItalic = _itemData.Font.FauxItalic.Value;
            if (_itemData.Font.AllCaps != null)
                font.AllCaps = _itemData.Font.AllCaps.Value;

            textItem.Font = font;
        }

        private void ApplyShadow(BaseTextItem text)
        {
            // A shadow is only recolored, never created: both the data and the item must already
            // have one.
            if (_itemData.Shadow == null || text.Shadow == null)
                return;

            var shadow = text.Shadow;

            if (_itemData.Shadow.Color != null)
                shadow.Color = ColorUtils.ParseWebColor(_itemData.Shadow.Color);

            text.Shadow = shadow;
        }

        private void ApplyStroke(BaseTextItem text)
        {
            // As with shadows, the item must already have a stroke for its color to change.
            if (_itemData.Stroke == null || text.Stroke == null)
                return;

            var stroke = text.Stroke;

            if (_itemData.Stroke.Color != null)
                stroke.Color = ColorUtils.ParseWebColor(_itemData.Stroke.Color);

            text.Stroke = stroke;
        }

        private void ApplyColor(BaseTextItem textItem)
        {
            if (_itemData.Color == null)
                return;

            textItem.Color = ColorUtils.ParseWebColor(_itemData.Color);
        }

        private void ApplyColor(LineItem line)
        {
            if (_itemData.Color == null)
                return;

            line.Color = ColorUtils.ParseWebColor(_itemData.Color);
        }

        private void ApplyColor(PolylineItem line)
        {
            if (_itemData.Color == null)
                return;

            line.Color = ColorUtils.ParseWebColor(_itemData.Color);
        }

        /// <summary>
        /// Images have no plain color, so the color goes to the overlay effect.
        /// </summary>
        private void ApplyColor(ImageItem image)
        {
            if (_itemData.Color == null)
                return;

            if (image.OverlayEffect != null)
            {
                image.OverlayEffect.Color = ColorUtils.ParseWebColor(_itemData.Color);
            }
            else
            {
                // An image without an overlay gets a new OverlayEffect, so after this call a given
                // color always results in an overlay.
                image.OverlayEffect = new OverlayEffect(null)
                {
                    Color = ColorUtils.ParseWebColor(_itemData.Color),
                };
            }
        }

        /// <summary>
        /// Grids ignore ItemData.Color. They take separate horizontal and vertical line colors,
        /// each applied only when set.
        /// </summary>
        private void ApplyColor(GridItem grid)
        {
            if (_itemData.HorizontalLineColor != null)
                grid.HorizontalLineColor = ColorUtils.ParseWebColor(_itemData.HorizontalLineColor);
            if (_itemData.VerticalLineColor != null)
                grid.VerticalLineColor = ColorUtils.ParseWebColor(_itemData.VerticalLineColor);

        }

        private void ApplyWidth(LineItem line)
        {
            if (_itemData.Width == null)
                return;

            line.Width = _itemData.Width.Value;
        }

        private void ApplyWidth(PolylineItem line)
        {
            if (_itemData.Width == null)
                return;

            line.Width = _itemData.Width.Value;
        }

        /// <summary>
        /// The second color of a dashed line, used alongside Color from ApplyColor(LineItem).
        /// </summary>
        private void ApplyAltColor(DashedLineItem dashedLine)
        {
            if (_itemData.AltColor == null)
                return;

            dashedLine.AltColor = ColorUtils.ParseWebColor(_itemData.AltColor);
        }

        private void ApplyDashWidth(DashedLineItem dashedLine)
        {
            if (_itemData.DashWidth == null)
                return;

            dashedLine.DashWidth = _itemData.DashWidth.Value;
        }

        private void ApplyAltDashWidth(DashedLineItem dashedLine)
        {
            if (_itemData.AltDashWidth == null)
                return;

            dashedLine.AltDashWidth = _itemData.AltDashWidth.Value;
        }

        /// <summary>
        /// Replaces the placeholder's content with a new image or barcode item, then sets its
        /// angle, fit and extra transform.
        /// </summary>
        private void ApplyContent(PlaceholderItem placeholder)
        {
            ContentItem content = null;
            // A placeholder with no BarcodeFormat gets image content; otherwise it gets barcode
            // content.
            if (placeholder.BarcodeFormat == null)
            {
                // Without an image reference, no content is built and the rest of the method,
                // including IsStubContent, is skipped.
                if (_itemData.Image == null)
                    return;

                // The handler's rectangle already reflects the size and location that Visit
                // applied, so the image starts in the placeholder's current bounds.
                var px = (BaseRectangleItemHandler)_itemHandlerFactory.CreateItemHandler(placeholder);
                RectangleF imageRect = px.Rectangle.ToRectangleF();

                content = new ImageItem(imageRect.Location, imageRect.Width, imageRect.Height);

                ((ImageItem)content).Effect = placeholder.ContentEffect;

                placeholder.Content = content;

                // Loads the source from the same _itemData.Image reference; a missing image throws
                // out of the whole Visit.
                ApplyImage(content as ImageItem);
            }
            else
            {
                // Barcode placeholders need BarcodeData; without it the current content is kept.
                if (_itemData.BarcodeData == null)
                    return;

                // Fills in the placeholder's format when the data has none. This writes into the
                // shared BarcodeData, so later handlers using the same ItemData see the filled
                // value.
                _itemData.BarcodeData.BarcodeFormat = _itemData.BarcodeData.BarcodeFormat ?? placeholder.BarcodeFormat.Value;

                // A QR code requested with the Regular subtype is switched to Framed.
                if (_itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.QRCode && _itemData.BarcodeData.BarcodeSubType == BarcodeSubType.Regular)
                    _itemData.BarcodeData.BarcodeSubType = BarcodeSubType.Framed;

                // QR, DataMatrix and Aztec count as square 2D codes; every other format is treated
                // as linear.
                var is2DBarcode = _itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.QRCode || _itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.DataMatrix || _itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.Aztec;
                // Built with angle 0 from the unrotated SourceRectangle, because rotation is
                // copied onto the content separately below.
                var rect = new RotatedRectangleF(placeholder.SourceRectangle, 0);
                // For a 300x200 source, a 2D code gets 200x200 and a linear code gets 300x120,
                // since 300 / 2.5 = 120.
                rect.Width = is2DBarcode ? System.Math.Min(rect.Width, rect.Height)
                                            : System.Math.Max(rect.Width, rect.Height);
                rect.Height = is2DBarcode ? rect.Width : (float)(rect.Width / 2.5);

                var barcodeRectangle = rect.ToRectangleF();
                // The serialized BarcodeData becomes the barcode text. The format falls back to
                // QRCode only if it is still null, and the background is white.
                content = new BarcodeItem(_itemData.BarcodeData.BarcodeFormat ?? WritableBarcodeFormat.QRCode, BarcodeDataSerializer.Serialize(_itemData.BarcodeData), new BarcodeItem.EncodingOptions() { PureBarcode = true }, barcodeRectangle.Location, barcodeRectangle.Width, barcodeRectangle.Height)
                {
                    FillColor = RgbColor.White
                };
                placeholder.Content = content;
            }

            // New content starts with the placeholder's rotation before any fit or extra
            // transform.
            content.Transform.Angle = placeholder.Transform.Angle;
            // Set before the fit below so UpdateImageItemRectangle uses the requested resize mode.
            if (_itemData.ContentResizeMode != null)
                placeholder.ContentResizeMode = _itemData.ContentResizeMode.Value;

            // Null counts as false, so the content is refit to the placeholder unless the data
            // explicitly sets IgnoreExistingTransform.
            if (_itemData.IgnoreExistingTransform == null || !_itemData.IgnoreExistingTransform.Value)
            {
                ImageItemHandler.UpdateImageItemRectangle(_itemHandlerFactory, _imageLoader, content, false, placeholder.ContentResizeMode, placeholder);
            }

            // Composes with the fitted transform: angles add, scales multiply and offsets add. For
            // example, angle 30 plus 15 gives 45, and scale 2 times 0.5 gives 1.
            if (_itemData.ContentTransform != null)
            {
                content.Transform.Angle = content.Transform.Angle + _itemData.ContentTransform.Angle;
                // A zero scale would collapse the content, so it throws with the parameter name
                // and content name.
                if (_itemData.ContentTransform.ScaleX == 0)
                    throw new CcArgumentException("Incorrect argument value: scaleX can not be 0", "scaleX", content.Name);
                if (_itemData.ContentTransform.ScaleY == 0)
                    throw new CcArgumentException("Incorrect argument value: scaleY can not be 0", "scaleY", content.Name);
                content.Transform.ScaleX *= _itemData.ContentTransform.ScaleX;
                content.Transform.ScaleY *= _itemData.ContentTransform.ScaleY;
                content.Transform.TranslateX += _itemData.ContentTransform.TranslateX;
                content.Transform.TranslateY += _itemData.ContentTransform.TranslateY;
            }

            placeholder.Content = content;
            // The placeholder now holds real content rather than a stub.
            placeholder.IsStubContent = false;
        }

        private void ApplyImage(ImageItem image)
        {
            if (_itemData.Image == null)
                return;

            // The reference is a "public:" or "user:" gallery path or an http URL; any other form
            // ends in the not-found exception.
            var imagePath = _itemData.Image;

            string imageLocation = null;

            // The prefix is stripped and the rest is resolved under the matching gallery folder.
            if (imagePath.StartsWith("public:"))
            {
                var path = GetGalleryFilePath(_publicGalleryFolderPath, imagePath.Replace("public:", ""));
                // GetGalleryFilePath returns null for paths outside the folder, and File.Exists is
                // false for null, so such references leave imageLocation null.
                if (File.Exists(path))
                {
                    imageLocation = path;
                }
            }
            else if (imagePath.StartsWith("user:"))
            {
                var path = GetGalleryFilePath(_userGalleryFolderPath, imagePath.Replace("user:", ""));
                if (File.Exists(path))
                {
                    imageLocation = path;
                }
            }

            // A URL uses the remote loader's cache entry when one exists, and returns early with
            // size and format read from the cached file's parameters.
            if (imagePath.StartsWith("http") && _remoteImageLoader != null)
            {
                // A string that starts with http but is not a valid absolute URI makes the Uri
                // constructor throw here, outside the try block.
                var urlCacheName = _remoteImageLoader.GetImageUrlCacheName(new Uri(imagePath));
                if (urlCacheName != null)
                {
                    try
                    {
                        SourceImageParams imageParams = _fileCacheImageParamsReader.GetSourceImageParams(urlCacheName);

                        bool vectorContentSupported = ImageItemHandler.VectorContentSupported(_configuration, imageParams.FileFormat);

                        image.Source = new ImageItem.ImageSource(urlCacheName, imageParams.Width, imageParams.Height, vectorContentSupported);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and control falls through. Since imageLocation
                        // stays null for URLs, the not-found exception follows.
                        _logger.Error($"Apply remote image error! StorageId: '{urlCacheName}', itemId: '{image.Id}', Url: '{imagePath}'.", ex);
                    }
                }
            }

            // The exception names the parent placeholder when the image sits inside one, otherwise
            // the image itself.
            if (imageLocation == null)
                throw new ItemDataImageNotFoundException(image.ParentPlaceholder != null ? image.ParentPlaceholder.Name : image.Name, imagePath);

            // The reader supplies width, height and file format. The file is registered in the
            // cache with removeAfterUse, and the returned id becomes the image source.
            using (var cci = new CcImageReader(imageLocation))
            {
                var id = _fileCache.AddFile(imageLocation, removeAfterUse: true);
                var vectorContentSupported = ImageItemHandler.VectorContentSupported(_configuration, cci.FileFormat);

                image.Source = new ImageItem.ImageSource(id, cci.Width, cci.Height, vectorContentSupported);
            }
        }

        /// <summary>
        /// Resolves relativePath under galleryFolderPath, returning the full path, or null when it
        /// falls outside that folder.
        /// </summary>
        private static string GetGalleryFilePath(string galleryFolderPath, string relativePath)
        {
            // Combining with "." and trimming gives a full root that ends in exactly one
            // separator, so "/g" and "/g/" both become "/g/" and a sibling such as "/gallery2"
            // cannot match by prefix.
            var root = Path.GetFullPath(Path.Combine(galleryFolderPath ?? string.Empty, ".")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // For root "/g/", "a/b.png" gives "/g/a/b.png", while "../x.png" gives "/x.png". A
            // rooted relativePath replaces the root entirely in Path.Combine.
            var path = Path.GetFullPath(Path.Combine(root, relativePath));
            // Ordinal comparison is case-sensitive, so a different casing of the root counts as
            // outside.
            return path.StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        /// <summary>
        /// Spreads the placeholder's opacity to its image content and to every top and bottom
        /// frame.
        /// </summary>
        private void ApplyOpacity(PlaceholderItem placeholder)
        {
            if (_itemData.Opacity == null)
                return;
            placeholder.Opacity = _itemData.Opacity.Value;

            if (placeholder.Content is ImageItem image)
                ApplyOpacity(image);

            if (placeholder.TopFrames != null)
                foreach (var frame in placeholder.TopFrames)
                    ApplyOpacity(frame);

            if (placeholder.BottomFrames != null)
                foreach (var frame in placeholder.BottomFrames)
                    ApplyOpacity(frame);
        }

        private void ApplyOpacity(Item item)
        {
            if (_itemData.Opacity == null)
                return;

            item.Opacity = _itemData.Opacity.Value;
        }

        private void ApplyBorderWidth(ShapeItem shape)
        {
            if (_itemData.BorderWidth == null)
                return;

            shape.BorderWidth = _itemData.BorderWidth.Value;
        }

        private void ApplyBorderColor(ShapeItem shape)
        {
            if (_itemData.BorderColor == null)
                return;

            shape.BorderColor = ColorUtils.ParseWebColor(_itemData.BorderColor);
        }

        private void ApplyBarcodeColor(BarcodeItem barcode)
        {
            if (_itemData.BarcodeColor == null)
                return;

            barcode.Color = ColorUtils.ParseWebColor(_itemData.BarcodeColor);
        }

        private void ApplySize(PlaceholderItem placeholder)
        {
            if (_itemData.Size == null)
                return;

            // Ratios and offsets are measured from the untransformed SourceRectangle. A 100x50
            // source with target 200x100 gives sx=2, sy=2, dx=100, dy=50, and a shift of (50, 25).
            SizeF sourceSize = placeholder.SourceRectangle.Size;
            var sx = _itemData.Size.Width / sourceSize.Width;
            var sy = _itemData.Size.Height / sourceSize.Height;
            var dx = _itemData.Size.Width - sourceSize.Width;
            var dy = _itemData.Size.Height - sourceSize.Height;

            placeholder.Transform.Scale(sx, sy);
            placeholder.Transform.Translate(dx / 2, dy / 2);

            var image = placeholder.Content as ImageItem;
            // Existing image content is sized by the ShapeItem overload to the same target size
            // from its own source rectangle, not by the placeholder's ratios.
            if (image != null)
                ApplySize(image);

            // Frames scale by the placeholder's ratios rather than to the target size, so they
            // keep their proportion to the placeholder.
            if (placeholder.TopFrames != null)
                foreach (var frame in placeholder.TopFrames)
                    ApplyFrameSize(frame, sx, sy);
            if (placeholder.BottomFrames != null)
                foreach (var frame in placeholder.BottomFrames)
                    ApplyFrameSize(frame, sx, sy);
        }

        /// <summary>
        /// With float division, a zero source width or height gives an infinite or NaN scale rather
        /// than an exception.
        /// </summary>
        private void ApplySize(ShapeItem shape)
        {
            if (_itemData.Size == null)
                return;

            SizeF sourceSize = shape.SourceRectangle.Size;
            float sx = _itemData.Size.Width / sourceSize.Width;
            float sy = _itemData.Size.Height / sourceSize.Height;
            float dx = _itemData.Size.Width - sourceSize.Width;
            float dy = _itemData.Size.Height - sourceSize.Height;

            shape.Transform.Scale(sx, sy);
            shape.Transform.Translate(dx / 2, dy / 2);
        }

        /// <summary>
        /// Scales a frame by given ratios: a 120x80 frame with sx=2 and sy=0.5 becomes 240x40, so
        /// dx=120, dy=-40 and the shift is (60, -20).
        /// </summary>
        private void ApplyFrameSize(ShapeItem shape, float sx, float sy)
        {
            SizeF sourceSize = shape.SourceRectangle.Size;
            SizeF destinSize = new SizeF(sourceSize.Width * sx, sourceSize.Height * sy);
            float dx = destinSize.Width - sourceSize.Width;
            float dy = destinSize.Height - sourceSize.Height;

            shape.Transform.Scale(sx, sy);
            shape.Transform.Translate(dx / 2, dy / 2);
        }

        /// <summary>
        /// Moves the placeholder so its source rectangle's top-left lands on the target. Source
        /// (10, 20) with target (30, 15) gives a move of (20, -5), and frames move by the same
        /// delta.
        /// </summary>
        private void ApplyLocation(PlaceholderItem placeholder)
        {
            if (_itemData.Location == null)
                return;

            RectangleF sourceRect = placeholder.SourceRectangle;
            var dx = _itemData.Location.Value.X - sourceRect.X;
            var dy = _itemData.Location.Value.Y - sourceRect.Y;

            placeholder.Transform.Translate(dx, dy);

            // Image content is placed at the same target point measured from its own
            // SourceRectangle, so it lands on the location rather than moving by the placeholder's
            // delta.
            var image = placeholder.Content as ImageItem;
            if (image != null)
                ApplyLocation(image);

            if (placeholder.TopFrames != null)
                foreach (var frame in placeholder.TopFrames)
                    ApplyFrameLocation(frame, dx, dy);
            if (placeholder.BottomFrames != null)
                foreach (var frame in placeholder.BottomFrames)
                    ApplyFrameLocation(frame, dx, dy);
        }

        private void ApplyFrameLocation(ContentItem frame, float dx, float dy)
        {
            frame.Transform.Translate(dx, dy);
        }

        /// <summary>
        /// The move is the difference between the target and the untransformed source position; for
        /// example, source (0, 0) and target (5, 5) translate by (5, 5).
        /// </summary>
        private void ApplyLocation(ShapeItem shape)
        {
            if (_itemData.Location == null)
                return;

            RectangleF sourceRect = shape.SourceRectangle;
            var dx = _itemData.Location.Value.X - sourceRect.X;
            var dy = _itemData.Location.Value.Y - sourceRect.Y;

            shape.Transform.Translate(dx, dy);
        }

        private void ApplyTextAlign(BaseTextItem textItem)
        {
            if (_itemData.TextAlignment == null)
                return;

            textItem.Alignment = _itemData.TextAlignment.Value;
        }

        private void ApplyTextVerticalAlign(BoundedTextItem boundedText)
        {
            if (_itemData.TextVerticalAlignment == null)
                return;

            boundedText.VerticalAlignment = _itemData.TextVerticalAlignment.Value;
        }

        /// <summary>
        /// FormattedText wins over Text when both are set; with neither set, the item's text is
        /// kept.
        /// </summary>
        private void ApplyText(BaseTextItem textItem)
        {
            if (_itemData.Text == null && _itemData.FormattedText == null)
                return;

            if (_itemData.FormattedText != null)
            {
                textItem.Text = _itemData.FormattedText;
            }
            else
            {
                var text = _itemData.Text;
                if (text != null)
                {
                    // Plain text is escaped only when TextUtils.IsValidXml accepts it; other text
                    // is stored as given.
                    if (TextUtils.IsValidXml(text))
                        text = XmlUtils.XmlEscape(text);
                    textItem.Text = text;
                }
            }
        }

        private void ApplyLeading(BaseTextItem textItem)
        {
            if (_itemData.Leading == null)
                return;

            textItem.Leading = _itemData.Leading.Value;
        }

        private void ApplyTracking(BaseTextItem textItem)
        {
            if (_itemData.Tracking == null)
                return;

            textItem.Tracking = _itemData.Tracking.Value;
        }

        /// <summary>
        /// Endpoints are set directly as source values, and each one is independent of the other.
        /// </summary>
        private void ApplySourcePoint0(LineItem line)
        {
            if (_itemData.SourcePoint0 == null)
                return;

            line.SourcePoint0 = _itemData.SourcePoint0.Value;
        }

        private void ApplySourcePoint1(LineItem line)
        {
            if (_itemData.SourcePoint1 == null)
                return;

            line.SourcePoint1 = _itemData.SourcePoint1.Value;
        }
    }
}
