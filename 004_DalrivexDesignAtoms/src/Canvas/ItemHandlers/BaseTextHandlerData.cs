/*
 * Captures a text handler's state so it can be restored later: the shape state plus the handler's
 * current text image. The image is read from a handler when this is built, and ApplyState writes
 * it back.
 */
using System.Xml.Serialization;
using System.Web;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class BaseTextHandlerData : ShapeHandlerData
    {
        public BaseTextHandlerData() { }

        public BaseTextHandlerData(BaseTextItemHandler obj) : base(obj)
        {
            CurrentTextImage = obj.CurrentTextImage;
        }

        public override void ApplyState(ItemHandler obj)
        {
            base.ApplyState(obj);
            ((BaseTextItemHandler)obj).CurrentTextImage = CurrentTextImage;
        }

        public BaseTextItemHandler.TextImageData CurrentTextImage { get; set; }
    }
}
