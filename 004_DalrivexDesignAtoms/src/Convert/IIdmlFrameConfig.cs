namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Settings of an IDML spread item: the common frame settings, with nothing IDML-only.
    /// </summary>
    public interface IIdmlFrameConfig : IFrameConfig
    {
    }
}
