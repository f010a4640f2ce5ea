/*
 * Font file extension strings, written without a leading dot (for example "woff2"), held as
 * compile-time constants.
 */
namespace Dalrivex.DesignEditor.Code.Model
{
    public struct CKEditorFontConstants
    {
        public struct Extentions
        {
            public const string Woff = "woff";
            public const string Woff2 = "woff2";
            public const string Otf = "otf";
            public const string Ttf = "ttf";
        }
    }
}
