/*
 * Six kinds named after JavaScript value types; JsString comes first and so is zero.
 */
namespace Dalrivex.ImageUploader
{
    internal enum ClientMethodTypes
    {
        JsString,

        JsNumber,

        JsBool,

        JsFunction,

        JsArray,

        JsObject
    }
}
