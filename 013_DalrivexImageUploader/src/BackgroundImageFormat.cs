using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Defines and represents background image settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BackgroundImageFormat
    {
        /// <summary>
        /// Gets or sets the width of the background image.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        [Browsable(true)]
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        private int _width;

        /// <summary>
        /// Gets or sets the height of the background image.
        /// </summary>
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        [Browsable(true)]
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        private int _height;

        /// <summary>
        /// Gets or sets the URI of the background image.
        /// </summary>
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [UrlProperty]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        private string _url = "";

        /// <summary>
        /// Gets or sets the position of the background image.
        /// </summary>
        [DefaultValue(BackgroundPosition.Center)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [ResDescription("BackgroundImageFormat_Position")]
        public BackgroundPosition Position
        {
            get { return _position; }
            set { _position = value; }
        }
        private BackgroundPosition _position = BackgroundPosition.Center;

        /// <summary>
        /// Returns the string in Uploader format that represents background image settings.
        /// </summary>
        /// <returns>The string in Uploader format that represents the background image settings</returns>
        public override String ToString()
        {
            // Without a resolver the URL is written unchanged.
            return ToString(null);
        }

        /// <summary>
        /// Returns the string in Uploader format that represents background image settings.
        /// </summary>
        /// <param name="urlResolver">The class that resolves url.</param>
        /// <returns>The string in Uploader format that represents background image settings.</returns>
        public string ToString(IUrlResolutionService urlResolver)
        {
            // No URL means no background, so no other settings are written.
            if (String.IsNullOrEmpty(this.Url))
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

                // Width and Height are always written, even when zero, e.g.
                // "Width=0;Height=0;Url=bg.png;".
                builder.Append("Width=");
                builder.Append(this.Width.ToString());
                builder.Append(";");

                builder.Append("Height=");
                builder.Append(this.Height.ToString());
                builder.Append(";");

                builder.Append("Url=");
                builder.Append(urlResolver.ResolveClientUrl(this.Url));
                builder.Append(";");

                // Center is the default and is left out; other positions add e.g.
                // "Position=Left;".
                if (this.Position != BackgroundPosition.Center)
                {
                    builder.Append("Position=");
                    builder.Append(this.Position.ToString());
                    builder.Append(";");
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Returns URLs as given, so ToString() with no resolver leaves "~/" paths unresolved.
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
