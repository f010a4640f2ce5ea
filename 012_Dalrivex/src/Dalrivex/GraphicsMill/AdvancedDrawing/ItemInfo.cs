using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents a pair: a variable name and a variable's value.
    /// </summary>
    public class ItemInfo
    {
        /// <summary>
        /// Never assigned in the shown code, so Name returns null unless something else sets this
        /// field.
        /// </summary>
        string _name;

        /// <summary>
        /// Gets a name of the variable.
        /// </summary>
        public string Name { get { return _name; } }

    }
}
