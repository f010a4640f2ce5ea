/*
 * Enumerates JavaScript value kinds, numbered from zero to five.
 */
namespace Dalrivex.ImageUploaderFlash
{
    internal enum ClientMethodTypes
    {
        JsString = 0,
        JsNumber = 1,
        JsBool = 2,
        JsFunction = 3,
        JsArray = 4,
        JsObject = 5
    }
}
