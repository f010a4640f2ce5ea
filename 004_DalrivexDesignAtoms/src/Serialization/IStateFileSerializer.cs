/*
 * Writes a State to a stream and reads one back, with an optional resource storage for files the
 * state refers to.
 */
namespace Dalrivex.DesignAtoms.Serialization
{
    using System.IO;

    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Storage;

    public interface IStateFileSerializer
    {
        /// <summary>
        /// The URL conversion flag and the resource storage are both optional and default to off
        /// and null.
        /// </summary>
        void Serialize(State state, Stream outStream, ISerializableStorage resourceStorage = null, bool convertUrlSourcesToStorage = false);

        State Deserialize(Stream stateStream, ISerializableStorage resourceStorage = null, bool optimizedState = false);
    }
}
