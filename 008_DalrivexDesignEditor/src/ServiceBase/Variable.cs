namespace Dalrivex.DesignEditor.ServiceBase
{
    /// <summary>
    /// A variable field of a design: its name, its kind (Type, the name of the subclass) and its
    /// default value.
    /// </summary>
    public abstract class Variable
    {
        protected Variable(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Type => GetType().Name;

        public object Value { get; }

        /// <summary>
        /// A text item whose whole text is variable.
        /// </summary>
        public class Text : Variable
        {
            public Text(string name, string value) : base(name, value)
            {
            }
        }

        /// <summary>
        /// A placeholder inside a text ({{name}} or a named placeholder).
        /// </summary>
        public class InString : Variable
        {
            public InString(string name, string value) : base(name, value)
            {
            }
        }

        public class Image : Variable
        {
            public Image(string name, string value) : base(name, value)
            {
            }
        }

        public class ImagePlaceholder : Variable
        {
            public ImagePlaceholder(string name, string value) : base(name, value)
            {
            }
        }

        /// <summary>
        /// A barcode item: its format and sub type with its content.
        /// </summary>
        public class Barcode : Variable
        {
            public Barcode(string name, string barcodeFormat, string barcodeSubType, object value) : base(name, value)
            {
                BarcodeFormat = barcodeFormat;
                BarcodeSubType = barcodeSubType;
            }

            public string BarcodeFormat { get; }

            public string BarcodeSubType { get; }

            /// <summary>
            /// The same barcode as the content of the placeholder with the given name.
            /// </summary>
            public BarcodePlaceholder ToBarcodePlaceholder(string placeholderName)
            {
                return new BarcodePlaceholder(placeholderName, BarcodeFormat, BarcodeSubType, Value);
            }
        }

        public class BarcodePlaceholder : Barcode
        {
            public BarcodePlaceholder(string name, string barcodeFormat, string barcodeSubType, object value)
                : base(name, barcodeFormat, barcodeSubType, value)
            {
            }
        }
    }
}
