/*
 * Creates a frame config handler; the shortcuts and the template config are optional and default
 * to null.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    public interface IFrameConfigHandlerFactory
    {
        IFrameConfigHandler Create(
            TemplateConfigShortcuts templateConfigShortcuts = null,
            TemplateConfig templateConfig = null);
    }
}
