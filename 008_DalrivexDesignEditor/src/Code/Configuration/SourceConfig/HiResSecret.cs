/*
 * Plain holder pairing an HTTP header name with a secret string.
 */
namespace Dalrivex.DesignEditor.Code.Configuration.SourceConfig
{
    public class HiResSecret
    {
        public string HttpHeader;
        public string Secret;
    }
}
