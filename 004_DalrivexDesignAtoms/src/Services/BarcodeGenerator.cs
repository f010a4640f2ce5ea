namespace Dalrivex.DesignAtoms.Services
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.IO;

    using Dalrivex.DesignAtoms.Services.IMB;

    using ZXing;
    using ZXing.Common;

    using GmBitmap = Dalrivex.GraphicsMill.Bitmap;

    /// <summary>
    /// Draws barcodes with ZXing (Intelligent Mail bars are drawn here from their letters, GS1
    /// DataBar goes through the ZintNet library). The size is in points and sets the larger side:
    /// square symbols are size by size, others have a 2.5:1 ratio; dpi turns points into pixels.
    /// </summary>
    public class BarcodeGenerator : IBarcodeGenerator
    {
        private static readonly object _zintLock = new object();

        /// <summary>
        /// Content used for sample images, per format.
        /// </summary>
        private static readonly Dictionary<BarcodeFormat, string> _sampleContents = new Dictionary<BarcodeFormat, string>
        {
            { BarcodeFormat.EAN_8, "0000000" },
            { BarcodeFormat.EAN_13, "000000000000" },
            { BarcodeFormat.UPC_A, "00000000000" },
            { BarcodeFormat.UPC_E, "0000000" },
            { BarcodeFormat.CODE_128, "0000000000" },
            { BarcodeFormat.QR_CODE, "samplecontent" },
            { BarcodeFormat.DATA_MATRIX, "samplecontent" },
            { BarcodeFormat.IMB, "00000000000000000000" },
            { BarcodeFormat.AZTEC, "0" },
            { BarcodeFormat.PDF_417, "0" },
            { BarcodeFormat.CODE_39, "0" },
            { BarcodeFormat.CODE_93, "0" },
            { BarcodeFormat.ITF, "00" },
            { BarcodeFormat.CODABAR, "0" },
            { BarcodeFormat.MSI, "0" },
            { BarcodeFormat.PLESSEY, "0" },
            { BarcodeFormat.RSS_EXPANDED, "[00]000000000000000000" }
        };

        public GmBitmap CreateBarcodeImage(string content, BarcodeFormat barcodeFormat, float dpi, int size)
        {
            using (var image = Draw(content, barcodeFormat, dpi, size))
            {
                return ToGmBitmap(image, dpi);
            }
        }

        public GmBitmap CreateBarcodeSampleImage(BarcodeFormat barcodeFormat, float dpi, int size, string text, string postScriptName)
        {
            if (!_sampleContents.TryGetValue(barcodeFormat, out var content))
                throw new NotSupportedException($"There is no sample for the {barcodeFormat} barcode format.");

            using (var image = Draw(content, barcodeFormat, dpi, size))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    DrawLabel(image, text, postScriptName);
                }

                return ToGmBitmap(image, dpi);
            }
        }

        private static Bitmap Draw(string content, BarcodeFormat barcodeFormat, float dpi, int size)
        {
            var pixels = Math.Max(1, (int)Math.Round(size * dpi / 72f));
            switch (barcodeFormat)
            {
                case BarcodeFormat.IMB:
                    return DrawImb(content, dpi);
                case BarcodeFormat.RSS_EXPANDED:
                    return DrawDatabar(content, dpi);
                default:
                    var isSquare = barcodeFormat == BarcodeFormat.QR_CODE || barcodeFormat == BarcodeFormat.AZTEC || barcodeFormat == BarcodeFormat.DATA_MATRIX;
                    var writer = new BarcodeWriter
                    {
                        Format = barcodeFormat,
                        Options = new EncodingOptions
                        {
                            Width = pixels,
                            Height = isSquare ? pixels : Math.Max(1, (int)(pixels / 2.5f)),
                            Margin = 0
                        }
                    };
                    writer.Options.Hints[EncodeHintType.CHARACTER_SET] = "utf-8";
                    return writer.Write(content);
            }
        }

        /// <summary>
        /// Bars of 0.02 inch on a 3-inch row of 65; a full bar is 0.145 inch high and the tracker
        /// 0.05 inch, centred.
        /// </summary>
        private static Bitmap DrawImb(string content, float dpi)
        {
            var bars = Imb.IsEncoded(content) ? content : Imb.Encode(content);
            var pitch = 3f / 65 * dpi;
            var barWidth = Math.Max(1f, 0.02f * dpi);
            var fullHeight = 0.145f * dpi;
            var trackerTop = (fullHeight - 0.05f * dpi) / 2;
            var trackerBottom = fullHeight - trackerTop;

            var image = new Bitmap((int)Math.Ceiling(pitch * 64 + barWidth), (int)Math.Ceiling(fullHeight));
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < bars.Length; i++)
                {
                    var top = bars[i] == 'A' || bars[i] == 'F' ? 0 : trackerTop;
                    var bottom = bars[i] == 'D' || bars[i] == 'F' ? fullHeight : trackerBottom;
                    graphics.FillRectangle(Brushes.Black, i * pitch, top, barWidth, bottom - top);
                }
            }

            return image;
        }

        private static Bitmap DrawDatabar(string content, float dpi)
        {
            lock (_zintLock)
            {
                using (var zint = new ZintNet.ZintNetLib())
                {
                    zint.EncodingMode = ZintNet.EncodingMode.GS1;
                    zint.TextVisible = false;
                    zint.CreateBarcode(ZintNet.Symbology.DATABAR, content);

                    using (var measure = new Bitmap(1, 1))
                    {
                        measure.SetResolution(dpi, dpi);
                        using (var measureGraphics = Graphics.FromImage(measure))
                        {
                            var symbolSize = zint.SymbolSize(measureGraphics);
                            var image = new Bitmap(symbolSize.Width + 4, symbolSize.Height + 4);
                            image.SetResolution(dpi, dpi);
                            using (var graphics = Graphics.FromImage(image))
                            {
                                graphics.Clear(Color.White);
                                zint.DrawBarcode(graphics, new Point(2, 2));
                            }

                            return image;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the text in a white box across the middle of the image, in the named font when it
        /// is installed and in the default sans-serif font otherwise.
        /// </summary>
        private static void DrawLabel(Bitmap image, string text, string postScriptName)
        {
            using (var graphics = Graphics.FromImage(image))
            using (var family = GetFontFamily(postScriptName))
            using (var font = new Font(family, Math.Max(6f, image.Height / 6f), GraphicsUnit.Pixel))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var textSize = graphics.MeasureString(text, font);
                var box = new RectangleF((image.Width - textSize.Width) / 2 - 2, (image.Height - textSize.Height) / 2, textSize.Width + 4, textSize.Height);
                graphics.FillRectangle(Brushes.White, box);
                graphics.DrawString(text, font, Brushes.Black, box.X + 2, box.Y);
            }
        }

        private static FontFamily GetFontFamily(string postScriptName)
        {
            if (!string.IsNullOrEmpty(postScriptName))
            {
                try
                {
                    return new FontFamily(postScriptName);
                }
                catch (ArgumentException)
                {
                }
            }

            return new FontFamily(GenericFontFamilies.SansSerif);
        }

        private static GmBitmap ToGmBitmap(Bitmap image, float dpi)
        {
            image.SetResolution(dpi, dpi);
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return new GmBitmap(stream);
            }
        }
    }
}
