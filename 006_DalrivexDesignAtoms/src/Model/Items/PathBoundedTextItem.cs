/*
 * Models a text item whose lines are laid out inside one or more bounding paths, with optional
 * wrapping around another path, paragraph settings and first-baseline placement. Its bounds are
 * not stored: SourceRectangle is recomputed as the union of the bounding paths' bounds. A
 * PathBoundedTextPermissions object is kept attached to OnPermissionsChanged through construction,
 * replacement and the subscribe/unsubscribe overrides, so permission edits reach the item. The
 * item can be built from a BoundedTextItem by copying that item's properties. It is compared by
 * value with small tolerances for geometry, and deep-cloned with its paths, paragraph settings and
 * permissions duplicated.
 */
using System;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Newtonsoft.Json;
using System.Drawing;
using Newtonsoft.Json.Converters;
using Dalrivex.DesignAtoms.Serialization.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Defines Text item which can be wrapped within a path.
    /// </summary>
    public class PathBoundedTextItem : BaseTextItem, IWrappedTextItem, IBoundedTextItem
    {
        private PathBoundedTextPermissions _pathBoundedTextPermissions;
        /// <summary>
        /// Backing fields whose setters notify only on change; DeepClone writes them directly.
        /// </summary>
        private FirstBaselineOffset _firstBaselineOffset;
        private float _firstBaselineMinOffset;

        /// <summary>
        /// Defines Text item which can be wrapped within a path.
        /// </summary>
        /// <param name="text">Text string</param>
        /// <param name="paths">Path array</param>
        /// <param name="fontPostScriptName">Font Name</param>
        /// <param name="fontSize">Font Size</param>
        [JsonConstructor]
        public PathBoundedTextItem(string text = "", Math.Path[] paths = null, string fontPostScriptName = null,
            float fontSize = 10f) : base(text, fontPostScriptName, fontSize)
        {
            // A null paths argument becomes an empty array, so the item starts with a non-null
            // array; 7 is the wrapping margin a new item starts with.
            BoundingPaths = paths ?? new Math.Path[0];
            WrappingMargin = 7f;
            ParagraphSettings = new ParagraphSettings();

            // Subscribed before ApplyPermissionsConstrain is called, so later edits to these
            // permissions also reach OnPermissionsChanged.
            _pathBoundedTextPermissions = new PathBoundedTextPermissions();
            _pathBoundedTextPermissions.PropertyChanged += OnPermissionsChanged;
            ApplyPermissionsConstrain();
        }

        /// <summary>
        /// Copy constructor. Defines Text item which can be wrapped within a path.
        /// </summary>
        /// <param name="boundedText">Source bounded text item</param>
        public PathBoundedTextItem(BoundedTextItem boundedText) : base(boundedText.Text)
        {
            // Subscribes the permissions first, then copies each listed property of the source
            // through this item's setters. Unlike the other constructor it does not call
            // ApplyPermissionsConstrain. BoundingPaths starts empty, so SourceRectangle throws
            // until paths are assigned.
            _pathBoundedTextPermissions = new PathBoundedTextPermissions();
            _pathBoundedTextPermissions.PropertyChanged += OnPermissionsChanged;
            
            BoundingPaths = new Math.Path[0];
            Id = boundedText.Id;
            Name = boundedText.Name;
            Locked = boundedText.Locked;
            FrontendPermissions = boundedText.FrontendPermissions;
            ManipulationPermissions = boundedText.ManipulationPermissions;
            VisualizationPermissions = boundedText.VisualizationPermissions;
            ItemPermissions = boundedText.ItemPermissions;

            TextWrappingMode = boundedText.TextWrappingMode;
            ColorPalette = boundedText.ColorPalette;
            BorderWidth = boundedText.BorderWidth;
            BorderColor = boundedText.BorderColor;
            FillColor = boundedText.FillColor;
            ShapePermissions = boundedText.ShapePermissions;
            Alignment = boundedText.Alignment;
            // The font is copied into the Font instance the base constructor created rather than
            // replacing it with the source's Font object.
            boundedText.Font.CopyTo(Font);
            Underline = boundedText.Underline;
            Text = boundedText.Text;
            Tracking = boundedText.Tracking;
            Leading = boundedText.Leading;
            Values = boundedText.Values;
            Color = boundedText.Color;
            TextPermissions = boundedText.TextPermissions;
            OriginalText = boundedText.OriginalText;
            Placeholders = boundedText.Placeholders;
            VerticalScale = boundedText.VerticalScale;
            HorizontalScale = boundedText.HorizontalScale;
            PreviewScale = boundedText.PreviewScale;
            IsVertical = boundedText.IsVertical;
            WrappingMargin = boundedText.WrappingMargin;
            WrappingPath = boundedText.WrappingPath;
            ParagraphSettings = boundedText.ParagraphSettings;
            FirstBaselineOffset = boundedText.FirstBaselineOffset;
            FirstBaselineMinOffset = boundedText.FirstBaselineMinOffset;
        }

        public Math.Path[] BoundingPaths { get; set; }

        public Math.Path WrappingPath { get; set; }

        public float WrappingMargin { get; set; }

        [JsonConverter(typeof(ParagraphSettingsConverter))]
        public ParagraphSettings ParagraphSettings { get; set; }

        public bool IsVertical { get; set; }

        /// <summary>
        /// Example: bounds (0,0,10,10) and (5,5,10,10) union to (0,0,15,15). The aggregate is
        /// seeded with the first path's bounds, which then unions with itself without effect.
        /// </summary>
        public override RectangleF SourceRectangle
        {
            get
            {
                // First throws InvalidOperationException when BoundingPaths is empty, so reading
                // this property needs at least one path.
                var firstPath = BoundingPaths.First();

                return BoundingPaths.Aggregate(firstPath.GetBounds(),
                    (result, next) => System.Drawing.RectangleF.Union(result, next.GetBounds()));
            }
            // Assignments are ignored; the rectangle always follows BoundingPaths.
            set { }
        }

        public PathBoundedTextPermissions PathBoundedTextPermissions
        {
            get => _pathBoundedTextPermissions;
            set
            {
                // Null is rejected before the old object is touched, so a failed assignment leaves
                // the current subscription in place.
                if (value == null)
                {
                    throw new ArgumentNullException($"{nameof(PathBoundedTextPermissions)} cannot be null");
                }
                // The handler moves from the old permissions object to the new one, so only the
                // current object can trigger OnPermissionsChanged.
                _pathBoundedTextPermissions.PropertyChanged -= OnPermissionsChanged;
                _pathBoundedTextPermissions = value;
                _pathBoundedTextPermissions.PropertyChanged += OnPermissionsChanged;
                // Runs with null sender and args even when the new object equals the old one, so
                // the handler has to accept nulls.
                OnPermissionsChanged(null, null);
            }
        }

        public FirstBaselineOffset FirstBaselineOffset
        {
            get => _firstBaselineOffset;
            set
            {
                // Notification is raised only on a real change, compared with ==.
                if (_firstBaselineOffset == value) return;
                
                _firstBaselineOffset = value;
                OnPropertyChanged(nameof(FirstBaselineOffset));
            }
        }

        public float FirstBaselineMinOffset
        {
            get => _firstBaselineMinOffset;
            set
            {
                // Values within Math.Utils.DefaultTolerance of the stored one are dropped
                // entirely, not just left unannounced.
                if (Math.Utils.EqualsOfNullableFloats(_firstBaselineMinOffset, value, Math.Utils.DefaultTolerance)) return;
                
                _firstBaselineMinOffset = value;
                OnPropertyChanged(nameof(FirstBaselineMinOffset));
            }
        }
        
        /// <summary>
        /// Each call adds one more handler, so calls must pair with
        /// UnsubscribeFromPermissionChanged or OnPermissionsChanged would run more than once per
        /// change.
        /// </summary>
        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            _pathBoundedTextPermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _pathBoundedTextPermissions.PropertyChanged -= OnPermissionsChanged;
        }

        /// <summary>
        /// Double dispatch: visitor.Visit resolves to the overload for PathBoundedTextItem.
        /// </summary>
        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Indicates whether the specified object equals to current object.
        /// </summary>
        /// <param name="other">An object for comparison</param>
        /// <returns><c>true</c> if two objects are equal; otherwise, <c>false</c></returns>
        protected bool Equals(PathBoundedTextItem other)
        {
            // Every part is evaluated before the final combination, so all checks run even after a
            // mismatch is found.
            var equalsBase = base.Equals(other);
            // Paths are compared pairwise in order with a 0.01 tolerance; the same shapes in a
            // different order count as unequal.
            var equalsBoundingPath = BoundingPaths.Length == other.BoundingPaths.Length;
            if (equalsBoundingPath)
            {
                for (var i = 0; i < BoundingPaths.Length; i++)
                {
                    if (!BoundingPaths[i].Equals(other.BoundingPaths[i], 0.01f))
                    {
                        equalsBoundingPath = false;
                        break;
                    }
                }
            }
            var equalsPathBoundedTextPermissions = Equals(PathBoundedTextPermissions, other.PathBoundedTextPermissions);
            // WrappingMargin is compared exactly, while FirstBaselineMinOffset below allows
            // DefaultTolerance.
            var equalsWrappingMargin = WrappingMargin.Equals(other.WrappingMargin);
            // Equal if both wrapping paths are null, or if this one is set and matches the other
            // within 0.01; a null here against a set path on the other side is unequal.
            var equalsWrappingPath = Equals(WrappingPath, null) && Equals(other.WrappingPath, null) ||
                                     !Equals(WrappingPath, null) && WrappingPath.Equals(other.WrappingPath,
                                         0.01f);
            var equalsParagraphSettings =
                TextUtils.EqualsOfParagraphSettings(ParagraphSettings, other.ParagraphSettings);
            var equalsIsVertical = IsVertical.Equals(other.IsVertical);
            var equalsFirstBaselineOffset = FirstBaselineOffset == other.FirstBaselineOffset;
            var equalsFirstBaselineMinOffset = Math.Utils.EqualsOfFloatNumbers(FirstBaselineMinOffset, other.FirstBaselineMinOffset, Math.Utils.DefaultTolerance);

            return equalsBase && equalsBoundingPath && equalsPathBoundedTextPermissions && equalsWrappingMargin &&
                   equalsWrappingPath && equalsParagraphSettings && equalsIsVertical && equalsFirstBaselineOffset && equalsFirstBaselineMinOffset;
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a plain
        /// PathBoundedTextItem.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj.GetType() == GetType() && Equals((PathBoundedTextItem) obj);
        }

        /// <summary>
        /// DeepClone this PathBoundedTextItem
        /// </summary>
        /// <param name="clone">The deep clone</param>
        /// <param name="keepIds">Whether clone should have the same Id's as origin</param>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // With no target given, a new item is built with the JsonConstructor defaults, then
            // overwritten below.
            if (clone is null)
                clone = new PathBoundedTextItem() as TItem;

            // The base copies its own state into the clone first; the lines below add the
            // path-bounded parts, giving the clone its own permissions object, paragraph settings
            // and path objects.
            base.DeepClone(clone, keepIds);

            var typedClone = clone as PathBoundedTextItem;
            typedClone.WrappingMargin = WrappingMargin;
            // Clone drops subscribers, and the setter then subscribes the copy to the clone item's
            // own OnPermissionsChanged.
            typedClone.PathBoundedTextPermissions = PathBoundedTextPermissions.Clone();
            typedClone.IsVertical = IsVertical;
            typedClone.ParagraphSettings = new ParagraphSettings
            {
                Direction = ParagraphSettings.Direction,
                FirstLineIndent = ParagraphSettings.FirstLineIndent,
                LeftIndent = ParagraphSettings.LeftIndent,
                OverlapLines = ParagraphSettings.OverlapLines,
                RightIndent = ParagraphSettings.RightIndent,
                SpaceAfter = ParagraphSettings.SpaceAfter,
                SpaceBefore = ParagraphSettings.SpaceBefore
            };
            // A null wrapping path stays null through the null-conditional call.
            typedClone.WrappingPath = (Math.Path) WrappingPath?.Clone();
            typedClone.BoundingPaths = BoundingPaths.Select(x => (Math.Path) x.Clone()).ToArray();
            // Backing fields are set directly, so the clone raises no PropertyChanged for these
            // two values.
            typedClone._firstBaselineOffset = _firstBaselineOffset;
            typedClone._firstBaselineMinOffset = _firstBaselineMinOffset;
            return clone;
        }
    }
}
