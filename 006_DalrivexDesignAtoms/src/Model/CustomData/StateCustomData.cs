using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Model.CustomData
{
    /// <summary>
    /// The custom data of a state by name, for example "dataSet.json".
    /// </summary>
    public class StateCustomData : Dictionary<string, BaseStateData>
    {
        /// <summary>
        /// Stores the string under the name, replacing what was there.
        /// </summary>
        public void AddData(string name, string data)
        {
            this[name] = new StringStateData(data);
        }

        /// <summary>
        /// The string stored under the name, or null when there is none or it is not a string.
        /// </summary>
        public string GetDataString(string name)
        {
            return TryGetValue(name, out var data) ? (data as StringStateData)?.GetData() : null;
        }
    }
}
