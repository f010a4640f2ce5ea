using System.Security;
using System.Security.Permissions;
using System.Resources;
using System.Security.Cryptography;


namespace Dalrivex.GraphicsMill.Licensing
{
	/// <summary>
	/// Represents the license key status.
	/// </summary>
	public enum LicenseKeyStatus : int
	{
		/// <summary>
		/// Represents an invalid key. 
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// Represents a trial key.
		/// </summary>
		Trial = 1,
		/// <summary>
		/// Represents a purchased key.
		/// </summary>
		Purchased = 2,
	}
}
