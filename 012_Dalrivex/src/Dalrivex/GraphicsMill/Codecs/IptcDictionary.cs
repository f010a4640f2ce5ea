/*
 * Presents native IPTC storage as a metadata dictionary with named long keys for common fields.
 * Both Add overloads store the entry through the base first. Then, if a string was added and no
 * CodedCharacterSet entry exists, they add that key with a fixed marker string, so adding strings
 * through Add also records it.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace Dalrivex.GraphicsMill.Codecs
{
	[DefaultMember("Item")]
	public sealed partial class IptcDictionary : MetadataDictionary, ICloneable
	{
		public const long Byline = 592L;

		public const long BylineTitle = 597L;

		public const long Credit = 622L;

		public const long Source = 627L;

		public const long ObjectName = 517L;

		public const long DateCreated = 567L;

		public const long City = 602L;

		public const long State = 607L;

		public const long Country = 613L;

		public const long OriginalTransmissionReference = 615L;

		public const long CopyrightNotice = 628L;

		public const long Caption = 632L;

		public const long Writer = 634L;

		public const long Headline = 617L;

		public const long SpecialInstructions = 552L;

		public const long Category = 527L;

		public const long SupplementaryCategory = 532L;

		public const long Keyword = 537L;

		public const long Urgency = 522L;

		public const long Sublocation = 604L;

		public const long CountryCode = 612L;

		public const long CodedCharacterSet = 346L;

		internal unsafe IptcDictionary(ImagingFramework.IptcDataStorage* iptc)
			: base((ImagingFramework.NativeMetadata*)iptc)
		{
			bool a = false;
			try
			{
				if (iptc == null)
				{
					throw new ArgumentNullException("iptc");
				}
				a = true;
			}
			finally
			{
				if (!a)
				{
					base.Dispose(true);
				}
			}
		}

		public object Clone()
		{
			return new IptcDictionary(this);
		}

		public sealed override void Add(object key, object[] values)
		{
			base.Add(key, values);
			// Because this check runs after base.Add, a call that itself adds CodedCharacterSet
			// returns here and adds no second marker.
			if (this.Contains(CodedCharacterSet))
			{
				return;
			}
			// Only the first string found matters. An empty array, or one without strings, adds no
			// marker.
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] is string)
				{
					this.Add(CodedCharacterSet, "\u001b%G");
					return;
				}
			}
		}

		public sealed override void Add(object key, object value)
		{
			base.Add(key, value);
			if (value is string && !this.Contains(CodedCharacterSet))
			{
				// This re-enters the single-value Add. There, Contains now finds the key, so the
				// recursion stops after one level.
				this.Add(CodedCharacterSet, "\u001b%G");
			}
		}

		internal unsafe ImagingFramework.IptcDataStorage* InternalMetaData
		{
			get
			{
				return (ImagingFramework.IptcDataStorage*)this.InternalDictionary;
			}
		}
	}
}
