/*
 * An ApplicationException for barcode failures that also keeps the item name next to the message
 * and inner cause.
 */
using System;
using System.Net.Http;

namespace Dalrivex.DesignAtoms.Exceptions
{
	public class BarcodeGenerationException : ApplicationException
	{
		public string ItemName;

		public BarcodeGenerationException()
		{
		}

		public BarcodeGenerationException(string message, string itemName, Exception innerException) : base(message, innerException)
		{
			ItemName = itemName;
		}
	}
}
