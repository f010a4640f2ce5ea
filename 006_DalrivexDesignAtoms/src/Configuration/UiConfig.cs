using System.Diagnostics.CodeAnalysis;

namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Declares no members; the attribute silences naming warnings for the class.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class UiConfig
    {
    }
}
