using System;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    using Path = Dalrivex.DesignAtoms.Model.Math.Path;

    /// <summary>
    /// A vector shape: SourcePath outlined with BorderColor and filled with FillColor. The item's
    /// Transform places the path on the surface. Shape permissions feed OnPermissionsChanged like
    /// the other permission objects.
    /// </summary>
    public class ShapeItem : Item
    {
        private Path _sourcePath;
        private float _borderWidth;
        private Color _borderColor;
        private Color _altBorderColor;
        private Color _fillColor;
        private float[] _dash;
        private bool _fixedBorderWidth;
        private bool _overprintFill;
        private bool _overprintStroke;
        private ShapePermissions _shapePermissions;

        /// <summary>
        /// An empty shape with a black border of width 1 and a white fill.
        /// </summary>
        public ShapeItem() : this(new Path())
        {
        }

        public ShapeItem(Path sourcePath)
        {
            _sourcePath = sourcePath ?? new Path();
            _borderWidth = 1;
            _borderColor = RgbColors.Black;
            _fillColor = RgbColors.White;
            _shapePermissions = new ShapePermissions();
            _shapePermissions.PropertyChanged += OnPermissionsChanged;
            // The base violation settings are swapped for the shape-specific type, and the change
            // handler moves with them.
            _violationSettings.PropertyChanged -= OnPermissionsChanged;
            _violationSettings = new ShapeViolationSettings();
            _violationSettings.PropertyChanged += OnPermissionsChanged;
        }

        /// <summary>
        /// The outline of the shape before the item's transform.
        /// </summary>
        public Path SourcePath
        {
            get => _sourcePath;
            set
            {
                if (ReferenceEquals(_sourcePath, value))
                    return;
                _sourcePath = value;
                OnPropertyChanged(nameof(SourcePath));
            }
        }

        /// <summary>
        /// Storage id of the path when it is kept as a file beside the state (long paths).
        /// </summary>
        public string SourcePathId { get; set; }

        /// <summary>
        /// Bounds of the source path. Setting it scales and moves the path to fill the new
        /// rectangle; a path without an area is replaced by the rectangle itself.
        /// </summary>
        public virtual RectangleF SourceRectangle
        {
            get => SourcePath?.GetBounds() ?? RectangleF.Empty;
            set
            {
                var bounds = SourceRectangle;
                if (Model.Math.Utils.EqualsOfRectangleF(bounds, value))
                    return;

                if (SourcePath == null || SourcePath.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
                {
                    SourcePath = Path.CreateRectanglePath(value);
                    return;
                }

                var path = SourcePath.Clone();
                path.Translate(-bounds.X, -bounds.Y);
                path.Scale(value.Width / bounds.Width, value.Height / bounds.Height);
                path.Translate(value.X, value.Y);
                SourcePath = path;
            }
        }

        public float BorderWidth
        {
            get => _borderWidth;
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_borderWidth, value))
                    return;
                _borderWidth = value;
                OnPropertyChanged(nameof(BorderWidth));
            }
        }

        /// <summary>
        /// A fixed border keeps its width in screen pixels whatever the zoom.
        /// </summary>
        public bool FixedBorderWidth
        {
            get => _fixedBorderWidth;
            set
            {
                if (_fixedBorderWidth == value)
                    return;
                _fixedBorderWidth = value;
                OnPropertyChanged(nameof(FixedBorderWidth));
            }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                if (Equals(_borderColor, value))
                    return;
                _borderColor = value;
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        /// <summary>
        /// Colour of the gaps of a dashed border; null leaves them empty.
        /// </summary>
        public Color AltBorderColor
        {
            get => _altBorderColor;
            set
            {
                if (Equals(_altBorderColor, value))
                    return;
                _altBorderColor = value;
                OnPropertyChanged(nameof(AltBorderColor));
            }
        }

        public Color FillColor
        {
            get => _fillColor;
            set
            {
                if (Equals(_fillColor, value))
                    return;
                _fillColor = value;
                OnPropertyChanged(nameof(FillColor));
            }
        }

        /// <summary>
        /// Dash pattern of the border: lengths of dashes and gaps in turn; null draws a solid line.
        /// </summary>
        public float[] Dash
        {
            get => _dash;
            set
            {
                _dash = value;
                OnPropertyChanged(nameof(Dash));
            }
        }

        public bool OverprintFill
        {
            get => _overprintFill;
            set
            {
                if (_overprintFill == value)
                    return;
                _overprintFill = value;
                OnPropertyChanged(nameof(OverprintFill));
            }
        }

        public bool OverprintStroke
        {
            get => _overprintStroke;
            set
            {
                if (_overprintStroke == value)
                    return;
                _overprintStroke = value;
                OnPropertyChanged(nameof(OverprintStroke));
            }
        }

        public ShapePermissions ShapePermissions
        {
            get => _shapePermissions;
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ShapePermissions cannot be null");

                _shapePermissions.PropertyChanged -= OnPermissionsChanged;
                _shapePermissions = value;
                _shapePermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        public new ShapeViolationSettings ViolationSettings
        {
            get => _violationSettings as ShapeViolationSettings;
            set => SetViolationSettings(value);
        }

        protected override void SetViolationSettings(ViolationSettings value)
        {
            // Null fails this type test as well and throws ArgumentException.
            if (!(value is ShapeViolationSettings))
                throw new ArgumentException("Shape ViolationSettings property must has ShapeViolationSettings type!");
            base.SetViolationSettings(value);
        }

        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            _shapePermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _shapePermissions.PropertyChanged -= OnPermissionsChanged;
        }

        /// <summary>
        /// Under any rendering type other than Normal, the border and fill colours cannot be
        /// changed.
        /// </summary>
        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();
            if (IsRenderTypeIsNormal)
                return;
            ShapePermissions.AllowChangeBorderColor = false;
            ShapePermissions.AllowChangeFillColor = false;
        }

        public override void SetColorProfile(string profile, ColorSpace colorSpace)
        {
            base.SetColorProfile(profile, colorSpace);
            SetColorProfile(_borderColor, profile, colorSpace);
            SetColorProfile(_altBorderColor, profile, colorSpace);
            SetColorProfile(_fillColor, profile, colorSpace);
        }

        /// <summary>
        /// A profile is only given to a colour of its own colour space; a null profile clears the
        /// profile of any colour.
        /// </summary>
        protected static void SetColorProfile(Color color, string profile, ColorSpace colorSpace)
        {
            if (color != null && (profile == null || color.ColorSpace == colorSpace))
                color.Profile = profile;
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(ShapeItem other)
        {
            return base.Equals(other)
                && Path.Equals(SourcePath, other.SourcePath, Model.Math.Utils.DefaultTolerance)
                && Model.Math.Utils.EqualsOfFloatNumbers(BorderWidth, other.BorderWidth)
                && FixedBorderWidth == other.FixedBorderWidth
                && Equals(BorderColor, other.BorderColor)
                && Equals(AltBorderColor, other.AltBorderColor)
                && Equals(FillColor, other.FillColor)
                && (Dash == null && other.Dash == null || Dash != null && other.Dash != null && Dash.SequenceEqual(other.Dash))
                && OverprintFill == other.OverprintFill
                && OverprintStroke == other.OverprintStroke
                && Equals(ShapePermissions, other.ShapePermissions);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ShapeItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ BorderWidth.GetHashCode();
                hashCode = (hashCode * 397) ^ (FillColor != null ? FillColor.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (BorderColor != null ? BorderColor.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// The path and the dash are copied; the colours are shared, as they are not changed in
        /// place except by SetColorProfile.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
                clone = new ShapeItem() as TItem;

            base.DeepClone(clone, keepIds);

            var shape = clone as ShapeItem;
            shape.SourcePath = SourcePath?.Clone();
            shape.SourcePathId = SourcePathId;
            shape.BorderWidth = BorderWidth;
            shape.FixedBorderWidth = FixedBorderWidth;
            shape.BorderColor = BorderColor;
            shape.AltBorderColor = AltBorderColor;
            shape.FillColor = FillColor;
            shape.Dash = (float[])Dash?.Clone();
            shape.OverprintFill = OverprintFill;
            shape.OverprintStroke = OverprintStroke;
            shape.ShapePermissions = ShapePermissions.Clone();
            return clone;
        }
    }
}
