/*
 * Models a block of text laid out inside a rectangle, together with its layout options: an
 * optional wrapping path and margin, paragraph settings, vertical alignment and orientation, fit,
 * shrink and overflow choices, stored original scales, and first-baseline placement. Each setter
 * compares the new value with the stored one, using the tolerance helpers from Model.Math.Utils or
 * TextUtils where it can, and returns early on a match. As a result, OnPropertyChanged fires only
 * when a value really changes. SourceRectangle exposes TextRectangle, so the rectangle given to
 * the constructor becomes the item's source bounds. Equals adds a field-by-field comparison to
 * base text equality, and DeepClone writes the fields straight into a new or supplied clone.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Newtonsoft.Json;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using TextUtils = Dalrivex.DesignAtoms.Model.Utils.TextUtils;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Utils = Dalrivex.DesignAtoms.Model.Math.Utils;

    /// <summary>
    /// Annotation object. Encapsulates all information about text annotation.
    /// </summary>
    public class BoundedTextItem : BaseTextItem, IWrappedTextItem, IBoundedTextItem
    {
        /// <summary>
        /// Starts as the empty rectangle at the origin; the constructor then assigns its argument
        /// through the TextRectangle setter.
        /// </summary>
        private RectangleF _textRectangle = new RectangleF();
        private TextVerticalAlignment _verticalAlignment;
        private bool _isVertical;
        /// <summary>
        /// Null means no fit mode is scheduled.
        /// </summary>
        private FitMode? _scheduledFitMode;
        private ShrinkMode _shrinkMode;
        private OverflowStrategy _overflowStrategy;
        /// <summary>
        /// Null means no original vertical scale is stored; the setter and Equals compare it with
        /// EqualsOfNullableFloats, so null only matches null.
        /// </summary>
        private float? _originalVerticalScale = null;
        private float? _originalHorizontalScale = null;
        private FirstBaselineOffset _firstBaselineOffset;
        private float _firstBaselineMinOffset;

        /// <summary>
        /// Delegates with empty text, an empty rectangle, a null font name and size 10; DeepClone
        /// uses this constructor to create a fresh instance.
        /// </summary>
        public BoundedTextItem(): this("", new RectangleF(), null, 10)
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="BoundedTextItem"/> with default settings and specified text.
        /// </summary>
        /// <param name="text">Annotation text.</param>
        /// <param name="rectangle">The area that occupies this text annotation on the design surface in the units of <see cref="BaseDesignItem.Units">BaseDesignItem.Units</see> property.</param>
        /// <param name="fontPostScriptName">PostScript name of font</param>
        /// <param name="fontSize">The font size of text.</param>
        [JsonConstructor]
        public BoundedTextItem(string text = "", RectangleF rectangle = new RectangleF(), 
                               string fontPostScriptName = null, float fontSize = 10) : base(text, fontPostScriptName, fontSize)
        {
            // Goes through the setter, so an empty rectangle matches the default field and no
            // change notification is raised during construction.
            TextRectangle = rectangle;
        }
        /// <summary>
        /// The area in which the text of this annotation is fit in (in units defined by <see cref="BaseDesignItem.Units">BaseDesignItem.Units</see> property).
        /// </summary>
        public RectangleF TextRectangle
        {
            get
            {
                return _textRectangle;
            }
            set
            {
                // Compares with tolerance, so float noise in a recomputed rectangle does not
                // trigger a notification.
                if (Model.Math.Utils.EqualsOfRectangleF(_textRectangle, value))
                    return;
                _textRectangle = value;
                OnPropertyChanged(nameof(TextRectangle));
            }
        }

        /// <summary>
        /// Wrapping path.
        /// </summary>
        public Path WrappingPath { get; set; } = null;

        /// <summary>
        /// Default margin is 7; the setter compares with EqualsOfFloatNumbers before notifying.
        /// </summary>
        private float _wrappingMargin = 7f;
        public float WrappingMargin
        {
            get { return _wrappingMargin; }
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_wrappingMargin, value))
                    return;
                _wrappingMargin = value;
                OnPropertyChanged(nameof(WrappingMargin));
            }
        }

        /// <summary>
        /// Vertical alignment of text within its area.
        /// </summary>
        public TextVerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set
            {
                if (_verticalAlignment == value) return;
                _verticalAlignment = value;
                OnPropertyChanged(nameof(VerticalAlignment));
            }
        }

        /// <summary>
        /// Starts as a default instance, so the getter is non-null unless null is assigned;
        /// DeepClone carries a null through as null.
        /// </summary>
        private ParagraphSettings _paragraphSettings = new ParagraphSettings();
        /// <summary>
        /// <see cref="ParagraphSettings"/> object for text wrapping and drawing.
        /// </summary>
        [JsonConverter(typeof(ParagraphSettingsConverter))]
        public ParagraphSettings ParagraphSettings
        {
            get { return _paragraphSettings; }
            set
            {
                if (TextUtils.EqualsOfParagraphSettings(_paragraphSettings, value))
                    return;
                _paragraphSettings = value;
                OnPropertyChanged(nameof(ParagraphSettings));
            }
        }

        /// <summary>
        /// Specifies whether this annotation is drawn vertically.
        /// </summary>
        public bool IsVertical
        {
            get { return _isVertical; }
            set
            {
                if (_isVertical == value)
                    return;
                _isVertical = value;
                OnPropertyChanged(nameof(IsVertical));
            }            
        }

        public FitMode? ScheduledFitMode
        {
            get
            {
                return _scheduledFitMode;
            }
            set
            {
                // object.Equals on the nullable treats two nulls as equal and a null against a set
                // value as different.
                if (Equals(_scheduledFitMode, value))
                {
                    return;
                }
                _scheduledFitMode = value;
                OnPropertyChanged(nameof(ScheduledFitMode));
            }
        }

        public ShrinkMode ShrinkMode
        {
            get
            {
                return _shrinkMode;
            }
            set
            {
                if (_shrinkMode == value) return;
                _shrinkMode = value;
                OnPropertyChanged(nameof(ShrinkMode));
            }
        }

        public OverflowStrategy OverflowStrategy
        {
            get
            {
                return _overflowStrategy;
            }
            set
            {
                if (_overflowStrategy == value) return;
                _overflowStrategy = value;
                OnPropertyChanged(nameof(OverflowStrategy));
            }
        }

        public float? OriginalVerticalScale
        {
            get { return _originalVerticalScale; }
            set { 
                if (Model.Math.Utils.EqualsOfNullableFloats(_originalVerticalScale,value))
                    return;
                _originalVerticalScale = value;
                OnPropertyChanged(nameof(OriginalVerticalScale));
            } 
        }

        public float? OriginalHorizontalScale
        {
            get { return _originalHorizontalScale; }
            set
            {
                if (Model.Math.Utils.EqualsOfNullableFloats(_originalHorizontalScale, value))
                    return;
                _originalHorizontalScale = value;
                OnPropertyChanged(nameof(OriginalHorizontalScale));
            }
        }

        /// <summary>
        /// Defines first baseline position.
        /// </summary>
        public FirstBaselineOffset FirstBaselineOffset
        {
            get
            {
                return _firstBaselineOffset;
            }
            set
            {
                if (_firstBaselineOffset == value) return;
                _firstBaselineOffset = value;
                OnPropertyChanged(nameof(FirstBaselineOffset));
            }
        }


        /// <summary>
        /// Specifies minimal value for first baseline offset. 
        /// </summary>
        public float FirstBaselineMinOffset
        {
            get
            {
                return _firstBaselineMinOffset;
            }
            set
            {
                if (Model.Math.Utils.EqualsOfNullableFloats(_firstBaselineMinOffset, value))
                    return;
                _firstBaselineMinOffset = value;
                OnPropertyChanged(nameof(FirstBaselineMinOffset));
            }
        }

        /// <summary>
        /// Read-only override that returns TextRectangle, so the item's source bounds always follow
        /// the text rectangle.
        /// </summary>
        public override RectangleF SourceRectangle
        {
            get { return TextRectangle; }
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Every flag is computed before they are combined, so all comparisons run even when an
        /// earlier one already fails. The wrapping paths match when both are null, or when this one
        /// is non-null and equals the other within 0.01. A null path on this side with a non-null
        /// path on the other gives false.
        /// </summary>
        protected bool Equals(BoundedTextItem other)
        {
            var baseTextItemEquals = base.Equals(other);

            var textRectangleEquals = Model.Math.Utils.EqualsOfRectangleF(TextRectangle, other.TextRectangle);
            // Compared exactly with float.Equals here, while the setter uses EqualsOfFloatNumbers.
            var wrappingMarginEquals = WrappingMargin.Equals(other.WrappingMargin);
            var wrappingPathEquals = (WrappingPath == null && other.WrappingPath == null) ||
                    (WrappingPath != null && WrappingPath.Equals(other.WrappingPath, 0.01f));
            var paragraphSettingsEquals = TextUtils.EqualsOfParagraphSettings(ParagraphSettings, other.ParagraphSettings);
            var verticalAlignmentEquals = VerticalAlignment == other.VerticalAlignment;
            var isVerticalEquals = IsVertical == other.IsVertical;
            // Lifted == on the nullable: null equals null, and null never equals a value.
            var scheduledFitModeEquals = ScheduledFitMode == other.ScheduledFitMode;
            var shrinkModeEquals = ShrinkMode.Equals(other.ShrinkMode);
            var overflowStrategyEquals = OverflowStrategy.Equals(other.OverflowStrategy);
            var originalVerticalScaleEquals = Model.Math.Utils.EqualsOfNullableFloats(OriginalVerticalScale, other.OriginalVerticalScale);
            var originalHorizontalScaleEquals = Model.Math.Utils.EqualsOfNullableFloats(OriginalHorizontalScale, other.OriginalHorizontalScale);
            var firstBaselineOffsetEquals = FirstBaselineOffset == other.FirstBaselineOffset;
            var firstBaselineMinOffsetEquals = Model.Math.Utils.EqualsOfFloatNumbers(FirstBaselineMinOffset, other.FirstBaselineMinOffset);

            return baseTextItemEquals &&
                textRectangleEquals &&
                wrappingMarginEquals &&
                wrappingPathEquals &&
                paragraphSettingsEquals &&
                verticalAlignmentEquals &&
                isVerticalEquals &&
                scheduledFitModeEquals &&
                shrinkModeEquals &&
                overflowStrategyEquals &&
                originalVerticalScaleEquals &&
                originalHorizontalScaleEquals &&
                firstBaselineOffsetEquals &&
                firstBaselineMinOffsetEquals;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type check means an instance of a subclass never equals a plain
            // BoundedTextItem, and the reverse also holds.
            if (obj.GetType() != GetType()) return false;
            return Equals((BoundedTextItem)obj);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // When no target is supplied, a new BoundedTextItem is created; the as cast yields
            // null if TItem cannot hold it.
            if (clone == null) clone = new BoundedTextItem() as TItem;
            // The base class copies the inherited state first, then this class's own fields are
            // written.
            base.DeepClone(clone, keepIds);
            var typedClone = clone as BoundedTextItem;
            // Writes the backing fields directly and bypasses the setters, so the clone raises no
            // PropertyChanged for these values.
            typedClone._originalHorizontalScale = _originalHorizontalScale;
            typedClone._originalVerticalScale = _originalVerticalScale;
            typedClone._overflowStrategy = _overflowStrategy;
            typedClone._shrinkMode = _shrinkMode;
            typedClone._scheduledFitMode = _scheduledFitMode;
            typedClone._isVertical = _isVertical;
            // Builds a separate ParagraphSettings from these seven properties, so the clone shares
            // no settings instance with the source; any other property keeps its default.
            typedClone._paragraphSettings = _paragraphSettings == null ? null : new ParagraphSettings()
            {
                Direction = _paragraphSettings.Direction,
                FirstLineIndent = _paragraphSettings.FirstLineIndent,
                LeftIndent = _paragraphSettings.LeftIndent,
                OverlapLines = _paragraphSettings.OverlapLines,
                RightIndent = _paragraphSettings.RightIndent,
                SpaceAfter = _paragraphSettings.SpaceAfter,
                SpaceBefore = _paragraphSettings.SpaceBefore
            };
            typedClone._verticalAlignment = _verticalAlignment;
            // A null wrapping path stays null, otherwise the clone receives the Path returned by
            // Clone.
            typedClone.WrappingPath = (Path)this.WrappingPath?.Clone();
            typedClone._wrappingMargin = _wrappingMargin;
            // RectangleF is a struct, so the clone receives its own copy of location and size.
            typedClone._textRectangle = new RectangleF(_textRectangle.Location, _textRectangle.Size);
            typedClone._firstBaselineOffset = _firstBaselineOffset;
            typedClone._firstBaselineMinOffset = _firstBaselineMinOffset;
            return clone;
        }
    }
}
