namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    using Dalrivex.DesignAtoms.Model.Color;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Maps model colors to and from JObject; CanDeserializeColor lets a caller test a JObject
    /// before calling DeserializeColor.
    /// </summary>
    public interface IColorSerializer
    {
        JObject SerializeColor(Color color);

        Color DeserializeColor(JObject color);

        bool CanDeserializeColor(JObject color);
    }
}
