/*
 * Extends the state id and modification date from StateInfo with a surface count and a tag object
 * of any type, both set by the constructor.
 */
using Dalrivex.DesignEditor.Code.StateManagement.Model;

namespace Dalrivex.DesignEditor.Code.StateManagement.Model {
    public class ExtendedStateInfo : StateInfo {
        public int SurfaceCount;
        public object Tag;

        public ExtendedStateInfo(string stateId, string dateModified, int surfaceCount, object tag)
            : base(stateId, dateModified) {
            this.SurfaceCount = surfaceCount;
            this.Tag = tag;
        }
    }
}
