/*
 * Defines a barcode design item that holds the encoded content, its symbology, encoder options,
 * subtype and foreground color. Each of these is a property that raises a change notification only
 * when the value really changes. The nested EncodingOptions class is a value-compared set of
 * optional encoder settings that BarcodeItem compares, hashes and clones along with its own
 * fields. The serialization constructor sets default permissions and geometry, and the content
 * constructor chains to it before storing format, content and options. A separate
 * BarcodePermissions object is subscribed to for change events, and its content flag drives the
 * toolbar constraints set in ApplyPermissionsConstrain.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using PointF = System.Drawing.PointF;
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    public class BarcodeItem : ContentItem
    {
        /// <summary>
        /// Optional encoder settings where null means the value is not set. Equality and hashing
        /// treat two instances with the same values as interchangeable, which lets the
        /// BarcodeOptions setter skip no-op assignments.
        /// </summary>
        public class EncodingOptions :ModelComponent
        {
            public int? Width { get; set; }
            public int? Height { get; set; }
            public int? Margin { get; set; }
            public bool? PureBarcode { get; set; }
            public string ErrorCorrection { get; set; }
            public string CharacterSet { get; set; }
            public bool? Pdf417Compact { get; set; }
            public string Pdf417Compaction { get; set; }
            /// <summary>
            /// Typed as object, so the == comparison in Equals checks this member by reference, not
            /// by contents.
            /// </summary>
            public object Pdf417Dimensions { get; set; }
            public bool? DisableEci { get; set; }
            public bool? Code128ForceCodesetB { get; set; }
            public int? AztecLayers { get; set; }
            public int? QrVersion { get; set; }
            public float? XDimension { get; set; }
            public int? DatabarExpandedSegments { get; set; }
            
            private bool Equals(EncodingOptions other)
            {
                // Compares every setting field by field. XDimension goes through the shared
                // nullable-float helper, while the other members use == on their nullable or
                // string types.
                return Width == other.Width && Height == other.Height 
                                            && Margin == other.Margin 
                                            && PureBarcode == other.PureBarcode 
                                            && ErrorCorrection == other.ErrorCorrection 
                                            && CharacterSet == other.CharacterSet 
                                            && Pdf417Compact == other.Pdf417Compact 
                                            && Pdf417Compaction == other.Pdf417Compaction 
                                            && Pdf417Dimensions == other.Pdf417Dimensions
                                            && DisableEci == other.DisableEci
                                            && Code128ForceCodesetB == other.Code128ForceCodesetB
                                            && AztecLayers == other.AztecLayers
                                            && QrVersion == other.QrVersion
                                            && Model.Math.Utils.EqualsOfNullableFloats(XDimension,other.XDimension)
                                            && DatabarExpandedSegments == other.DatabarExpandedSegments;
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;
                // An exact runtime type match is required, so a subclass instance never equals a
                // plain EncodingOptions even with identical settings.
                if (obj.GetType() != this.GetType()) return false;
                return Equals((EncodingOptions) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Starts at 0 and, for each setting, multiplies by 397 and XORs in the value's
                    // hash, using 0 for null. For example, with only Width = 2 set, the hash is 2
                    // after Width, 794 after Height, and then it keeps multiplying by 397 and
                    // wraps silently inside unchecked.
                    var hashCode = 0;
                    hashCode = (hashCode*397) ^ (Width.HasValue ? Width.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Height.HasValue ? Height.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Margin.HasValue ? Margin.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (PureBarcode.HasValue ? PureBarcode.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (ErrorCorrection != null ? ErrorCorrection.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (CharacterSet != null ? CharacterSet.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Pdf417Compact.HasValue ? Pdf417Compact.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Pdf417Compaction != null ? Pdf417Compaction.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Pdf417Dimensions != null ? Pdf417Dimensions.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (DisableEci.HasValue ? DisableEci.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (Code128ForceCodesetB.HasValue ? Code128ForceCodesetB.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (AztecLayers.HasValue ? AztecLayers.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (QrVersion.HasValue ? QrVersion.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (XDimension.HasValue ? XDimension.Value.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (DatabarExpandedSegments.HasValue ? DatabarExpandedSegments.Value.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public EncodingOptions Clone()
            {
                // MemberwiseClone copies fields one for one: value settings are duplicated, and
                // Pdf417Dimensions still refers to the same object as the source.
                return MemberwiseClone() as EncodingOptions;
            }
        }

        private string _barcodeContent = "";
        
        /// <summary>
        /// Items built through the serialization constructor start as QR codes with empty content
        /// until these properties are set.
        /// </summary>
        private WritableBarcodeFormat _barcodeFormat = WritableBarcodeFormat.QR_CODE;
        
        /// <summary>
        /// The default options set only PureBarcode; every other setting stays null.
        /// </summary>
        private EncodingOptions _barcodeOptions = new EncodingOptions
        {
            PureBarcode = true
        };

        private BarcodeSubType _barcodeSubType;
        private BarcodePermissions _barcodePermissions;

        /// <summary>
        /// Default foreground is black. The constructor separately sets the fill (background) color
        /// to white.
        /// </summary>
        private Color _color = new RgbColor(0,0,0);
        public string BarcodeContent
        {
            get { return _barcodeContent; }
            set
            {
                // Uses string value equality, so assigning equal text raises no PropertyChanged.
                if(_barcodeContent == value) return;
                _barcodeContent = value;
                OnPropertyChanged("BarcodeContent");
            }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public WritableBarcodeFormat BarcodeFormat
        {
            get { return _barcodeFormat; }
            set
            {
                if(_barcodeFormat == value) return;
                _barcodeFormat = value;
                OnPropertyChanged("BarcodeFormat");
            }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public BarcodeSubType BarcodeSubType
        {
            get { return _barcodeSubType; }
            set
            {
                if (_barcodeSubType == value) return;
                _barcodeSubType = value;
                OnPropertyChanged("BarcodeSubType");
            }
        }

        public EncodingOptions BarcodeOptions
        {
            get { return _barcodeOptions; }
            set
            {
                // Uses EncodingOptions value equality, so assigning a distinct but equal instance
                // keeps the current instance and sends no notification.
                if (_barcodeOptions.Equals(value)) return;
                _barcodeOptions = value;
                OnPropertyChanged("BarcodeOptions");
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                // Extended colors are rejected before the equality check, so even reassigning such
                // a color throws. Null passes this check.
                if (value != null && value.IsExtended)
                {
                    throw new NotSupportedException("16-bit colors are not supported.");
                }

                if (_color == value) return;
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BarcodeItem"/> class.
        /// </summary>
        /// <param name="format">Format of the <see cref="BarcodeItem"/>.</param>
        /// <param name="content">Barcode content.</param>
        /// <param name="options">Barcode format options. Default options designed for text content which centers text and improves barcode readability.</param>
        /// <param name="location">Top left anchor point. Defaults to <code>null</code>, initial location will be calculated on application.</param>
        /// <param name="width">Width of the barcode input. Defaults to <code>null</code>,
        /// initial dimensions will be calculated on application according to barcode content.</param>
        /// <param name="height">Height of the barcode input. Defaults to <code>null</code>,
        /// initial dimensions will be calculated on application according to barcode content.</param>
        public BarcodeItem(WritableBarcodeFormat format, string content, EncodingOptions options = null, 
            PointF? location = null, float? width = null, float? height = null)
            : this(location, width, height)
        {
            // Assigns backing fields directly, so no PropertyChanged events fire during
            // construction. The chained constructor has already set up permissions and geometry. A
            // null options argument keeps the PureBarcode default.
            _barcodeFormat = format;
            _barcodeContent = content;
            if (options != null)
                _barcodeOptions = options;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BarcodeItem"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor is intended for serialization purposes only.
        /// </remarks>
        /// <param name="location">Top left anchor point. Defaults to <code>null</code>, initial location will be calculated on application.</param>
        /// <param name="width">Width of the barcode input. Defaults to <code>null</code>,
        /// initial dimensions will be calculated on application according to barcode content.</param>
        /// <param name="height">Height of the barcode input. Defaults to <code>null</code>,
        /// initial dimensions will be calculated on application according to barcode content.</param>
        [JsonConstructor]
        public BarcodeItem(PointF? location = null, float? width = null, float? height = null)
        {
            // Subscribes before assigning defaults, so those assignments reach
            // OnPermissionsChanged.
            _barcodePermissions = new BarcodePermissions();
            _barcodePermissions.PropertyChanged += OnPermissionsChanged;
            // The flag is true while the default permission values are written and false again
            // afterwards, bracketing the notifications these writes produce.
            _ignorePermissionsChange = true;
            ManipulationPermissions.ResizeGrips = new ResizeGripsPermissions(true, false, true);
            ShapePermissions.AllowChangeFillColor = true;
            ItemPermissions.ItemToolbarPermissions.ShowEditButton = true;
            _barcodePermissions.AllowChangeBarcodeType = false;
            _barcodePermissions.AllowChangeBarcodeColor = true;
            _barcodePermissions.AllowChangeBarcodeContent = true;
            _ignorePermissionsChange = false;
            // With both dimensions given, the source rectangle is placed at the origin with that
            // size. With neither given, SourceRectangle is left as it is.
            if (width.HasValue && height.HasValue)
            {
                SourceRectangle = new RectangleF(0, 0, width.Value, height.Value);
            }
            else if (width.HasValue != height.HasValue)
            {
                // Providing exactly one dimension is rejected. For example, width 100 with no
                // height throws.
                throw new InvalidOperationException(
                    $"Unable to create {nameof(BarcodeItem)} with only one of {nameof(width)} or {nameof(height)} provided. To set ImageItem size with only width or heigh use ImageLoader class.");
            }
            if(location != null)
            {
                // RectangleF is a struct, so the location is changed on a copy that is then
                // assigned back. Changing it in place on the getter result would be lost.
                var rectangle = SourceRectangle;
                rectangle.Location = location.Value;
                SourceRectangle = rectangle;
            }
            // Sets the background to white after geometry, so this holds on every construction
            // path.
            FillColor = new RgbColor(255,255,255);
        }

        /// <summary>
        /// Gets or sets the permissions for the <see cref="BarcodeItem"/>.
        /// </summary>
        public BarcodePermissions BarcodePermissions
        {
            get { return _barcodePermissions; }
            set
            {
                // Rejects null before unsubscribing, so the current object and its handler stay
                // attached if the call fails.
                if (value == null)
                    throw new ArgumentNullException($"{nameof(BarcodePermissions)} cannot be null");
                // Detaching from the old object first stops it from driving this item after the
                // swap.
                _barcodePermissions.PropertyChanged -= OnPermissionsChanged;
                _barcodePermissions = value;
                _barcodePermissions.PropertyChanged += OnPermissionsChanged;
                // Replacing the whole object fires no property event, so the handler is called by
                // hand to react to the new values.
                OnPermissionsChanged(null, null);
            }
        }

        public override void Accept(ItemVisitor visitor)
        {
            // Double dispatch: the visitor's BarcodeItem overload is chosen at compile time here.
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(BarcodeItem other)
        {
            // Equality covers the base state, format, content and options. Color, subtype and
            // permissions are not compared.
            return base.Equals(other) && BarcodeFormat == other.BarcodeFormat && string.Equals(BarcodeContent, other.BarcodeContent) && BarcodeOptions.Equals(other.BarcodeOptions);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((BarcodeItem) obj);
        }

        private void ApplyBarcodePermissionsConstraint()
        {
            // Skips quietly when the toolbar permissions are absent.
            if (ItemPermissions?.ItemToolbarPermissions != null)
            {
                ItemPermissions.ItemToolbarPermissions.ShowSelectButtonConstraint = false;
                // A null constraint leaves the edit button unconstrained when content may be
                // changed; otherwise it is forced off. For example, AllowChangeBarcodeContent =
                // false gives false.
                ItemPermissions.ItemToolbarPermissions.ShowEditButtonConstraint = BarcodePermissions.AllowChangeBarcodeContent ? null : (bool?)false;
            }
        }

        public override void ApplyPermissionsConstrain()
        {
            // Base constraints are applied first, so the two toolbar values set afterwards take
            // precedence.
            base.ApplyPermissionsConstrain();
            ApplyBarcodePermissionsConstraint();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Extends the base hash with the format's integer value, content and options,
                // using the same multiply-by-397 and XOR pattern, with 0 for null.
                var hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ (int) BarcodeFormat;
                hashCode = (hashCode*397) ^ (BarcodeContent != null ? BarcodeContent.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (BarcodeOptions != null ? BarcodeOptions.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // Creates a BarcodeItem when no target is passed. BaseItem.DeepClone rejects a null
            // target, so the instance must exist before the base call.
            if (clone == null)
                clone = new BarcodeItem() as TItem;
            // Base state is copied first. The barcode properties are then set through their
            // setters, so the clone raises its own change notifications. Permissions and options
            // are cloned so the two items share neither object, and the permissions setter wires
            // the clone's handler. Color is shared by reference.
            base.DeepClone(clone, keepIds);
            (clone as BarcodeItem).BarcodeContent = BarcodeContent;
            (clone as BarcodeItem).BarcodePermissions = BarcodePermissions.Clone();
            (clone as BarcodeItem).BarcodeFormat = BarcodeFormat;
            (clone as BarcodeItem).BarcodeSubType = BarcodeSubType;
            (clone as BarcodeItem).BarcodeOptions = BarcodeOptions.Clone();
            (clone as BarcodeItem).Color = Color;
            // Returns the same instance that was passed in or created, now filled.
            return clone;
        }
    }
}
