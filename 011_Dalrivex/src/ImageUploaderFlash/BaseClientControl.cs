using System.ComponentModel;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a client base control.</para>
    /// </summary>
    public abstract class BaseClientControl
    {

        /// <summary>
        /// Must be set before CodeBase is read, because the getter uses it without a null check.
        /// </summary>
        internal BaseControl ParentControl { get; set; }


        protected abstract string EmbedResourceName { get; }


        /// <summary>
        /// Constructs a client base control. 
        /// </summary>
        protected BaseClientControl()
        {
            // Empty strings rather than null keep these values matching their DefaultValue
            // attributes, so the designer does not write them into the markup.
            Version = "";
            UseCustomCodeBase = false;
            CustomCodeBase = "";
        }

        /// <summary>
        /// Gets or sets url address that should be used to load the client-side control instead of embedding into the page.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [UrlProperty]
        public string CustomCodeBase { get; set; }


        /// <summary>
        /// <para>Gets codeBase.</para>
        /// </summary>
        [Browsable(false)]
        [ClientMethod("codeBase")]
        public string CodeBase
        {
            get
            {

                // A custom code base takes precedence and is returned even when it is empty.
                if (UseCustomCodeBase)
                    return CustomCodeBase;

                // Without a Page no web resource URL can be built, for example before the control
                // is added to a page, so null is returned.
                if (ParentControl.Page != null)
                    return ParentControl.Page.ClientScript.GetWebResourceUrl(typeof(BaseControl), EmbedResourceName);
                else
                    return null;
            }

        }


        /// <summary>
        /// Gets or sets a value indicating whether to use external client-side part of the control stored separately from client-side part embedded into compiled assembly.
        /// </summary>
        [DefaultValue(false)]
        [NotifyParentProperty(true)]
        public bool UseCustomCodeBase { get; set; }


        /// <summary>
        /// <para>Gets or sets Control Version</para>
        /// </summary>
        [ClientMethod("version")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        public string Version { get; set; }
    }
}
