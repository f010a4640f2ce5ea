/*
 * Defines per-item data records (text, font, colors, size, location, image, barcode, transform and
 * nested content), dictionaries of them keyed by name, and ItemsData, which groups such
 * dictionaries by surface alongside placeholders and root items. The classes override GetHashCode
 * but not Equals, so each hash reflects field contents while equality stays reference-based. Every
 * hash follows one pattern: it starts from a class-specific seed, then for each value present
 * computes result * 397 ^ valueHash inside unchecked, so overflow wraps. The hashes nest:
 * ItemsData mixes in its surface collections and root items, each collection mixes in its ItemData
 * entries, and ItemData mixes in its font, size, shadow, stroke and nested content.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System.Collections.Generic;
    using System.Drawing;

    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class FontSettings
    {
        public string PostScriptName { get; set; }

        public float? Size { get; set; }
        public bool? FauxBold { get; set; }
        public bool? FauxItalic { get; set; }
        public bool? AllCaps { get; set; }

        /// <summary>
        /// Starts from 43 and folds in only the non-null members, in declaration order. A null
        /// member is skipped rather than hashed as zero, so with only Size 12 set the result is (43
        /// * 397) ^ 12f.GetHashCode().
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 43;

                if (PostScriptName != null)
                {
                    result = (result * 397) ^ PostScriptName.GetHashCode();
                }
                if (Size != null)
                {
                    result = (result * 397) ^ Size.Value.GetHashCode();
                }
                if (FauxBold != null)
                {
                    result = (result * 397) ^ FauxBold.Value.GetHashCode();
                }
                if (FauxItalic != null)
                {
                    result = (result * 397) ^ FauxItalic.Value.GetHashCode();
                }
                if (AllCaps != null)
                {
                    result = (result * 397) ^ AllCaps.Value.GetHashCode();
                }

                return result;
            }
        }
    }

    public class ItemSize
    {
        public float Width { get; set; }

        public float Height { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                // Both dimensions are always mixed in because they are not nullable.
                var result = 37;

                result = (result * 397) ^ Width.GetHashCode();
                result = (result * 397) ^ Height.GetHashCode();

                return result;
            }
        }
    }

    public class ShadowSettings
    {
        public string Color { get; set; }

        /// <summary>
        /// The hash is the color string's hash, or 0 when no color is set.
        /// </summary>
        public override int GetHashCode()
        {
            return Color != null ? Color.GetHashCode() : 0;
        }
    }

    public class StrokeSettings
    {
        public string Color { get; set; }

        /// <summary>
        /// Same rule as ShadowSettings: the color string's hash, or 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Color != null ? Color.GetHashCode() : 0;
        }
    }

    public class ItemData
    {
        /// <summary>
        /// Most members are nullable or references, and GetHashCode treats a null member as absent
        /// and skips it.
        /// </summary>
        public string            Text                     { get; set; }
        public string            FormattedText            { get; set; }
        public float?            Leading                  { get; set; }
        public float?            Tracking                 { get; set; }
        public FontSettings      Font                     { get; set; }
        public TextAlignment?    TextAlignment            { get; set; }
        public TextVerticalAlignment? TextVerticalAlignment { get; set; }
        public bool?             IsVertical               { get; set; }
        public bool?             Underline                { get; set; }
        public System.Drawing.PointF? Location            { get; set; }
        public ItemSize          Size                     { get; set; }
        public string            Color                    { get; set; }
        public string            BorderColor              { get; set; }
        public string            FillColor                { get; set; }
        public string            TextFillColor            { get; set; }
        public string            AltColor                 { get; set; }
        public float?            DashWidth                { get; set; }
        public float?            AltDashWidth             { get; set; }
        public float?            Width                    { get; set; }
        public string            Image                    { get; set; }
        public float?            Opacity                  { get; set; }
        public float?            BorderWidth              { get; set; }
        public System.Drawing.PointF? SourcePoint0        { get; set; }
        public System.Drawing.PointF? SourcePoint1        { get; set; }
        public string            HorizontalLineColor      { get; set; }
        public string            VerticalLineColor        { get; set; }
        public string            BarcodeColor             { get; set; }
        public PlaceholderItem.ResizeMode? ContentResizeMode { get; set; }
        public BarcodeData              BarcodeData        { get; set; }
        public bool? IgnoreExistingTransform { get; set; }
        public Transform ContentTransform { get; set; }
        public ItemData Content { get; set; }
        public ShadowSettings Shadow { get; set; }
        public StrokeSettings Stroke { get; set; }
        public string[] ClipartColors { get; set; }
        public bool? OverprintStroke { get; set; }
        public bool? OverprintFill { get; set; }
        public bool? OverprintText { get; set; }

        /// <summary>
        /// Starts at 31 and folds in each non-null member in a fixed order; reordering the checks
        /// changes every resulting hash. TextFillColor, BarcodeColor and ClipartColors are not read
        /// here, so items that differ only in those share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 31;

                if (Text != null)
                {
                    result = (result * 397) ^ Text.GetHashCode();
                }
                if (FormattedText != null)
                {
                    result = (result * 397) ^ FormattedText.GetHashCode();
                }
                if (Leading != null)
                {
                    result = (result * 397) ^ Leading.Value.GetHashCode();
                }
                if (Tracking != null)
                {
                    result = (result * 397) ^ Tracking.Value.GetHashCode();
                }
                if (Font != null)
                {
                    result = (result * 397) ^ Font.GetHashCode();
                }
                if (TextAlignment != null)
                {
                    result = (result * 397) ^ TextAlignment.Value.GetHashCode();
                }
                if (TextVerticalAlignment != null)
                {
                    result = (result * 397) ^ TextVerticalAlignment.Value.GetHashCode();
                }
                if (IsVertical != null)
                {
                    result = (result * 397) ^ IsVertical.Value.GetHashCode();
                }
                if (Underline != null)
                {
                    result = (result * 397) ^ Underline.Value.GetHashCode();
                }
                // Location is mixed in two steps, X then Y, whereas the source points below are
                // mixed through PointF's own hash.
                if (Location != null)
                {
                    result = (result * 397) ^ Location.Value.X.GetHashCode();
                    result = (result * 397) ^ Location.Value.Y.GetHashCode();
                }
                if (Size != null)
                {
                    result = (result * 397) ^ Size.GetHashCode();
                }
                if (Color != null)
                {
                    result = (result * 397) ^ Color.GetHashCode();
                }
                if (BorderColor != null)
                {
                    result = (result * 397) ^ BorderColor.GetHashCode();
                }
                if (FillColor != null)
                {
                    result = (result * 397) ^ FillColor.GetHashCode();
                }
                if (AltColor != null)
                {
                    result = (result * 397) ^ AltColor.GetHashCode();
                }
                if (DashWidth != null)
                {
                    result = (result * 397) ^ DashWidth.Value.GetHashCode();
                }
                if (AltDashWidth != null)
                {
                    result = (result * 397) ^ AltDashWidth.Value.GetHashCode();
                }
                if (Width != null)
                {
                    result = (result * 397) ^ Width.Value.GetHashCode();
                }
                if (Image != null)
                {
                    result = (result * 397) ^ Image.GetHashCode();
                }
                // ContentResizeMode, IgnoreExistingTransform and the overprint flags call
                // GetHashCode on the nullable itself, which returns the underlying value's hash
                // once the null check has passed.
                if (ContentResizeMode != null)
                {
                    result = (result * 397) ^ ContentResizeMode.GetHashCode();
                }
                if (IgnoreExistingTransform != null)
                {
                    result = (result * 397) ^ IgnoreExistingTransform.GetHashCode();
                }
                if (ContentTransform != null)
                {
                    result = (result * 397) ^ ContentTransform.GetHashCode();
                }
                if (Opacity != null)
                {
                    result = (result * 397) ^ Opacity.Value.GetHashCode();
                }
                if (BorderWidth != null)
                {
                    result = (result * 397) ^ BorderWidth.Value.GetHashCode();
                }
                if (SourcePoint0 != null)
                {
                    result = (result * 397) ^ SourcePoint0.Value.GetHashCode();
                }
                if (SourcePoint1 != null)
                {
                    result = (result * 397) ^ SourcePoint1.Value.GetHashCode();
                }
                if (BarcodeData != null)
                {
                    result = (result * 397) ^ BarcodeData.GetHashCode();
                }
                if (HorizontalLineColor != null)
                {
                    result = (result * 397) ^ HorizontalLineColor.GetHashCode();
                }
                if (VerticalLineColor != null)
                {
                    result = (result * 397) ^ VerticalLineColor.GetHashCode();
                }

                if (Stroke != null)
                {
                    result = (result * 397) ^ Stroke.GetHashCode();
                }

                if (Shadow != null)
                {
                    result = (result * 397) ^ Shadow.GetHashCode();
                }

                // Recurses into the nested content item, so a chain of nested content is hashed in
                // full.
                if (Content != null)
                {
                    result = (result * 397) ^ Content.GetHashCode();
                }

                if (OverprintStroke != null)
                {
                    result = (result * 397) ^ OverprintStroke.GetHashCode();
                }

                if (OverprintFill != null)
                {
                    result = (result * 397) ^ OverprintFill.GetHashCode();
                }

                if (OverprintText != null)
                {
                    result = (result * 397) ^ OverprintText.GetHashCode();
                }

                return result;
            }
        }
    }

    public class ItemDataCollection : Dictionary<string, ItemData>
    {
        /// <summary>
        /// Mixes each key and value in enumeration order, starting from 23. Two collections with
        /// the same entries but a different insertion history can therefore hash differently, and
        /// an empty collection hashes to 23.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 23;

                foreach (var pair in this)
                {
                    result = (result * 397) ^ pair.Key.GetHashCode();
                    result = (result * 397) ^ pair.Value.GetHashCode();
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Top-level container: named surfaces that each hold an item collection, placeholder
    /// name-to-value strings, and root items taken from the remaining JSON properties.
    /// </summary>
    public class ItemsData
    {
        /// <summary>
        /// Holds an explicitly assigned root collection; it stays null until the setter runs, and
        /// the getter never writes it.
        /// </summary>
        private ItemDataCollection _rootItems;

        public Dictionary<string, ItemDataCollection> Surfaces { get; set; }

        public Dictionary<string, string> Placeholders { get; set; }

        /// <summary>
        /// Newtonsoft collects here every JSON property that no declared member of this class
        /// takes, so root-level items sit beside Surfaces and Placeholders in the same JSON object.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> DataItems { get; set; }

        /// <summary>
        /// Returns the assigned collection if one was set. Otherwise it builds a fresh collection
        /// from DataItems on every read, so changes made to a built collection are lost on the next
        /// read.
        /// </summary>
        public ItemDataCollection RootItems
        {
            get
            {
                if (_rootItems != null)
                {
                    return _rootItems;
                }

                var rootItems = new ItemDataCollection();
                if (DataItems != null)
                {
                    foreach (var pair in DataItems)
                    {
                        // Each extension token is converted to ItemData through Newtonsoft's
                        // ToObject; the keys come from a dictionary, so Add never meets a
                        // duplicate.
                        var itemData = pair.Value.ToObject<ItemData>();
                        rootItems.Add(pair.Key, itemData);
                    }
                }

                // The built collection is returned without being cached; with DataItems null the
                // result is an empty collection, never null.
                return rootItems;
            }

            set
            {
                _rootItems = value;
            }
        }

        /// <summary>
        /// Seed 17, then the surfaces, then the placeholders, then the root items, with each pair
        /// mixed as key then value. Reading RootItems here converts every extension token when no
        /// root collection was assigned, so hashing also pays for that conversion.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 17;

                if (Surfaces != null)
                {
                    foreach (var pair in Surfaces)
                    {
                        result = (result * 397) ^ pair.Key.GetHashCode();
                        result = (result * 397) ^ pair.Value.GetHashCode();
                    }
                }

                if (Placeholders != null)
                {
                    foreach (var pair in Placeholders)
                    {
                        result = (result * 397) ^ pair.Key.GetHashCode();
                        result = (result * 397) ^ pair.Value.GetHashCode();
                    }
                }

                if (RootItems != null)
                {
                    result = (result * 397) ^ RootItems.GetHashCode();
                }

                return result;
            }
        }
    }
}
