/*
 * Holds the state every canvas item shares: visibility, opacity, mask, blend mode, text wrapping,
 * a transform and five permission objects, with change notification and value equality. Each
 * permission object's PropertyChanged is routed into OnPermissionsChanged. That method detaches
 * the handlers, lets ApplyPermissionsConstrain rewrite flags the current rendering type forbids,
 * reattaches them and raises PermissionsChanged. The rendering type comes from the parent
 * container, so OnParentContainerChanged reruns the constraints when the item moves. Transform
 * events are re-raised as the item's own TransformChanged, and DeepClone copies this state into a
 * target the subclass supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Abstract: DeepClone cannot build an instance itself and requires the subclass to pass the
    /// target in.
    /// </summary>
    public abstract class Item : BaseItem
    {
        #region Private members

        private bool _visible;
        private float _opacity;
        private TextWrappingMode _textWrappingMode;

        private ThemeBinding _themeBinding;

        private ItemMask _mask;

        private bool _isVariable;

        #endregion

        #region Public members

        public GroupItem ParentGroupItem;

        /// <summary>
        /// While true, OnPermissionsChanged returns at once, so a subclass can edit several
        /// permission flags without each edit rerunning the constraints or raising
        /// PermissionsChanged. LineItem's constructor sets it around its toolbar defaults.
        /// </summary>
        protected bool _ignorePermissionsChange;
        
        public string ContainerName;
        public bool FromLayout;
        #endregion

        #region Properties

        public virtual bool Locked { get; set; }

        public bool IsVariable
        {
            get => this._isVariable;
            set => this._isVariable = value;
        }

        protected virtual bool CanSetIsVariable()
        {
            return false;
        }

        public ThemeBinding ThemeBinding 
        { 
            get => this._themeBinding;
            set => this._themeBinding = value;
        }

        /// <summary>
        /// Opacity and Visible go through their setters, and since the fields start at 0 and false
        /// both calls reach OnPropertyChanged. Each permission object is created before its handler
        /// is attached. So the initializer that clears AllowRemoveOnLayoutChange, after the
        /// ItemPermissions default constructor set it true, triggers no callback.
        /// </summary>
        public Item()
        {
            Opacity = 1;
            Visible = true;
            _themeBinding = new ThemeBinding();
            _transform = new Dalrivex.DesignAtoms.Model.Math.Transform();
            // Events raised by the Transform object itself reach the item's listeners through this
            // subscription, not only replacement of the whole transform.
            _transform.TransformChanged += Transform_TransformChanged;
            _itemPermissions = new ItemPermissions
            {
                AllowRemoveOnLayoutChange = false
            };
            _itemPermissions.PropertyChanged += OnPermissionsChanged;
            _manipulationPermissions = new ManipulationPermissions();
            _manipulationPermissions.PropertyChanged += OnPermissionsChanged;
            _visualizationPermissions = new VisualizationPermissions();
            _visualizationPermissions.PropertyChanged += OnPermissionsChanged;
            _frontendPermissions = new FrontendPermissions();
            _frontendPermissions.PropertyChanged += OnPermissionsChanged;
            _violationSettings = new ViolationSettings();
            _violationSettings.PropertyChanged += OnPermissionsChanged;
        }

        public float Opacity
        {
            get { return _opacity; }
            set
            {
                // Differences within Math.Utils.DefaultTolerance count as no change, so float
                // drift neither overwrites the stored value nor notifies.
                if (Math.Utils.EqualsOfFloatNumbers(_opacity, value, Math.Utils.DefaultTolerance))
                {
                    return;
                }
                _opacity = value;
                OnPropertyChanged(nameof(Opacity));
            }
        }

        public ItemMask Mask
        {
            get { return _mask; }
            set
            {
                // Only the same instance counts as unchanged; a distinct mask with equal content
                // still replaces it and notifies.
                if (ReferenceEquals(_mask, value))
                {
                    return;
                }

                _mask = value;
                OnPropertyChanged(nameof(Mask));
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                OnPropertyChanged(nameof(Visible));
            }
        }

        private FrontendPermissions _frontendPermissions;

        public FrontendPermissions FrontendPermissions
        {
            get => _frontendPermissions;
            set
            {                
                if (value == null) throw new ArgumentNullException("FrontendPermissions cannot be null");
                // Moving the handler from the old object to the new one keeps exactly one
                // subscription. The closing OnPermissionsChanged call reapplies the rendering
                // constraints to the new object and raises PermissionsChanged.
                _frontendPermissions.PropertyChanged -= OnPermissionsChanged;
                _frontendPermissions = value;
                _frontendPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        private ManipulationPermissions _manipulationPermissions;

        public ManipulationPermissions ManipulationPermissions
        {
            get => _manipulationPermissions;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ManipulationPermission cannot be null");
                }

                // Same handler swap and constraint rerun as FrontendPermissions.
                _manipulationPermissions.PropertyChanged -= OnPermissionsChanged;
                _manipulationPermissions = value;
                _manipulationPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        private VisualizationPermissions _visualizationPermissions;

        public VisualizationPermissions VisualizationPermissions
        {
            get => _visualizationPermissions;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("VisualizationPermissions cannot be null");
                }

                _visualizationPermissions.PropertyChanged -= OnPermissionsChanged;
                _visualizationPermissions = value;
                _visualizationPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        private ItemPermissions _itemPermissions;

        public ItemPermissions ItemPermissions
        {
            get => _itemPermissions;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ItemPermissions cannot be null");
                }

                _itemPermissions.PropertyChanged -= OnPermissionsChanged;
                _itemPermissions = value;
                _itemPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        protected ViolationSettings _violationSettings;

        public ViolationSettings ViolationSettings
        {
            get => _violationSettings;
            set => SetViolationSettings(value);
        }

        /// <summary>
        /// Same swap as the permission setters; virtual so a subclass can add steps around it.
        /// </summary>
        protected virtual void SetViolationSettings(ViolationSettings value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("ViolationSettings cannot be null");
            }

            _violationSettings.PropertyChanged -= OnPermissionsChanged;
            _violationSettings = value;
            _violationSettings.PropertyChanged += OnPermissionsChanged;
            OnPermissionsChanged();
        }

        protected void OnPermissionsChanged(object sender = null, EventArgs e = null)
        {
            if (_ignorePermissionsChange)
            {
                return;
            }

            // ApplyPermissionsConstrain may write permission flags, and with the handlers attached
            // each write would call back into this method. The handlers are therefore detached
            // first and reattached afterwards.
            UnsubscribeFromPermissionChanged();

            ApplyPermissionsConstrain();

            SubscribeToPermissionChanged();

            PermissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Virtual so a subclass with extra permission objects can add them. This method and
        /// UnsubscribeFromPermissionChanged must list the same objects, or a handler is lost or
        /// doubled after each OnPermissionsChanged.
        /// </summary>
        protected virtual void SubscribeToPermissionChanged()
        {
            _itemPermissions.PropertyChanged += OnPermissionsChanged;
            _visualizationPermissions.PropertyChanged += OnPermissionsChanged;
            _manipulationPermissions.PropertyChanged += OnPermissionsChanged;
            _frontendPermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected virtual void UnsubscribeFromPermissionChanged()
        {
            _itemPermissions.PropertyChanged -= OnPermissionsChanged;
            _visualizationPermissions.PropertyChanged -= OnPermissionsChanged;
            _manipulationPermissions.PropertyChanged -= OnPermissionsChanged;
            _frontendPermissions.PropertyChanged -= OnPermissionsChanged;
        }

        private Dalrivex.DesignAtoms.Model.Math.Transform _transform;

        public Dalrivex.DesignAtoms.Model.Math.Transform Transform
        {
            get { return _transform; }
            set
            {
                // When the new transform has equal values the setter returns without adopting it,
                // so the item keeps its current object and subscription.
                if (Dalrivex.DesignAtoms.Model.Math.Transform.AreEqualValues(_transform, value))
                {
                    return;
                }

                if (_transform != null)
                {
                    _transform.TransformChanged -= Transform_TransformChanged;
                }

                _transform = value;
                _transform.TransformChanged += Transform_TransformChanged;
                OnPropertyChanged(nameof(Transform));
                TransformChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> TransformChanged;

        [JsonConverter(typeof(StringEnumConverter))]
        public BlendMode BlendMode { get; set; }

        public void RaiseTransformChanged()
        {
            TransformChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Protected internal virtual, so a subclass can react to transform edits before or instead
        /// of the forwarding.
        /// </summary>
        protected internal virtual void Transform_TransformChanged(object sender, EventArgs e)
        {
            RaiseTransformChanged();
        }

        #endregion

        public event EventHandler<EventArgs> PermissionsChanged;


        public TextWrappingMode TextWrappingMode
        {
            set
            {
                if (_textWrappingMode == value)
                {
                    return;
                }

                _textWrappingMode = value;
                OnPropertyChanged(nameof(TextWrappingMode));
            }
            get
            {
                return _textWrappingMode;
            }
        }

        public virtual void SetColorProfile(string profile, ColorSpace colorSpace)
        {
           
        }

        /// <summary>
        /// Compares the state DeepClone copies, except Visible, Transform, ThemeBinding and
        /// IsVariable, which take no part. Opacity uses the same tolerance as its setter. Mask
        /// counts as equal when both are null.
        /// </summary>
        protected bool Equals(Item other)
        {
            var isBaseEqual = base.Equals(other);
            var areManipulationPermissionsEqual = Equals(ManipulationPermissions, other.ManipulationPermissions);
            var areVizualizationPermissionsEqual = Equals(VisualizationPermissions, other.VisualizationPermissions);
            var areItemPermissionsEqual = Equals(ItemPermissions, other.ItemPermissions);
            var isLockedEqual = Locked.Equals(other.Locked);
            var areFrontendPermissionsEqual = Equals(FrontendPermissions, other.FrontendPermissions);
            var isTextWrappingModeEqual = TextWrappingMode.Equals(other.TextWrappingMode);
            var isOpacityEqual = Math.Utils.EqualsOfFloatNumbers(Opacity, other.Opacity, Math.Utils.DefaultTolerance);
            var isMaskEqual = Mask?.Equals(other.Mask) ?? other.Mask == null;
            var isBlendModeEqual = BlendMode == other.BlendMode;
            var isViolationSettingsEqual = ViolationSettings.Equals(other.ViolationSettings);

            return isBaseEqual && areManipulationPermissionsEqual && areVizualizationPermissionsEqual && areItemPermissionsEqual && isLockedEqual && areFrontendPermissionsEqual &&
                   isTextWrappingModeEqual && isOpacityEqual && isMaskEqual && isBlendModeEqual && isViolationSettingsEqual;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact runtime types must match, so items of two different subclasses never
            // compare equal even when their shared members do.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Item)obj);
        }

        /// <summary>
        /// Callers can pass an explicit binding, or null to fall back to the item's own.
        /// </summary>
        protected ThemeBinding GetThemeBinding(ThemeBinding themeBinding)
        {
            return themeBinding ?? ThemeBinding;
        }

        /// <summary>
        /// In Normal rendering nothing is touched; otherwise opacity edits are disallowed. The flag
        /// is only ever cleared here, so going back to Normal leaves AllowOpacityChange false.
        /// </summary>
        public virtual void ApplyPermissionsConstrain()
        {
            if (IsRenderTypeIsNormal)
            {
                return;
            }
            ItemPermissions.AllowOpacityChange = false;
        }

        /// <summary>
        /// A null or non-Item target throws InvalidOperationException. Each permission object is
        /// assigned through its setter, so the clone's handlers move to the copies and its
        /// constraints rerun for the clone's own parent container.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                throw new InvalidOperationException();
            }

            if (!(clone is Item))
            {
                throw new InvalidOperationException();
            }

            base.DeepClone(clone, keepIds);

            Item item = clone as Item;
            item._isVariable = this._isVariable;
            item.TextWrappingMode = TextWrappingMode;
            item.Transform = Transform.Clone();
            item.ItemPermissions = ItemPermissions.Clone();
            item.VisualizationPermissions = VisualizationPermissions.Clone();
            item.ManipulationPermissions = ManipulationPermissions.Clone();
            item.FrontendPermissions = FrontendPermissions.Clone();
            item.Visible = Visible;
            item.Opacity = Opacity;
            item.ThemeBinding = ThemeBinding.Clone();
            item.Locked = Locked;
            item.Mask = Mask?.Clone();
            item.BlendMode = BlendMode;
            item.ViolationSettings = this.ViolationSettings.Clone();
            return clone;
        }

        [JsonIgnore]
        public RenderingType RenderingType
        {
            get
            {
                // Derived from the parent container, hence excluded from JSON. A missing parent,
                // or one that is not a SurfaceContainer, means Normal.
                var si = ParentContainer as SurfaceContainer;
                
                return si?.RenderingType ?? RenderingType.Normal;
            }
        }

        /// <summary>
        /// Not wrapped in a detach. Example: moving into a non-Normal container with
        /// AllowOpacityChange true sets it false, which fires ItemPermissions.PropertyChanged into
        /// OnPermissionsChanged. That call reruns the constraints with nothing left to change and
        /// raises PermissionsChanged once for each flag that actually changed.
        /// </summary>
        protected override void OnParentContainerChanged()
        {
            ApplyPermissionsConstrain();
        }

        [JsonIgnore] public bool IsRenderTypeIsNormal => RenderingType == RenderingType.Normal;
    }
}
