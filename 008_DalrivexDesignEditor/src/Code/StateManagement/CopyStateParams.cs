/*
 * Request parameters for copying a state: whether an existing target may be overwritten, and the
 * source user and state ids.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement {

    public class DtoCopyStateParams {

        public bool Overwrite { get; set; }

        public CopyFromStruct CopyFrom { get; set; }
    }

    public struct CopyFromStruct {
        public string UserId;
        public string StateId;
        public CopyFromStruct(string userId, string stateId) {
            UserId = userId;
            StateId = stateId;
        }
    }
}
