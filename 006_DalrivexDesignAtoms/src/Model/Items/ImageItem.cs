using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
	using Bitmap = Dalrivex.GraphicsMill.Bitmap;
	using PointF = System.Drawing.PointF;
	/// <summary>
	/// Image item class.
	/// </summary>
	public class ImageItem : ContentItem
	{
		/// <summary>
		///     Image source.
		/// </summary>
		public class ImageSource : IDisposable
		{
			/// <summary>
			/// Source type.
			/// </summary>
			public enum SourceType
			{
				/// <summary>
				///     No source.
				/// </summary>
				None,
				/// <summary>
				///     Source is a FileInfo.
				/// </summary>
				File,
				/// <summary>
				///     Sourge is a Bitmap object.
				/// </summary>
				Bitmap,
				/// <summary>
				///     Image is stored in some storage.  
				/// </summary>
				StorageId,
				/// <summary>
				///     Image is taken from a url.
				/// </summary>
				Url,
				/// <summary>
				///     Source is a resource named by Path.
				/// </summary>
				Resource,
				/// <summary>
				///     Source is an image of the public gallery named by Path.
				/// </summary>
				PublicImage,
				/// <summary>
				///     Source is an image of the user's gallery named by Path.
				/// </summary>
				UserImage,
				/// <summary>
				///     Image is taken from an image collection.
				/// </summary>
				Collection
			}

			/// <summary>
			/// Only the field for the current Type is meaningful; the setters change Type but never
			/// clear the fields of other source kinds.
			/// </summary>
			private FileInfo _fileInfoSource = null;
			private string _storageId = null;
			private Bitmap _bitmapSource = null;
			private Uri _url = null;
			private bool _actualSize = false;
			private bool _saveAspectRatio;
			private int _pageIndex;

			/// <summary>
			///     The type of image source.
			/// </summary>
			public SourceType Type;

			/// <summary>
			///     Original image origin.
			/// </summary>
			public SourceOrigin Origin { get; private set; }

			/// <summary>
			/// Type stays at None, the enum default. Clone and the Source setter rely on this.
			/// </summary>
			public ImageSource() { }

			/// <summary>
			///     Construct ImageItem Source from storageid;
			/// </summary>
			/// <param name="storageId">Storage id</param>
			public ImageSource(string storageId, int pageIndex, SourceOrigin origin = null)
			{
				// The StorageId setter turns a null or empty id into Type None instead of storing
				// it.
				_pageIndex = pageIndex;
				StorageId = storageId;
				Origin = origin;
			}

			/// <summary>
			///     Construct ImageItem Source from Fileinfo;
			/// </summary>
			/// <param name="fileSource">FileInfo</param>
			public ImageSource(FileInfo fileSource, int pageIndex)
			{
				_pageIndex = pageIndex;
				FileSource = fileSource;
			}

			/// <summary>
			///     Construct ImageItem Source from storageId.
			/// </summary>
			public ImageSource(string storageId, int width, int height, bool isVector, int pageIndex, SourceOrigin origin = null)
			{
				// Assigns the field directly, so Type is StorageId even when the id is null or
				// empty, unlike the StorageId setter.
				_storageId = storageId;
				_pageIndex = pageIndex;

				Type = SourceType.StorageId;
				Origin = origin;
			}

			/// <summary>
			///     Construct ImageItem Source from Bitmap;
			/// </summary>
			/// <param name="bitmap">Bitmap</param>
			public ImageSource(Bitmap bitmap)
			{
				Bitmap = bitmap;
			}

			/// <summary>
			///     Construct ImageItem Source from URL;
			/// </summary>
			public ImageSource(Uri uri, bool? actualSize = null, bool? saveAspectRatio = null, SourceOrigin origin = null)
			{
				// Omitted flags mean natural size off and aspect ratio kept. Type is Url whatever
				// uri holds.
				_url = uri;
				_actualSize = actualSize ?? false;
				_saveAspectRatio = saveAspectRatio ?? true;
				Type = SourceType.Url;
				Origin = origin;
			}

			/// <summary>
			///     Image FileInfo.
			/// </summary>
			public FileInfo FileSource
			{
				get { return _fileInfoSource; }
				set
				{
					// A null only resets Type; the previous file stays in the field.
					if (value == null)
					{
						Type = SourceType.None;

						return;
					}

					_fileInfoSource = value;
					Type = SourceType.File;
				}
			}

			/// <summary>
			///     GraphicsMill bitmap object.
			/// </summary>
			public Bitmap Bitmap
			{
				get { return _bitmapSource; }
				set
				{
					if (value == null)
					{
						Type = SourceType.None;

						return;
					}

					_bitmapSource = value;
					Type = SourceType.Bitmap;
				}
			}

			/// <summary>
			///     Storage id. ItemSource type must be StorageId.
			/// </summary>
			public string StorageId
			{
				get { return _storageId; }
				set
				{
					// An empty id counts as no source, the same as null.
					if (string.IsNullOrEmpty(value))
					{
						Type = SourceType.None;

						return;
					}

					_storageId = value;
					Type = SourceType.StorageId;
				}
			}

			/// <summary>
			///     Source page index (gif, tiff).
			/// </summary>
			public int PageIndex
			{
				get { return _pageIndex; }
				set { _pageIndex = value; }
			}

			/// <summary>
			///     Url for image loading.
			/// </summary>
			public Uri Url
			{
				get { return _url; }
				set { _url = value; }
			}

			/// <summary>
			///     Path of a resource or file source.
			/// </summary>
			public string Path { get; set; }

			/// <summary>
			///     Load image using actual size when loading from URL.
			/// </summary>
			public bool ActualSize
			{
				get { return _actualSize; }
			}

			/// <summary>
			///     Keep image's aspect ratio when loading from URL.
			/// </summary>
			public bool SaveAspectRatio
			{
				get { return _saveAspectRatio; }
				set { _saveAspectRatio = value; }
			}

			public void SetStorageId(string storageId, SourceOrigin origin = null)
			{
				StorageId = storageId;
				// Origin is replaced even when null, dropping any earlier origin.
				Origin = origin;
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

				if (obj.GetType() != GetType())
				{
					return false;
				}

				return Equals((ImageSource) obj);
			}

			protected bool Equals(ImageSource other)
			{
				// Type and page must match first. After that only the value of the active type is
				// compared; Origin, ActualSize and SaveAspectRatio are ignored.
				if (Type != other.Type)
				{
					return false;
				}

				if (PageIndex != other.PageIndex)
				{
					return false;
				}


				switch (Type)
				{
					case SourceType.Bitmap:
						// Bitmaps match only by reference, so a cloned Bitmap source never equals
						// its original.
						return ReferenceEquals(Bitmap, other.Bitmap);
					case SourceType.File:
						return FileSource.FullName == other.FileSource.FullName;
					case SourceType.StorageId:
						return StorageId == other.StorageId;
					case SourceType.Url:
						// Uri's == operator compares values, not references.
						return Url == other.Url;
					default:
						// Only None reaches here, and Type already matched, so this is always
						// true.
						return Type == other.Type;
				}
			}

			public ImageSource Clone()
			{
				// Origin is not copied, so the clone's Origin is null. FileInfo and Uri are
				// shared, while the bitmap is rebuilt as a new object.
				return new ImageSource
				{
					Type = this.Type,
					_bitmapSource = _bitmapSource != null ? new Bitmap(_bitmapSource) : null,
					_fileInfoSource = _fileInfoSource,
					_storageId = _storageId,
					_pageIndex = _pageIndex,
					_url = _url,
					Path = Path,
					_actualSize = _actualSize,
					_saveAspectRatio = _saveAspectRatio
				};
			}

			public void Dispose()
			{
				// Only the bitmap is released. A clone's bitmap is a separate object and must be
				// disposed on its own.
				_bitmapSource?.Dispose();
			}
		}

		public class ImageItemValue
		{
			public string Name;
			public ImageSource Value;
			public RotatedRectangleF TransformedRectangle;

			public ImageItemValue Clone()
			{
				// Value must be non-null; a missing rectangle stays null.
				return new ImageItemValue()
				{
					Name = Name,
					Value = Value.Clone(),
					TransformedRectangle = TransformedRectangle?.Clone()
				};
			}

			public override bool Equals(object obj)
			{
				var other = obj as ImageItemValue;
				return other != null && other.GetType() == GetType()
					&& string.Equals(Name, other.Name) && Equals(Value, other.Value) && Equals(TransformedRectangle, other.TransformedRectangle);
			}

			public override int GetHashCode()
			{
				return Name != null ? Name.GetHashCode() : 0;
			}
		}

		private ImageSource _source;
		public ImageSource Source
		{
			get
			{
				return _source;
			}
			set
			{
				// Null becomes an empty source of type None, so Source is never null once
				// assigned. Equals and DeepClone call into it without checks.
				_source = value;

				if (_source == null)
				{
					_source = new ImageSource();
				}
			}
		}

		public OverlayEffect OverlayEffect = null;
		public bool MviKeepTemplateTransform = false;
		public bool IsUserImage { get; set; }
		public string DisplayName { get; set; }

		private ImagePermissions _imagePermissions;

		/// <summary>
		/// Specify which subfolder is allowed to upload images.
		/// </summary>
		public string AllowedSubfolder = null;

		/// <summary>
		/// Specify which tabs are allowed to upload images.
		/// </summary>
		public List<string> AllowedTabs = null;
		public ImagePermissions ImagePermissions
		{
			get
			{
				return _imagePermissions;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ImagePermissions cannot be null");
				}

				// The handler moves from the old object to the new one, then runs once so the new
				// values take effect at once.
				_imagePermissions.PropertyChanged -= OnPermissionsChanged;
				_imagePermissions = value;
				_imagePermissions.PropertyChanged += OnPermissionsChanged;
				OnPermissionsChanged(null, null);
			}
		}
		public new ImageViolationSettings ViolationSettings
		{
			get
			{
				// Yields null if the stored settings are of another type.
				return _violationSettings as ImageViolationSettings;
			}
			set
			{
				SetViolationSettings(value);
			}
		}

		protected override void SetViolationSettings(ViolationSettings value)
		{
			// Null is rejected too, since it is not ImageViolationSettings.
			if (!(value is ImageViolationSettings))
			{
				throw new ArgumentException("Shape ViolationSettings property must has ImageViolationSettings type!");
			}

			base.SetViolationSettings(value);
		}

		protected override void SubscribeToPermissionChanged()
		{
			base.SubscribeToPermissionChanged();
			_imagePermissions.PropertyChanged += OnPermissionsChanged;
		}

		protected override void UnsubscribeFromPermissionChanged()
		{
			base.UnsubscribeFromPermissionChanged();
			_imagePermissions.PropertyChanged -= OnPermissionsChanged;
		}

		private void ApplyImagePermissionsConstraint()
		{
			if (ItemPermissions?.ItemToolbarPermissions != null)
			{
				// Null leaves the toolbar button to its own setting; false forces it hidden while
				// editing or changing the image is denied.
				ItemPermissions.ItemToolbarPermissions.ShowEditButtonConstraint = ImagePermissions.AllowEditImage ? null : (bool?)false;
				ItemPermissions.ItemToolbarPermissions.ShowSelectButtonConstraint = ImagePermissions.AllowChangeImage ? null : (bool?)false;
			} 
		}

		/// <summary>
		///     Applies permission constraints.
		/// </summary>
		public override void ApplyPermissionsConstrain()
		{
			base.ApplyPermissionsConstrain();
			ApplyImagePermissionsConstraint();
		}

		/// <summary>
		///     Image effects.
		/// </summary>
		public ImageEffect Effect { get; set; }

		/// <summary>
		///     Construct new Image Item.
		/// </summary>
		public ImageItem()
			: this(default(PointF?), default(float?), default(float?))
		{
		}

		/// <summary>
		///     Construct new Image Item.
		/// </summary>
		/// <param name="location">Item location in units, specified by UnitName</param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		[JsonConstructor]
		public ImageItem(PointF? location = null, float? width = null, float? height = null)
			: this(new ImageSource { Type = ImageSource.SourceType.None }, location, width, height)
		{
		}

		/// <summary>
		///     Construct new Image Item.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="location">Item location in units, specified by UnitName</param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public ImageItem(ImageSource source, PointF? location = null, float? width = null, float? height = null)
		{
			// source must be non-null; its Type is read directly below.
			Source = source;

			// A file source supplies no size here, so both dimensions are required.
			if (source.Type == ImageSource.SourceType.File)
			{
				if (!width.HasValue || !height.HasValue)
				{
					throw new InvalidOperationException("Unable to create ImageItem with only one of width or height provided. To set ImageItem size with only width or heigh use ImageLoader class.");
				}
			}

			// Both or neither. With neither, the rectangle is left as the base class set it.
			if (width.HasValue && height.HasValue)
			{
				SourceRectangle = new RectangleF(0, 0, width.Value, height.Value);
			}
			else if (width.HasValue || height.HasValue)
			{
				throw new InvalidOperationException("Unable to create ImageItem with only one of width or height provided. To set ImageItem size with only width or heigh use ImageLoader class.");
			}

			// Location moves the rectangle but keeps its size.
			if (location.HasValue)
			{
				var rect = SourceRectangle;
				rect.Location = location.Value;
				SourceRectangle = rect;
			}

			// Permissions must exist before the default assignments below, which go through
			// ImagePermissions.
			_imagePermissions = new ImagePermissions();
			_imagePermissions.PropertyChanged += OnPermissionsChanged;

			// The base violation settings are swapped for the image-specific type, and the change
			// handler moves with them.
			_violationSettings.PropertyChanged -= OnPermissionsChanged;
			_violationSettings = new ImageViolationSettings();
			_violationSettings.PropertyChanged += OnPermissionsChanged;

			// The flag is held while defaults are assigned; the constraint is then applied once
			// explicitly.
			_ignorePermissionsChange = true;

			ManipulationPermissions.ResizeGrips = new ResizeGripsPermissions(true, false, true);
			ShapePermissions.AllowChangeFillColor = false;
			// Images start with overlay color disabled, although ImagePermissions defaults it to
			// true.
			ImagePermissions.AllowKeepOverlayColor = false;

			ItemPermissions.ItemToolbarPermissions.ShowSelectButton = true;

			_ignorePermissionsChange = false;

			ApplyImagePermissionsConstraint();
		}

		/// <summary>
		///     Construct new Image Item.
		/// </summary>
		/// <param name="sourceFile">An image file</param>
		/// <param name="location">Item location in units, specified by UnitName</param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="pageIndex"></param>
		public ImageItem(FileInfo sourceFile, PointF? location = null, float? width = null, float? height = null, int pageIndex = 0)
			: this(new ImageSource(sourceFile, pageIndex), location, width, height)
		{
		}

		/// <summary>
		///     Construct new Image Item.
		/// </summary>
		/// <param name="storageId">Storage id</param>
		/// <param name="location">Item location in units, specified by UnitName</param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="pageIndex"></param>
		public ImageItem(string storageId, PointF? location = null, float? width = null, float? height = null, int pageIndex = 0)
			: this(new ImageSource(storageId, pageIndex), location, width, height)
		{
		}

		public override void Accept(ItemVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ItemVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		protected bool Equals(ImageItem other)
		{
			var parentEquals = base.Equals(other);

			var permissionsEquals = Equals(ImagePermissions, other.ImagePermissions);
			var sourceEquals = Equals(Source, other.Source);
			// Values match when they hold equal values in the same order.
			var valuesEquals = Values.SequenceEqual(other.Values);

			var allowedSubfolderEquals = Equals(AllowedSubfolder, other.AllowedSubfolder);
			// A null list and an empty list are not equal.
			var allowedTabsEquals = (AllowedTabs == null && other.AllowedTabs == null) ||
							   (AllowedTabs != null && other.AllowedTabs != null && AllowedTabs.SequenceEqual(other.AllowedTabs));
			var isUserImageEquals = Equals(IsUserImage, other.IsUserImage);

			var effect = Effect.Equals(other.Effect);
			// This is the static object.Equals, so two null overlay effects count as equal.
			var overlayEffect = OverlayEffect.Equals(OverlayEffect, other.OverlayEffect);
			var mmiTemplateTransform = MviKeepTemplateTransform == other.MviKeepTemplateTransform;

			return parentEquals && permissionsEquals && sourceEquals && valuesEquals && allowedSubfolderEquals && allowedTabsEquals && isUserImageEquals && effect && overlayEffect && mmiTemplateTransform;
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

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((ImageItem)obj);
		}

		[JsonProperty(TypeNameHandling = TypeNameHandling.None)]
		public IEnumerable<ImageItemValue> Values = Enumerable.Empty<ImageItemValue>();

		public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
		{
			if (clone == null)
			{
				clone = new ImageItem() as TItem;
			}

			// Base fields are cloned first; the image fields below then overwrite the clone's
			// defaults.
			base.DeepClone(clone, keepIds);

			var imageClone = clone as ImageItem;

			// Goes through the setter, which moves the clone's change handler onto the copied
			// permissions and reapplies constraints.
			imageClone.ImagePermissions = ImagePermissions.Clone();
			imageClone.AllowedTabs = AllowedTabs != null ? new List<string>(AllowedTabs) : null;

			imageClone.AllowedSubfolder = AllowedSubfolder;
			// Effect is shared by reference, not copied.
			imageClone.Effect = Effect;
			imageClone.IsUserImage = IsUserImage;
			imageClone.Values = Values?.Select(x => x.Clone()).ToList();
			imageClone.MviKeepTemplateTransform = MviKeepTemplateTransform;
			imageClone.OverlayEffect = OverlayEffect?.Clone();

			imageClone.Source = Source.Clone();

			return clone;
		}
	}
}
