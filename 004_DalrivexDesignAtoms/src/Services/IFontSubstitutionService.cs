namespace Dalrivex.DesignAtoms.Services
{
    using System.Collections.Generic;

    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;

    /// <summary>
    /// Replaces unavailable fonts and returns the names of the fonts that were replaced.
    /// </summary>
    public interface IFontSubstitutionService
    {
        /// <summary>
        /// Works across every surface of the product.
        /// </summary>
        ICollection<string> SubstituteFonts(Product product);

        /// <summary>
        /// Works on one surface.
        /// </summary>
        ICollection<string> SubstituteFonts(Surface surface);

        /// <summary>
        /// Works on one text item.
        /// </summary>
        ICollection<string> SubstituteFonts(BaseTextItem textItem);

        /// <summary>
        /// Recurses into the items of the group.
        /// </summary>
        ICollection<string> SubstituteFonts(GroupItem groupItem);

        /// <summary>
        /// True if every font of the text item is available, so no substitution is needed.
        /// </summary>
        bool AllFontsAvailable(BaseTextItem textItem);

        /// <summary>
        /// Validates if substitution font is available in the system.
        /// Throws exception if font was not found.
        /// </summary>
        void ValidateSubstitutionFontPostScriptName();
    }
}
