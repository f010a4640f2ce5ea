using System.Collections.ObjectModel;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a collection of client events.</para>
    /// </summary>
    public class ClientEventCollection : Collection<ClientEvent>
    {
        /// <summary>
        /// The internal constructor means only the owning control creates this collection.
        /// </summary>
        internal ClientEventCollection() { }
    }
}
