/*
 * Enumerations for UI configuration options. Those marked with StringEnumConverter are written and
 * read by Json.NET as member names such as "Advanced" rather than as numbers. NumberingFormatType,
 * SafetyLineMode and TextEditorMode carry no attribute, so they follow whatever serializer
 * settings are in use, which by default means integers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FontListMode
    {
        Simple,
        Advanced,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum GroupsMode
    {
        Base,
        Smart,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Mode
    {
        Simple,
        Advanced,
        SimpleOnly,
    }

    public enum NumberingFormatType
    {
        None,
        Number,
        LowerLetter,
        UpperLetter,
        LowerRoman,
        UpperRoman,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum RotationAlgorithm
    {
        Cpd,
        Workspace,
    }

    public enum SafetyLineMode
    {
        InsideAll,
        PartiallyInsideAny,
        InsideAny,
    }

    public enum TextEditorMode
    {
        Default,
        Html,
        None,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum UploaderType
    {
        Gallery,
        Underlay,
    }
}
