namespace Dalrivex.DesignAtoms.Model.Resources
{
    /// <summary>
    /// Messages of the exceptions the design core throws.
    /// </summary>
    public static class Exceptions
    {
        public static string CanNotSerializeCanvas => "Can not serialize the canvas.";

        public static string CanNotDeserializeCanvas => "Can not deserialize the canvas.";

        public static string ConNotGetDefaultColorForUnknownColorSpace => "Can not get a default color for an unknown color space.";

        public static string DpiOutOfRange => "The resolution is out of the allowed range.";
    }
}
