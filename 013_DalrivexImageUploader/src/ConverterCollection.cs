using System;
using System.Collections.ObjectModel;
using System.Web.UI;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// The internal constructor means only the owning control creates the list. Callers add to it.
	/// </summary>
	public class ConverterCollection : Collection<Converter>
	{
		internal ConverterCollection() { }
	}
}
