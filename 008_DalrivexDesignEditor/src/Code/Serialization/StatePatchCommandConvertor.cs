using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignEditor.Code.StateManagement;

namespace Dalrivex.DesignEditor.Code.Serialization
{
    /// <summary>
    /// Reads a state patch command as the command class its "type" field names (the Type every
    /// command reports), so a CompositeStatePatchCommand's Commands can mix kinds.
    /// </summary>
    public class StatePatchCommandConvertor : BaseTypeConverter<IStatePatchCommand>
    {
        public StatePatchCommandConvertor() : base("type")
        {
        }
    }
}
