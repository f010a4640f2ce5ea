/*
 * Describes the ActiveX form of the client component: it names the embedded 32-bit and 64-bit CAB
 * packages and exposes class and program identifiers to client script. The base class builds the
 * 32-bit code base from EmbedResourceName, and CodeBase64 does the same for the 64-bit package.
 * Both follow the shared UseCustomCodeBase switch.
 */
using System;
using System.ComponentModel;
using Dalrivex.ImageUploader.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader {
    [TypeConverter(typeof(EmptyStringExpandableObjectConverter))]
    public sealed class ActiveXControl : BaseClientControl {
        private const string _embedResourceName = "Dalrivex.ImageUploader.Resources.Uploader8.cab";
        private const string _embedResourceName64 = "Dalrivex.ImageUploader.Resources.Uploader8_x64.cab";

        /// <summary>
        /// Starts the 64-bit custom URI as empty, to match its DefaultValue("") so the designer
        /// does not persist it.
        /// </summary>
        internal ActiveXControl() {
            CustomCodeBase64 = String.Empty;
        }

        protected override string EmbedResourceName {
            get {
                return _embedResourceName;
            }
        }


        /// <summary>
        /// Gets or sets the URI of ActiveX control resource (CAB file) containing the 64-bit ActiveX control.
        /// </summary>
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [UrlProperty]
        public string CustomCodeBase64 {
            get;
            set;
        }

        [ClientMethod("codeBase64")]
        [Browsable(false)]
        public string CodeBase64 {
            get {
                // When UseCustomCodeBase is true, CustomCodeBase64 is returned as it stands, even
                // if empty. Otherwise the 64-bit CAB is served as a web resource URL resolved
                // through BaseControl's assembly, and null is returned when there is no page.
                if (UseCustomCodeBase)
                    return CustomCodeBase64;
                else {
                    if (ParentControl.Page != null)
                        return ParentControl.Page.ClientScript.GetWebResourceUrl(typeof(BaseControl), EmbedResourceName64);
                    else
                        return null;
                }
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ClientMethod("classId")]
        public string ClassId {
            get;
            set;
        }

        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ClientMethod("progId")]
        public string ProgId {
            get;
            set;
        }


        /// <summary>
        /// Used only by CodeBase64. The 32-bit name reaches CodeBase through the EmbedResourceName
        /// override.
        /// </summary>
        public string EmbedResourceName64 {
            get {
                return _embedResourceName64;
            }
        }
    }
}
