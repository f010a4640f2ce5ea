/*
 * Shows the non-visual extender as a placeholder box on the design surface.
 */
using System.Web.UI;
using System.Web.UI.Design;

namespace Dalrivex.ImageUploader.AmazonS3.Design {
    public class AmazonS3Designer : ControlDesigner {

        public override string GetDesignTimeHtml() {
            return CreatePlaceHolderDesignTimeHtml();
        }
    }
}
