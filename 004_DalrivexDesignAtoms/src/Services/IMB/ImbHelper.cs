/*
 * Renders a source string as IMB barcode text, using a font loaded from an embedded resource when
 * the object is constructed. Encode passes already-encoded input through unchanged and validates
 * and encodes raw input. GetConvertedText turns the result into a PlainText whose ink box starts
 * at the margin. EncodeToPdfStream and GetSize both build their text through GetConvertedText, so
 * the drawn page and the measured size agree.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Color = Dalrivex.GraphicsMill.Color;
using Font = Dalrivex.GraphicsMill.AdvancedDrawing.Font;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;

namespace Dalrivex.DesignAtoms.Services.IMB {
    public class ImbHelper {
        /// <summary>
        /// _size is the font size, and _dpi is the default resolution for the font, the black-box
        /// measurements and the PDF page.
        /// </summary>
        private readonly float _size = 14;
        private readonly float _dpi = 300;
        private readonly Font _uspsFont;
        private readonly CustomFontRegistry _customFontRegistry;

        public ImbHelper() {
            this._customFontRegistry = new CustomFontRegistry();
            // The font name registered here is used again in GetConvertedText when a caller asks
            // for a different dpi.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalrivex.DesignAtoms.Resources.USPSIMBStandard.ttf");
            this._customFontRegistry.Add(stream);
            this._uspsFont = this._customFontRegistry.CreateFont("USPSIMBStandard", _size, _dpi, _dpi);
        }

        public string Encode(string source) {
            // Only input that is not already encoded is checked, so an invalid raw string fails
            // here with ArgumentException and never reaches Imb.Encode.
            bool isEncoded = Imb.IsEncoded(source);
            if (!isEncoded && !Imb.Validate(source)) {
                throw new ArgumentException($"'{source}' is wrong string for IMB barcode.");
            }
            return isEncoded ? source : Imb.Encode(source);
        }

        public void EncodeToPdfStream(string source, Color color, Stream stream, float margin) {
            // The text is created before the try, so the finally block disposes it even if writing
            // the PDF throws.
            var convertedText = this.GetConvertedText(source, margin, color);
            try {
                using (var pw = new PdfWriter(stream)) {
                    var dpi = this._dpi;
                    var box = convertedText.GetBlackBox(this._customFontRegistry, dpi, dpi);
                    // The page is the ink box plus the margin on each side; for example, a 300 by
                    // 40 box with a margin of 10 gives a 320 by 60 page.
                    pw.AddPage(box.Width + margin * 2, box.Height + margin * 2, this._dpi, this._dpi);
                    using (var graphics = pw.GetGraphics()) {
                        graphics.FontRegistry = this._customFontRegistry;
                        graphics.DrawText(convertedText);
                    }
                    pw.Close();
                }
            }
            finally {
                convertedText.Dispose();
            }
        }

        public PlainText GetConvertedText(string source, float margin, Color color = null, float? dpi = null) {
            color = color ?? RgbColor.Black;
            var encodedString = this.Encode(source);
            var font = dpi.HasValue ? this._customFontRegistry.CreateFont("USPSIMBStandard", this._size, dpi.Value, dpi.Value) : this._uspsFont;
            var convertedText = new PlainText(encodedString, font, new SolidBrush(color));
            var dpiOrDefault = dpi ?? this._dpi;
            var box = convertedText.GetBlackBox(this._customFontRegistry, dpiOrDefault, dpiOrDefault);
            // This shifts the text so its ink box starts at (margin, margin); for example, with
            // box.Left 2, box.Top -30 and margin 5, the position becomes (3, 35).
            convertedText.Position = new PointF(margin - box.Left, margin - box.Top);
            return convertedText;
        }

        public SizeF GetSize(string source, float margin, float? dpi = null) {
            var convertedText = this.GetConvertedText(source, margin, dpi: dpi);
            // Positioning only moves the text, so the size returned here is the ink box alone,
            // with no margin added, unlike the PDF page.
            return convertedText.GetBlackBox(this._customFontRegistry, dpi ?? this._dpi, dpi ?? this._dpi).Size;
        }

        public FontRegistry GetFontRegistry() {
            // Callers get a new CustomFontRegistry built from the shared one, not the
            // _customFontRegistry instance itself.
            return new CustomFontRegistry(this._customFontRegistry);
        }
    }
}
