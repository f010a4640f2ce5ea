using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization.Json;
using Newtonsoft.Json;
using Xunit;

namespace Dalrivex.DesignAtoms.Tests
{
    public class StatePermissionsJsonTests
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new BasePermissionsConverter() } };

        [Fact]
        public void PermissionsReadBackIntoTheSetsTheItemListensTo()
        {
            var saved = new ContentPermissions();
            saved.ImagePermissions.AllowChangeImage = false;
            saved.BarcodePermissions.AllowChangeBarcodeContent = false;
            var json = JsonConvert.SerializeObject(saved, Settings);

            var read = new ContentPermissions();
            var imagePermissions = read.ImagePermissions;
            JsonConvert.PopulateObject(json, read, Settings);

            Assert.Equal(saved, read);
            Assert.Same(imagePermissions, read.ImagePermissions);
            var changes = 0;
            read.PropertyChanged += (s, e) => changes++;
            imagePermissions.AllowChangeImage = true;
            Assert.Equal(1, changes);
        }

        [Fact]
        public void NullPermissionsStayNull()
        {
            Assert.Null(JsonConvert.DeserializeObject<ManipulationPermissions>("null", Settings));
        }
    }
}
