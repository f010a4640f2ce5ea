using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Defines and represents image settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImageFormat
    {
        /// <summary>
        /// Gets or sets a value that represents the URI of the image file in the normal state to display on the control.
        /// </summary>
        [Browsable(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [UrlProperty]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        public string UrlNormal
        {
            get { return _urlNormal; }
            set { _urlNormal = value; }
        }
        private string _urlNormal = "";

        /// <summary>
        /// Gets or sets a value that represents the URI of the image file when the control has got the focus and is in the normal state to display on the control.
        /// </summary>
        [DefaultValue("")]
        [UrlProperty]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [Browsable(true)]
        public string UrlNormalFocused
        {
            get { return _urlNormalFocused; }
            set { _urlNormalFocused = value; }
        }
        private string _urlNormalFocused = "";

        /// <summary>
        /// Gets or sets a value that represents the URI of the image file on mouse over the control.
        /// </summary>
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [UrlProperty]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        public string UrlHover
        {
            get { return _urlHover; }
            set { _urlHover = value; }
        }
        private string _urlHover = "";

        /// <summary>
        /// Gets or sets a value that represents the URI of the image file when the control has got the focus and is on mouse over to display on the control.
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [UrlProperty]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        public string UrlHoverFocused
        {
            get { return _urlHoverFocused; }
            set { _urlHoverFocused = value; }
        }
        private string _urlHoverFocused = "";

        /// <summary>
        /// Gets or sets a value that represents the URI of the image file in the pressed state to display on the control.
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [UrlProperty]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlPressed
        {
            get { return _urlPressed; }
            set { _urlPressed = value; }
        }
        private string _urlPressed = "";

        /// <summary>
        /// Gets or sets a value that represents the URI of the image file when the control is disabled to display on the control.
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [UrlProperty]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlDisabled
        {
            get { return _urlDisabled; }
            set { _urlDisabled = value; }
        }
        private string _urlDisabled = "";

        /// <summary>
        /// Gets or sets the width of the image.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        private int _width;

        /// <summary>
        /// Gets or sets the height of the image.
        /// </summary>
        [DefaultValue(0)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        private int _height;

        /// <summary>
        /// Gets or sets the color of the background of the image.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        private Color _backgroundColor = Color.Empty;

        /// <summary>
        /// Returns the string in Uploader format that represents image settings.
        /// </summary>
        /// <returns>The string in Uploader format that represents the image settings</returns>
        public override String ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Returns the string in Uploader format that represents image settings.
        /// </summary>
        /// <param name="urlResolver">The class that resolves url.</param>
        /// <returns>The string in Uploader format that represents image settings.</returns>
        public string ToString(IUrlResolutionService urlResolver)
        {
            // UrlNormal is required; without it no image settings are written at all.
            if (String.IsNullOrEmpty(this.UrlNormal))
            {
                return "";
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                if (urlResolver == null)
                {
                    urlResolver = new EmptyUrlResolver();
                }

                // Optional states are written only when set, each as "Key=value;" with the URL
                // passed through the resolver.
                if (!String.IsNullOrEmpty(this.UrlNormalFocused))
                {
                    builder.Append("UrlNormalFocused=");
                    builder.Append(urlResolver.ResolveClientUrl(this.UrlNormalFocused));
                    builder.Append(";");
                }

                if (!String.IsNullOrEmpty(this.UrlHover))
                {
                    builder.Append("UrlHover=");
                    builder.Append(urlResolver.ResolveClientUrl(this.UrlHover));
                    builder.Append(";");
                }

                if (!String.IsNullOrEmpty(this.UrlHoverFocused))
                {
                    builder.Append("UrlHoverFocused=");
                    builder.Append(urlResolver.ResolveClientUrl(this.UrlHoverFocused));
                    builder.Append(";");
                }

                if (!String.IsNullOrEmpty(this.UrlPressed))
                {
                    builder.Append("UrlPressed=");
                    builder.Append(urlResolver.ResolveClientUrl(this.UrlPressed));
                    builder.Append(";");
                }

                if (!String.IsNullOrEmpty(this.UrlDisabled))
                {
                    builder.Append("UrlDisabled=");
                    builder.Append(urlResolver.ResolveClientUrl(this.UrlDisabled));
                    builder.Append(";");
                }

                // Zero width or height means unset and is left out.
                if (this.Width != 0)
                {
                    builder.Append("Width=");
                    builder.Append(this.Width.ToString());
                    builder.Append(";");
                }

                if (this.Height != 0)
                {
                    builder.Append("Height=");
                    builder.Append(this.Height.ToString());
                    builder.Append(";");
                }

                // Color.Empty means unset; other colors are written in HTML form, e.g. "#FF0000"
                // or a known name such as "Red".
                if (this.BackgroundColor != Color.Empty)
                {
                    builder.Append("BackgroundColor=");
                    builder.Append(System.Drawing.ColorTranslator.ToHtml(this.BackgroundColor));
                    builder.Append(";");
                }

                // UrlNormal always comes last and has no trailing semicolon, e.g.
                // "Width=16;UrlNormal=img.png".
                builder.Append("UrlNormal=");
                builder.Append(urlResolver.ResolveClientUrl(this.UrlNormal));

                return builder.ToString();
            }
        }

        /// <summary>
        /// Returns URLs as given when no resolver is supplied.
        /// </summary>
        private class EmptyUrlResolver : System.Web.UI.IUrlResolutionService
        {
            #region IUrlResolutionService Members

            public string ResolveClientUrl(string relativeUrl)
            {
                return relativeUrl;
            }

            #endregion
        }
    }
}
