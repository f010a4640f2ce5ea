/*
 * Common settings for a downloadable client component owned by a BaseControl: version, a custom
 * code base switch, and the URL of its embedded package. A derived class supplies the embedded
 * resource name. CodeBase then returns either the custom URI or a web resource URL built from that
 * name.
 */
using System;
using System.ComponentModel;
using Dalrivex.ImageUploader.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dalrivex.ImageUploader.Resources;

namespace Dalrivex.ImageUploader
{
    public abstract class BaseClientControl
    {
        protected BaseClientControl()
        {
            Version = String.Empty;
            UseCustomCodeBase = false;
            CustomCodeBase = String.Empty;
        }

        /// <summary>
        /// Must be assigned by the owning control before CodeBase is read, because CodeBase
        /// dereferences it without a null check.
        /// </summary>
        internal BaseControl ParentControl
        {
            get;
            set;
        }

        [Browsable(false)]
        [ClientMethod("codeBase")]
        public string CodeBase
        {
            get
            {
                // When UseCustomCodeBase is true, CustomCodeBase is returned even if empty.
                // Without a page there is no script manager, so null is returned.
                if (UseCustomCodeBase)
                    return CustomCodeBase;
                else
                {
                    if (ParentControl.Page != null)
                        return ParentControl.Page.ClientScript.GetWebResourceUrl(typeof(BaseControl), EmbedResourceName);
                    else
                        return null;
                }
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool UseCustomCodeBase
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URI of the client control resource.
        /// </summary>
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [UrlProperty]
        public string CustomCodeBase
        {
            get;
            set;
        }

        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ClientMethod("version")]
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Manifest resource name resolved through typeof(BaseControl), so the resource must be in
        /// that type's assembly.
        /// </summary>
        protected abstract string EmbedResourceName
        {
            get;
        }
    }
}
