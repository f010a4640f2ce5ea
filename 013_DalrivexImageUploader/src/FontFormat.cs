using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Defines and represents font settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FontFormat
    {
        /// <summary>
        /// Gets or sets a trigger that indicates whether the font should be bolded.
        /// </summary>
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool Bold
        {
            get { return _bold; }
            set { _bold = value; }
        }
        private bool _bold;

        /// <summary>
        /// Gets or sets a trigger that indicates whether the font should be italic.
        /// </summary>        
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Italic
        {
            get { return _italic; }
            set { _italic = value; }
        }
        private bool _italic;

        /// <summary>
        /// Gets or sets the font name.
        /// </summary>        
        [DefaultValue("")]
        [TypeConverter(typeof(System.Drawing.FontConverter.FontNameConverter))]
        [Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [NotifyParentProperty(true)]
        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _name = "";

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>        
        [NotifyParentProperty(true)]
        [Browsable(true)]
        [DefaultValue(0)]
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }
        private int _size;

        /// <summary>
        /// Returns the string in Uploader format that represents the font settings.
        /// </summary>
        /// <returns>The string in Uploader format that represents the font settings</returns>
        public override String ToString()
        {
            // Empty name, a size of zero or less and no style are all omitted, so a default
            // instance gives "".
            StringBuilder builder = new StringBuilder();

            if (!String.IsNullOrEmpty(this.Name))
            {
                builder.Append("Name=" + this.Name + ";");
            }

            if (this.Size > 0)
            {
                builder.Append("Size=" + Convert.ToString(this.Size) + ";");
            }

            // Bold and italic together give "Style=Bold,Italic;".
            if (this.Bold || this.Italic)
            {
                builder.Append("Style=");
                if (this.Bold)
                {
                    builder.Append("Bold");
                }
                if (this.Italic)
                {
                    if (this.Bold) builder.Append(",");
                    builder.Append("Italic");
                }

                builder.Append(";");
            }

            return builder.ToString();
        }
    }
}
