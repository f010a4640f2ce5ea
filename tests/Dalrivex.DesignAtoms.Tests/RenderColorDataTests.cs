using System;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class RenderColorDataTests
    {
        [Fact]
        public void OldColorJsonIsReadByItsTypeName()
        {
            var serializer = new GmColorSerializer(null, null);

            var color = serializer.DeserializeGmColor(JObject.Parse("{\"__type\":\"CmykColor\",\"C\":1,\"M\":2,\"Y\":3,\"K\":4,\"A\":200}"));

            Assert.Equal(new CmykColor(1, 2, 3, 4, 200), color);
        }

        [Fact]
        public void UnknownColorTypeIsRefused()
        {
            var serializer = new GmColorSerializer(null, null);

            Assert.Throws<ArgumentException>(() => serializer.DeserializeGmColor(JObject.Parse("{\"type\":\"HsvColor\",\"h\":1}")));
        }
    }
}
