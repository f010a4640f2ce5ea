using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    using Path = Dalrivex.DesignAtoms.Model.Math.Path;

    /// <summary>
    /// A frame the user fills with content (an image or a barcode). The content sits between the
    /// bottom frames and the top frames, which are drawn under and over it. ContentResizeMode and
    /// the content alignments decide how new content is placed in the frame.
    /// </summary>
    public class PlaceholderItem : RectangleItem
    {
        /// <summary>
        /// How content is sized to the placeholder: Adjust fits it inside, Visible covers the
        /// frame, Fit keeps the content's own size, SizeToFit and KeepAspect keep its proportions.
        /// </summary>
        public enum ResizeMode
        {
            Fit,
            Adjust,
            Visible,
            SizeToFit,
            KeepAspect
        }

        public enum VerticalContentAlignment
        {
            Top,
            Center,
            Bottom
        }

        public enum HorizontalContentAlignment
        {
            Left,
            Center,
            Right
        }

        private ContentItem _content;
        private bool _isStubContent;
        private bool _isCoverMode;
        private ResizeMode _contentResizeMode;
        private PlaceholderPermissions _placeholderPermissions;
        private ContentPermissions _contentPermissions;

        public PlaceholderItem() : this(null, RectangleF.Empty)
        {
        }

        public PlaceholderItem(ContentItem content, RectangleF rectangle)
        {
            SourceRectangle = rectangle;
            IncludeBorder = true;
            BorderWidth = 0;
            FillColor = RgbColors.Transparent;
            ContentEffect = ImageEffect.None;
            _placeholderPermissions = new PlaceholderPermissions();
            _placeholderPermissions.PropertyChanged += OnPermissionsChanged;
            _contentPermissions = new ContentPermissions();
            _contentPermissions.PropertyChanged += OnPermissionsChanged;
            // The placeholder holds image content, so it takes the image violation settings.
            _violationSettings.PropertyChanged -= OnPermissionsChanged;
            _violationSettings = new ImageViolationSettings();
            _violationSettings.PropertyChanged += OnPermissionsChanged;
            Content = content;
        }

        public PlaceholderItem(ContentItem content, Path sourcePath) : this(content, RectangleF.Empty)
        {
            SourcePath = sourcePath;
        }

        /// <summary>
        /// The content of the placeholder, or null when it is empty. The content's
        /// ParentPlaceholder points back here.
        /// </summary>
        public ContentItem Content
        {
            get => _content;
            set
            {
                if (ReferenceEquals(_content, value))
                    return;
                if (_content != null && ReferenceEquals(_content.ParentPlaceholder, this))
                    _content.ParentPlaceholder = null;
                _content = value;
                if (_content != null)
                    _content.ParentPlaceholder = this;
                OnPropertyChanged(nameof(Content));
            }
        }

        [JsonIgnore]
        public bool IsEmptyContent => Content == null;

        /// <summary>
        /// The content is a sample shown until the user puts real content in.
        /// </summary>
        public bool IsStubContent
        {
            get => _isStubContent;
            set
            {
                if (_isStubContent == value)
                    return;
                _isStubContent = value;
                OnPropertyChanged(nameof(IsStubContent));
            }
        }

        /// <summary>
        /// The content always covers the whole frame, so it cannot be resized freely or rotated.
        /// </summary>
        public bool IsCoverMode
        {
            get => _isCoverMode;
            set
            {
                if (_isCoverMode == value)
                    return;
                _isCoverMode = value;
                OnPropertyChanged(nameof(IsCoverMode));
                OnPermissionsChanged();
            }
        }

        public bool FixedStubContentSize { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ResizeMode ContentResizeMode
        {
            get => _contentResizeMode;
            set
            {
                if (_contentResizeMode == value)
                    return;
                _contentResizeMode = value;
                OnPropertyChanged(nameof(ContentResizeMode));
            }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public VerticalContentAlignment ContentVerticalAlignment { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public HorizontalContentAlignment ContentHorizontalAlignment { get; set; }

        /// <summary>
        /// Barcode format of the content this placeholder accepts; null for image placeholders.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public WritableBarcodeFormat? BarcodeFormat { get; set; }

        /// <summary>
        /// The effect given to images put into the placeholder.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ImageEffect ContentEffect { get; set; }

        /// <summary>
        /// The colour of the Colorize effect given to content.
        /// </summary>
        public Color ContentFillColor { get; set; }

        public OverlayEffect ContentOverlayEffect { get; set; }

        /// <summary>
        /// The gallery subfolder the user picks content from.
        /// </summary>
        public string AllowedSubfolder { get; set; }

        /// <summary>
        /// The tabs of the content gallery the user may use; null allows all.
        /// </summary>
        public List<string> AllowedTabs { get; set; }

        /// <summary>
        /// Placeholders with the same link id receive the same content.
        /// </summary>
        public string LinkId { get; set; }

        /// <summary>
        /// Items drawn over the content.
        /// </summary>
        public List<ContentItem> TopFrames { get; set; } = new List<ContentItem>();

        /// <summary>
        /// Items drawn under the content.
        /// </summary>
        public List<ContentItem> BottomFrames { get; set; } = new List<ContentItem>();

        public PlaceholderPermissions PlaceholderPermissions
        {
            get => _placeholderPermissions;
            set
            {
                if (value == null)
                    throw new ArgumentNullException("PlaceholderPermissions cannot be null");

                _placeholderPermissions.PropertyChanged -= OnPermissionsChanged;
                _placeholderPermissions = value;
                _placeholderPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        /// <summary>
        /// Permissions given to content put into the placeholder.
        /// </summary>
        public ContentPermissions ContentPermissions
        {
            get => _contentPermissions;
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ContentPermissions cannot be null");

                _contentPermissions.PropertyChanged -= OnPermissionsChanged;
                _contentPermissions = value;
                _contentPermissions.PropertyChanged += OnPermissionsChanged;
                OnPermissionsChanged();
            }
        }

        public new ImageViolationSettings ViolationSettings
        {
            get => _violationSettings as ImageViolationSettings;
            set => SetViolationSettings(value);
        }

        protected override void SetViolationSettings(ViolationSettings value)
        {
            if (!(value is ImageViolationSettings))
                throw new ArgumentException("Placeholder ViolationSettings property must has ImageViolationSettings type!");
            base.SetViolationSettings(value);
        }

        /// <summary>
        /// Calls the action for every bottom frame, the content (when there is one) and every top
        /// frame, in drawing order.
        /// </summary>
        public void UpdateFramesAndContent(Action<ContentItem> action)
        {
            foreach (var frame in BottomFrames ?? Enumerable.Empty<ContentItem>())
                action(frame);
            if (Content != null)
                action(Content);
            foreach (var frame in TopFrames ?? Enumerable.Empty<ContentItem>())
                action(frame);
        }

        protected override void SubscribeToPermissionChanged()
        {
            base.SubscribeToPermissionChanged();
            _placeholderPermissions.PropertyChanged += OnPermissionsChanged;
            _contentPermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected override void UnsubscribeFromPermissionChanged()
        {
            base.UnsubscribeFromPermissionChanged();
            _placeholderPermissions.PropertyChanged -= OnPermissionsChanged;
            _contentPermissions.PropertyChanged -= OnPermissionsChanged;
        }

        /// <summary>
        /// In cover mode the placeholder cannot be resized by its edges or freely by its corners.
        /// </summary>
        public override void ApplyPermissionsConstrain()
        {
            base.ApplyPermissionsConstrain();
            if (IsCoverMode)
            {
                ManipulationPermissions.ResizeGrips.Edge = false;
                ManipulationPermissions.ResizeGrips.CornerArbitrary = false;
            }
        }

        public override void SetColorProfile(string profile, ColorSpace colorSpace)
        {
            base.SetColorProfile(profile, colorSpace);
            SetColorProfile(ContentFillColor, profile, colorSpace);
            UpdateFramesAndContent(item => item.SetColorProfile(profile, colorSpace));
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(PlaceholderItem other)
        {
            return base.Equals(other)
                && Equals(Content, other.Content)
                && IsStubContent == other.IsStubContent
                && IsCoverMode == other.IsCoverMode
                && FixedStubContentSize == other.FixedStubContentSize
                && ContentResizeMode == other.ContentResizeMode
                && ContentVerticalAlignment == other.ContentVerticalAlignment
                && ContentHorizontalAlignment == other.ContentHorizontalAlignment
                && BarcodeFormat == other.BarcodeFormat
                && ContentEffect == other.ContentEffect
                && Equals(ContentFillColor, other.ContentFillColor)
                && OverlayEffect.Equals(ContentOverlayEffect, other.ContentOverlayEffect)
                && AllowedSubfolder == other.AllowedSubfolder
                && (AllowedTabs == null && other.AllowedTabs == null || AllowedTabs != null && other.AllowedTabs != null && AllowedTabs.SequenceEqual(other.AllowedTabs))
                && LinkId == other.LinkId
                && SequenceEqual(TopFrames, other.TopFrames)
                && SequenceEqual(BottomFrames, other.BottomFrames)
                && Equals(PlaceholderPermissions, other.PlaceholderPermissions)
                && Equals(ContentPermissions, other.ContentPermissions);
        }

        private static bool SequenceEqual(List<ContentItem> a, List<ContentItem> b)
        {
            return a == null && b == null || a != null && b != null && a.SequenceEqual(b);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((PlaceholderItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ (Content != null ? Content.GetHashCode() : 0);
        }

        /// <summary>
        /// The content and the frames are cloned as well, so the copy owns its own items.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
                clone = new PlaceholderItem() as TItem;

            base.DeepClone(clone, keepIds);

            var placeholder = clone as PlaceholderItem;
            placeholder.Content = Content?.DeepClone<ContentItem>(null, keepIds);
            placeholder.IsStubContent = IsStubContent;
            placeholder.IsCoverMode = IsCoverMode;
            placeholder.FixedStubContentSize = FixedStubContentSize;
            placeholder.ContentResizeMode = ContentResizeMode;
            placeholder.ContentVerticalAlignment = ContentVerticalAlignment;
            placeholder.ContentHorizontalAlignment = ContentHorizontalAlignment;
            placeholder.BarcodeFormat = BarcodeFormat;
            placeholder.ContentEffect = ContentEffect;
            placeholder.ContentFillColor = ContentFillColor;
            placeholder.ContentOverlayEffect = ContentOverlayEffect?.Clone();
            placeholder.AllowedSubfolder = AllowedSubfolder;
            placeholder.AllowedTabs = AllowedTabs?.ToList();
            placeholder.LinkId = LinkId;
            placeholder.TopFrames = TopFrames?.Select(frame => frame.DeepClone<ContentItem>(null, keepIds)).ToList();
            placeholder.BottomFrames = BottomFrames?.Select(frame => frame.DeepClone<ContentItem>(null, keepIds)).ToList();
            placeholder.PlaceholderPermissions = PlaceholderPermissions.Clone();
            placeholder.ContentPermissions = ContentPermissions.Clone();
            return clone;
        }
    }
}
