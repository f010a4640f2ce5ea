/*
 * Builds the client-side JavaScript that creates and configures the browser object for a Thumbnail
 * control. RenderCreatingScript wraps the script in an immediately invoked function and, when
 * enabled, sets the client debug mode and level. It then creates the object under the control's
 * ClientID, passes it the thumbnail's JSON settings, and links it to a parent Uploader when one is
 * named. FindControlHelper turns that parent's server ID into a client ID by searching outward
 * from the thumbnail.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.ComponentModel.Design.Serialization;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Represents rendering logic for the Thumbnail class
    /// </summary>
    internal class ThumbnailRenderer : BaseRenderer
    {
        //Control instanse
        Thumbnail _thumbnail;

        //Create class instance
        public ThumbnailRenderer(Thumbnail thumbnail)
            : base(thumbnail)
        {
            _thumbnail = thumbnail;
        }

        protected override string ClientNamespace
        {
            get
            {
                return "Dalrivex.ImageUploader";
            }
        }

        //Returns client script to create JS objects
        internal override string RenderCreatingScript()
        {
            StringBuilder sb = new StringBuilder();

            string id = ParentControl.ClientID;
            CultureInfo c = new CultureInfo("en-us", true);

            sb.AppendLine("(function() { ");

            if (ParentControl.DebugScriptMode != DebugScriptMode.Disabled)
            {
                // Enum.Format with "g" yields the member name, which is lowercased for the client
                // call.
                sb.AppendLine(String.Format("{0}.debug().mode('{1}');", ClientNamespace, Enum.Format(typeof(DebugScriptMode), ParentControl.DebugScriptMode, "g").ToLowerInvariant()));
            }

            if (ParentControl.DebugScriptLevel > 0)
            {
                sb.AppendLine(String.Format("{0}.debug().level('{1}');", ClientNamespace, ParentControl.DebugScriptLevel));
            }

            // Doubled braces emit literal braces, so ClientID ctl00_Thumb1 gives: var ctl00_Thumb1
            // = Dalrivex.ImageUploader.thumbnail({ id: 'ctl00_Thumb1' });
            sb.AppendLine(String.Format("var {0} = {1}.{2}({{ id: '{0}' }});", id, ClientNamespace, ClientClassName));
            sb.Append(id + ".set(");
            sb.Append(_thumbnail.GetJson());
            sb.AppendLine(");");

            string parentControlName = _thumbnail.ParentControlName;
            if (!string.IsNullOrEmpty(parentControlName))
            {
                // If no Uploader with that ID is found, the configured name is passed to the
                // client unchanged.
                var parent = FindControlHelper(parentControlName);
                if (parent != null)
                    parentControlName = parent.ClientID;

                sb.AppendFormat("{0}.parentControlName('{1}');", id, parentControlName);
            }

            sb.AppendLine("})(); ");

            return sb.ToString();
        }

        /// <summary>
        /// Searches the parent control, then the naming container, then the page, and returns the
        /// first Uploader found. A control with that ID that is not an Uploader counts as not
        /// found.
        /// </summary>
        private Uploader FindControlHelper(string targetControlID) {
            if (String.IsNullOrEmpty(targetControlID)) return null;

            Uploader targetControl = _thumbnail.Parent.FindControl(targetControlID) as Uploader;

            if (targetControl == null && _thumbnail.NamingContainer != null)
                targetControl = _thumbnail.NamingContainer.FindControl(targetControlID) as Uploader;

            if (targetControl == null && _thumbnail.Page != null)
                targetControl = _thumbnail.Page.FindControl(targetControlID) as Uploader;

            return targetControl;
        }

        protected override string ClientClassName
        {
            get
            {
                return "thumbnail";
            }
        }
    }
}
