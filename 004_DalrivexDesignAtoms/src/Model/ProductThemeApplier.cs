/*
 * Applies a product theme to design items. For each item, it merges the theme styles named by the
 * item's theme binding into one ItemData. It then lays the binding's named theme colors over that
 * data and passes the result to a visitor built by the injected factory. The product-level Apply
 * walks every item. The item-level Apply first recurses into placeholder content and frames, or
 * into group children, and only then visits the item itself. Placeholder content reuses the
 * placeholder's binding, while frames and group children are themed with their own ThemeBinding.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using System.Drawing.Text;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Model
{
    public class ProductThemeApplier
    {
        /// <summary>
        /// Builds the visitor that writes a merged ItemData onto an item; a new visitor is created
        /// for every item that gets past the null checks.
        /// </summary>
        private readonly DesignAtoms.ItemDataHandler.Factory _itemDataHandlerFactory;
        public ProductThemeApplier(DesignAtoms.ItemDataHandler.Factory itemDataHandlerFactory)
        {
            _itemDataHandlerFactory = itemDataHandlerFactory;
        }

        /// <summary>
        /// A null product is ignored. Items are themed one after another, and each is awaited
        /// before the next one starts.
        /// </summary>
        public async Task Apply(Product product, ProductThemeConfig theme, ThemeBinding themeBinding = null, RenderingConfig renderingConfig = null)
        {
            if (product == null)
                return;

            var allItems = product.GetAllItems().OfType<Item>();
            foreach (var item in allItems)
            {
                await Apply(item, theme, themeBinding, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public async Task Apply<T>(T item, ProductThemeConfig theme, ThemeBinding themeBinding = null, RenderingConfig renderingConfig = null)
            where T : Item
        {
            // An explicit binding wins over the item's own binding; if both are null, the item is
            // left untouched.
            themeBinding = themeBinding ?? item.ThemeBinding;

            if (item == null || theme == null || themeBinding == null)
                return;

            var colorBindingName = GetColorBindingByItemType(item, themeBinding);

            // Styles are merged first and binding colors are laid over them, so a binding color
            // beats a style color for the same property.
            var itemData = GetMergedItemData(theme, themeBinding, colorBindingName);

            // Nested items are themed before the visitor runs on the container itself. A
            // ClipartItem skips the group branch, so its Items are not themed one by one here.
            switch (item)
            {
                case PlaceholderItem placeholder:
                    await ApplyPlaceholder(theme, themeBinding, placeholder, itemData, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
                    break;
                case GroupItem groupItem when !(item is ClipartItem):
                    await ApplyGroupItem(theme, themeBinding, groupItem, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
                    break;
            }

            var applyVisitor = _itemDataHandlerFactory.Invoke(itemData);
            await item.Accept(applyVisitor).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task ApplyPlaceholder(ProductThemeConfig theme, ThemeBinding themeBinding, PlaceholderItem placeholder, ItemData itemData, RenderingConfig renderingConfig)
        {
            // The image content loses its source, source path and user-image flag only when the
            // merged data sets a fill color and the placeholder's parent container is named
            // BG_CONTAINER_NAME. This happens before the content is themed.
            if (itemData.FillColor != null)
            {
                if (placeholder.ParentContainer?.Name != null && placeholder.ParentContainer.Name.Equals(Dalrivex.DesignAtoms.Configuration.Configuration.BG_CONTAINER_NAME))
                {
                    var placeholderImage = placeholder.Content as ImageItem;
                    if (placeholderImage != null)
                    {
                        placeholderImage.Source = null;
                        placeholderImage.SourcePathId = null;
                        placeholderImage.IsUserImage = false;
                    }
                }
            }
            // The content is themed with this placeholder's binding, while bottom and top frames
            // go through ApplyCollection, which passes no binding, so each frame uses its own.
            await Apply(placeholder.Content, theme, themeBinding, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
            await ApplyCollection(placeholder.BottomFrames, theme, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
            await ApplyCollection(placeholder.TopFrames, theme, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// A null collection is skipped. Each item falls back to its own ThemeBinding because none
        /// is passed down.
        /// </summary>
        private async Task ApplyCollection(System.Collections.Generic.IEnumerable<Item> contentItems, ProductThemeConfig theme, RenderingConfig renderingConfig)
        {
            if (contentItems == null)
                return;

            foreach (var contetItem in contentItems)
            {
                await Apply(contetItem, theme, renderingConfig: renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
            }

        }
        private async Task ApplyGroupItem(ProductThemeConfig theme, ThemeBinding themeBinding, GroupItem groupItem, RenderingConfig renderingConfig)
        {
            await ApplyCollection(groupItem.Items, theme, renderingConfig).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Picks the binding name that feeds ItemData.Color: Text, Line, Barcode or Img, depending
        /// on the item type. Any other item type gives a null name.
        /// </summary>
        private string GetColorBindingByItemType(Item item, ThemeBinding themeBinding)
        {
            switch (item)
            {
                case BaseTextItem tItem:
                    return themeBinding.Text;
                case LineItem lItem:
                    return themeBinding.Line;
                case BarcodeItem bItem:
                    return themeBinding.Barcode;
                case ImageItem iItem:
                    return themeBinding.Img;
            }
            return null;
        }

        /// <summary>
        /// Starts from an empty ItemData and folds in the binding's styles in order, skipping style
        /// names for which the theme returns no data. Example: with styles a then b, where a sets
        /// Color and Leading and b sets only Color, the result has b's Color and a's Leading.
        /// </summary>
        private ItemData GetMergedItemData(ProductThemeConfig theme, ThemeBinding themeBinding, string colorBindingName = null)
        {
            ItemData itemData = new ItemData();
            if (themeBinding.Styles != null)
            {
                foreach (var itemData1 in themeBinding.Styles.Select(theme.GetItemData).Where(i => i != null))
                {
                    itemData = ApplyStyle(itemData, itemData1);
                }
            }

            return ApplyTHMBColors(theme, themeBinding, colorBindingName, itemData);
        }

        /// <summary>
        /// Field by field, a non-null style value replaces the accumulated one and a null value
        /// leaves it alone. Font, Shadow and Stroke merge property by property through the
        /// reflective Apply. Nested Content is merged only when both sides already have it; it is
        /// never created here.
        /// </summary>
        private ItemData ApplyStyle(ItemData itemData, ItemData style)
        {
            itemData.Color = style.Color ?? itemData.Color;
            itemData.FillColor = style.FillColor ?? itemData.FillColor;
            itemData.BorderColor = style.BorderColor ?? itemData.BorderColor;
            itemData.AltColor = style.AltColor ?? itemData.AltColor;
            itemData.Leading = style.Leading ?? itemData.Leading;
            itemData.Tracking = style.Tracking ?? itemData.Tracking;
            itemData.Underline = style.Underline ?? itemData.Underline;
            itemData.HorizontalLineColor = style.HorizontalLineColor ?? itemData.HorizontalLineColor;
            itemData.VerticalLineColor = style.VerticalLineColor ?? itemData.VerticalLineColor;
            itemData.Opacity = style.Opacity ?? itemData.Opacity;

            itemData.Font = Apply(itemData.Font, style.Font);
            itemData.Shadow = Apply(itemData.Shadow, style.Shadow);
            itemData.Stroke = Apply(itemData.Stroke, style.Stroke);

            if (itemData.Content != null && style.Content != null)
            {
                ApplyStyle(itemData.Content, style.Content);
            }

            return itemData;
        }

        /// <summary>
        /// Each binding name is resolved through the theme, and when the theme yields null the
        /// style value stays. Shadow and Stroke objects are created only if the binding names a
        /// color for them. Nested Content gets the same binding colors recursively. ClipartColors
        /// is replaced outright by one resolved color per binding name, in the same order.
        /// </summary>
        private ItemData ApplyTHMBColors(ProductThemeConfig theme, ThemeBinding themeBinding, string colorBindingName, ItemData itemData)
        {
            itemData.FillColor = theme.GetColor(themeBinding.Fill) ?? itemData.FillColor;
            itemData.TextFillColor = theme.GetColor(themeBinding.TextFill) ?? itemData.TextFillColor;
            itemData.BorderColor = theme.GetColor(themeBinding.Border) ?? itemData.BorderColor;
            itemData.Color = theme.GetColor(colorBindingName) ?? itemData.Color;
            itemData.AltColor = theme.GetColor(themeBinding.Altline) ?? itemData.AltColor;
            itemData.HorizontalLineColor = theme.GetColor(themeBinding.Horizontal) ?? itemData.HorizontalLineColor;
            itemData.VerticalLineColor = theme.GetColor(themeBinding.Vertical) ?? itemData.VerticalLineColor;
            itemData.BarcodeColor = theme.GetColor(themeBinding.Barcode) ?? itemData.BarcodeColor;
            if (!string.IsNullOrEmpty(themeBinding.Shadow))
            {
                if (itemData.Shadow == null)
                    itemData.Shadow = new ShadowSettings();
                itemData.Shadow.Color = theme.GetColor(themeBinding.Shadow) ?? itemData.Shadow.Color;
            }
            if (!string.IsNullOrEmpty(themeBinding.Stroke))
            {
                if (itemData.Stroke == null)
                    itemData.Stroke = new StrokeSettings();
                itemData.Stroke.Color = theme.GetColor(themeBinding.Stroke) ?? itemData.Stroke.Color;
            }

            if (itemData.Content != null)
            {
                ApplyTHMBColors(theme, themeBinding, colorBindingName, itemData.Content);
            }

            if (themeBinding.ClipartColors != null)
            {
                itemData.ClipartColors = themeBinding.ClipartColors.Select(theme.GetColor).ToArray();
            }

            return itemData;
        }

        /// <summary>
        /// Copies every non-null public property of notApplied onto applied and changes applied in
        /// place. When applied is null, the values go onto a new object, so later merges never
        /// write into the theme's own style.
        /// </summary>
        private T Apply<T>(T applied, T notApplied)
            where T : class
        {
            if (notApplied == null)
                return applied;
            if (applied == null)
                applied = (T)System.Activator.CreateInstance(typeof(T));

            // Properties are read from the declared type T, so properties that only a subclass
            // adds are not copied.
            foreach (var propInfo in typeof(T).GetProperties())
            {
                var newValue = propInfo.GetValue(notApplied);
                if (newValue != null)
                {
                    propInfo.SetValue(applied, newValue);
                }
            }

            return applied;
        }
    }
}
