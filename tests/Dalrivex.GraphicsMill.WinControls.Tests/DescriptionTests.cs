using System.ComponentModel;
using Xunit;

namespace Dalrivex.GraphicsMill.WinControls.Tests
{
    public class DescriptionTests
    {
        [Fact]
        public void DesignerReadsResourceDescriptionsOfTypesAndMembers()
        {
            var type = (DescriptionAttribute)TypeDescriptor.GetAttributes(typeof(ImageListType))[typeof(DescriptionAttribute)];
            Assert.Equal("Contains possible types of the image list.", type.Description);

            var member = (DescriptionAttribute)System.Attribute.GetCustomAttribute(typeof(IListViewImageList).GetMethod("Clear"), typeof(DescriptionAttribute));
            Assert.Equal("Removes all images from the image list.", member.Description);
        }
    }
}
