using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignEditor.Code.Services;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class CcFileReaderTests
    {
        /// <summary>
        /// A 4x2 PNG: red on the left half, blue on the right.
        /// </summary>
        private static string MakeImage()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (var bitmap = new Bitmap(4, 2))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, 2, 2);
                graphics.FillRectangle(Brushes.Blue, 2, 0, 2, 2);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void CropAreaIsCutAndScaled()
        {
            var path = MakeImage();

            var file = new CcFileReader().GetFile(path, new Rectangle(2, 0, 2, 2), new Size(6, 6), 0);

            using (var result = new Bitmap(file.Stream))
            {
                Assert.Equal("image/png", file.MimeType);
                Assert.Equal(new Size(6, 6), result.Size);
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(3, 3).ToArgb());
            }
        }

        [Fact]
        public void CropAreaOutsideTheImageIsRefused()
        {
            var path = MakeImage();

            Assert.Throws<CcArgumentException>(() => new CcFileReader().GetFile(path, new Rectangle(3, 0, 2, 2), Size.Empty, 0));
        }
    }
}
