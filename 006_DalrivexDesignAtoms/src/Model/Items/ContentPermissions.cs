/*
 * Groups image and barcode permission objects for a content item and relays their changes as its
 * own notifications. The constructor creates both with the same default and subscribes to each.
 * The setters reject null, skip equal values, and move the subscription from the old object to the
 * new one before notifying. PropertyChanged, OnPropertyChanged and OnPermissionsChanged are
 * declared with new, so they hide the base members. Code holding a BasePermissions reference
 * subscribes to the base event, which these methods do not raise.
 */
using	System;
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Permissions for <see cref="ContentItem"/>.
    /// </summary>
    public class ContentPermissions : BasePermissions
    {
        private ImagePermissions _imagePermissions;
        private BarcodePermissions _barcodePermissions;

        /// <summary>
        /// The <see cref="ContentItem"/> object's <see cref="ImagePermissions"/>.
        /// </summary>
        public ImagePermissions ImagePermissions
        {
            get
            {
                return _imagePermissions;
            }
            set
            {
                // Rejecting null keeps both fields non-null, which the Equals call and the handler
                // rewiring below rely on.
                if (value == null)
                {
                    throw new ArgumentNullException("ContentPermissions.ImagePermissions cannot be null");
                }
                // An equal replacement is ignored, so the existing object and its subscription
                // stay in place.
                if (_imagePermissions.Equals(value))
                {
                    return;
                }
                // Unsubscribing first stops the replaced object's later changes from still
                // reaching this instance.
                _imagePermissions.PropertyChanged -= OnPermissionsChanged;
                _imagePermissions = value;
                _imagePermissions.PropertyChanged += OnPermissionsChanged;
                OnPropertyChanged("ImagePermissions");
            }
        }
        /// <summary>
        /// The <see cref="ContentItem"/> object's <see cref="BarcodePermissions"/>.
        /// </summary>
        public BarcodePermissions BarcodePermissions
        {
            get
            {
                return _barcodePermissions;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ContentPermissions.BarcodePermissions cannot be null");
                }
                if (_barcodePermissions.Equals(value))
                {
                    return;
                }
                _barcodePermissions.PropertyChanged -= OnPermissionsChanged;
                _barcodePermissions = value;
                _barcodePermissions.PropertyChanged += OnPermissionsChanged;
                OnPropertyChanged("BarcodePermissions");
            }
        }

        /// <summary>
        /// Initializes instance of <see cref="ContentPermissions"/> with all permissions enabled.
        /// </summary>
        public ContentPermissions() : this(true)
        {

        }

        /// <summary>
        /// Initializes instance of <see cref="ContentPermissions"/> with indicated value.
        /// </summary>
        /// <param name="defaultValue">Initial value of the nested image and barcode permissions.</param>
        public ContentPermissions(bool defaultValue)
        {
            // Both nested objects are created and subscribed here, so the fields are never null
            // after construction.
            _barcodePermissions = new BarcodePermissions(defaultValue);
            _imagePermissions = new ImagePermissions(defaultValue);
            _barcodePermissions.PropertyChanged += OnPermissionsChanged;
            _imagePermissions.PropertyChanged += OnPermissionsChanged;
        }

        protected bool Equals(ContentPermissions other)
        {
            // Both nested parts must match; Equals(object) has already ruled out null and a
            // different type.
            return BarcodePermissions.Equals(other.BarcodePermissions) && ImagePermissions.Equals(other.ImagePermissions);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ContentPermissions)obj);
        }


        /// <summary>
        /// Starts from the all-enabled constructor, then assigns the cloned nested objects through
        /// the setters, which move the subscriptions onto the clones.
        /// </summary>
        public ContentPermissions Clone()
        {
            return new ContentPermissions
            {
                ImagePermissions = ImagePermissions.Clone(),
                BarcodePermissions = BarcodePermissions.Clone(),
            };
        }

        /// <summary>
        /// Hides the base event; only the methods below raise this one.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected new void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Subscribed to both nested objects' PropertyChanged, so any nested change is reported as
        /// a change of this object.
        /// </summary>
        protected new void OnPermissionsChanged(object sender = null, EventArgs e = null)
        {
            OnPropertyChanged(nameof(sender));
        }

        public override object GetSimplifiedObject()
        {
            // An anonymous object holding only the two nested permission objects.
            return new
            {
                BarcodePermissions = _barcodePermissions,
                ImagePermissions = _imagePermissions
            };
        }
    }
}
