/*
 * Settable flags for content editing and for the select, handle and done buttons.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IPlaceholderPermission
    {
        bool AllowEditContent { get; set; }
        bool ShowSelectButton { get; set; }
        bool ShowHandleButton { get; set; }
        bool ShowDoneButton { get; set; }
    }
}
