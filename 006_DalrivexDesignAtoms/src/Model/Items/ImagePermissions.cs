/*
 * Holds three image permission flags and raises PropertyChanged when one of them actually changes.
 * AllowEditImage can be overridden by a nullable constraint that takes priority over its stored
 * value. Equality compares the effective flag values. Clone gives a copy with no subscribers.
 */
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
  public class ImagePermissions : BasePermissions
  {
    private bool _allowChangeImage;

    public bool AllowChangeImage
    {
      get { return _allowChangeImage; }
      set
      {
        // Assigning the current value returns here without raising PropertyChanged, so listeners
        // only see real changes.
        if (_allowChangeImage == value)
        {
          return;
        }

        _allowChangeImage = value;
        OnPropertyChanged("AllowChangeImage");
      }
    }

    /// <summary>
    ///   Value, that is used while applying constrain. 
    /// </summary>
    public bool? AllowEditImageConstraint;

    private bool _allowEditImage;

    public bool AllowEditImage
    {
      get
      {

        // A non-null constraint wins over the stored value: with the constraint false and
        // _allowEditImage true, this returns false.
        return AllowEditImageConstraint ?? _allowEditImage;
      }
      set
      {
        if (_allowEditImage == value)
        {
          return;
        }

        _allowEditImage = value;
        OnPropertyChanged("AllowEditImage");
      }
    }

    private bool _allowKeepOverlayColor;

    /// <summary>
    /// Specifies whether a user can overlay color of clip art. 
    /// Useful only for cliparts.
    /// </summary>
    public bool AllowKeepOverlayColor
    {
      get { return _allowKeepOverlayColor; }
      set
      {
        if (_allowKeepOverlayColor == value)
        {
          return;
        }

        _allowKeepOverlayColor = value;
        OnPropertyChanged("AllowKeepOverlayColor");
      }
    }

    public ImagePermissions() : this(true) {}
    /// <summary>
    /// The fields start false, so passing true changes and notifies each one, while passing false
    /// makes every setter return early.
    /// </summary>
    public ImagePermissions(bool defaultValue)
    {
      AllowChangeImage = defaultValue;
      AllowEditImage = defaultValue;
      AllowKeepOverlayColor = defaultValue;
    }

    protected bool Equals(ImagePermissions other)
    {
      // AllowEditImage is read through its getter, so any constraint affects the comparison.
      return AllowChangeImage.Equals(other.AllowChangeImage)
        && AllowEditImage.Equals(other.AllowEditImage)
        && AllowKeepOverlayColor.Equals(other.AllowKeepOverlayColor);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != this.GetType())
      {
        return false;
      }

      return Equals((ImagePermissions) obj);
    }

    public ImagePermissions Clone()
    {
      // MemberwiseClone also copies the PropertyChanged field. It is cleared so the copy does
      // not notify the original's subscribers.
      var clone = (ImagePermissions)MemberwiseClone();
      clone.PropertyChanged = null;
      return clone;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string name)
    {
      // The delegate is copied to a local first, so a handler removed after the null check does
      // not cause a null call.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }

    /// <summary>
    /// Reports the stored _allowEditImage and the constraint separately, not the combined
    /// AllowEditImage value.
    /// </summary>
    public override object GetSimplifiedObject()
    {
      return new 
      {
        AllowChangeImage,
        _allowEditImage,
        AllowEditImageConstraint,
        AllowKeepOverlayColor
      };
    }
  }
}
