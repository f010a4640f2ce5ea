/*
 * Wraps a native Adobe-resources pointer as a metadata dictionary. The constructor rejects a null
 * pointer, Clone builds a new instance from this one, and InternalMetaData casts the base's stored
 * pointer back to the Adobe type.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace Dalrivex.GraphicsMill.Codecs
{
	[DefaultMember("Item")]
	public sealed partial class AdobeResourceDictionary : MetadataDictionary, ICloneable
	{
		internal unsafe AdobeResourceDictionary(ImagingFramework.AdobeResources* pAdobeResources)
			: base((ImagingFramework.NativeMetadata*)pAdobeResources)
		{
			bool a = false;
			try
			{
				if (pAdobeResources == null)
				{
					throw new ArgumentNullException("pAdobeResources");
				}
				a = true;
			}
			finally
			{
				// The base constructor has already taken the pointer, so when the null check
				// throws, the base is disposed before the exception leaves.
				if (!a)
				{
					base.Dispose(true);
				}
			}
		}

		public object Clone()
		{
			return new AdobeResourceDictionary(this);
		}

		internal unsafe ImagingFramework.AdobeResources* InternalMetaData
		{
			get
			{
				return (ImagingFramework.AdobeResources*)this.InternalDictionary;
			}
		}
	}
}
