using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
  /// <summary>
  ///     Placeholder for inserting textual values.
  /// </summary>
  public class InStringPlaceholder
  {
    /// <summary>
    ///     Unique identifier.
    /// </summary>
    public string Id;

    /// <summary>
    ///     Placeholder name.
    /// </summary>
    public string Name;

    /// <summary>
    ///     Format string for output processing.
    ///     <p />
    ///     Examples:
    ///     <list type="bullet">
    ///       <item>"" (Empty string - don't transform)</item>
    ///       <item>"d2" (Format as decimal number with 2 decimals precision)</item>
    ///       <item>
    ///         "dd MM yy" (Specify date and time output format.
    ///         <see cref="System.Globalization.DateTimeFormatInfo">Format</see>
    ///         )
    ///       </item>
    ///     </list>
    /// </summary>
    public string Mask;

    /// <summary>
    ///     Original value for placeholder.
    /// </summary>
    public string OriginalValue;

    /// <summary>
    ///     Custom user-filled value for placeholder.
    /// </summary>
    public string Value;

    /// <summary>
    ///     Possible values for placeholder.
    /// </summary>
    [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
    public IEnumerable<string> Values = Enumerable.Empty<string>();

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

      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((InStringPlaceholder) obj);
    }

    private bool Equals(InStringPlaceholder other)
    {
      // OriginalValue is not compared. Values are compared in order and must be non-null on both
      // sides.
      return Id == other.Id
        && Name == other.Name
        && Mask == other.Mask
        && Value == other.Value
        && Values.SequenceEqual(other.Values);
    }

    public override int GetHashCode()
    {
      var hashCode = 0;
      // Arithmetic is unchecked by default, so overflow wraps rather than throwing.
      hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
      hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
      hashCode = (hashCode * 397) ^ (Mask != null ? Mask.GetHashCode() : 0);
      hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);

      // Values are folded in order, matching the ordered comparison in Equals.
      hashCode = Values.Aggregate(hashCode, (current, value) => (current * 397) ^ (value != null ? value.GetHashCode() : 0));

      return hashCode;
    }

    public bool IsEmpty()
    {
      // Empty means no value, a value outside a non-empty Values list, an unchanged value while a
      // mask is set, or the placeholder's own name.
      var isEmpty = string.IsNullOrEmpty(Value);
      // For example, Values {"A", "B"} with Value "C" counts as empty. A null or empty Values list
      // allows any value.
      isEmpty = isEmpty || (Values != null && Values.Any() && !Values.Contains(Value));
      // Any non-null Mask counts here, including an empty one.
      isEmpty = isEmpty || (Mask != null && Value == OriginalValue);
      isEmpty = isEmpty || Value == Name;

      return isEmpty;
    }

    public InStringPlaceholder Clone()
    {
      // Values become an array copy; null stays null.
      return new InStringPlaceholder()
      {
        Id = Id,
        Mask = Mask,
        Name = Name,
        OriginalValue = OriginalValue,
        Value = Value,
        Values = Values?.ToArray()
      };
    }
  }
}
