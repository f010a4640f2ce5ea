/*
 * Holds one frontend permission, whether the item shows as a manageable layer in the editor's
 * object inspector, and raises PropertyChanged only when that value actually changes. Equality,
 * hashing and the simplified object all read only this flag, and Clone copies the flag without the
 * source's subscribers.
 */
using System.ComponentModel;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Provides API for managing frontend permissions.
    /// </summary>
	public class FrontendPermissions : BasePermissions
	{
        private bool _displayInObjectInspector = true;

	    /// <summary>
	    /// Defines whether item will be displayed to user on frontend editor as a layer that user can manage.
	    /// </summary>
	    public bool DisplayInObjectInspector
	    {
	        get { return _displayInObjectInspector; }
	        set
	        {
	            // Assigning the current value raises no event.
	            if (_displayInObjectInspector == value)
	                return;
	            
                _displayInObjectInspector = value;
	            OnPropertyChanged("DisplayInObjectInspector");
	        }
	    }

	    /// <summary>
	    /// The parameterless form chains to the other constructor with true, so a new instance
	    /// shows in the inspector.
	    /// </summary>
	    public FrontendPermissions() : this(true)
	    {
	    }
	    public FrontendPermissions(bool defaultValue = true)
		{
			DisplayInObjectInspector = defaultValue;
		}

		protected bool Equals(FrontendPermissions other)
		{
			return DisplayInObjectInspector.Equals(other.DisplayInObjectInspector);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is FrontendPermissions && Equals((FrontendPermissions) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
			    // The hash depends only on the flag, which keeps it consistent with Equals.
			    return (DisplayInObjectInspector.GetHashCode()*397) ^ DisplayInObjectInspector.GetHashCode();
			}
		}

		public FrontendPermissions Clone()
		{
			// The shallow copy drops the PropertyChanged subscribers of the source.
			var clone = (FrontendPermissions) MemberwiseClone();
			clone.PropertyChanged = null;
			return clone;
		}

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public override object GetSimplifiedObject()
        {
            // Exposes the backing field directly as an anonymous object with a single property.
            return new
            {
                DisplayInObjectInspector = this._displayInObjectInspector
            };
        }
    }
}
