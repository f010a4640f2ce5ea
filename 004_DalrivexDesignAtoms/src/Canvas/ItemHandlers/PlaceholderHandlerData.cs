/*
 * Turns a placeholder handler into a flat record of string data, type names and a flag, and
 * rebuilds the handler's content and frames from that record. The copying constructor reads the
 * content and the top and bottom frame lists. ApplyState does the reverse. It resolves each stored
 * type name inside the ItemHandler namespace, creates an instance of that type and sets its Data.
 */
using System;
using System.Linq;
using Dalrivex.DesignAtoms.Serialization.Json;

#pragma warning disable 1591

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
	public class PlaceholderHandlerData : ShapeHandlerData
	{
		public PlaceholderHandlerData()
			: base()
		{
		}

		public PlaceholderHandlerData(PlaceholderItemHandler obj)
			: base(obj)
		{
			// The content's data and its type name are both null when the handler has empty
			// content, so they always travel as a pair.
			this.CD = (!obj.IsEmptyContent == true ? obj.Content.Data : null);
			this.CT = (!obj.IsEmptyContent == true ? obj.Content.GetType().Name : null);
			this.SMC = obj.ShowMaskedContent;
			this.TFCD = (obj.TopFrames != null == true ? obj.TopFrames.Select(x => x.Data).ToArray() : null);
			this.BFCD = (obj.BottomFrames != null == true ? obj.BottomFrames.Select(x => x.Data).ToArray() : null);
			this.TFCT = (obj.TopFrames != null == true ? obj.TopFrames.Select(x => x.GetType().Name).ToArray() : null);
			this.BFCT = (obj.BottomFrames != null == true ? obj.BottomFrames.Select(x => x.GetType().Name).ToArray() : null);
		}

		public override void ApplyState(ItemHandler obj)
		{
			base.ApplyState(obj);
			var concreteObj = (PlaceholderItemHandler)obj;

			concreteObj.ShowMaskedContent = this.SMC;

			// Type.GetType returns null for a name it cannot resolve, so an unknown or null type
			// name leaves the existing Content unchanged rather than clearing it.
			Type type = (this.CT != null == true ? Type.GetType(typeof(ItemHandler).Namespace + "." + this.CT) : null);
			if (type != null)
			{
				ContentItemHandler itemInstance = (ContentItemHandler)Activator.CreateInstance(type);
				itemInstance.Data = this.CD;
				concreteObj.Content = itemInstance;
			}

			// When TFCD is null, TopFrames keeps its previous value. Otherwise the list is
			// replaced, with TFCT read by the same index as TFCD, so TFCT needs at least as many
			// entries as TFCD.
			if (this.TFCD != null)
			{
				concreteObj.TopFrames = new System.Collections.Generic.List<ContentItemHandler>();
				for (int i = 0; i < this.TFCD.Length; i++)
				{
					Type frameType = (this.TFCT[i] != null == true ? Type.GetType(typeof(ItemHandler).Namespace + "." + this.TFCT[i]) : null);
					// A frame whose type name does not resolve is dropped, so the rebuilt list can
					// be shorter than TFCD.
					if (frameType != null)
					{
						ContentItemHandler itemInstance = (ContentItemHandler)Activator.CreateInstance(frameType);
						itemInstance.Data = this.TFCD[i];
						concreteObj.TopFrames.Add(itemInstance);
					}
				}
			}

			// BFCD and BFCT follow the same index pairing, replacement and dropping rules as the
			// top frames.
			if (this.BFCD != null)
			{
				concreteObj.BottomFrames = new System.Collections.Generic.List<ContentItemHandler>();
				for (int i = 0; i < this.BFCD.Length; i++)
				{
					Type frameType = (this.BFCT[i] != null == true ? Type.GetType(typeof(ItemHandler).Namespace + "." + this.BFCT[i]) : null);
					if (frameType != null)
					{
						ContentItemHandler itemInstance = (ContentItemHandler)Activator.CreateInstance(frameType);
						itemInstance.Data = this.BFCD[i];
						concreteObj.BottomFrames.Add(itemInstance);
					}
				}
			}
		}

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string CD { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string CT { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public bool SMC { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string[] TFCD { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string[] TFCT { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string[] BFCD { get; set; }

		[CcCamelCaseNamesContractResolver.CamelCaseIgnore]
		public string[] BFCT { get; set; }
	}
}
