using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model.CustomData
{
    /// <summary>
    /// The names and types of a state's custom data, written beside the data so that it can be
    /// read back.
    /// </summary>
    public class StateCustomDataIndex : List<StateCustomDataIndex.Entry>
    {
        public class Entry
        {
            public string Name { get; set; }

            public string Type { get; set; }
        }

        public static StateCustomDataIndex Build(StateCustomData customData)
        {
            var index = new StateCustomDataIndex();
            index.AddRange(customData.Select(item => new Entry { Name = item.Key, Type = item.Value?.GetDataType() }));
            return index;
        }
    }
}
