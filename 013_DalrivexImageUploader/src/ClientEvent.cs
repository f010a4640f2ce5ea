using System.Web.UI;
using Dalrivex.ImageUploader.Design;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Binds the generic client event to this control's event-name enum. The parameterless
	/// constructor lets markup create it.
	/// </summary>
	public class ClientEvent : BaseClientEvent<ClientEventNames>
	{
		public ClientEvent() { }

		public ClientEvent(ClientEventNames eventName, string handlerName)
			: base(eventName, handlerName)
		{ }
	}
}
