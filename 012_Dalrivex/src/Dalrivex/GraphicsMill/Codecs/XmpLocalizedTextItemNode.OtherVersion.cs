/*
 * Holds one localized XMP text value. Value reads and writes the stored string between Lock and
 * Unlock, and ToString returns that same value. As a leaf it reports no namespace, zero children,
 * a null enumerator and a null sync root, and CopyTo copies nothing.
 */
using System;
using System.Collections;
using System.Security;
using Microsoft.Win32;
using Microsoft.VisualC;


namespace Dalrivex.GraphicsMill.Codecs
{	
	public sealed partial class XmpLocalizedTextItemNode: XmpNode, IEnumerable
	{
		public string Value
		{
			get
			{
				string ret = null;
				this.Lock();
				try
				{
					ret = this._Value;
				}
				finally
				{
					this.Unlock();
				}
				return ret;
			}
			set
			{
				this.Lock();
				try
				{
					this._Value = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		
		public sealed override XmpNamespace Namespace
		{
			get
			{
				XmpNamespace ret = null;
				return ret;
			}
		}

		public sealed override Int32 Count
		{
			get
			{
				Int32 ret = 0;
				return ret;
			}
		}

		public sealed override Boolean IsSynchronized
		{
			get
			{
				Boolean ret = true;
				return ret;
			}
		}

		public sealed override Object SyncRoot
		{
			get
			{
				Object ret = null;
				return ret;
			}
		}

		public sealed override void CopyTo(Array array, Int32 index)
		{
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			IEnumerator ret = null;
			return ret;
		}

		/// <summary>
		/// Goes through Value and so takes the lock as well; a null stored value yields null.
		/// </summary>
		public sealed override string ToString()
		{
			string ret = this.Value;
			return ret;
		}

		/// <summary>
		/// Unlocked accessor that Value wraps; it only reads and writes m_pValue.
		/// </summary>
		internal string _Value
		{
			get
			{
				string ret = this.m_pValue;
				return ret;
			}
			set
			{
				this.m_pValue = value;
			}
		}
	}
}
