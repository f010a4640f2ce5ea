/*
 * Holds a group of image URLs named for visual states, plus width, height and background colour,
 * as a designer-editable value object, and flattens them into one semicolon-separated Name=value
 * string. The public properties are plain get/set wrappers over the private fields and do no
 * validation. ToString reads those properties, passes every URL through an IUrlResolutionService,
 * and leaves out entries that are unset; when no resolver is given, a pass-through resolver is
 * used. UrlNormal acts as the gate: without it, the whole object renders as an empty string.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show this object's properties as expandable
    /// children of the owning property, instead of one opaque value.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImageFormat
    {

        /// <summary>
        /// Width and height start at 0, which ToString treats as unset and omits.
        /// </summary>
        private int _width;
        private int _height;
        /// <summary>
        /// URL fields start as empty strings, matching DefaultValue(""), so a designer sees
        /// untouched values as defaults. ToString tests with IsNullOrEmpty, so a null assigned
        /// later is also treated as unset.
        /// </summary>
        private string _urlNormal = "";
        private string _urlNormalFocused = "";
        private string _urlHover = "";
        private string _urlHoverFocused = "";
        private string _urlPressed = "";
        private string _urlDisabled = "";
        /// <summary>
        /// Color.Empty means no background and is omitted by ToString. DefaultValue(typeof(Color),
        /// "") converts "" to Color.Empty, so an unchanged colour counts as the default.
        /// </summary>
        private Color _backgroundColor = System.Drawing.Color.Empty;

        public ImageFormat()
        {
        }

        /// <summary>
        /// UrlProperty marks the value as a URL for ASP.NET, and the Editor attribute attaches the
        /// designer's image URL picker. NotifyParentProperty makes an edit here mark the owning
        /// property as changed; the other URL properties repeat this pattern.
        /// </summary>
        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlNormal
        {
            get
            {
                return _urlNormal;
            }
            set
            {
                _urlNormal = value;
            }
        }

        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlNormalFocused
        {
            get
            {
                return _urlNormalFocused;
            }
            set
            {
                _urlNormalFocused = value;
            }
        }

        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlHover
        {
            get
            {
                return _urlHover;
            }
            set
            {
                _urlHover = value;
            }
        }

        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlHoverFocused
        {
            get
            {
                return _urlHoverFocused;
            }
            set
            {
                _urlHoverFocused = value;
            }
        }

        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlPressed
        {
            get
            {
                return _urlPressed;
            }
            set
            {
                _urlPressed = value;
            }
        }

        [UrlProperty()]
        [Browsable(true)]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string UrlDisabled
        {
            get
            {
                return _urlDisabled;
            }
            set
            {
                _urlDisabled = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
            }
        }

        /// <summary>
        /// With a null resolver, the overload below writes every URL exactly as stored.
        /// </summary>
        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Appends "Name=value;" for each set optional entry in a fixed order, then ends with
        /// UrlNormal, which has no trailing semicolon. Example: UrlNormal "btn.png", UrlHover
        /// "btn_h.png" and Width 80 give "UrlHover=btn_h.png;Width=80;UrlNormal=btn.png".
        /// </summary>
        public string ToString(IUrlResolutionService urlResolver)
        {
            // With no UrlNormal nothing else is emitted, even when other states, size or colour
            // are set.
            if (String.IsNullOrEmpty(UrlNormal))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // Substituting the pass-through resolver keeps the calls below free of null checks.
            if (urlResolver == null)
            {
                urlResolver = new EmptyUrlResolver();
            }

            if (!String.IsNullOrEmpty(UrlNormalFocused))
            {
                sb.Append("UrlNormalFocused=");
                sb.Append(urlResolver.ResolveClientUrl(UrlNormalFocused));
                sb.Append(";");
            }
            if (!String.IsNullOrEmpty(UrlHover))
            {
                sb.Append("UrlHover=");
                sb.Append(urlResolver.ResolveClientUrl(UrlHover));
                sb.Append(";");
            }
            if (!String.IsNullOrEmpty(UrlHoverFocused))
            {
                sb.Append("UrlHoverFocused=");
                sb.Append(urlResolver.ResolveClientUrl(UrlHoverFocused));
                sb.Append(";");
            }
            if (!String.IsNullOrEmpty(UrlPressed))
            {
                sb.Append("UrlPressed=");
                sb.Append(urlResolver.ResolveClientUrl(UrlPressed));
                sb.Append(";");
            }
            if (!String.IsNullOrEmpty(UrlDisabled))
            {
                sb.Append("UrlDisabled=");
                sb.Append(urlResolver.ResolveClientUrl(UrlDisabled));
                sb.Append(";");
            }
            // Only exactly zero is skipped; any other value, including a negative one, is written.
            if (Width != 0)
            {
                sb.Append("Width=");
                sb.Append(Width.ToString());
                sb.Append(";");
            }
            if (Height != 0)
            {
                sb.Append("Height=");
                sb.Append(Height.ToString());
                sb.Append(";");
            }
            if (!BackgroundColor.IsEmpty)
            {
                sb.Append("BackgroundColor=");
                // ToHtml yields a known colour's name, such as "Red" for Color.Red, or a hex form,
                // such as "#FF0000" for Color.FromArgb(255, 0, 0).
                sb.Append(ColorTranslator.ToHtml(BackgroundColor));
                sb.Append(";");
            }

            sb.Append("UrlNormal=");
            sb.Append(urlResolver.ResolveClientUrl(UrlNormal));

            return sb.ToString();
        }

        /// <summary>
        /// Fallback resolver returning its input unchanged, so a path such as "~/img.png" stays
        /// unresolved.
        /// </summary>
        private class EmptyUrlResolver : IUrlResolutionService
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
