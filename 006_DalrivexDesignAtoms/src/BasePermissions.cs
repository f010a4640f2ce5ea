/*
 * Abstract base that offers property-change notification and requires a simplified object form.
 */
using System.ComponentModel;

public abstract class BasePermissions : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public abstract object GetSimplifiedObject();
}
