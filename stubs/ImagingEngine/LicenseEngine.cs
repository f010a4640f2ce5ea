// Stand-in for the native imaging engine, which is not served: the engine's licence key check.
using System;

namespace ImagingFramework
{
	/// <summary>What the engine read from a licence key.</summary>
	public sealed class LicenseKeyInfo
	{
		public IntPtr Handle;
		public bool IsTrial;
		public string Edition;
		public DateTime ExpirationDate;
		public DateTime MaintenanceExpirationDate;
		public long CustomFeatures;
	}

	/// <summary>
	/// The key check of the engine. The stand-in holds no key decoder, so it accepts no key:
	/// every key is reported invalid and the licence lookup stays a refusal.
	/// </summary>
	public static class LicenseEngine
	{
		public static LicenseKeyInfo Check(string key, int productId, int version)
		{
			return null;
		}

		public static LicenseKeyInfo FromHandle(IntPtr handle)
		{
			return null;
		}
	}
}
