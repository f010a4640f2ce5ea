using System.ComponentModel.Design;
using System.Web.UI;

using Dalrivex.ImageUploaderFlash.Design;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// <para>Represents a label for client events.</para>
    /// </summary>
    public class ClientEvent : BaseClientEvent<ClientEventNames>
    {
        /// <summary>
        /// Constructs an instance of the ClientEvents class.
        /// </summary>
        public ClientEvent()
        {
        }

        /// <summary>
        /// Constructs an instance of the ClientEvents class with specifed event name ans handler name.
        /// </summary>
        public ClientEvent(ClientEventNames eventName, string handlerName) : base(eventName, handlerName) { }
    }
}
