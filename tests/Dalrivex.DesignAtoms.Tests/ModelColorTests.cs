using System;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ModelColorTests
    {
        [Fact]
        public void ChannelsAlphaAndProfileSurviveTheJsonRoundTrip()
        {
            var serializer = new ColorSerializer();
            var colors = new Color[]
            {
                new RgbColor(10, 20, 30, 40),
                new CmykColor(1, 2, 3, 4, 128, "fogra39.icc"),
                new GrayscaleColor(77, 200),
                new LabColor(50, -20, 35, 99),
                new SpotColor(new Ink("PANTONE 300 C", new CmykColor(100, 44, 0, 0, 255), 0.5f), 180, 250)
            };

            foreach (var color in colors)
            {
                var json = serializer.SerializeColor(color).ToString();

                var read = serializer.DeserializeColor(JObject.Parse(json));

                Assert.Equal(color, read);
                Assert.Equal(color.Alpha, read.Alpha);
            }
        }

        [Fact]
        public void ColorWithoutColorSpaceIsRejected()
        {
            var serializer = new ColorSerializer();

            Assert.Throws<ArgumentException>(() => serializer.DeserializeColor(JObject.Parse("{\"r\":1,\"g\":2,\"b\":3,\"alpha\":4}")));
        }
    }
}
