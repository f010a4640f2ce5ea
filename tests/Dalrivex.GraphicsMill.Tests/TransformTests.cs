using System;
using System.Drawing;
using System.IO;
using System.Text;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Xunit;

namespace Dalrivex.GraphicsMill.Tests
{
    public class TransformTests
    {
        private static readonly RgbColor Red = RgbColor.FromRgb(255, 0, 0);
        private static readonly RgbColor Blue = RgbColor.FromRgb(0, 0, 255);

        /// <summary>A 4 x 2 bitmap: blue, with the top-left pixel red.</summary>
        private static Bitmap Make()
        {
            Bitmap bitmap = new Bitmap(4, 2, PixelFormat.Format24bppRgb, Blue);
            bitmap.SetPixel(0, 0, Red);
            return bitmap;
        }

        private static int Argb(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToGdiplusColor().ToArgb();
        }

        [Fact]
        public void ResizeDoublesTheSizeAndKeepsTheColours()
        {
            using (Bitmap bitmap = Make())
            {
                bitmap.Transforms.Resize(8, 4, ResizeInterpolationMode.NearestNeighbour);
                Assert.Equal(new Size(8, 4), new Size(bitmap.Width, bitmap.Height));
                Assert.Equal(Red.ToGdiplusColor().ToArgb(), Argb(bitmap, 1, 1));
                Assert.Equal(Blue.ToGdiplusColor().ToArgb(), Argb(bitmap, 2, 1));
            }
        }

        [Fact]
        public void CalculateDimensionsFitsInsideTheBoxKeepingTheAspectRatio()
        {
            Assert.Equal(new Size(100, 50), Resize.CalculateDimensions(new Size(400, 200), new Size(100, 100), ResizeMode.Fit));
        }

        [Fact]
        public void EmbossGivesGreyOnFlatAreasAndReliefAtAnEdge()
        {
            using (Bitmap bitmap = new Bitmap(4, 1, PixelFormat.Format24bppRgb, RgbColor.FromRgb(0, 0, 0)))
            using (Emboss emboss = new Emboss(0, 1, 100))
            using (Bitmap result = new Bitmap())
            {
                bitmap.SetPixel(2, 0, RgbColor.FromRgb(255, 255, 255));
                bitmap.SetPixel(3, 0, RgbColor.FromRgb(255, 255, 255));
                Pipeline.Run(bitmap + emboss + result);
                Assert.InRange(result.GetPixel(0, 0).ToGdiplusColor().R, 127, 128);
                Assert.Equal(255, result.GetPixel(1, 0).ToGdiplusColor().R);
                Assert.InRange(result.GetPixel(3, 0).ToGdiplusColor().R, 127, 128);
            }
        }

        [Fact]
        public void MatrixTransformByAQuarterTurnGivesTheRotatedSizeAndMovesThePixel()
        {
            using (Bitmap bitmap = Make())
            using (MatrixTransform rotate = new MatrixTransform { Matrix = Matrix.CreateRotate(90), InterpolationMode = InterpolationMode.NearestNeighbor, BackgroundColor = Blue })
            using (Bitmap result = new Bitmap())
            {
                Pipeline.Run(bitmap + rotate + result);
                Assert.Equal(new Size(2, 4), new Size(result.Width, result.Height));
                Assert.Equal(Red.ToGdiplusColor().ToArgb(), Argb(result, 1, 0));
                Assert.Equal(Blue.ToGdiplusColor().ToArgb(), Argb(result, 0, 0));
            }
        }

        [Fact]
        public void FlipHorizontalMovesThePixelToTheOtherSide()
        {
            using (Bitmap bitmap = Make())
            {
                bitmap.Transforms.Flip(FlipType.Horizontal);
                Assert.Equal(Red.ToGdiplusColor().ToArgb(), Argb(bitmap, 3, 0));
                Assert.Equal(Blue.ToGdiplusColor().ToArgb(), Argb(bitmap, 0, 0));
            }
        }

        [Fact]
        public void CropCutsTheRectangle()
        {
            using (Bitmap bitmap = Make())
            {
                bitmap.Transforms.Crop(0, 0, 2, 1);
                Assert.Equal(new Size(2, 1), new Size(bitmap.Width, bitmap.Height));
                Assert.Equal(Red.ToGdiplusColor().ToArgb(), Argb(bitmap, 0, 0));
                Assert.Equal(Blue.ToGdiplusColor().ToArgb(), Argb(bitmap, 1, 0));
            }
        }

        [Fact]
        public void PdfReadFailsWithTheEnginesNotSupportedException()
        {
            MemoryStream pdf = new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));
            NotSupportedException e = Assert.Throws<NotSupportedException>(() => ImageReader.Create(pdf));
            Assert.Contains("PDF", e.Message);
        }
    }
}
