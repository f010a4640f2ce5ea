/*
 * Combines transform and placeholder permissions with settable delete, print, show and
 * toolbar-button flags. It is cloneable and declares an Equals overload typed to IPermission.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IPermission : ITransformPermission, IPlaceholderPermission, System.ICloneable
    {
        bool AllowDelete { get; set; }
        bool NoPrint { get; set; }
        bool NoShow { get; set; }
        bool ShowDeleteToolbarButton { get; set; }
        bool ShowEditToolbarButton { get; set; }
        bool ShowSelectToolbarButton { get; set; }
        bool ShowHandleToolbarButton { get; set; }
        bool Equals(IPermission other);
    }
}
