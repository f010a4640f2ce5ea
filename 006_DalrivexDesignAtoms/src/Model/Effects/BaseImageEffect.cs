namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Base of the image effects an image can be rendered with. Effects are serialized with their
    /// class name under "__type" (see Serialization.Json.EffectConverter).
    /// </summary>
    public abstract class BaseImageEffect
    {
    }
}
