/*
 * Captures and restores a curved text handler's state: besides the base text data, it copies
 * FirstUpdateIsComplete from the handler and writes it back in ApplyState.
 */
namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class CurvedTextHandlerData : BaseTextHandlerData
    {
        public CurvedTextHandlerData() { }

        public CurvedTextHandlerData(CurvedTextItemHandler obj) : base(obj)
        {
            FirstUpdateIsComplete = obj.FirstUpdateIsComplete;
        }

        /// <summary>
        /// The cast means only a CurvedTextItemHandler can be passed; any other handler type
        /// throws.
        /// </summary>
        public override void ApplyState(ItemHandler obj)
        {
            base.ApplyState(obj);
            ((CurvedTextItemHandler) obj).FirstUpdateIsComplete = FirstUpdateIsComplete;
        }

        public bool FirstUpdateIsComplete { get; set; }
    }
}
