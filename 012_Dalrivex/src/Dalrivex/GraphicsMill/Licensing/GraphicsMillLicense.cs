/*
 * A license that hands its key and key source, together with two fixed numeric arguments, to the
 * time-bomb base class. Clone builds its copy through a private constructor that reuses the base
 * class's native license key pointer rather than creating a new one.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Reflection.Emit;

namespace Dalrivex.GraphicsMill.Licensing
{
	internal class GraphicsMillLicense : TimeBombLicenseAbstract
	{
		// Public: Constructor

		public GraphicsMillLicense(string key, LicenseKeySource keySource) : base(key, keySource, 0x2f, 5)
		{
		}

		// Private: Constructor

		private GraphicsMillLicense(string key, LicenseKeySource keySource, IntPtr licenseKey) : base(key, keySource, licenseKey)
		{
		}

		// Public: Methods

		public override object Clone()
		{
			object obj;
			IntPtr iptr;

			iptr = base.InternalLicenseKey;
			obj = new GraphicsMillLicense(base.LicenseKey, this.LicenseKeySource, iptr);
			return obj;
		}
	}
}
