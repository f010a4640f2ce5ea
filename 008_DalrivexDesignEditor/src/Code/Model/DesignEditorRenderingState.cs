using Dalrivex.DesignAtoms.Rendering;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// The notification state a hi-res rendering of a stored state carries to the rendering notifier.
    /// </summary>
    public class DesignEditorRenderingState : DesignAtomsRenderingState
    {
        public DesignEditorRenderingState(string stateId, bool isVdp, int? projectId)
        {
            StateId = stateId;
            IsVdp = isVdp;
            ProjectId = projectId;
        }

        public string StateId { get; }

        public bool IsVdp { get; }

        public int? ProjectId { get; }
    }
}
