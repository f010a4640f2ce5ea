/*
 * Stub-image settings that hold one barcode stub, with GetBytes turning that stub's text fields
 * into a single byte array.
 */
using System.Collections.Generic;
using System.Text;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    public class StubImagesConfig
    {
        public static StubImagesConfig GetDefault(DesignAtoms.Configuration.RenderingConfig.RenderingConfig renderingConfig = null)
        {
            return new StubImagesConfig
            {
                Barcode = StubImagesBarcodeConfig.GetDefault()
            };
        }
        
        public StubImagesBarcodeConfig Barcode;

        /// <summary>
        /// Gives an empty array when Barcode is null.
        /// </summary>
        public byte[] GetBytes()
        {
            var bytes = new List<byte>();
            if (Barcode != null)
                bytes.AddRange(Barcode.GetBytes());
            return bytes.ToArray();
        }
    }
    
    public class StubImagesBarcodeConfig
    {
        public string Text { get; set; }
        public string ErrorText { get; set; }
        public string PostScriptName { get; set; }

        /// <summary>
        /// Leaves PostScriptName null, so GetBytes on a default stub covers only "Sample" and
        /// "Error".
        /// </summary>
        public static StubImagesBarcodeConfig GetDefault(DesignAtoms.Configuration.RenderingConfig.RenderingConfig renderingConfig = null)
        {
            return new StubImagesBarcodeConfig
            {
                Text = "Sample",
                ErrorText = "Error",
            };
        }

        /// <summary>
        /// Appends the UTF-8 bytes of Text, ErrorText and PostScriptName in that order, skipping
        /// nulls and adding no separator. So Text "ab" with ErrorText "c" gives the same bytes as
        /// "a" with "bc".
        /// </summary>
        public byte[] GetBytes()
        {
            var bytes = new List<byte>();
            if (Text != null)
                bytes.AddRange(Encoding.UTF8.GetBytes(Text));
            if (ErrorText != null)
                bytes.AddRange(Encoding.UTF8.GetBytes(ErrorText));
            if (PostScriptName != null)
                bytes.AddRange(Encoding.UTF8.GetBytes(PostScriptName));
            return bytes.ToArray();
        }
    }
}
