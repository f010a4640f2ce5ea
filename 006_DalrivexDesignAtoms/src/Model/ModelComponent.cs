/*
 * Base for model objects. Each one carries an id, a name, a tag dictionary and a lazily read
 * version, and raises PropertyChanged when the id or name is set to a different value. Cloning
 * runs through DeepClone: a subclass override creates its own instance, then calls down here to
 * copy the id, name and tags. Equality looks only at the runtime type, the tag count and the name.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Dalrivex.DesignAtoms.Model.Annotations;
using Dalrivex.DesignAtoms.Model.Items;

using System;
using System.Runtime.CompilerServices;

namespace Dalrivex.DesignAtoms.Model
{
  public abstract class ModelComponent : INotifyPropertyChanged, ICloneable
  {
    private string _name;

    private string _id;

    private string _version;

    public string Version
    {
      get
      {
        // The version is read from Model.Version.GetCurrentVersion on first access and cached, and
        // there is no setter.
        if (_version == null)
        {
          _version = Model.Version.GetCurrentVersion();
        }

        return _version;
      }
    }

    public static string UserTagKey = "__CustomUserKey";

    public static string WarningTagKey = "__WarningKey";

    public readonly Dictionary<string, object> Tags = new Dictionary<string, object>();

    public string Id
    {
      get
      {
        return _id;
      }

      set
      {
        if (_id != value)
        {
          _id = value;
          OnPropertyChanged();
        }
      }
    }

    public virtual string Name
    {
      get
      {
        return _name;
      }

      set
      {
        if (_name != value)
        {
          _name = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A null id is replaced by a new GUID string. Assigning through the properties raises
    /// PropertyChanged, but no handler can be attached yet.
    /// </summary>
    protected ModelComponent(string id = null, string name = "")
    {
      Id = id ?? GenerateId();
      Name = name;
    }

    public static string GenerateId()
    {
      return Guid.NewGuid().ToString();
    }

    public override string ToString()
    {
      return string.IsNullOrWhiteSpace(Name) ? GetType().ToString() : Name;
    }

    /// <summary>
    /// Only the count of tags is compared, not their keys or values. Two components named "A" that
    /// each hold one different tag are equal.
    /// </summary>
    protected bool Equals(ModelComponent other)
    {
      return Tags.Count == other.Tags.Count && string.Equals(Name, other.Name);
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

      return Equals((ModelComponent)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Tags?.Count ?? 0;
        hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
        return hashCode;
      }
    }

    /// <summary>
    /// The base needs an existing instance in clone. That instance gets a new GUID unless keepIds
    /// is true, and receives this object's tag values by reference. Dictionary.Add throws if clone
    /// already holds one of the keys.
    /// </summary>
    public virtual TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
      where TItem : ModelComponent
    {
      if (clone == null)
      {
        throw new InvalidOperationException();
      }

      clone.Id = keepIds ? Id : GenerateId();
      clone.Name = Name;

      if (Tags != null)
      {
        foreach (var tag in Tags)
        {
          clone.Tags.Add(tag.Key, tag.Value);
        }
      }

      return clone;
    }

    /// <summary>
    /// This passes no instance, so it succeeds only on a type whose DeepClone override creates one.
    /// The base alone throws InvalidOperationException.
    /// </summary>
    public object Clone(bool keepIds)
    {
      return DeepClone<ModelComponent>(null, keepIds);
    }

    public object Clone() { return Clone(false); }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
