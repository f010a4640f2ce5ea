/*
 * Holds a state's id and its modification date, both kept as plain strings exactly as passed to
 * the constructor.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.StateManagement.Model {
    public class StateInfo {
        public string StateId;
        public string DateModified;

        public StateInfo(string stateId, string dateModified) {
            this.StateId = stateId;
            this.DateModified = dateModified;
        }     
    }
}
