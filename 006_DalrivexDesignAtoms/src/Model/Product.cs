/*
 * Holds a product's surfaces, palette, preferred fonts and watermark settings. Every surface
 * passed to the constructor or later added to Surfaces is normalized: it is linked back to this
 * product, and if its name is blank or ends in surface_ plus digits, it is renamed to surface_
 * plus its index. GetSurface and GetAllItems read through the surfaces. DeepClone copies the
 * surfaces together with the palette, fonts and watermark config.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using DesignAtomsItem = Dalrivex.DesignAtoms.Model.Items.Item;
using BaseItem = Dalrivex.DesignAtoms.Model.Items.BaseItem;

namespace Dalrivex.DesignAtoms.Model
{
  public class Product : ModelComponent
  {
    /// <summary>
    /// Matches case-insensitively at the end of the name only, so "Front" is kept while "surface_5"
    /// and "mysurface_5" are both renamed.
    /// </summary>
    private static readonly Regex _surfaceTemplateNameRegex = new Regex(@"surface_\d+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public IEnumerable<SafetyLine> DefaultSafetyLines;

    public IEnumerable<CropMark> DefaultCropMarks;

    public PointF DefaultDesignLocation;

    public Collection<Surface> Surfaces { get; private set; }

    public string[] PreferredFonts { get; set; }

    public Palette Palette { get; private set; }

    public WatermarkConfig WatermarkConfig { get; set; }

    /// <summary>
    /// Not serialized to JSON, and DeepClone does not copy it.
    /// </summary>
    [JsonIgnore]
    public DesignAtomsItem CurrentItem;

    public Product(
      string id = null,
      string name = "",
      Collection<Surface> surfaces = null)
      : base(id, name)
    {
      Surfaces = surfaces ?? new Collection<Surface>();
      Palette = new Palette();

      for (var i = 0; i < Surfaces.Count; i++)
      {
        var surface = Surfaces[i];

        NormalizeSurface(surface, i);
      }

      // Subscribed after the loop, so the constructor's surfaces are normalized once, and each
      // surface added later gets the index the collection reports.
      Surfaces.ItemAdded += (sender, args) => NormalizeSurface(args.Item, args.Index);
    }

    /// <summary>
    /// Throws on null. A surface named "surface_5" placed at index 0 becomes "surface_0", which
    /// keeps template names in line with their position.
    /// </summary>
    private void NormalizeSurface(Surface surface, int surfaceIndex)
    {
      if (surface == null)
        throw new System.ArgumentException("null surface is not acceptable");

      surface.ParentProduct = this;
      if (string.IsNullOrWhiteSpace(surface.Name) || _surfaceTemplateNameRegex.IsMatch(surface.Name))
        surface.Name = $"surface_{surfaceIndex}";
    }

    /// <summary>
    /// A key that parses as an in-range index wins. With three surfaces, "1" returns Surfaces[1],
    /// while "7" or "-1" falls through to an exact, case-sensitive name match; null comes back when
    /// nothing matches.
    /// </summary>
    public Surface GetSurface(string key)
    {
      int index;
      if (int.TryParse(key, out index) && index >= 0 && Surfaces.Count > index)
        return Surfaces[index];

      return Surfaces.FirstOrDefault(surface => surface.Name.Equals(key));
    }

    public IEnumerable<BaseItem> GetAllItems(
      GetAllItemsOptions options = null)
    {
      if (options == null)
        options = new GetAllItemsOptions();

      // Lazily flattens each surface's items in surface order, and nothing is enumerated until the
      // caller iterates.
      return Surfaces.SelectMany(s => s.GetAllItems(options));
    }

    public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
    {
      if (clone == null)
        clone = new Product() as TItem;

      base.DeepClone(clone, keepIds);

      // Each surface is cloned through its own Clone, and PreferredFonts gets a shallow array
      // copy. The Default fields and CurrentItem are not copied.
      var surfaces = Surfaces.Select(x => (Surface)x.Clone());

      (clone as Product).Surfaces.AddRange(surfaces);
      (clone as Product).WatermarkConfig = WatermarkConfig?.Clone();
      (clone as Product).Palette = Palette?.Clone();
      (clone as Product).PreferredFonts = (string[])PreferredFonts?.Clone();

      return clone;
    }

    protected bool Equals(Product other)
    {
      var baseEquals = base.Equals(other);
      var surfacesEquals = Surfaces.SequenceEqual(other.Surfaces);
      var watermarkEquals = Equals(WatermarkConfig, other.WatermarkConfig);
      var paletteEquals = Palette.Equals(Palette, other.Palette);
      var preferredFontsEquals = StringArrayEquals(PreferredFonts, other.PreferredFonts);

      return baseEquals &&
             surfacesEquals &&
             watermarkEquals &&
             paletteEquals &&
             preferredFontsEquals;
    }

    /// <summary>
    /// Two null arrays are equal. Otherwise both must be non-null and hold the same strings in the
    /// same order.
    /// </summary>
    private static bool StringArrayEquals(string[] a, string[] b)
    {
      if (a == null && b == null)
        return true;
      if (a == null || b == null)
        return false;

      return a.SequenceEqual(b);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      if (obj.GetType() != GetType())
        return false;

      return Equals((Product)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = base.GetHashCode();
        hashCode = (hashCode * 397) ^ (CurrentItem != null ? CurrentItem.GetHashCode() : 0);

        return hashCode;
      }
    }
  }
}
