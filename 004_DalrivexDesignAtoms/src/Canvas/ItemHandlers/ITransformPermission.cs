/*
 * Declares which transforms an item allows: horizontal and vertical moves, free move, rotation,
 * drag and drop, and resize grips.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface ITransformPermission
    {
        bool AllowMoveHorizontal { get; set; }
        bool AllowMoveVertical { get; set; }
        bool AllowFreeMove { get; }
        bool AllowRotate { get; set; }
        bool AllowDragAndDrop { get; set; }
        ResizeGripsPermissions ResizeGrips { get; set; }
    }
}
