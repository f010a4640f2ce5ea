using System;
using System.ComponentModel;


namespace Dalrivex.GraphicsMill.Licensing
{
	
	
	/// <summary>
	/// Provides read-only information about the license.
	/// </summary>
	public sealed class LicenseInfo
	{
		private License _license;
		
		/// <summary>
		/// Initializes a new instance of the LicenseInfo class.
		/// </summary>
		/// <param name="license">License information.</param>
		[System.Security.SecurityCritical]
		public LicenseInfo(License license)
		{
			_license = license;
			// A null license is rejected here with ArgumentNullException, so the properties never
			// see a null _license.
			if ((license == null))
			{
				throw new System.ArgumentNullException("license");
			}
		}
		
		/// <summary>
		/// Indicates whether the license is a trial license.
		/// </summary>
		/// <value>
		/// True if your product license is trial (tied to expiration date),
		/// false otherwise.
		/// </value>
		public bool IsTrial
		{
			get
			{
				return this._license.IsTrial;
			}
		}
		
		/// <summary>
		/// The end of the evaluation period.
		/// </summary>
		/// <value>
		/// The evaluation expiration date.
		/// </value>
		public System.ValueType TrialExpirationDate
		{
			// The value is boxed as ValueType, so callers must unbox it to the concrete type
			// before using it.
			get
			{
				return this._license.EvaluationExpirationDate;
			}
		}
		
		/// <summary>
		/// The expiration date for the current maintenance period.
		/// </summary>
		/// <value>
		/// The maintenance expiration date.
		/// </value>
		public System.DateTime MaintenanceExpirationDate
		{
			get
			{
				return this._license.MaintenanceExpirationDate;
			}
		}
		
		/// <summary>
		/// Returns where the license was obtained from.
		/// </summary>
		/// <value>
		/// The source of the license.
		/// </value>
		public LicenseKeySource LicenseKeySource
		{
			get
			{
				return this._license.LicenseKeySource;
			}
		}
	}
	
	
	/// <summary>
	/// Provides the instance of the license information for this product.
	/// </summary>
	public sealed class LicenseInfoProvider
	{
		/// <summary>
		/// The private constructor blocks instances, so access goes only through the static
		/// property.
		/// </summary>
		private LicenseInfoProvider()
		{
		}
		
		/// <summary>
		/// Returns the instance of the license information object.
		/// </summary>
		/// <value>
		/// The instance of the license information object.
		/// </value>
		public static Dalrivex.GraphicsMill.Licensing.LicenseInfo LicenseInfo
		{
			// Each read builds a new provider and a new LicenseInfo, and nothing is cached, so
			// repeated reads repeat the license lookup.
			get
			{
				Dalrivex.GraphicsMill.Licensing.LicenseProvider licenseProvider;
				licenseProvider = new LicenseProvider();
				License license;
				// allowExceptions is false, so a failed lookup returns null instead of throwing. A
				// null result, or a license not of this License type (the "as" cast), then fails
				// in the constructor.
				license = (licenseProvider.GetLicense(new System.ComponentModel.LicenseContext(), typeof(Bitmap), null, false) as License);
				return new Dalrivex.GraphicsMill.Licensing.LicenseInfo(license);
			}
		}
	}
}
namespace ImagingFramework
{
	/// <summary>
	/// Size pads the struct to 6 bytes although the field takes 2, so changing Size changes the
	/// layout.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 6)]
	internal struct DateTime
	{
		
		private System.Int16 value;
	}
	
	/// <summary>
	/// Size pads the struct to 40 bytes beyond the 8-byte field.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
	internal struct LicenseKey
	{
		
		private System.Int64 value;
	}
}
