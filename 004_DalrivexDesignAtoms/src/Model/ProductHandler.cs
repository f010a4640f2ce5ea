/*
 * Gathers bounds and fonts from a product's surfaces, caches surfaces in the process-wide memory
 * cache, and fills items with theme, variable-data and placeholder values. A cache id is an MD5
 * hash of the surface's identity, proof settings, fonts, item ids and print-area geometry, so
 * CacheSurfaces and GetCachedSurface reach the same entry only while those inputs stay unchanged.
 * ApplyProductData validates and applies item data by item name, first to root items and then per
 * named surface, then fills text placeholders and re-lays out every surface last. The static
 * helpers rewrite text items in place: in-string placeholders rebuild Text from OriginalText, and
 * interpolation placeholders replace {{name}} markers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NLog;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.ExtensionMethods;

using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.GraphicsMill.AdvancedDrawing;


namespace Dalrivex.DesignAtoms.Model
{
	public class ProductHandler : IProductHandler
	{
		#region enums and structs
		#endregion //enums and structs

		#region consts
		#endregion //consts

		#region events
		#endregion //events

		#region private members
		private readonly IMergeUtil _mergeUtil;
		private readonly Dalrivex.DesignAtoms.Canvas.ItemHandlers.IItemHandlerFactory _itemHandlerFactory;
		private readonly Dalrivex.DesignAtoms.Validators.IItemsDataValidator _itemsDataValidator;
		private readonly ISurfaceHandler _surfaceHandler;
		private readonly IMd5Util _md5Util;
		private readonly IFontService _fontService;
		/// <summary>
		/// Delegate that builds a fresh handler from one ItemData value; ApplyItemsDataToItems
		/// calls it once per matched item.
		/// </summary>
		private readonly DesignAtoms.ItemDataHandler.Factory _itemDataHandlerFactory;
		#endregion //private members

		#region protected members
		#endregion //protected members

		#region .ctor
		public ProductHandler(IMergeUtil mergeUtil, Dalrivex.DesignAtoms.Canvas.ItemHandlers.IItemHandlerFactory itemHandlerFactory, Dalrivex.DesignAtoms.Validators.IItemsDataValidator itemsDataValidator, IMd5Util md5Util, ISurfaceHandler surfaceHandler, IFontService fontService, DesignAtoms.ItemDataHandler.Factory itemDataHandlerFactory)
		{
			_mergeUtil = mergeUtil;
			_itemHandlerFactory = itemHandlerFactory;
			_itemsDataValidator = itemsDataValidator;
			_md5Util = md5Util;
			_surfaceHandler = surfaceHandler;
			_fontService = fontService;
		    _itemDataHandlerFactory = itemDataHandlerFactory;
		}

		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
		#endregion //.ctor

		#region public properties
		#endregion //public properties

		#region public methods
	    /// <summary>
	    /// Returns one rectangle per surface, in surface order, as computed by the surface handler;
	    /// a product with no surfaces gives an empty list.
	    /// </summary>
	    public IEnumerable<RectangleF> GetBoundsData(Product product)
	    {
	        var boundsData = new List<RectangleF>();
	        foreach (var surface in product.Surfaces)
	        {
	            var surfaceBoundsData = _surfaceHandler.GetBoundsData(surface);
	            boundsData.Add(surfaceBoundsData);
	        }

	        return boundsData;
	    }

		/// <summary>
		/// Stores each surface object under its computed cache id with a default policy, which sets
		/// no expiration. Surfaces whose product or own Id is null get no id and are skipped rather
		/// than cached.
		/// </summary>
		public void CacheSurfaces(Product product, RenderingConfig renderingConfig)
		{
			if (product == null) throw new ArgumentNullException("product");

			foreach (var surface in product.Surfaces)
			{
                // The proof-image settings chosen for this surface feed the id, so the same
                // surface under different proof settings gets a separate entry.
                var proofRendering = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage;
			    var surfaceCacheId = GetInitialSurfaceCacheId(surface, proofRendering);
                if (surfaceCacheId == null)
					continue;

				MemoryCache.Default.Set(surfaceCacheId, surface, new CacheItemPolicy());
			}
		}

		/// <summary>
		/// Recomputes the id from the surface's current state rather than remembering it from
		/// CacheSurfaces. It therefore returns the cached object only while that state still hashes
		/// the same, and returns null on a miss or when no id can be built.
		/// </summary>
		public Surface GetCachedSurface(Product product, RenderingConfig renderingConfig, int surfaceIndex)
		{
			if (product == null) throw new ArgumentNullException("product");
			// Valid indexes are 0 to Count - 1; with three surfaces, index 3 throws here.
			if (surfaceIndex < 0 || surfaceIndex > product.Surfaces.Count - 1) throw new ArgumentOutOfRangeException("surfaceIndex");

			var surface = product.Surfaces[surfaceIndex];
            var proofRendering = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage;
            var surfaceCacheId = GetInitialSurfaceCacheId(surface, proofRendering);
            if (surfaceCacheId == null)
				return null;

			// The as-cast returns null both when the key is absent and when the stored value is
			// not a Surface.
			var cachedSurface = MemoryCache.Default.Get(surfaceCacheId);
			return cachedSurface as Surface;
		}

		/// <summary>
		/// Builds the cache key by appending bytes from every input that affects the proof image,
		/// then hashing them. Equal inputs give equal ids, and a change to any collected part gives
		/// a different id.
		/// </summary>
		public string GetInitialSurfaceCacheId(Surface surface, RenderingConfig.ProofImageRendering proofRendering)
		{
            // Without a product Id and a surface Id there is no stable identity to key on, so
            // callers treat null as not cacheable.
            if (surface.ParentProduct?.Id == null || surface.Id == null)
                return null;

		    Func<string, byte[]> s2b = s => Encoding.UTF8.GetBytes(s);

            var cacheBytes = new List<byte>();
            cacheBytes.AddRange(s2b(surface.ParentProduct.Id));
            cacheBytes.AddRange(s2b(surface.Id));

            // The enum values are cast to int and added as raw bytes, so a different file format
            // or flip mode yields a different key. Value assumes both settings are set.
            cacheBytes.AddRange(BitConverter.GetBytes((int) proofRendering.FileFormat.Value));
            cacheBytes.AddRange(BitConverter.GetBytes((int) proofRendering.FlipMode.Value));

            // The watermark contributes its own byte form only when configured; with no watermark
            // nothing is added for it.
            if (surface.ParentProduct.WatermarkConfig != null)
			    cacheBytes.AddRange(surface.ParentProduct.WatermarkConfig.GetBytes(_md5Util)); 
			
            // GetSurfaceFonts returns names distinct and sorted, so the same fonts give the same
            // bytes whatever order the items are in.
            cacheBytes.AddRange(s2b(string.Join("", GetSurfaceFonts(surface))));

		    // Ids of every item, including children of groups and placeholders, are added, so
		    // adding or removing any nested item changes the key.
		    foreach (var item in surface.GetAllItems(new GetAllItemsOptions() { IncludeGroupItemChildren = true, IncludePlaceholderItemChildren = true }))
                cacheBytes.AddRange(s2b(item.Id));

			foreach (var printArea in surface.PrintAreas)
			{
                // When cropping to the bleed line, the slug margin is included, but only if it is
                // non-empty.
                if (!Margin.IsEmpty(printArea.Slug) && string.Equals(proofRendering.CropSafetyLineName, PrintArea.BleedSafetyLineName, StringComparison.CurrentCultureIgnoreCase))
				{
					cacheBytes.AddRange(printArea.Slug.GetBytes());
				}

				// When cropping to the trim line and the slug is non-empty, both the bleed and
				// slug margins are included.
				if (!Margin.IsEmpty(printArea.Slug) && string.Equals(proofRendering.CropSafetyLineName, PrintArea.TrimSafetyLineName, StringComparison.CurrentCultureIgnoreCase))
				{
					cacheBytes.AddRange(printArea.Bleed.GetBytes());
					cacheBytes.AddRange(printArea.Slug.GetBytes());
				}

				foreach (var printAreaSafetyLine in printArea.SafetyLines)
				{
                    // The safety line used for cropping adds only its margin. Other lines add
                    // margin, both colors, step and width, and only when safety lines are enabled,
                    // since those values then show in the image.
                    if (!string.IsNullOrEmpty(proofRendering.CropSafetyLineName) && printAreaSafetyLine.Name == proofRendering.CropSafetyLineName)
                        cacheBytes.AddRange(printAreaSafetyLine.Margin.GetBytes());
                    else if (proofRendering.SafetyLinesEnabled == true)
                    {
                        cacheBytes.AddRange(printAreaSafetyLine.Margin.GetBytes());
                        cacheBytes.AddRange(BitConverter.GetBytes(printAreaSafetyLine.Color.GetHashCode()));
                        cacheBytes.AddRange(BitConverter.GetBytes(printAreaSafetyLine.AltColor.GetHashCode()));
                        cacheBytes.AddRange(BitConverter.GetBytes(printAreaSafetyLine.StepPx));
                        cacheBytes.AddRange(BitConverter.GetBytes(printAreaSafetyLine.WidthPx));
                    }
				}
			}

			// The collected bytes are hashed into the string used as the MemoryCache key.
			return Md5Utils.CalculateMD5(cacheBytes.ToArray());
		}

        /// <summary>
        /// Unions fonts across surfaces; each surface list is already distinct, and this Distinct
        /// removes names shared between surfaces.
        /// </summary>
        public IEnumerable<string> GetProductFonts(Product product)
        {
            return product
                .Surfaces
                .SelectMany(GetSurfaceFonts)
                .Distinct();
        }

	    /// <summary>
	    /// Same union as GetProductFonts, but FontInfoComparer decides equality, so two FontInfo
	    /// instances with equal fields count once.
	    /// </summary>
	    public IEnumerable<FontInfo> GetProductFontsExtended(Product product)
	    {
            return product
                .Surfaces
                .SelectMany(GetSurfaceFontsExtended).Distinct(new FontInfoComparer());
	    }

	    /// <summary>
	    /// Keeps only text items, collects each item's fonts through the font service, and returns
	    /// distinct names in sorted order.
	    /// </summary>
	    public IEnumerable<string> GetSurfaceFonts(Surface surface)
	    {
            return surface
                .GetAllItems()
                .Where(i => (i as BaseTextItem) != null)
                .Cast<BaseTextItem>()
                .SelectMany(GetItemFonts)
                .Distinct()
                .OrderBy(fn => fn);
	    }

        /// <summary>
        /// Sorting is by PostscriptName, so infos with equal PostscriptName but different other
        /// fields stay separate and sit next to each other.
        /// </summary>
        public IEnumerable<FontInfo> GetSurfaceFontsExtended(Surface surface)
        {
            return surface
                .GetAllItems()
                .Where(i => (i as BaseTextItem) != null)
                .Cast<BaseTextItem>()
                .SelectMany(GetItemFontsExtended)
                .Distinct(new FontInfoComparer())
                .OrderBy(fn => fn.PostscriptName);
        }

        /// <summary>
        /// Value equality for FontInfo over FullName, Style, Family and PostscriptName; objects of
        /// different runtime types are never equal even with matching fields.
        /// </summary>
        private class FontInfoComparer : IEqualityComparer<FontInfo>
        {
            public bool Equals(FontInfo x, FontInfo y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }
                if (ReferenceEquals(x, null))
                {
                    return false;
                }
                if (ReferenceEquals(y, null))
                {
                    return false;
                }
                if (x.GetType() != y.GetType())
                {
                    return false;
                }
                return x.FullName == y.FullName && x.Style == y.Style && x.Family == y.Family && x.PostscriptName == y.PostscriptName;
            }

            /// <summary>
            /// Combines the four field hashes with multiply-by-397 and XOR; a null field
            /// contributes 0, so an info with all four null hashes to 0. unchecked lets the
            /// multiplication wrap instead of throwing on overflow.
            /// </summary>
            public int GetHashCode(FontInfo obj)
            {
                unchecked
                {
                    var hashCode = (obj.FullName != null ? obj.FullName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Style != null ? obj.Style.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Family != null ? obj.Family.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.PostscriptName != null ? obj.PostscriptName.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

	    public IEnumerable<string> GetItemFonts(BaseTextItem item)
        {
            return Canvas.ItemHandlers.TextUtils.GetItemFonts(item, _fontService);
        }

        public IEnumerable<FontInfo> GetItemFontsExtended(BaseTextItem item)
        {
            return Canvas.ItemHandlers.TextUtils.GetItemFontsExtended(item);
        }

        /// <summary>
        /// A new applier is built per call from the item-data handler factory;
        /// ConfigureAwait(false) resumes without returning to the caller's synchronization context.
        /// </summary>
        public async Task ApplyProductTheme(Product product, DesignAtoms.Configuration.ProductThemeConfig theme, RenderingConfig renderingConfig)
	    {
	        var productThemeApplier = new ProductThemeApplier(_itemDataHandlerFactory);
	        await productThemeApplier.Apply(product, theme, renderingConfig: renderingConfig)
                                     .ConfigureAwait(continueOnCapturedContext: false);
	    }

	    public async Task ApplyProductData(Product product, ItemsData itemsData, VdpOptions options)
	    {
	        // Nothing is applied, and layout is not rerun, unless at least one of data items,
	        // surface data or placeholders is present.
	        if (itemsData != null &&
                (itemsData.DataItems != null || itemsData.Surfaces != null || itemsData.Placeholders != null))
	        {
                // With ApplyDataToVariablesOnly set, only items marked as variables can receive
                // item data; null options mean all items.
                var itemsOption = new GetAllItemsOptions { IncludeVariablesOnly = options?.ApplyDataToVariablesOnly ?? false };
	            var allItems = product.GetAllItems(itemsOption).ToList();

	            // Root data is validated against the whole product's items before any of it is
	            // applied, so a validation failure stops before anything changes.
	            await _itemsDataValidator.Validate(allItems, itemsData.RootItems)
                     .ConfigureAwait(continueOnCapturedContext: false);
                await ApplyItemsDataToItems(allItems, itemsData.RootItems).ConfigureAwait(continueOnCapturedContext: false);

                if (itemsData.Surfaces != null)
                {
                    foreach (var itemsDataSurface in itemsData.Surfaces)
                    {
                        // Surface data is keyed by surface name; the first surface with that name
                        // is used and unknown names are ignored.
                        var itemSurface = product.Surfaces.FirstOrDefault(x => x.Name == itemsDataSurface.Key);
                        if (itemSurface != null)
                        {
                            var itemSurfaceAllItems = itemSurface.GetAllItems(itemsOption).ToList();

                            await _itemsDataValidator.Validate(itemSurfaceAllItems, itemsDataSurface.Value)
                                                     .ConfigureAwait(continueOnCapturedContext: false);
                            await ApplyItemsDataToItems(itemSurfaceAllItems, itemsDataSurface.Value)
                                             .ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                }

                // Placeholders look at every product item, not only the variables-only subset
                // chosen above.
                ApplyPlaceholdersDataToItems(product.GetAllItems(), itemsData.Placeholders);

                // Layout runs once, after all item and placeholder data has been applied.
                ApplyLayout(product);
	        }
	    }

        public void ApplyLayout(Product product)
        {
            foreach (var surface in product.Surfaces)
            {
                _surfaceHandler.ApplyLayout(surface);
            }
        }

        /// <summary>
        /// Maps placeholder names, ignoring case, to the text items that use them, then applies
        /// each supplied value to those items. Names in the data that no item uses are ignored.
        /// </summary>
        public void ApplyPlaceholdersDataToItems(IEnumerable<BaseItem> productAllItems, Dictionary<string, string> itemsDataPlaceholders)
        {
            if (itemsDataPlaceholders == null || !itemsDataPlaceholders.Any())
            {
                return;
            }

            var itemsDictionary = new Dictionary<string, List<BaseTextItem>>(StringComparer.CurrentCultureIgnoreCase);

            var addToDictionaryAction = new Action<string, BaseTextItem>((name, baseTextItem) =>
            {
                if (!itemsDictionary.ContainsKey(name))
                {
                    itemsDictionary.Add(name, new List<BaseTextItem>());
                }

                itemsDictionary[name].Add(baseTextItem);
            });

            foreach (var baseTextItem in productAllItems.OfType<BaseTextItem>())
            {
                // Items with in-string placeholders are indexed by those names only; their text is
                // not also scanned for {{name}} markers.
                if (baseTextItem.Placeholders != null && baseTextItem.Placeholders.Any())
                {
                    foreach (var placeholder in baseTextItem.Placeholders)
                    {
                        addToDictionaryAction(placeholder.Name, baseTextItem);
                    }
                }
                else
                {
                    // The text is unescaped first so markers inside XML-escaped rich text are
                    // still found.
                    var itemText = XmlUtils.XmlUnescape(baseTextItem.Text);
                    foreach (Match match in InterpolationRegex.Matches(itemText))
                    {
                        addToDictionaryAction(match.Groups[1].Value, baseTextItem);
                    }
                }
            }

            foreach (var itemsDataPlaceholder in itemsDataPlaceholders)
            {
                if (itemsDictionary.ContainsKey(itemsDataPlaceholder.Key))
                {
                    foreach (var item in itemsDictionary[itemsDataPlaceholder.Key])
                    {
                        var textItemHandler = _itemHandlerFactory.CreateItemHandler(item);
                        // An item that uses a name twice is listed twice and receives the value
                        // twice; the second pass changes nothing because in-string text is rebuilt
                        // from OriginalText and interpolation markers are already replaced.
                        ApplyPlaceholderToItem(itemsDataPlaceholder.Key, itemsDataPlaceholder.Value, item, textItemHandler as BaseTextItemHandler);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy match on double braces, with the name in group 1: "{{a}} and {{b}}" yields two
        /// matches, "a" and "b", rather than one spanning both.
        /// </summary>
        private static Regex InterpolationRegex
        {
            get { return new Regex(@"\{\{(.+?)\}\}"); }
        }

	    /// <summary>
	    /// For curved text the size is updated before the text changes, then the cached rectangle
	    /// is marked invalid and the size is recomputed for the new text.
	    /// </summary>
	    private static void ApplyPlaceholderToItem(string placeholderName, string placeholderValue, BaseTextItem textItem, BaseTextItemHandler handler)
        {
            if (handler is CurvedTextItemHandler)
            {
                handler.UpdateSize();
            }

            if (textItem.Placeholders != null && textItem.Placeholders.Any())
            {
                foreach (var placeholder in textItem.Placeholders)
                {
                    if (placeholder.Name != null && placeholder.Name.Equals(placeholderName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // When the item's text is valid XML, the value is XML-escaped so
                        // characters such as < or & do not break the markup.
                        placeholder.Value = Model.Utils.TextUtils.IsValidXml(textItem.Text) ? XmlUtils.XmlEscape(placeholderValue) : placeholderValue;
                    }
                }

                // Text is rebuilt from OriginalText with all placeholder values, not edited in
                // place.
                textItem.Text = ReplaceInStringPlaceholdersValueInText(textItem);
            }
            else
            {
                ApplyInterpolationPlaceholderToItem(placeholderName, placeholderValue, textItem);
            }

            if (handler is CurvedTextItemHandler)
            {
                handler.ValidRect = false;
                handler.UpdateSize();
            }
        }

        private static void ApplyInterpolationPlaceholderToItem(string placeholderName, string placeholderValue, BaseTextItem textItem)
        {
            var placeholderId = CreateInterpolationPlaceholderId(placeholderName);

            if (Model.Utils.TextUtils.IsValidXml(textItem.Text))
            {
                // Rich text is replaced through the XML-aware builder so that markup around the
                // marker is kept.
                textItem.Text = RichTextBuilder.ReplaceTextInXml(textItem.Text, placeholderId, placeholderValue);
            }
            else
            {
                // Plain text is replaced ignoring case, so {{Name}} and {{name}} are both filled. A
                // '$' in the value is doubled so it stays literal text, not a substitution.
                textItem.Text = Regex.Replace(textItem.Text, Regex.Escape(placeholderId), placeholderValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// For name "city" this returns "{{city}}", the form InterpolationRegex matches.
        /// </summary>
        private static string CreateInterpolationPlaceholderId(string name)
        {
            return string.Concat("{{", name, "}}");
        }

        public static string ReplaceInStringPlaceholdersValueInText(BaseTextItem textItem)
        {
            // Each placeholder Id is replaced in turn on OriginalText; a value containing a later
            // placeholder's Id would be replaced again by that later step. A '$' in a value stays
            // literal text.
            return textItem.Placeholders.Aggregate(textItem.OriginalText, (current, inStringPlaceholder) => Regex.Replace(current, Regex.Escape(inStringPlaceholder.Id), inStringPlaceholder.Value?.Replace("$", "$$")));
        }

        /// <summary>
        /// Clears the stub flag on placeholder items and restores empty text placeholders from
        /// OriginalText. When in-string placeholders exist, their values are first written into
        /// OriginalText itself, so later rebuilds start from the filled text.
        /// </summary>
        public static void ShowStubContent(Surface surface)
	    {
	        foreach (var item in surface.GetAllItems())
	        {
	            var placeholderItem = item as PlaceholderItem;
	            if (placeholderItem != null)
	            {
	                placeholderItem.IsStubContent = false;
	            }

	            var textPlaceholderItem = item as BaseTextItem;
                if (textPlaceholderItem != null && textPlaceholderItem.IsTextPlaceholder && textPlaceholderItem.Text == "")
                {
                    if (textPlaceholderItem.Placeholders.Any())
                    {
                        textPlaceholderItem.OriginalText = ReplaceInStringPlaceholdersValueInText(textPlaceholderItem);
                    }

                    textPlaceholderItem.Text = textPlaceholderItem.OriginalText;
                }
            }
	    }

        /// <summary>
        /// Strips every {{name}} marker still left in text items, so unfilled placeholders show as
        /// nothing; a null surface is ignored.
        /// </summary>
        public static void RemoveEmptyInterpolationPlaceholders(Surface surface)
        {
            if (surface == null)
            {
                return;
            }

            var interpolationRegex = InterpolationRegex;

            foreach (var textItem in surface.GetAllItems().OfType<BaseTextItem>())
            {
                // The matches come from the text as it was before this loop, so replacing Text
                // inside the loop does not affect which markers are visited.
                foreach (var strPlaceholderInText in interpolationRegex.Matches(textItem.Text))
                {
                    var placeholderId = CreateInterpolationPlaceholderId(((Match)strPlaceholderInText).Groups[1].Value);

                    if (Model.Utils.TextUtils.IsValidXml(textItem.Text))
                    {
                        textItem.Text = RichTextBuilder.ReplaceTextInXml(textItem.Text, placeholderId, string.Empty);
                    }
                    else
                    {
                        textItem.Text = Regex.Replace(textItem.Text, Regex.Escape(placeholderId), string.Empty, RegexOptions.IgnoreCase);
                    }
                }
            }
        }

        /// <summary>
        /// Mutates the product in place and returns the same instance, or null for a null product.
        /// </summary>
        public static Product RemoveEmptyInterpolationPlaceholders(Product product)
        {
            if (product == null)
            {
                return null;
            }

            product.Surfaces.ForEach<Surface>(RemoveEmptyInterpolationPlaceholders);

            return product;
        }

        /// <summary>
        /// Blanks the value of each placeholder that reports itself empty, then rebuilds Text, so
        /// the hint shown for an unfilled placeholder disappears while filled values remain.
        /// </summary>
        public static void RemoveInStringPlaceholderHints(Surface surface)
        {
            var textItemsWithInStringPlaceholders = surface.GetAllItems().OfType<BaseTextItem>().Where(textItem => textItem.Placeholders.Any());

            foreach (var textItemWithInStringPlaceholder in textItemsWithInStringPlaceholders)
            {
                foreach (var placeholder in textItemWithInStringPlaceholder.Placeholders)
                {
                    if (placeholder.IsEmpty())
                    {
                        placeholder.Value = string.Empty;
                    }
                }

                textItemWithInStringPlaceholder.Text = ReplaceInStringPlaceholdersValueInText(textItemWithInStringPlaceholder);
            }
        }

        public static void RemoveInStringPlaceholderHints(Product product)
        {
            product.Surfaces.ForEach<Surface>(RemoveInStringPlaceholderHints);
        }

        /// <summary>
        /// Groups items by Name ignoring case, so each data key reaches every item sharing that
        /// name. Each match gets its own handler and the items are updated one after another, each
        /// awaited in turn; keys with no matching item are skipped.
        /// </summary>
        public async Task ApplyItemsDataToItems(IEnumerable<BaseItem> items, IDictionary<string, ItemData> itemsData)
        {
            var itemsDictionary = new Dictionary<string, List<BaseItem>>(StringComparer.CurrentCultureIgnoreCase);

            foreach (var item in items)
            {
                if (!itemsDictionary.ContainsKey(item.Name))
                {
                    itemsDictionary.Add(item.Name, new List<BaseItem>());
                }
                itemsDictionary[item.Name].Add(item);
            }

            foreach (var itemData in itemsData)
            {
                if (itemsDictionary.ContainsKey(itemData.Key))
                {
                    foreach (var item in itemsDictionary[itemData.Key])
                    {
                        var itemDataHandler = _itemDataHandlerFactory(itemData.Value);
                        await item.Accept(itemDataHandler)
                                  .ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
        }
		#endregion //public methods

		#region protected methods
		#endregion //protected methods

		#region private methods
		#endregion //private methods

	}
}
