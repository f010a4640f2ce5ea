/*
 * Stores theme entries by key and offers typed lookups that return null instead of throwing, and
 * is serialized through ProductThemeConfigConverter.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Configuration
{
	[JsonConverter(typeof(ProductThemeConfigConverter))]
	public class ProductThemeConfig : Dictionary<string, object>
	{
		public override int GetHashCode()
		{
			unchecked
			{
				const int magic = 397;
				var result = 47;
				foreach (var pair in this)
				{
					// Pairs are folded in enumeration order: for one pair the result is
					// (((47*397)^h(key))*397)^h(value).
					result = (result * magic) ^ pair.Key.GetHashCode();
					result = (result * magic) ^ pair.Value.GetHashCode();
				}
				
				return result;
			}
		}
		
		public string GetColor(string key)
		{
			// Null when the key is null or missing, or when it maps to a non-string value such as
			// ItemData.
			return key != null && ContainsKey(key) && this[key] is string ? ((string) this[key]) : null; 
		}
		
		public ItemData GetItemData(string key)
		{
			return key != null && ContainsKey(key) && this[key] is ItemData ? ((ItemData) this[key]) : null; 
		}
	}
}
