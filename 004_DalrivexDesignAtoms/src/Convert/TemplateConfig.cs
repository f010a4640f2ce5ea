/*
 * Holds per-frame template settings read from JSON and applies them to design items. Frames are
 * kept in case-insensitive dictionaries, normalized on each read, and can nest. SetShortcuts must
 * run before the frames are used: it resolves each frame's enabled shortcut names into merged
 * configs, innermost frames first. FrameConfig.ApplyTo then walks the item's runtime type (group,
 * shape, text, placeholder, image) and copies only the values that are set, so an unset (null)
 * setting leaves the item's existing value. The permission classes share an AutoMapper-based
 * CopyTo where a null flag keeps the destination's value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Model.Items;
using AutoMapper;
using Newtonsoft.Json;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Convert
{
    // ReSharper disable once ClassCanBeSealed.Global
    // ReSharper disable once MemberCanBeInternal
    public class TemplateConfig
    {
        /// <summary>
        /// May be null or use any key comparer until it is read through Frames, which replaces it
        /// with a case-insensitive dictionary.
        /// </summary>
        private Dictionary<string, FrameConfig> _frames;
        private TemplateConfigShortcuts _templateShortcuts;

        /// <summary>
        /// Every read normalizes and stores the result back. A dictionary assigned through the
        /// setter with the default comparer is swapped for a case-insensitive copy on the first
        /// get, so a frame set as "Logo" is then found as "logo".
        /// </summary>
        public Dictionary<string, FrameConfig> Frames
        {
            get
            {
                _frames = NormalizeFramesDict(_frames);
                return _frames;
            }
            set => _frames = value;
        }

        /// <summary>
        /// Returns a new empty case-insensitive dictionary for null. A dictionary whose comparer is
        /// not OrdinalIgnoreCase is copied into one that is. One that already uses it is returned
        /// as the same instance. When copying, ToDictionary throws ArgumentException if two keys
        /// differ only by case, such as "Logo" and "logo".
        /// </summary>
        public static Dictionary<string, FrameConfig> NormalizeFramesDict(Dictionary<string, FrameConfig> frames)
        {
            if (frames == null)
            {
                frames = new Dictionary<string, FrameConfig>(StringComparer.OrdinalIgnoreCase);
            }

            if (!object.Equals(frames.Comparer, StringComparer.OrdinalIgnoreCase))
            {
                frames = frames.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
            }

            return frames;
        }

        /// <summary>
        /// The shortcuts are stored before ApplyShortcuts runs, because that method reads
        /// _templateShortcuts for every frame. It works on the _frames field itself, so the
        /// replaced entries land in this config's dictionary.
        /// </summary>
        public void SetShortcuts(TemplateConfigShortcuts templateShortcuts, Services.IMergeUtil mergeUtil, ColorManagement.IGmColorConverter gmColorConverter)
        {
            _templateShortcuts = templateShortcuts;
            ApplyShortcuts(_frames, mergeUtil, gmColorConverter);
        }

        /// <summary>
        /// Recursion runs on a frame's child dictionary before the frame itself, so nested frames
        /// already hold their merged configs when the parent is rebuilt. A null dictionary ends
        /// that branch.
        /// </summary>
        private void ApplyShortcuts(Dictionary<string, FrameConfig> frames, Services.IMergeUtil mergeUtil, ColorManagement.IGmColorConverter gmColorConverter)
        {
            if (frames == null)
            {
                return;
            }

            // The keys are copied to a list first, so the loop does not enumerate the dictionary
            // while entries are being replaced.
            foreach (var frameName in frames.Keys.ToList())
            {
                var frameCfg = frames[frameName];

                ApplyShortcuts(frameCfg.Frames, mergeUtil, gmColorConverter);

                // Shortcuts holds every unmatched JSON property, so only frames that had such
                // properties are rebuilt. Frames without them keep their original object.
                if (frameCfg.Shortcuts != null && frameCfg.Shortcuts.Any())
                {
                    // Builds a fresh config. Each enabled shortcut's config is merged into it in
                    // the order GetEnabledShortcuts yields them, and the frame's own config is
                    // passed in as the last merge.
                    var shortcutsFrameCfgs = new FrameConfig();

                    foreach (string shortcutName in frameCfg.GetEnabledShortcuts())
                    {
                        // A name with no matching template shortcut is skipped silently.
                        if (_templateShortcuts.ContainsShortcut(shortcutName))
                        {
                            FrameConfig fcfg = _templateShortcuts.GetConfig(shortcutName);
                            shortcutsFrameCfgs = mergeUtil.Merge(shortcutsFrameCfgs, fcfg);
                        }
                    }

                    shortcutsFrameCfgs = mergeUtil.Merge(shortcutsFrameCfgs, frameCfg);
                    // The entry is replaced by a new object. Code that still holds the old
                    // FrameConfig does not see the merged values.
                    frames[frameName] = shortcutsFrameCfgs;
                }
            }
        }

        /// <summary>
        /// AllowRegion, AllowSafetyLines and AllowBleedArea apply to any item, and a null value
        /// keeps the item's current setting. The remaining flags are written only when they have a
        /// value and the item is of the matching type. For example, AllowShape = false on a plain
        /// Item is ignored, with no error.
        /// </summary>
        private static void ApplyViolationSettings(Item item, ViolationSettings settings)
        {
            item.ViolationSettings.AllowRegion = settings.AllowRegion ?? item.ViolationSettings.AllowRegion;
            item.ViolationSettings.AllowSafetyLines = settings.AllowSafetyLines ?? item.ViolationSettings.AllowSafetyLines;
            item.ViolationSettings.AllowBleedArea = settings.AllowBleedArea ?? item.ViolationSettings.AllowBleedArea;

            if (settings.AllowShape.HasValue)
            {
                if (item is ShapeItem shapeItem)
                {
                    shapeItem.ViolationSettings.AllowShape = settings.AllowShape.Value;
                }
            }

            if (settings.AllowTextCrop.HasValue)
            {
                if (item is BaseTextItem textItem)
                {
                    textItem.ViolationSettings.AllowTextCrop = settings.AllowTextCrop.Value;
                }
            }

            if (settings.AllowInPlaceText.HasValue)
            {
                if (item is BaseTextItem textItem)
                {
                    textItem.ViolationSettings.AllowInPlaceText = settings.AllowInPlaceText.Value;
                }
            }

            // Both type checks run independently, so the flag reaches the item through whichever
            // of ImageItem or PlaceholderItem it matches.
            if (settings.AllowImageQuality.HasValue)
            {
                if (item is ImageItem imageItem)
                {
                    imageItem.ViolationSettings.AllowImageQuality = settings.AllowImageQuality.Value;
                }

                if (item is PlaceholderItem placeholderItem)
                {
                    placeholderItem.ViolationSettings.AllowImageQuality = settings.AllowImageQuality.Value;
                }
            }
        }

        /// <summary>
        /// Settings for one named frame. Nearly every value is nullable, and null means "leave the
        /// item as it is" when ApplyTo runs. Nested frames live in Frames, and unknown JSON
        /// properties act as shortcut switches.
        /// </summary>
        public class FrameConfig : IPsdFrameConfig, IFrameConfig, IIdmlFrameConfig
        {
            /// <summary>
            /// Backing fields for the lazily created sub-objects below. Their getters never return
            /// null, so ApplyTo can call CopyTo on them without checks.
            /// </summary>
            private ManipulationPermissions _manipulationPermissions;
            private VisualizationPermissions _visualizationPermissions;
            private TextPermissions _textPermissions;
            private PlaceholderPermissions _placeholderPermissions;
            private ShapePermissions _shapePermissions;
            private FrontendPermissions _frontendPermissions;
            private PathBoundedTextPermissions _pathBoundedTextPermissions;
            private ItemPermissions _itemPermissions;
            private ImagePermissions _imagePermissions;
            private BarcodePermissions _barcodePermissions;
            private GroupItemPermissions _groupItemPermissions;
            private ViolationSettings _violationSettings;
            private ThemeBinding _themeBinding;
            private Dictionary<string, FrameConfig> _frames;

            /// <summary>
            /// Json.NET places every JSON property that matches no member here. For {"Region":
            /// true, "bold": true, "x": "a"}, Region binds to its property, while "bold" and "x"
            /// land in this dictionary. Only "bold" then counts as an enabled shortcut, because "x"
            /// is not a boolean.
            /// </summary>
            [JsonExtensionData]
            public IDictionary<string, JToken> Shortcuts;

            public bool? Background { get; set; }
            public bool? Foreground { get; set; }
            public bool? Region { get; set; }
            public bool? TextPlaceholder { get; set; }
            public int? TextMaxLineLength { get; set; }
            public int? TextMaxLineCount { get; set; }
            public bool? Frame { get; set; }
            public bool? Placeholder { get; set; }
            public bool? IsCoverMode { get; set; }
            public bool? FixedStubContentSize { get; set; }
            /// <summary>
            /// With StringEnumConverter the enum is written by its member name instead of its
            /// number.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public PsdParser.PlaceholderType? PlaceholderType { get; set; }
            /// <summary>
            /// This enum has no StringEnumConverter, so Json.NET writes it as its numeric value by
            /// default.
            /// </summary>
            public WritableBarcodeFormat? BarcodePlaceholderType { get; set; }
            public string PlaceholderLinkId { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public PlaceholderItem.ResizeMode? PlaceholderResizeMode { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public PlaceholderItem.VerticalContentAlignment? PlaceholderContentVerticalAlign { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public PlaceholderItem.HorizontalContentAlignment? PlaceholderContentHorizontalAlign { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public ShrinkMode? TextShrinkMode { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public OverflowStrategy? OverflowStrategy { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public TextWrappingMode? TextWrappingMode { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public TextVerticalAlignment? TextVerticalAlignment { get; set; }
            public int? RichTextCharacterLimit { get; set; }
            public bool? CheckTextCrop { get; set; }
            public string ImageAllowedGallerySubfolder { get; set; }
            public List<string> AllowedTabs { get; set; }
            [JsonConverter(typeof(StringEnumConverter))]
            public ImageEffect? ImageEffect { get; set; }
            public bool? Locked { get; set; }
            public Model.Color.Color ImageFillColor { get; set; }

            #region Permissions
            /// <summary>
            /// Reading any of these properties creates an empty instance if none was set. An empty
            /// instance copies nothing, since null flags keep the destination's values. Because the
            /// getter never returns null, serializing a FrameConfig writes each of these as an
            /// object even when nothing was configured.
            /// </summary>
            public ManipulationPermissions ManipulationPermissions { get => _manipulationPermissions ?? (_manipulationPermissions = new ManipulationPermissions()); set => _manipulationPermissions = value; }

            public VisualizationPermissions VisualizationPermissions { get => _visualizationPermissions ?? (_visualizationPermissions = new VisualizationPermissions()); set => _visualizationPermissions = value; }

            public TextPermissions TextPermissions { get => _textPermissions ?? (_textPermissions = new TextPermissions()); set => _textPermissions = value; }

            public PlaceholderPermissions PlaceholderPermissions { get => _placeholderPermissions ?? (_placeholderPermissions = new PlaceholderPermissions()); set => _placeholderPermissions = value; }

            public ShapePermissions ShapePermissions { get => _shapePermissions ?? (_shapePermissions = new ShapePermissions()); set => _shapePermissions = value; }

            public FrontendPermissions FrontendPermissions { get => _frontendPermissions ?? (_frontendPermissions = new FrontendPermissions()); set => _frontendPermissions = value; }

            public PathBoundedTextPermissions PathBoundedTextPermissions { get => _pathBoundedTextPermissions ?? (_pathBoundedTextPermissions = new PathBoundedTextPermissions()); set => _pathBoundedTextPermissions = value; }

            public ItemPermissions ItemPermissions { get => _itemPermissions ?? (_itemPermissions = new ItemPermissions()); set => _itemPermissions = value; }

            public ImagePermissions ImagePermissions { get => _imagePermissions ?? (_imagePermissions = new ImagePermissions()); set => _imagePermissions = value; }

            public BarcodePermissions BarcodePermissions { get => _barcodePermissions ?? (_barcodePermissions = new BarcodePermissions()); set => _barcodePermissions = value; }

            public GroupItemPermissions GroupItemPermissions { get => _groupItemPermissions ?? (_groupItemPermissions = new GroupItemPermissions()); set => _groupItemPermissions = value; }

            /// <summary>
            /// ViolationSettings is not copied through its CopyTo. ApplyTo passes it to
            /// ApplyViolationSettings, which applies the type-specific flags only to matching item
            /// types.
            /// </summary>
            public ViolationSettings ViolationSettings { get => _violationSettings ?? (_violationSettings = new ViolationSettings()); set => _violationSettings = value; }
            #endregion

            public ThemeBinding ThemeBinding { get => _themeBinding ?? (_themeBinding = new ThemeBinding()); set => _themeBinding = value; }

            /// <summary>
            /// Nested frame configs use the same case-insensitive normalization as the top-level
            /// Frames. ApplyShortcuts walks them recursively.
            /// </summary>
            public Dictionary<string, FrameConfig> Frames
            {
                get
                {
                    _frames = NormalizeFramesDict(_frames);
                    return _frames;
                }
                set => _frames = value;
            }

            /// <summary>
            /// Unlike most settings here, this flag is not nullable, so an omitted value means
            /// false rather than "leave unchanged" when applied. A false value is not written when
            /// configs are merged, so it never clears a true one set earlier.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public bool IsVariable { get; set; } = false;
            public bool? RasterizeShape { get; set; }
            public bool? RasterizeVectorContentInSmartFrame { get; set; }
            public string BackgroundImage { get; set; }
            public bool? MultiValueItem { get; set; }
            public bool? MultiValueItemKeepTransformation { get; set; }
            /// <summary>
            /// This is non-nullable, so an omitted value deserializes as 0.
            /// </summary>
            public int MviFirstItemIndex { get; set; }
            public bool? AutoScaledText { get; set; }
            public bool? PathBoundedText { get; set; }
            public string ContainerName { get; set; }
            public string TextureFilePath { get; set; }
            public string PreviewSpotColor { get; set; }
            public string ContainerOutputColor { get; set; }
            public string TranslationKey { get; set; }
            public int? TextColumnCount { get; set; }
            public Group? Group { get; set; }
            public bool? ArchedText { get; set; }
            public float? TextBend { get; set; }
            public AutoLayoutAlignItems? AutoLayoutAlignItems { get; set; }
            public int? AutoLayoutMargin { get; set; }
            public AutoLayoutSettings.AutoLayoutOrientation? AutoLayoutOrientation { get; set; }
            public AutoLayoutSettings.AutoLayoutAnchorPoint? AutoLayoutAnchorPoint { get; set; }
            public PsdParser.BooleanAndAuto? RichTextMode { get; set; }

            /// <summary>
            /// Only Item instances are accepted. Any other BaseItem throws ArgumentException with
            /// its runtime type in the message.
            /// </summary>
            public void ApplyTo(BaseItem baseItem)
            {
                if (baseItem is Item item)
                {
                    ApplyTo(item);
                }
                else
                {
                    throw new ArgumentException($"Unexpected item type {baseItem.GetType()}");
                }
            }

            /// <summary>
            /// IsVariable and ContainerName are assigned unconditionally. Unlike the nullable
            /// settings, a null ContainerName replaces any name the item had. The general
            /// permission and theme copies run first. Then the type-specific overloads run, and the
            /// group and shape checks are independent of each other.
            /// </summary>
            public void ApplyTo(Item item)
            {
                item.IsVariable = IsVariable;
                ApplyViolationSettings(item, ViolationSettings);
                VisualizationPermissions.CopyTo(item.VisualizationPermissions);
                item.ContainerName = ContainerName;
                ThemeBinding.CopyTo(item.ThemeBinding);

                if (Locked.HasValue)
                {
                    item.Locked = Locked.Value;
                }

                if (TextWrappingMode.HasValue)
                {
                    item.TextWrappingMode = TextWrappingMode.Value;
                }

                ItemPermissions.CopyTo(item.ItemPermissions);
                VisualizationPermissions.CopyTo(item.VisualizationPermissions);
                FrontendPermissions.CopyTo(item.FrontendPermissions);
                ManipulationPermissions.CopyTo(item.ManipulationPermissions);
                item.ManipulationPermissions = item.ManipulationPermissions;

                if (item is GroupItem groupItem)
                {
                    ApplyTo(groupItem);
                }

                if (item is ShapeItem shapeItem)
                {
                    ApplyTo(shapeItem);
                }
            }

            private void ApplyTo(GroupItem item)
            {
                GroupItemPermissions.CopyTo(item.GroupItemPermissions);
            }

            /// <summary>
            /// Shape permissions are copied first, then text, placeholder and image settings, each
            /// by its own type check. For a placeholder, a content callback also applies the full
            /// image settings to each ImageItem it holds, including gallery subfolder, tabs and
            /// effect.
            /// </summary>
            private void ApplyTo(ShapeItem item)
            {
                ShapePermissions.CopyTo(item.ShapePermissions);

                if (item is BaseTextItem baseTextItem)
                {
                    ApplyTo(baseTextItem);
                }

                if (item is PlaceholderItem placeholderItem)
                {
                    ApplyTo(placeholderItem);
                    placeholderItem.UpdateFramesAndContent(contentItem =>
                    {
                        var imageContent = contentItem as ImageItem;
                        if (imageContent != null)
                        {
                            ApplyTo(imageContent);
                        }
                    });
                }

                if (item is ImageItem imageItem)
                {
                    ApplyTo(imageItem);
                }
            }

            /// <summary>
            /// AllowTextFormatting is saved before the copy and restored if the item already had a
            /// value, so the item's existing value wins for that one flag. For example, if the item
            /// has false and the config has true, the flag ends up false. If the item's value was
            /// null, the config's value stays.
            /// </summary>
            private void ApplyTo(BaseTextItem textItem)
            {
                var allowTextFormatting = textItem.TextPermissions.AllowTextFormatting;

                TextPermissions.CopyTo(textItem.TextPermissions);

                if (allowTextFormatting.HasValue)
                {
                    textItem.TextPermissions.AllowTextFormatting = allowTextFormatting;
                }

                // Only an explicit true acts. It marks the item as a text placeholder and empties
                // its text. False or null change nothing.
                if (TextPlaceholder is true)
                {
                    textItem.IsTextPlaceholder = true;
                    textItem.Text = "";
                }

                if (CheckTextCrop.HasValue)
                {
                    textItem.CheckTextCrop = CheckTextCrop.Value;
                }

                if (textItem is BoundedTextItem boundedTextItem)
                {
                    ApplyTo(boundedTextItem);
                }

                if (textItem is PathBoundedTextItem pathBoundedTextItem)
                {
                    ApplyTo(pathBoundedTextItem);
                }

                // Each of the three limits is checked only when set. A value of zero or below
                // throws MarkerArgumentOutOfRangeException naming the element. For example,
                // TextMaxLineCount = 0 throws, while 3 sets MaxLineCount to 3.
                if (RichTextCharacterLimit.HasValue)
                {
                    if (RichTextCharacterLimit.Value <= 0)
                        throw new MarkerArgumentOutOfRangeException(
                            $"The max length in a '{textItem.Name}' text element cannot be less than or equal to zero.");
                    textItem.CharacterLimit = RichTextCharacterLimit.Value;
                }

                if (TextMaxLineCount.HasValue)
                {
                    if (TextMaxLineCount.Value <= 0)
                        throw new MarkerArgumentOutOfRangeException(
                            $"The max line count in a '{textItem.Name}' text element cannot be less than or equal to zero.");
                    textItem.MaxLineCount = TextMaxLineCount.Value;
                }

                if (TextMaxLineLength.HasValue)
                {
                    if (TextMaxLineLength.Value <= 0)
                        throw new MarkerArgumentOutOfRangeException(
                            $"The max line length in a '{textItem.Name}' text element cannot be less than or equal to zero.");
                    textItem.MaxLineLength = TextMaxLineLength.Value;
                }
            }

            /// <summary>
            /// Bounded-text settings are copied only when present. Otherwise the item keeps its own
            /// vertical alignment, character limit, shrink mode and overflow strategy.
            /// </summary>
            private void ApplyTo(BoundedTextItem boundedText)
            {
                if (TextVerticalAlignment.HasValue)
                {
                    boundedText.VerticalAlignment = TextVerticalAlignment.Value;
                }

                if (RichTextCharacterLimit.HasValue)
                {
                    boundedText.CharacterLimit = RichTextCharacterLimit.Value;
                }

                if (TextShrinkMode.HasValue)
                {
                    boundedText.ShrinkMode = TextShrinkMode.Value;
                }

                if (OverflowStrategy.HasValue)
                {
                    boundedText.OverflowStrategy = OverflowStrategy.Value;
                }
            }

            /// <summary>
            /// Copies path-text permissions and, when set, the character limit. That limit is
            /// validated afterwards in ApplyTo(BaseTextItem).
            /// </summary>
            private void ApplyTo(PathBoundedTextItem pathTextItem)
            {
                PathBoundedTextPermissions.CopyTo(pathTextItem.PathBoundedTextPermissions);

                if (RichTextCharacterLimit.HasValue)
                {
                    pathTextItem.CharacterLimit = RichTextCharacterLimit.Value;
                }
            }

            /// <summary>
            /// LinkId is assigned even when null. The other placeholder settings change the item
            /// only when set. The content callback runs after the effect is resolved. Cover mode
            /// and fixed stub size are written last, after UpdateFramesAndContent has run.
            /// </summary>
            private void ApplyTo(PlaceholderItem placeholder)
            {
                PlaceholderPermissions.CopyTo(placeholder.PlaceholderPermissions);

                placeholder.LinkId = PlaceholderLinkId;
                if (PlaceholderResizeMode.HasValue)
                {
                    placeholder.ContentResizeMode = PlaceholderResizeMode.Value;
                }

                if (BarcodePlaceholderType.HasValue)
                {
                    placeholder.BarcodeFormat = BarcodePlaceholderType.Value;
                }

                if (PlaceholderContentVerticalAlign.HasValue)
                {
                    placeholder.ContentVerticalAlignment = PlaceholderContentVerticalAlign.Value;
                }

                if (PlaceholderContentHorizontalAlign.HasValue)
                {
                    placeholder.ContentHorizontalAlignment = PlaceholderContentHorizontalAlign.Value;
                }

                // The gallery subfolder is applied only while the placeholder has no content.
                if (ImageAllowedGallerySubfolder != null && placeholder.IsEmptyContent)
                {
                    placeholder.AllowedSubfolder = ImageAllowedGallerySubfolder;
                }

                if (AllowedTabs != null)
                {
                    placeholder.AllowedTabs = AllowedTabs;
                }

                if (ImageEffect.HasValue)
                {
                    placeholder.ContentEffect = ImageEffect.Value;
                }

                // The fill colour is copied only when this config itself sets ImageEffect to
                // Colorize. An effect already on the placeholder does not count.
                if (ImageFillColor != null && ImageEffect == DesignAtoms.Model.Items.ImageEffect.Colorize)
                {
                    placeholder.ContentFillColor = ImageFillColor;
                }

                ImagePermissions?.CopyTo(placeholder.ContentPermissions.ImagePermissions);
                BarcodePermissions?.CopyTo(placeholder.ContentPermissions.BarcodePermissions);

                // For each content item, an image gets the placeholder's effective ContentEffect,
                // which may be the item's earlier value if ImageEffect was not set, unless that
                // effect is None. It also gets the image permissions. A barcode is touched only
                // when this config sets a barcode type.
                placeholder.UpdateFramesAndContent(contentItem =>
                {
                    var content = contentItem as ImageItem;
                    if (content != null)
                    {
                        if (placeholder.ContentEffect != DesignAtoms.Model.Items.ImageEffect.None)
                        {
                            SetImageEffect(content, placeholder.ContentEffect);
                        }

                        ImagePermissions.CopyTo(content.ImagePermissions);
                    }

                    var barcode = contentItem as BarcodeItem;
                    if (barcode is null || BarcodePlaceholderType == null)
                    {
                        return;
                    }

                    // Only QR_CODE changes the sub-type. Other formats leave the barcode's
                    // existing sub-type as it is.
                    if (BarcodePlaceholderType == WritableBarcodeFormat.QR_CODE)
                    {
                        barcode.BarcodeSubType = BarcodeSubType.VCardQRMergeTags;
                    }
                });

                if (IsCoverMode.HasValue)
                {
                    placeholder.IsCoverMode = IsCoverMode.Value;
                }

                if (FixedStubContentSize.HasValue)
                {
                    placeholder.FixedStubContentSize = FixedStubContentSize.Value;
                }
            }

            /// <summary>
            /// A null image returns without change. Unlike the placeholder path, the gallery
            /// subfolder here is applied whether or not the image has content.
            /// </summary>
            private void ApplyTo(ImageItem imageItem)
            {
                if (imageItem == null)
                {
                    return;
                }

                ImagePermissions.CopyTo(imageItem.ImagePermissions);

                if (ImageAllowedGallerySubfolder != null)
                {
                    imageItem.AllowedSubfolder = ImageAllowedGallerySubfolder;
                }

                if (AllowedTabs != null)
                {
                    imageItem.AllowedTabs = AllowedTabs;
                }

                if (ImageEffect.HasValue)
                {
                    SetImageEffect(imageItem, ImageEffect.Value);
                }
            }

            /// <summary>
            /// The effect is always assigned. FillColor changes only for Colorize with a configured
            /// colour, so any other effect keeps the image's previous fill colour.
            /// </summary>
            private void SetImageEffect(ImageItem imageItem, ImageEffect effect)
            {
                imageItem.Effect = effect;

                if (effect == DesignAtoms.Model.Items.ImageEffect.Colorize && ImageFillColor != null)
                {
                    imageItem.FillColor = ImageFillColor;
                }
            }

            /// <summary>
            /// A lazy iterator over the extension-data keys whose value is a JSON boolean true. A
            /// string "true", a number or false is not counted. Null Shortcuts yields nothing. For
            /// {"a": true, "b": false, "c": "true"} only "a" is returned.
            /// </summary>
            public IEnumerable<string> GetEnabledShortcuts()
            {
                if (Shortcuts is null)
                    yield break;

                foreach (var kvp in Shortcuts)
                {
                    if (kvp.Value.Type == JTokenType.Boolean && kvp.Value.Value<bool>())
                    {
                        yield return kvp.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Each closed generic type gets its own static mapper. Within it, a null bool? keeps the
        /// destination bool, resize grips are merged field by field, and all other members of TPerm
        /// map onto TCopyDest by name. CopyTo maps this instance onto the existing destination
        /// object in place. For example, AllowDelete = null with destination true leaves true.
        /// </summary>
        public class BasePermissions<TPerm, TCopyDest>
        {
            private static readonly IMapper _mapper = new MapperConfiguration(cfg =>
            {
                // This conversion makes null mean "keep". Source true or false overwrites, while
                // source null returns the destination's current value.
                cfg.CreateMap<bool?, bool>().ConvertUsing((src, dst) => src ?? dst);

                // A null source keeps the destination grips. Otherwise a new object is built from
                // Edge (falling back to the destination's) and a copy of Corner, so later changes
                // to the config's array do not reach the item.
                cfg.CreateMap<ResizeGripsPermissions, Model.Items.ResizeGripsPermissions>().ConvertUsing(
                    (src, dst) =>
                    {
                        if (src != null)
                        {
                            return new Model.Items.ResizeGripsPermissions
                            {
                                Edge = src.Edge ?? dst.Edge,
                                Corner = src.Corner != null ? (string[])src.Corner.Clone() : dst.Corner
                            };
                        }

                        return dst;
                    });

                cfg.CreateMap<TPerm, TCopyDest>();
            }).CreateMapper();

            /// <summary>
            /// This is virtual so ManipulationPermissions and ItemPermissions can replace the
            /// mapper with hand-written null-keeps assignments.
            /// </summary>
            public virtual void CopyTo(TCopyDest dst)
            {
                _mapper.Map(this, dst);
            }
        }

        public class ResizeGripsPermissions : BasePermissions<ResizeGripsPermissions, Model.Items.ResizeGripsPermissions>
        {
            public bool? Edge;
            public string[] Corner;
        }

        public class ManipulationPermissions : BasePermissions<ManipulationPermissions, Model.Items.ManipulationPermissions>
        {
            public bool? AllowDelete;
            public bool? AllowMoveHorizontal;
            public bool? AllowMoveVertical;
            public bool? AllowDragAndDrop;
            public bool? AllowRotate;
            public ResizeGripsPermissions ResizeGrips;

            /// <summary>
            /// Applies the same null-keeps rule by hand. The resize grips are written into the
            /// existing dst.ResizeGrips object rather than replacing it, so that object must
            /// already exist. Corner is cloned for the same reason as in the mapper.
            /// </summary>
            public override void CopyTo(Model.Items.ManipulationPermissions dst)
            {
                dst.AllowDelete = AllowDelete ?? dst.AllowDelete;
                dst.AllowMoveHorizontal = AllowMoveHorizontal ?? dst.AllowMoveHorizontal;
                dst.AllowMoveVertical = AllowMoveVertical ?? dst.AllowMoveVertical;
                dst.AllowRotate = AllowRotate ?? dst.AllowRotate;
                dst.AllowDragAndDrop = AllowDragAndDrop ?? dst.AllowDragAndDrop;
                if (ResizeGrips != null)
                {
                    dst.ResizeGrips.Edge = ResizeGrips.Edge ?? dst.ResizeGrips.Edge;
                    dst.ResizeGrips.Corner = ResizeGrips.Corner != null ? (string[])ResizeGrips.Corner.Clone() : dst.ResizeGrips.Corner;
                }
            }
        }

        public class VisualizationPermissions : BasePermissions<VisualizationPermissions, Model.Items.VisualizationPermissions>
        {
            public bool? NoPrint;
            public bool? NoShow;

            /// <summary>
            /// Returns an instance with every flag null. Under the null-keeps rule, copying it
            /// leaves the destination unchanged.
            /// </summary>
            public static VisualizationPermissions GetDefault()
            {
                return new VisualizationPermissions();
            }
        }

        public class TextPermissions : BasePermissions<TextPermissions, Model.Items.TextPermissions>
        {
            public bool? AllowChangeText;
            public bool? AllowChangeFont;
            public bool? AllowChangeFontSize;
            public bool? AllowChangeFontColor;
            public bool? AllowChangeTextAlignment;
            public bool? AllowChangeTextBIU;
            public bool? AllowChangeShadow;
            public bool? AllowChangeStroke;
            public bool? AllowTextFormatting;
            public bool? AllowChangeStrokeColor;
        }

        public class PlaceholderPermissions : BasePermissions<PlaceholderPermissions, Model.Items.PlaceholderPermissions>
        {
            public bool? AllowEditContent;
            public bool? ShowSelectButton;
            public bool? ShowHandleButton;
            public bool? ShowDoneButton;
        }

        public class ShapePermissions : BasePermissions<ShapePermissions, Model.Items.ShapePermissions>
        {
            public bool? AllowChangeBorderWidth;
            public bool? AllowChangeFillColor;
            public bool? AllowChangeBorderColor;
        }

        public class FrontendPermissions : BasePermissions<FrontendPermissions, Model.Items.FrontendPermissions>
        {
            public bool? DisplayInObjectInspector;
        }

        public class PathBoundedTextPermissions : BasePermissions<PathBoundedTextPermissions, Model.Items.PathBoundedTextPermissions>
        {
            public bool? AllowChangeColumnCount;
        }

        public class GroupItemPermissions : BasePermissions<GroupItemPermissions, Model.Items.GroupItemPermissions>
        {
            public bool? AllowReplaceContent;
        }

        /// <summary>
        /// Inherits the mapper-based CopyTo, but FrameConfig.ApplyTo routes these flags through
        /// ApplyViolationSettings instead.
        /// </summary>
        public class ViolationSettings : BasePermissions<ViolationSettings, Model.Items.ViolationSettings>
        {
            public bool? AllowSafetyLines;
            public bool? AllowRegion;
            public bool? AllowShape;
            public bool? AllowTextCrop;
            public bool? AllowImageQuality;
            public bool? AllowBleedArea;
            public bool? AllowInPlaceText;
        }

        public class ItemPermissions : BasePermissions<ItemPermissions, Model.Items.ItemPermissions>
        {
            public bool? AllowZOrderChange;
            public bool? AllowRemoveOnLayoutChange;
            public bool? AllowOpacityChange;

            /// <summary>
            /// Hand-written counterpart of the mapper rule: each null flag keeps the destination's
            /// value.
            /// </summary>
            public override void CopyTo(Model.Items.ItemPermissions dst)
            {
                dst.AllowZOrderChange = AllowZOrderChange ?? dst.AllowZOrderChange;
                dst.AllowOpacityChange = AllowOpacityChange ?? dst.AllowOpacityChange;
                dst.AllowRemoveOnLayoutChange = AllowRemoveOnLayoutChange ?? dst.AllowRemoveOnLayoutChange;
            }
        }

        public class ImagePermissions : BasePermissions<ImagePermissions, Model.Items.ImagePermissions>
        {
            public bool? AllowChangeImage;
            public bool? AllowEditImage;
            public bool? AllowKeepOverlayColor;
        }

        public class BarcodePermissions : BasePermissions<BarcodePermissions, Model.Items.BarcodePermissions>
        {
            public bool? AllowChangeBarcodeType;
            public bool? AllowChangeBarcodeColor;
            public bool? AllowChangeBarcodeContent;
        }

        /// <summary>
        /// These members are strings and a string array, so the bool? null-keeps conversion does
        /// not apply. They go through the mapper's by-name member mapping.
        /// </summary>
        public class ThemeBinding : BasePermissions<ThemeBinding, Model.Items.ThemeBinding>
        {
            public string Text;
            public string Stroke;
            public string Shadow;
            public string Img;
            public string Border;
            public string Fill;
            public string TextFill;
            public string Line;
            public string Altline;
            public string Horizontal;
            public string Vertical;
            public string Barcode;
            public string[] Styles;
        }

        /// <summary>
        /// Thrown by ApplyTo(BaseTextItem) when a character limit, line count or line length is
        /// zero or negative. The message names the text element.
        /// </summary>
        public class MarkerArgumentOutOfRangeException : Exception
        {
            public MarkerArgumentOutOfRangeException(string message) : base(message)
            {
            }
        }

        public enum AutoLayoutAlignItems
        {
            None,
            Center,
            Start,
            End,
            Auto
        }

        /// <summary>
        /// Three states rather than a bool, so a frame can ask for a plain group or an auto-layout
        /// group.
        /// </summary>
        public enum Group
        {
            False,
            True,
            AutoLayout
        }
    }
}
