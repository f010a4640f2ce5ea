using System.Collections.ObjectModel;
using System.Web.UI;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// Created only by the owning control. Handlers are added by callers.
	/// </summary>
	public class ClientEventCollection : Collection<ClientEvent>
	{
		internal ClientEventCollection() { }
	}
}
