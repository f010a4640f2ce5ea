/*
 * Reads text/plain request bodies into string action parameters for Web API. It accepts only the
 * string type and never writes responses. It decodes the whole body in one pass, using the
 * encoding chosen from the request headers.
 */
namespace Dalrivex.DesignEditor
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Text;

    public class PlainTextFormatter : BufferedMediaTypeFormatter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlainTextFormatter"/> class.
        /// </summary>
        public PlainTextFormatter()
        {
            SupportedEncodings.Add(new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            SupportedEncodings.Add(System.Text.Encoding.ASCII);
            SupportedEncodings.Add(System.Text.Encoding.Unicode);
            SupportedEncodings.Add(System.Text.Encoding.BigEndianUnicode);

            SupportedMediaTypes.Add(new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain"));
        }

        /// <inheritdoc />
        public override bool CanReadType(Type type)
        {
            return (type == typeof(string));
        }

        /// <inheritdoc />
        public override bool CanWriteType(Type type)
        {
            return false;
        }

        /// <inheritdoc />
        public override object ReadFromStream(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // SelectCharacterEncoding matches the Content-Type charset against the four encodings
            // added in the constructor; without a charset it falls back to the first, UTF-8
            // without BOM.
            var encoding = this.SelectCharacterEncoding(content.Headers);
            using (var reader = new StreamReader(readStream, encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
