/*
 * Serializable snapshot of an ItemHandler's control points, tag and unique id. The constructor
 * copies them in and ApplyState writes them back.
 */
using System;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Serialization.Json;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ItemHandlerData
    {
        public ItemHandlerData() 
        {
            // Gives a new id made of a fixed prefix and a 32-digit Guid without dashes.
            ID = "vo" + Guid.NewGuid().ToString("N");
        }

        public ItemHandlerData(ItemHandler obj)
        {
            // A null handler leaves every property null, ID included.
            if (obj != null)
            {
                P = obj.ControlPoints;
                Tg = obj.Tag;
                ID = obj.UniqueId;
            }
        }

        public virtual void ApplyState(ItemHandler obj)
        {
            // ApplyState does not check obj, so it must not be null.
            obj.ControlPoints = P;
            obj.Tag = Tg;
            obj.UniqueId = ID;
        }

        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public string ID { get; set; }

        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public PointF[] P { get; set; }

        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public object Tg { get; set; }
    }
}
