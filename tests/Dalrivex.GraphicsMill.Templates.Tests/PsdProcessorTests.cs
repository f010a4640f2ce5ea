using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Dalrivex.GraphicsMill.Templates.Tests
{
    public class PsdProcessorTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PsdProcessorTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void Render_DrawsARasterLayerWithoutAFrameCallback()
        {
            Directory.CreateDirectory(_folder);
            string psd = Path.Combine(_folder, "card.psd"), png = Path.Combine(_folder, "card.png");
            File.WriteAllBytes(psd, RedLayerPsd());

            new PsdProcessor(new FontResolver(Path.Combine(_folder, "fonts"))).Render(psd, png);

            using (var image = new System.Drawing.Bitmap(png))
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), image.GetPixel(10, 10).ToArgb());
        }

        /// <summary>A white 40x30 RGB PSD with one opaque red layer "Red" of 20x10 at (5, 5).</summary>
        private static byte[] RedLayerPsd()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            void Int(int value) => writer.Write(IPAddress.HostToNetworkOrder(value));
            void Short(int value) => writer.Write(IPAddress.HostToNetworkOrder((short)value));
            writer.Write(Encoding.ASCII.GetBytes("8BPS"));
            Short(1); writer.Write(new byte[6]); Short(3); Int(30); Int(40); Short(8); Short(3); Int(0); Int(0);
            // One layer record (bounds, three raw channels, normal blend, the name "Red"), then the channels.
            const int info = 2 + 16 + 2 + 3 * 6 + 12 + 4 + 8 + 4 + 3 * (2 + 200);
            Int(info + info % 2 + 8); Int(info + info % 2); Short(1);
            Int(5); Int(5); Int(15); Int(25); Short(3);
            for (int id = 0; id < 3; id++) { Short(id); Int(2 + 200); }
            writer.Write(Encoding.ASCII.GetBytes("8BIMnorm")); writer.Write(new byte[] { 255, 0, 0, 0 });
            Int(8 + 4); Int(0); Int(0); writer.Write((byte)3); writer.Write(Encoding.ASCII.GetBytes("Red"));
            foreach (byte value in new byte[] { 255, 0, 0 }) { Short(0); writer.Write(Enumerable.Repeat(value, 200).ToArray()); }
            writer.Write(new byte[info % 2]); Int(0);
            Short(0); writer.Write(Enumerable.Repeat((byte)255, 3 * 40 * 30).ToArray());
            return stream.ToArray();
        }
    }
}
