/*
 * Recognises placeholder names and reads frame configs from PSD frames or IDML spread items.
 */
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Idml;

namespace Dalrivex.DesignAtoms.Convert
{
    public interface IFrameConfigHandler
    {
        bool IsDesignPlaceholder(string name);
        IPsdFrameConfig GetConfig(Frame frame);
        IIdmlFrameConfig GetConfig(SpreadItem idmlItem);
    }
}
