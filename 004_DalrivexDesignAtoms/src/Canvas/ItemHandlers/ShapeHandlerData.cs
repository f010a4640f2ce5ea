/*
 * Holds saved handler state for shape item handlers. Both capturing the state from a handler and
 * applying it back are left to the base ItemHandlerData.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ShapeHandlerData : ItemHandlerData
    {
        public ShapeHandlerData()
        {
        }

        public ShapeHandlerData(ShapeItemHandler obj)
            : base(obj)
        {
        }

        public override void ApplyState(ItemHandler obj)
        {
            base.ApplyState(obj);
            var item = (ShapeItemHandler)obj;
        }
    }
}
