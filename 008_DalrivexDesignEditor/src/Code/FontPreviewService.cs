 /*
  * Renders sample text in a chosen font as preview images: a single line returned as a PNG or SVG
  * stream, many lines stacked on one bitmap, or a raster preview cached by file id. The
  * single-line and batch paths share one pipeline. They create the font from a registry supplied
  * by the font service and build black PlainText shifted so its black box starts at the origin.
  * Then CalculatePreviewTextSize gives output size and scale factors, CalculateTextPosition gives
  * the aligned offset, and DrawText draws with that offset and scale. GetFontPreview goes through
  * the design-atoms text renderer instead, keeping file ids per request key in memory. Optional
  * method measurers wrap individual steps so their timings can be recorded.
  */
 using Dalrivex.DesignAtoms.Canvas;
 using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
 using Dalrivex.DesignAtoms.ExtensionMethods;
 using Dalrivex.DesignAtoms.Model.Items;
 using Dalrivex.DesignAtoms.Services;
 using Dalrivex.DesignAtoms.Services.Statistics;
 using Dalrivex.DesignAtoms.Storage.FileCache;
 using Dalrivex.DesignEditor.Code.Model;
 using Dalrivex.GraphicsMill;
 using Dalrivex.GraphicsMill.AdvancedDrawing;
 using Dalrivex.GraphicsMill.Codecs;
 using Dalrivex.GraphicsMill.Drawing;
 using NLog;
 using System;
 using System.Collections.Concurrent;
 using System.Collections.Generic;
 using System.Diagnostics;
 using System.IO;
 using System.Linq;
 using FontPsName = System.String;
 using PointF = System.Drawing.PointF;
 using RectangleF = System.Drawing.RectangleF;
 
 namespace Dalrivex.DesignEditor.Code {
 
     public class FontPreviewService : IFontPreviewService {
         private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
 
         /// <summary>
         /// MIME types matching the two output formats that GetAdvancedFontPreview can produce.
         /// </summary>
         public const string FontPreviewMimeTypePng = "image/png";
         public const string FontPreviewMimeTypeSvg = "image/svg+xml";
 
         /// <summary>
         /// Base width in points of the text rectangle for cached previews;
         /// CreateFontPreviewItemHandler multiplies it by the requested scale.
         /// </summary>
         private const float _fontPreviewRectWidth = 167f;
         /// <summary>
         /// Used for both axes when fonts are created and as the render resolution for cached
         /// previews; at 72 dpi one point equals one pixel.
         /// </summary>
         private const int _dpi = 72;
 
         private readonly IFileCache _fileCache;
         private readonly IItemHandlerFactory _itemHandlerFactory;
         private readonly ITextRenderer _textRenderer;
         private readonly IFontService _fontService;
 
         private ColorSpace _colorSpace = ColorSpace.Rgb;
 
         /// <summary>
         /// Maps a name/size/text/scale key to a file id in the file cache. ConcurrentDictionary
         /// allows lookups and stores from concurrent calls without a lock; entries are only added
         /// or overwritten here, never removed.
         /// </summary>
         private readonly ConcurrentDictionary<string, string> _cachedPreviews = new ConcurrentDictionary<string, string>();
 
         public FontPreviewService(IFileCache fileCache, IItemHandlerFactory itemHandlerFactory, ITextRenderer textRenderer, IFontService fontService) {
             _fileCache = fileCache;
             _itemHandlerFactory = itemHandlerFactory;
             _textRenderer = textRenderer;
             _fontService = fontService;
         }
 
         /// <summary>
         /// Draws the text at its natural size with the black box's top-left at the canvas origin,
         /// without scaling or alignment. The canvas is width×height, optionally filled with the
         /// background, and a red outline of the canvas is drawn after the text.
         /// </summary>
         public Stream GetAdvancedFontPreviewSvg(
             FontPsName fontPsName,
             Single fontSize,
             String previewText,
             Int32 maxWidth = 0,
             Int32 width = 0,
             Int32 height = 0,
             HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
             VerticalAlignment verticalAlignment = VerticalAlignment.Center,
             RgbColor background = null
         ) {
             using (var fontRegistry = _fontService.GetFontRegistry()) {
                 var font = CreateFont(fontRegistry, fontPsName, fontSize);
 
                 var text = new PlainText(previewText, font, new SolidBrush(RgbColor.Black));
                 // The black box is measured at the font's own DPI. Negating its X and Y moves the
                 // ink's top-left corner to (0,0); for example a box at X=2, Y=-30 gives Position
                 // (-2, 30).
                 var blackBox = text.GetBlackBox(font.FontRegistry, font.DpiX, font.DpiY);
                 text.Position = new PointF(-blackBox.X, -blackBox.Y);
 
                 // Not disposed here because it is returned; the caller owns the stream.
                 var tempStreamForImage = new MemoryStream();
                 using (var previewWriter = new SvgWriter(tempStreamForImage, width, height)) {
                     using (var graphics = previewWriter.GetGraphics()) {
                         if (background != null) {
                             graphics.FillRectangle(new SolidBrush(background), 0, 0, width, height);
                         }
                         graphics.DrawText(text);
                         graphics.DrawRectangle(new Pen(RgbColor.Red), 0, 0, width, height);
                     }
                 }
 
                 // Rewinds only after the writer's using block has closed, so the caller reads
                 // from the first byte.
                 tempStreamForImage.Seek(0, SeekOrigin.Begin);
                 return tempStreamForImage;
             }
         }
 
         /// <summary>
         /// Public entry for a single aligned preview: format chooses PNG or SVG and the work is
         /// done by GetAdvancedFontPreviewImpl inside one measured section.
         /// </summary>
         public Stream GetAdvancedFontPreview(
             FontPsName fontPsName,
             Single fontSize,
             String previewText,
             Int32 maxWidth = 0,
             Int32 width = 0,
             Int32 height = 0,
             HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
             VerticalAlignment verticalAlignment = VerticalAlignment.Center,
             RgbColor background = null,
             FileFormat format = FileFormat.Png,
             IMethodMeasurer methodMeasurer = null) // FOR MEASUREMENT
         {
             using (var measurer = methodMeasurer?.MeasureMethodPart($"GetAdvancedFontPreview(fontSize: {fontSize})")) // FOR MEASUREMENT
             {
             var tempStreamForImage = GetAdvancedFontPreviewImpl(fontPsName, fontSize, previewText, maxWidth, width, height, horizontalAlignment, verticalAlignment, background, format, measurer);
             // The rewind keeps the returned stream at position 0 for both the PNG and the SVG
             // branch.
             tempStreamForImage.Seek(0, SeekOrigin.Begin);
             return tempStreamForImage;
             }
         }
 
         /// <summary>
         /// Stacks one row per item, itemWidth wide and itemHeight tall, top to bottom in
         /// enumeration order. items is enumerated several times (counts, the loop and the final
         /// log), so it must yield the same sequence each time.
         /// </summary>
         public Bitmap DrawBatchFontPreviewOnBitmap(IEnumerable<FontPreviewItem> items, Single fontSize, Int32 itemWidth, Int32 itemHeight, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center, VerticalAlignment verticalAlignment = VerticalAlignment.Center, RgbColor background = null, IMethodMeasurer methodMeasurer = null) // FOR MEASUREMENT
         {
             using (var measurer = methodMeasurer?.MeasureMethodPart("DrawBatchFontPreviewOnBitmap")) // FOR MEASUREMENT
             {
             const string methodName = nameof(DrawBatchFontPreviewOnBitmap);
             var sw = Stopwatch.StartNew();
 
             try {
                 _logger.TraceExt($"{methodName} start - items {items.Count()}");
 
                 // учитывая, что мы будем отрисовывать строки без разрывов опускаем height и invisibleMargin
                 int itemsHeight = itemHeight * items.Count();
 
                 // Every row starts filled with this colour, white when no background is given, so
                 // rows are drawn without a fill of their own.
                 var bmp = new Bitmap(itemWidth, itemsHeight, PixelFormat.Format32bppArgb, background ?? RgbColor.White);
 
                 using (var gr = bmp.GetAdvancedGraphics()) {
                     // One font registry serves every item and is disposed only after all rows are
                     // drawn.
                     using (var fontRegistry = _fontService.GetFontRegistry()) {
                         int dy = 0;
 
                         foreach (var item in items) {
                             // A failing item is logged and skipped; its row keeps the background
                             // colour and the rest of the batch is still drawn.
                             try {
                                 DrawBatchPreviewItem(gr, fontRegistry, item, fontSize, itemWidth, itemHeight, horizontalAlignment, verticalAlignment, dy, measurer);
                             } catch (System.Exception ex) {
                                 _logger.ErrorExt(ex, $"Unable to generate preview for item [${item.PostscriptName}, ${item.Text}] fontSize ${fontSize} width {itemWidth} height {itemHeight} alignment {horizontalAlignment} {verticalAlignment} dy {dy}");
                             }
 
                             // Advanced even after a failure, so every later row stays at its own
                             // slot; the third item is drawn at dy = 2 × itemHeight.
                             dy += itemHeight;
                         }
                     }
                 }
 
                 return bmp;
             } finally {
                 // The finally block logs the elapsed time even when an exception leaves the
                 // method.
                 sw.Stop();
                 _logger.Info($"{methodName} end - items {items.Count()} time: {sw.Elapsed}");
             }
             }
         }
 
         /// <summary>
         /// Функция создания превью строки для одного шрифта на общей битмапе (размер строки itemWidthxitemHeight), сдвинутой на dy по оси OY.
         /// </summary>
         private void DrawBatchPreviewItem(
             GraphicsMill.AdvancedDrawing.Graphics gr,
             FontRegistry fontRegistry,
             FontPreviewItem item,
             Single fontSize,
             Int32 itemWidth,
             Int32 itemHeight,
             HorizontalAlignment horizontalAlignment,
             VerticalAlignment verticalAlignment,
             Int32 dy,
             IMethodMeasurer methodMeasurer) // FOR MEASUREMENT
         {
             // Lays out one row exactly like the single preview, as if its cell were at the
             // origin, then moves it down by dy.
             using (var measurer = methodMeasurer?.MeasureMethodPart("DrawBatchPreviewItem")) // FOR MEASUREMENT
             {
             _logger.TraceExt($"Generate preview for item [${item.PostscriptName}, ${item.Text}] fontSize ${fontSize} width {itemWidth} height {itemHeight} alignment {horizontalAlignment} {verticalAlignment} dy {dy} start");
 
             Font font;
             using (var measurerCreateFont = measurer?.MeasureMethodPart($"CreateFont(fontSize: {fontSize}")) // FOR MEASUREMENT
             {
             font = CreateFont(fontRegistry, item.PostscriptName, fontSize);
             }
             var text = CreatePreviewItemText(font, fontSize, item.Text, measurer, out var blackBox);
 
             _logger.TraceExt($"CalculatePreviewTextSize");
             int width, height;
             float horizontalScale, verticalScale;
             using (var measurerCalculatePreviewTextSize = measurer?.MeasureMethodPart($"CalculatePreviewTextSize(fontSize: {fontSize})")) // FOR MEASUREMENT
             {
             // maxWidth is 0 here, so the output size is itemWidth×itemHeight when both are
             // positive, otherwise the text's natural size.
             CalculatePreviewTextSize(blackBox, 0, itemWidth, itemHeight, out width, out height,
                 out horizontalScale, out verticalScale);
             }
             // The smaller factor keeps the aspect ratio while fitting both dimensions; factors
             // 0.5 and 0.8 give 0.5.
             var scale = Math.Min(horizontalScale, verticalScale);
 
             _logger.TraceExt($"CalculateTextPosition");
             PointF translate;
             using (var measurerCalculateTextPosition = measurer?.MeasureMethodPart($"CalculateTextPosition(fontSize: {fontSize})")) // FOR MEASUREMENT
             {
             translate = CalculateTextPosition(blackBox, horizontalScale, verticalScale, width, height, horizontalAlignment, verticalAlignment);
             }
 
                 // The offset is computed for a cell at y=0, so dy places it in this item's row.
                 translate.Y = translate.Y + dy;
 
                 _logger.TraceExt($"DrawText");
             using (var drawTextMeasurer = measurer?.MeasureMethodPart($"DrawText(fontSize: {fontSize})")) // FOR MEASUREMENT
             {
                 // Null background because the shared bitmap was already filled when it was
                 // created.
                 DrawText(gr, text, width, height, scale, translate, null);
             }
 
                 _logger.TraceExt($"Generate preview for item [${item.PostscriptName}, ${item.Text}] fontSize ${fontSize} width {itemWidth} height {itemHeight} alignment {horizontalAlignment} {verticalAlignment} dy {dy} start");
             }
         }
 
         /// <summary>
         /// Creates black text and moves it so its ink starts at (0,0); blackBox is returned for
         /// the size and position calculations.
         /// </summary>
         private PlainText CreatePreviewItemText(Font font, Single fontSize, String previewText, IMethodMeasurer methodMeasurer, out RectangleF blackBox) {
             using (var measurer = methodMeasurer?.MeasureMethodPart($"CreatePreviewItemText(fontSize: {fontSize})")) // FOR MEASUREMENT
             {
                 var text = new PlainText(previewText, font, new SolidBrush(RgbColor.Black));
                 using (measurer?.MeasureMethodPart($"GetBlackBox(fontSize: {fontSize})")) // FOR MEASUREMENT
                 {
                     blackBox = text.GetBlackBox(font.FontRegistry, font.DpiX, font.DpiY);
                 }
                 text.Position = new PointF(-blackBox.X, -blackBox.Y);
                 return text;
             }
         }
 
         /// <summary>
         /// Every preview font is created at 72 dpi on both axes, so font sizes map directly to
         /// pixels.
         /// </summary>
         private Font CreateFont(FontRegistry fontRegistry, FontPsName psName, Single fontSize) {
             return _fontService.CreateFont(fontRegistry, psName, fontSize, _dpi, _dpi);
         }
         
         /// <summary>
         /// Данная функция по сути эталон процесса создания превью одной строки и используется только для создания превью одиночного шрифта в SVG и PNG.
         /// По сути ничему не эквивалентна и не использовать в DrawBatchFontPreviewOnBitmap
         /// </summary>
         private MemoryStream GetAdvancedFontPreviewImpl(
             FontPsName fontPsName,
             Single fontSize,
             String previewText,
             Int32 maxWidth,
             Int32 requestedWidth,
             Int32 requestedHeight,
             HorizontalAlignment horizontalAlignment,
             VerticalAlignment verticalAlignment,
             RgbColor background,
             FileFormat format,
             IMethodMeasurer methodMeasurer) // FOR MEASUREMENT
         {
             // The registry, and with it the font and text, is used only inside this block; the
             // returned stream holds the finished image.
             using (var fontRegistry = _fontService.GetFontRegistry()) {
                 Font font;
                 using (methodMeasurer?.MeasureMethodPart($"CreateFont(fontSize: {fontSize})")) // FOR MEASUREMENT
                 {
                 font = CreateFont(fontRegistry, fontPsName, fontSize);
                 }
                 var text = CreatePreviewItemText(font, fontSize, previewText, methodMeasurer, out var blackBox);
 
                 int width, height;
                 float horizontalScale, verticalScale;
                 using (methodMeasurer?.MeasureMethodPart($"CalculatePreviewTextSize(fontSize: {fontSize})")) // FOR MEASUREMENT
                 {
                 // Unlike the batch path, maxWidth takes part here, giving proportional shrinking
                 // when only a width limit is set.
                 CalculatePreviewTextSize(blackBox, maxWidth, requestedWidth, requestedHeight, out width, out height, out horizontalScale, out verticalScale);
                 }
                 // One uniform factor for both axes, the smaller of the two, so the text is never
                 // stretched out of proportion.
                 var scale = Math.Min(horizontalScale, verticalScale);
 
                 PointF translate;
                 using (methodMeasurer?.MeasureMethodPart($"CalculateTextPosition(fontSize: {fontSize})")) // FOR MEASUREMENT
                 {
                     translate = CalculateTextPosition(blackBox, horizontalScale, verticalScale, width, height, horizontalAlignment, verticalAlignment);
                 }
 
                 var tempStreamForImage = new MemoryStream();
 
                 // PNG branch: the bitmap is created already filled with the background, so
                 // DrawText gets null and no second fill is made.
                 if (format == FileFormat.Png) {
                     using (var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb, background ?? RgbColor.White)) {
                         using (var graphics = bmp.GetAdvancedGraphics()) {
                             using (methodMeasurer?.MeasureMethodPart($"DrawText(fontSize: {fontSize})")) // FOR MEASUREMENT
                             {
                                 DrawText(graphics, text, width, height, scale, translate, null);
                             }
                         }
 
                         // Encodes the bitmap as PNG into the memory stream before the bitmap is
                         // disposed, then returns early so the SVG branch is not reached.
                         bmp.Save(tempStreamForImage, new PngSettings());
                         tempStreamForImage.Seek(0, SeekOrigin.Begin);
                         return tempStreamForImage;
                     }
                 }
 
                 // SVG branch: there is no pre-filled surface, so the background (white by
                 // default) is passed to DrawText to be painted first.
                 using (var previewWriter = new SvgWriter(tempStreamForImage, width, height)) {
                     using (var graphics = previewWriter.GetGraphics()) {
                         using (methodMeasurer?.MeasureMethodPart($"DrawText(fontSize: {fontSize})")) // FOR MEASUREMENT
                         {
                             DrawText(graphics, text, width, height, scale, translate, background ?? RgbColor.White);
                         }
                     }
                 }
 
                 tempStreamForImage.Seek(0, SeekOrigin.Begin);
                 return tempStreamForImage;
             }
         }
 
         private void DrawText(GraphicsMill.AdvancedDrawing.Graphics graphics, PlainText text, Int32 width, Int32 height,
             Single scale, PointF translate, RgbColor background) {
             // A null or transparent background leaves the surface as it is.
             if (background != null && !background.IsTransparent) {
                 graphics.FillRectangle(new SolidBrush(background), 0, 0, width, height);
             }
             // Offset and scale are set on the Graphics transform before drawing and undone in
             // reverse order afterwards. This returns the transform to its previous state, which
             // matters in the batch path where one Graphics draws every row.
             graphics.Transform.Translate(translate.X, translate.Y);
             graphics.Transform.Scale(scale, scale);
             graphics.DrawText(text);
             graphics.Transform.Scale(1 / scale, 1 / scale);
             graphics.Transform.Translate(-translate.X, -translate.Y);
         }
 
         /// <summary>
         /// Вычисляет точку, в которой следует рисовать превью, если мы хотим получить требуемый alignment превью.
         /// </summary>
         /// <param name="blackBox">Black box текста.</param>
         /// <param name="horizontalScale">Горизонтальный коэффицент растяжения по ширине.</param>
         /// <param name="verticalScale">Вертикальный коэффицент растяжения по высоте.</param>
         /// <param name="width">Требуемая ширина превью.</param>
         /// <param name="height">Требуемая высота превью.</param>
         /// <param name="horizontalAlignment">Желаемый alignment превью по горизонтали.</param>
         /// <param name="verticalAlignment">Желаемый alignment превью по вертикали.</param>
         private PointF CalculateTextPosition(RectangleF blackBox, Single horizontalScale, Single verticalScale,
             Int32 width, Int32 height,
             HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment) {
             // смещение по горизонтали
             var scale = Math.Min(horizontalScale, verticalScale);
             // Free horizontal space is the width minus the scaled text width, clamped to 0 when
             // the text overflows. Left puts the text at 0, Right uses all of the free space and
             // every other value centres it. Example: width 200, box 150, scale 1 gives 50 free,
             // so Right gives 50 and Center gives 25.
             var x = width - blackBox.Width * scale;
             if (x < 0.0) x = 0.0f;
             switch (horizontalAlignment) {
                 case HorizontalAlignment.Left:
                     x = 0.0f;
                     break;
                 case HorizontalAlignment.Right:
                     break;
                 default:
                     x /= 2;
                     break;
             }
 
             // смещение по вертикали
             var y = height - blackBox.Height * scale;
             if (y < 0.0) y = 0.0f;
             // Same rule vertically: Top gives 0, Bottom gives all of the free space and anything
             // else gives half. Example: height 40, box 30, scale 1 gives 10 free, so Center gives
             // 5.
             switch (verticalAlignment) {
                 case VerticalAlignment.Top:
                     y = 0.0f;
                     break;
                 case VerticalAlignment.Bottom:
                     break;
                 default:
                     y /= 2;
                     break;
             }
 
             return new PointF(x, y);
         }
 
 
 
         /// <summary>
         /// Расчет расчетных размеров превью с учетом тестового заполнителя.
         /// </summary>
         private void CalculatePreviewTextSize(RectangleF blackBox, Int32 maxWidth,Int32 requestedWidth, Int32 requestedHeight, out Int32 width, out Int32 height, out Single horizontalScale, out Single verticalScale) {
             // 1 px запаса чтобы символы не обрезались
             var calcWidth = global::System.Convert.ToInt32(Math.Ceiling(blackBox.Width));
             // The natural size is the black box rounded up, plus one pixel of height; a
             // 120.3×28.6 box gives 121×30.
             var calcHeight = global::System.Convert.ToInt32(Math.Ceiling(blackBox.Height)) + 1;
 
             // When both requested sizes are positive the output has exactly those dimensions.
             // Each factor only shrinks and is 1 when the text already fits. Example: 100×40
             // requested for 121×30 text gives 100/121 ≈ 0.826 horizontally and 1 vertically, and
             // callers then use 0.826.
             if (requestedWidth > 0 && requestedHeight > 0) {
                 horizontalScale = requestedWidth < calcWidth ? requestedWidth / (Single) calcWidth : 1.0f;
                 verticalScale = requestedHeight < calcHeight ? requestedHeight / (Single) calcHeight : 1.0f;
 
                 height = requestedHeight;
                 width = requestedWidth;
             } else if (maxWidth > 0 && maxWidth < calcWidth) {
                 // вызывается только в ветке превью шрифтов, которая только для одиночных превью
                 horizontalScale = maxWidth / (Single) calcWidth;
                 // With a width limit only, both axes get the same factor and the height follows
                 // it, plus one pixel. Example: maxWidth 100 for 121×30 gives scale ≈ 0.826, width
                 // 100 and height ceil(24.79)+1 = 26.
                 verticalScale = horizontalScale;
 
                 width = maxWidth;
                 height = global::System.Convert.ToInt32(Math.Ceiling(calcHeight * verticalScale)) + 1; // +1 чтобы символы не обрезались
             } else {
                 // Natural size with no scaling. This is used when no limit applies, when maxWidth
                 // already fits the text, or when only one of the requested dimensions is
                 // positive.
                 width = calcWidth;
                 height = calcHeight;
                 horizontalScale = 1.0f;
                 verticalScale = 1.0f;
             }
         }
 
         /// <summary>
         /// The key joins name, size, text and scale with underscores using default number
         /// formatting. The file is rendered again when the key is absent or the cached file no
         /// longer exists. The caller owns the returned read stream.
         /// </summary>
         public Stream GetFontPreview(FontPsName fontPsName, Single fontSize, String previewText, Single scale) {
             var key = $"{fontPsName}_{fontSize}_{previewText}_{scale}";
             if (!_cachedPreviews.TryGetValue(key, out var previewFile) || !_fileCache.FileExists(previewFile)) {
                 var itemHandler = CreateFontPreviewItemHandler(fontPsName, previewText, fontSize, scale);
                 // The preview is black text, so no colour profiles take part in it.
                 previewFile = _textRenderer.RenderToFile(itemHandler, _dpi, DesignAtoms.ColorManagement.RenderingColorSettings.Empty,
                     DesignAtoms.ColorManagement.ColorProfilesPreloader.Empty, out _);
                 // Stores or overwrites the entry, so a file that vanished from the file cache is
                 // replaced by the newly rendered one.
                 _cachedPreviews[key] = previewFile;
             }
             return _fileCache.GetReadStream(previewFile);
         }
 
         private BoundedTextItemHandler CreateFontPreviewItemHandler(string fontPsName, string previewText, Single fontSize, Single scale) {
             // The rectangle and font size are both multiplied by scale; fontSize 20 with scale 2
             // gives a 334×44 rectangle and a 40-point font.
             var textRect = new RectangleF(0, 0, _fontPreviewRectWidth * scale, (fontSize + 2) * scale);
             // The preview text becomes the only span of a single paragraph of markup.
             var textItem = new BoundedTextItem($"<p><span>{previewText}</span></p>", textRect, fontPsName,fontSize * scale);
             // Both casts are explicit, so a factory that is not an ItemHandlerFactory, or a
             // handler of another type, raises InvalidCastException.
             return (BoundedTextItemHandler) ((ItemHandlerFactory) _itemHandlerFactory).CreateItemHandler(textItem);
         }
     }
 }
