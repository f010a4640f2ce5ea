/*
 * Holds the shared state of a text layout item on top of a rectangle item: the text and its line
 * limits, font, colour, spacing, scaling, stroke, shadow and permission settings. Most setters
 * compare the new value with the stored one, floats within Math.Utils.DefaultTolerance, and raise
 * PropertyChanged only on a real change. The Text getter trims the stored text to MaxLineCount and
 * MaxLineLength on every read unless the text is valid XML. TextPermissions and the
 * TextViolationSettings are subscribed to OnPermissionsChanged, and that subscription is moved
 * whenever either object is replaced. ApplyPermissionsConstrain derives toolbar and render-type
 * restrictions from them. Equals, GetHashCode and DeepClone cover the text properties on top of
 * the base item, and DeepClone needs the derived class to supply the clone instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    /// <summary>
    /// Class for lowlevel layout item.
    /// </summary>
    public abstract class BaseTextItem : RectangleItem
    {
        /// <summary>
        /// Name/Text pair stored in Values; two values are equal only when their runtime types
        /// match exactly and both strings compare equal ordinally, so an instance of a derived
        /// value type never equals a plain one.
        /// </summary>
        public class BaseTextValue
        {
            public string Name;
            public string Text;

            /// <summary>
            /// Copying the two string references is enough for independence because strings are
            /// immutable.
            /// </summary>
            public BaseTextValue Clone()
            {
                return new BaseTextValue()
                {
                    Name = Name,
                    Text = Text
                };
            }

            public override bool Equals(object obj)
            {
                var other = obj as BaseTextValue;
                return other != null && other.GetType() == GetType()
                    && string.Equals(Name, other.Name) && string.Equals(Text, other.Text);
            }

            public override int GetHashCode()
            {
                // A null member contributes 0; multiplying the Name hash by 397 before xoring in
                // Text means swapping Name and Text generally changes the hash.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Text != null ? Text.GetHashCode() : 0);
            }
        }

        //Fields
        private string _text;
        private FontSettings _font;
        private bool _underline;
        private int? _characterLimit;
        private Color _color;
        private TextAlignment _alignment;
        private float _leading;
        private float _tracking;
        private bool _checkTextCrop;
        private bool _overlapLinesEnabled;
        private float _horizontalScale;
        private float _verticalScale;
        private float _previewScale;
        private StrokeSettings _stroke;
        private ShadowSettings _shadow;
        private float _baselineShift;
        private bool _overprintText;
        private TextPermissions _textPermissions;
        private int? _maxLineCount;
        /// <summary>
        /// Public mutable list: SetColorProfile edits its entries in place, Equals compares it in
        /// order, and DeepClone gives the clone a new list holding the same Color instances.
        /// </summary>
        public List<Color> ColorPalette = new List<Color>();
        /// <summary>
        /// Starts as empty, and the OriginalText getter also turns a null into empty, so readers
        /// never see null.
        /// </summary>
        private string _originalText = "";

        /// <summary>
        /// TypeNameHandling.None makes Json.NET write no type-name metadata for this member
        /// whatever the serializer-wide setting is; both sequences start empty rather than null, so
        /// SequenceEqual and Aggregate work on a new item.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public IEnumerable<InStringPlaceholder> Placeholders = Enumerable.Empty<InStringPlaceholder>();

        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public IEnumerable<BaseTextValue> Values = Enumerable.Empty<BaseTextValue>();

        /// <summary>
        /// Creates New Instance BaseTextItem.
        /// </summary>
        /// <param name="text">Text.</param>
        protected BaseTextItem(string text) : this(
            text, null, 10)
        {
        }

        /// <summary>
        /// Runs the base constructor first, then sets defaults mostly through the property setters,
        /// so a setter raises a notification only where the default differs from the field's
        /// initial value: PreviewScale goes from 0 to 1 and notifies, while Leading = 0 returns
        /// early.
        /// </summary>
        protected BaseTextItem(string text, string fontPostScriptName, float fontSize) : base()
        {
            IncludeBorder = true; // requred for correct hit testing

            //By default border is not shown
            base.BorderWidth = 0;
           
            // With BorderWidth 0 and a transparent fill, the underlying rectangle draws nothing
            // visible by default.
            base.FillColor = RgbColor.Transparent;

            Text = text;
            Font = new FontSettings{ PostScriptName = fontPostScriptName, Size = fontSize};
            Color = RgbColor.Black;
            // Assigned to the fields directly, so overrides of the virtual scale setters in
            // subclasses are not run during construction and no change notice is raised.
            _horizontalScale = 1;
            _verticalScale = 1;
            PreviewScale = 1;
            Alignment = TextAlignment.Left;
            Leading = 0;
            Tracking = 0;
            // Subscribed directly rather than through the TextPermissions setter, which would also
            // run ApplyPermissionsConstrain and force an OnPermissionsChanged call.
            _textPermissions = new TextPermissions();
            _textPermissions.PropertyChanged += OnPermissionsChanged;
            // Detaches the handler from the settings object created by the base before replacing
            // it, otherwise the discarded instance would keep calling this item's handler.
            _violationSettings.PropertyChanged -= OnPermissionsChanged;
            _violationSettings = new TextViolationSettings();
            _violationSettings.PropertyChanged += OnPermissionsChanged;
            // The flag is set only while these toolbar defaults are written and is cleared right
            // afterwards.
            _ignorePermissionsChange = true;
            ItemPermissions.AllowRemoveOnLayoutChange = true;
            ItemPermissions.ItemToolbarPermissions.ShowSelectButton = false;
            ItemPermissions.ItemToolbarPermissions.ShowEditButton = true;
            _ignorePermissionsChange = false;
        }

        /// <summary>
        /// Gets or sets text.
        /// </summary>
        public string Text
        {
            get
            {
                return this.GetUpdatedText();
            }
            set
            {
                // The comparison is against the stored raw text, not the trimmed view, and the
                // value is stored unchanged; the line limits apply only when Text is read.
                if (_text == value)
                    return;

                _text = value;
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Builds the view that Text returns. Example: with MaxLineCount 2, MaxLineLength 3 and
        /// text "abcd\nef\ngh", the lines become ["abcd","ef"] and then ["abc","ef"], giving
        /// "abc\nef".
        /// </summary>
        private string GetUpdatedText()
        {
            // Text that parses as XML (formatted markup) is returned untouched; the limits below
            // apply only to plain text.
            if (TextUtils.IsValidXml(_text))
                return _text;

            // Null and 0 both mean no limit, so with both limits unset the raw text comes back as
            // it is.
            var isMaxLineCountNull = !MaxLineCount.HasValue || MaxLineCount == 0;
            var isMaxLineLengthNull = !MaxLineLength.HasValue || MaxLineLength == 0;
            if (isMaxLineCountNull && isMaxLineLengthNull)
                return _text;

            // Splits on "\n" only; in text with "\r\n" endings, each "\r" stays on its line and
            // counts toward MaxLineLength.
            var lines = _text.Split(new[]{"\n"}, StringSplitOptions.None).ToList();
            if (!isMaxLineCountNull)
            {
                // Keeps the first MaxLineCount lines and drops the rest.
                if (lines.Count > MaxLineCount.Value)                
                    lines.RemoveRange(MaxLineCount.Value, lines.Count - MaxLineCount.Value);
            }

            if (!isMaxLineLengthNull)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    // Count() counts UTF-16 characters, matching the index Substring cuts at.
                    if (lines[i].Count() > MaxLineLength.Value)
                        lines[i] = lines[i].Substring(0, MaxLineLength.Value);
                }
            }

            return string.Join("\n", lines.ToArray());
        }

        public FontSettings Font
        {
            get { return _font; }
            set
            {
                // Compared through Equals rather than by reference, so assigning an equal
                // FontSettings instance changes nothing and raises no notice.
                if (FontSettings.Equals(_font, value))
                    return;

                _font = value;
                OnPropertyChanged("Font");
            }
        }

        public TextAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment == value)
                    return;

                _alignment = value;
                OnPropertyChanged("Alignment");
            }
        }

        /// <summary>
        /// Gets or sets whether the text is underlined.
        /// </summary>
        public bool Underline
        {
            get { return _underline; }
            set
            {
                if (_underline == value)
                    return;

                _underline = value;
                OnPropertyChanged("Underline");
            }
        }

        /// <summary>
        /// Gets or sets text color.
        /// </summary>
        /// <exception cref="NotSupportedException">Value is a 16-bit color</exception>
        public Color Color
        {
            get { return _color; }
            set
            {
                // The extended-colour check comes before the equality check, so even reassigning
                // the current colour throws if it is extended; null is accepted.
                if (value != null && value.IsExtended)
                    throw new NotSupportedException(@"16-bit colors are not supported.");

                if (_color == value)
                    return;

                _color = value;

                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Gets or sets distance between characters in base address.
        /// </summary>
        public float Tracking
        {
            get { return _tracking; }
            set
            {
                // A change smaller than DefaultTolerance is ignored: the stored value stays and no
                // notice is raised.
                if (Math.Utils.EqualsOfFloatNumbers(_tracking, value, Math.Utils.DefaultTolerance))
                    return;

                _tracking = value;
                OnPropertyChanged("Tracking");
            }
        }

        /// <summary>
        /// Gets or sets Leading of lines.
        /// </summary>
        public float Leading
        {
            get { return _leading; }
            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(_leading, value, Math.Utils.DefaultTolerance))
                    return;

                _leading = value;
                OnPropertyChanged("Leading");
            }
        }

        /// <summary>
        /// Gets or sets horizontal scale factor.
        /// </summary>
        public virtual float HorizontalScale
        {
            get { return _horizontalScale; }
            set
            {
                // A value within tolerance of zero is turned into 1: setting 0 stores 1, while
                // setting 0.5 stores 0.5.
                value = !Math.Utils.EqualsOfFloatNumbers(0, value, Math.Utils.DefaultTolerance) ? value : 1;

                if (Math.Utils.EqualsOfFloatNumbers(_horizontalScale, value, Math.Utils.DefaultTolerance))
                    return;

                _horizontalScale = value;
                OnPropertyChanged("HorizontalScale");
            }
        }

        /// <summary>
        /// Gets or sets vertical scale factor.
        /// </summary>
        public virtual float VerticalScale
        {
            get { return _verticalScale; }
            set
            {
                // Same zero-to-1 rule as HorizontalScale.
                value = !Math.Utils.EqualsOfFloatNumbers(0, value, Math.Utils.DefaultTolerance) ? value : 1;

                if (Math.Utils.EqualsOfFloatNumbers(_verticalScale, value, Math.Utils.DefaultTolerance))
                    return;

                _verticalScale = value;
                OnPropertyChanged("VerticalScale");
            }
        }

        /// <summary>
        /// When True, Editor marks items overflowing the layout or placeholder.
        /// </summary>
        /// <remarks>
        /// When True, Editor marks items overflowing the layout or placeholder.
        /// </remarks>
        public bool CheckTextCrop
        {
            get { return _checkTextCrop; }
            set
            {
                if (_checkTextCrop == value)
                    return;

                _checkTextCrop = value;
                OnPropertyChanged("CheckTextCrop");
            }
        }

        /// <summary>
        /// Gets or sets whether Autofit will reduce the font size so individual lines don't overlap.
        /// </summary>
        public bool OverlapLinesEnabled
        {
            get { return _overlapLinesEnabled; }
            set
            {
                if (_overlapLinesEnabled == value)
                    return;

                _overlapLinesEnabled = value;
                OnPropertyChanged("OverlapLinesEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the custom Scale property. Show how often a preview text should be displayed compared to the original text.
        /// </summary>
        public float PreviewScale
        {
            get { return _previewScale; }
            set
            {
                // Unlike the two scale factors, zero is stored here as given.
                if (Math.Utils.EqualsOfFloatNumbers(_previewScale, value, Math.Utils.DefaultTolerance))
                    return;

                _previewScale = value;
                OnPropertyChanged("PreviewScale");
            }
        }

        /// <summary>
        /// Gets or sets the Stroke properties.
        /// </summary>
        public StrokeSettings Stroke
        {
            get { return _stroke; }
            set
            {
                // The static Equals handles null on either side, so clearing Stroke or Shadow to
                // null is detected as a change; editing the current instance in place raises no
                // notice here.
                if (Equals(_stroke, value))
                    return;

                _stroke = value;
                OnPropertyChanged("Stroke");
            }
        }

        /// <summary>
        /// Gets or sets the Shadow properties.
        /// </summary>
        public ShadowSettings Shadow
        {
            get { return _shadow; }
            set
            {
                if (Equals(_shadow, value))
                    return;

                _shadow = value;
                OnPropertyChanged("Shadow");
            }
        }

        /// <summary>
        ///  Gets or sets the numbers of character available for editing.
        /// </summary>
        public int? CharacterLimit
        {
            get { return _characterLimit; }
            set
            {
                // Nullable comparison: null equals null, but null and 0 differ and notify.
                if (_characterLimit == value)
                    return;

                _characterLimit = value;
                OnPropertyChanged("CharacterLimit");
            }
        }

        /// <summary>
        ///  Gets or sets the numbers of character available for editing per each line.
        /// </summary>
        public int? MaxLineLength { get; set; }        

        /// <summary>
        ///  Gets or sets the maximum number of lines.
        /// </summary>
        public virtual int? MaxLineCount
        {
            // Plain storage with no change notification; GetUpdatedText reads it on every Text
            // read.
            get { return _maxLineCount; }
            set { _maxLineCount = value; }
        }

        /// <summary>
        /// Gets or sets the baseline shift value.
        /// </summary>
        public float BaselineShift
        {
            get { return _baselineShift; }
            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(_baselineShift, value, Math.Utils.DefaultTolerance))
                    return;

                _baselineShift = value;
                OnPropertyChanged("BaselineShift");
            }
        }

        /// <summary>
        /// Gets or sets the text permissions.
        /// </summary>
        public TextPermissions TextPermissions
        {
            get { return _textPermissions; }
            set 
            {
                // A null value is rejected before the old object is detached, so a failed set
                // leaves the existing subscription in place.
                if (value == null) 
                    throw new ArgumentNullException("TextPermissions cannot be null");
                
                if (_textPermissions != null)
                    _textPermissions.PropertyChanged -= OnPermissionsChanged;

                _textPermissions = value;
                
                // Constraints are applied before the handler is attached, so their writes to the
                // new object do not fire it; one explicit call with null sender and arguments then
                // reports the replacement.
                ApplyPermissionsConstrain();
                _textPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged(null, null);
            }
        }

        /// <summary>
        /// Gets or sets the violation settings.
        /// </summary>
        public new TextViolationSettings ViolationSettings
        {
            // The as-cast yields null if the base holds settings of another type.
            get { return _violationSettings as TextViolationSettings; }
            set { SetViolationSettings(value); }
        }

        protected override void SetViolationSettings(ViolationSettings value)
        {
            // A null value is rejected here too, because null is not a TextViolationSettings.
            if (!(value is TextViolationSettings))
                throw new ArgumentException("Shape ViolationSettings property must has TextViolationSettings type!");
            base.SetViolationSettings(value);
        }

        /// <summary>
        /// Adds text rules to the base constraints: the select button is always constrained off,
        /// the edit button follows AllowChangeText, and a non-normal render type turns off colour,
        /// shadow and stroke changes.
        /// </summary>
        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();
            if (ItemPermissions?.ItemToolbarPermissions != null)
            {
                this.ItemPermissions.ItemToolbarPermissions.ShowSelectButtonConstraint = false;
                // False forbids the edit button when text changes are not allowed; null leaves it
                // unconstrained.
                this.ItemPermissions.ItemToolbarPermissions.ShowEditButtonConstraint =
                    !TextPermissions.AllowChangeText ? (bool?)false : null;
            }

            if (IsRenderTypeIsNormal)
                return;

            // These permissions are only ever set to false here, so a later call with a normal
            // render type does not turn them back on.
            TextPermissions.AllowChangeFontColor = false;
            TextPermissions.AllowChangeShadow = false;
            TextPermissions.AllowChangeStroke = false;
        }

        protected override bool CanSetIsVariable()
        {
            return true;
        }

        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            // Each subscribe override adds the text-permissions handler on top of the base
            // subscriptions and is matched by the unsubscribe below, so pairs of calls leave
            // exactly the subscriptions they started with.
            _textPermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _textPermissions.PropertyChanged -= OnPermissionsChanged;
        }

        public bool IsTextPlaceholder { get; set; }

        /// <summary>
        ///  Gets or sets the original text.
        /// </summary>
        public string OriginalText
        {
            // Null is read back as empty.
            get { return _originalText ?? ""; }
            set { _originalText = value; }
        }
        
        /// <summary>
        ///  Switches the printing of text using spot colors on and off.
        /// </summary>
        public bool OverprintText
        {
            get { return _overprintText; }
            set
            {
                if (value == _overprintText) 
                    return;

                _overprintText = value;
                OnPropertyChanged("OverprintText");
            }
        }

        public string ListStyles { get; set; }

        /// <summary>
        /// Passes the profile on to the text colour, the stroke and shadow colours and each palette
        /// entry. Example: a CMYK profile with colorSpace CMYK goes to CMYK colours only, and RGB
        /// colours keep their own profile.
        /// </summary>
        public override void SetColorProfile(string profile, ColorSpace colorSpace)
        {
            base.SetColorProfile(profile, colorSpace);

            if(Color != null)
            {
                // A null profile clears the profile of every colour whatever its space; a non-null
                // one goes only to colours in the matching space.
                if (profile == null || Color.ColorSpace == colorSpace)
                    Color.Profile = profile;
            }

            if (Stroke?.Color != null
                    && (profile == null
                    || Stroke?.Color.ColorSpace == colorSpace))
                Stroke.Color.Profile = profile;

            if (Shadow?.Color != null
                    && (profile == null
                    || Shadow?.Color.ColorSpace == colorSpace))
                Shadow.Color.Profile = profile;

            foreach (var color in ColorPalette)
                if (profile == null || color.ColorSpace == colorSpace)
                    color.Profile = profile;
        }

        /// <summary>
        /// Every comparison is evaluated first and then combined; floats match within
        /// DefaultTolerance, Text compares the trimmed views, and Values, Placeholders and
        /// ColorPalette must match element by element in the same order.
        /// </summary>
        protected bool Equals(BaseTextItem other)
        {
            var baseEuals = base.Equals((ShapeItem) other);
            var transformEqual = Math.Transform.AreEqualValues(Transform, other.Transform);
            var underlineEquals = Underline.Equals(other.Underline);
            var textEquals = string.Equals(Text, other.Text);
            var fontEquals = Font.Equals(other.Font);
            var colorEquals = Model.Utils.ColorUtils.EqualsOfColor(Color, other.Color);
            var permissionEqual = Equals(TextPermissions, other.TextPermissions);
            var alignmentEquals = Alignment == other.Alignment;
            var valuesEquals = Values.SequenceEqual(other.Values);
            var originalTextEquals = string.Equals(OriginalText, other.OriginalText);
            var placeholders = Placeholders.SequenceEqual(other.Placeholders);

            var trackingEquals = Math.Utils.EqualsOfFloatNumbers(Tracking, other.Tracking, Math.Utils.DefaultTolerance);
            var leadingEquals = Math.Utils.EqualsOfFloatNumbers(Leading, other.Leading, Math.Utils.DefaultTolerance);
            var horizontalScaleEquals = Math.Utils.EqualsOfFloatNumbers(HorizontalScale, other.HorizontalScale, Math.Utils.DefaultTolerance);
            var verticalScaleEquals = Math.Utils.EqualsOfFloatNumbers(VerticalScale, other.VerticalScale, Math.Utils.DefaultTolerance);
            var overlapLinesEnabled = OverlapLinesEnabled == other.OverlapLinesEnabled;
            var previewScaleEquals = Math.Utils.EqualsOfFloatNumbers(PreviewScale, other.PreviewScale, Math.Utils.DefaultTolerance);
            var isTextPlaceholder = IsTextPlaceholder == other.IsTextPlaceholder;
            var strokeEquals = Equals(Stroke, other.Stroke);
            var shadowEquals = Equals(Shadow, other.Shadow);
            var maxLineLengthEquals = MaxLineLength == other.MaxLineLength;
            var maxLineCountEquals = MaxLineCount == other.MaxLineCount;
            var characterLimitEquals = CharacterLimit == other.CharacterLimit;
            var colorPaletteEquals = ColorPalette.SequenceEqual(other.ColorPalette);
            var baselineShiftEquals = Math.Utils.EqualsOfFloatNumbers(BaselineShift, other.BaselineShift, Math.Utils.DefaultTolerance);
            var overprintTextEquals = OverprintText == other.OverprintText;
            var listStylesEquals = ListStyles == other.ListStyles;

            return baseEuals && transformEqual && underlineEquals && textEquals && fontEquals && colorEquals 
                && permissionEqual && alignmentEquals && valuesEquals && originalTextEquals && placeholders
                && trackingEquals && leadingEquals && horizontalScaleEquals
                && verticalScaleEquals && overlapLinesEnabled && previewScaleEquals
                && isTextPlaceholder && strokeEquals && shadowEquals
                && maxLineLengthEquals && maxLineCountEquals && characterLimitEquals && colorPaletteEquals
                && baselineShiftEquals && overprintTextEquals && listStylesEquals;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact same runtime type, so a base-class item never equals a subclass
            // item with the same values.
            return obj.GetType() == GetType() && Equals((BaseTextItem) obj);
        }

        public override int GetHashCode()
        {
            // Folds each field in with the multiply-by-397-and-xor pattern; Values and
            // Placeholders are folded element by element in order, so reordering them changes the
            // hash just as it breaks SequenceEqual.
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ (Text != null ? Text.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (ListStyles != null ? ListStyles.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ Font.GetHashCode();
            hashCode = (hashCode * 397) ^ (int)Alignment;
            hashCode = (hashCode * 397) ^ Underline.GetHashCode();
            hashCode = (hashCode * 397) ^ Color.GetHashCode();
            hashCode = (hashCode * 397) ^ Tracking.GetHashCode();
            hashCode = (hashCode * 397) ^ Leading.GetHashCode();
            hashCode = (hashCode * 397) ^ HorizontalScale.GetHashCode();
            hashCode = (hashCode * 397) ^ VerticalScale.GetHashCode();
            hashCode = (hashCode * 397) ^ OverlapLinesEnabled.GetHashCode();
            hashCode = (hashCode * 397) ^ PreviewScale.GetHashCode();
            hashCode = (hashCode * 397) ^ (Stroke != null ? Stroke.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Shadow != null ? Shadow.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (_textPermissions != null ? _textPermissions.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ IsTextPlaceholder.GetHashCode();
            hashCode = (hashCode * 397) ^ (OriginalText != null ? OriginalText.GetHashCode() : 0);
            hashCode = Values.Aggregate(hashCode, (current, value) => current * 397 ^ (value != null ? value.GetHashCode() : 0));
            hashCode = Placeholders.Aggregate(hashCode, (current, placeholder) => current * 397 ^ (placeholder != null ? placeholder.GetHashCode() : 0));
            hashCode = (hashCode * 397) ^ BaselineShift.GetHashCode();
            hashCode = (hashCode * 397) ^ (CharacterLimit.HasValue ? CharacterLimit.Value.GetHashCode() : 0);

            return hashCode;
        }

        /// <summary>
        /// Creates deep clone of TextItem.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false) 
        {
            // The derived class must create the clone instance and pass it in; a null clone throws
            // InvalidOperationException. The base copies its own state first, then the text
            // properties are set on top.
            if (clone == null)
                throw new InvalidOperationException();

            base.DeepClone(clone, keepIds);
            (clone as BaseTextItem).Text = Text;
            (clone as BaseTextItem).Font = new FontSettings(Font);
            (clone as BaseTextItem).Alignment = Alignment;
            (clone as BaseTextItem).Underline = Underline;
            (clone as BaseTextItem).Color = Color;
            (clone as BaseTextItem).Tracking = Tracking;
            (clone as BaseTextItem).Leading = Leading;
            (clone as BaseTextItem).HorizontalScale = HorizontalScale;
            (clone as BaseTextItem).VerticalScale = VerticalScale;
            (clone as BaseTextItem).CheckTextCrop = CheckTextCrop;
            (clone as BaseTextItem).OverlapLinesEnabled = OverlapLinesEnabled;
            (clone as BaseTextItem).PreviewScale = PreviewScale;
            (clone as BaseTextItem).Stroke = Stroke?.Clone();
            (clone as BaseTextItem).Shadow = Shadow?.Clone();
            (clone as BaseTextItem).MaxLineLength = MaxLineLength;
            (clone as BaseTextItem)._maxLineCount = MaxLineCount;
            (clone as BaseTextItem).TextPermissions = TextPermissions.Clone();
            (clone as BaseTextItem).IsTextPlaceholder = IsTextPlaceholder;
            (clone as BaseTextItem).OriginalText = OriginalText;
            (clone as BaseTextItem).Placeholders = Placeholders?.Select(x => x.Clone()).ToList();
            (clone as BaseTextItem).Values = Values?.Select(x => x.Clone()).ToList();
            (clone as BaseTextItem).ColorPalette = ColorPalette?.Select(x => x).ToList();
            (clone as BaseTextItem).BaselineShift = BaselineShift;
            (clone as BaseTextItem).OverprintText = OverprintText;
            (clone as BaseTextItem).ListStyles = ListStyles;
            (clone as BaseTextItem).CharacterLimit = CharacterLimit;

            return clone;
        }
    }
}
