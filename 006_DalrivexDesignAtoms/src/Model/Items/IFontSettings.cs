using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Font of a text item or of a run of its text.
    /// </summary>
    public interface IFontSettings
    {
        IList<OpenTypeFeature> OpenTypeFeatures { get; }

        string PostScriptName { get; set; }

        float Size { get; set; }

        bool FauxBold { get; set; }

        bool FauxItalic { get; set; }

        bool AllCaps { get; set; }

        IEnumerable<byte> GetBytes();
    }
}
