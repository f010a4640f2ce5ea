/*
 * Supplies the template config shortcuts either as a string or as bytes.
 */
namespace Dalrivex.DesignAtoms.Configuration
{
    public interface ITemplateConfigShortcutsService
    {
        string Get();

        byte[] GetBytes();
    }
}
