/*
 * Supplies the lookup settings that the generic license provider base works with: a registry key
 * path and value name, a license file name and the name of the licensed type. CreateLicense wraps
 * a found key and its source in a GraphicsMillLicense.
 */
using System.Runtime;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace Dalrivex.GraphicsMill.Licensing
{
	internal class GraphicsMillLicenseProvider : LicenseProviderAbstract
	{
		protected override LicenseAbstract CreateLicense(LicenseKey license)
		{
			LicenseAbstract license2;

			license2 = new GraphicsMillLicense(license.key, license.source);
			return license2;
		}

		protected override string GetRegistryKey()
		{
			string text;

			text = "Software\\Dalrivex\\Graphics Mill for .NET\\5.0";
			return text;
		}

		protected override string GetRegistryValueName()
		{
			string text;

			text = "License Key";
			return text;
		}

		protected override string GetLicensedTypeName()
		{
			string text;

			text = "Dalrivex.GraphicsMill.Bitmap";
			return text;
		}

		protected override string GetLicenseFileName()
		{
			string text;

			text = "Dalrivex.GraphicsMill.lic";
			return text;
		}
	}
}
