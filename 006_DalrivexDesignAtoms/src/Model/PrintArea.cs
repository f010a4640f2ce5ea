/*
 * Models a printable area: a trim rectangle in Bounds, bleed and slug margins by which that
 * rectangle is inflated, safety lines and crop marks. The Bleed and Slug setters reject negative
 * components, replace null with a zero margin, and subscribe to the margin's own PropertyChanged.
 * In-place edits to a margin are therefore revalidated and re-raised as a Bleed or Slug change.
 * GetBounds, GetOffset and GetCropRectangle derive rectangles and offsets from these values.
 */
using System;
using System.Drawing;
using System.Linq;

using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Model.Annotations;

using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model
{
  public class PrintArea : ModelComponent
  {
    public static string BleedSafetyLineName = "bleed";

    public static string TrimSafetyLineName = "trim";

    private Margin _bleed;

    private Margin _slug;

    public Surface ParentSurface;

    public RectangleF Bounds;

    public Collection<SafetyLine> SafetyLines { get; protected set; }

    public Collection<CropMark> CropMarks { get; protected set; }

    /// <summary>
    /// A missing bounds leaves Bounds as the default empty rectangle. Both margins are checked
    /// before assignment, so a negative one throws before either is stored; the setters then attach
    /// the change handlers.
    /// </summary>
    public PrintArea(
      RectangleF? bounds = null,
      Collection<SafetyLine> safetyLines = null,
      Collection<CropMark> cropMarks = null,
      Margin bleed = null,
      Margin slug = null)
      : base(null, "")
    {
      if (bounds.HasValue)
        Bounds = bounds.Value;
      SafetyLines = safetyLines ?? new Collection<SafetyLine>();
      CropMarks = cropMarks ?? new Collection<CropMark>();
      ValidateMargin(bleed, nameof (bleed));
      ValidateMargin(slug, nameof (slug));
      Bleed = bleed ?? new Margin(0f);
      Slug = slug ?? new Margin(0f);
    }

    public Margin Bleed
    {
      get
      {
        return _bleed;
      }

      set
      {
        // An equal margin is ignored, so there is no unsubscribe, resubscribe or change event when
        // nothing differs.
        if ((_bleed == null && value == null) ||
            (_bleed != null && _bleed.Equals(value)))
          return;

        ValidateMargin(value, "bleed");

        // remove event handler from old margin
        if (_bleed != null)
          _bleed.PropertyChanged -= OnBleedPropertyChanged;

        // Null becomes a zero margin, so once set Bleed is never null, and GetBounds and GetOffset
        // read it without checks.
        _bleed = value ?? new Margin(0f);

        // subscribe on new margin changing
        _bleed.PropertyChanged += OnBleedPropertyChanged;

        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Runs when a component of the current bleed margin changes in place. A negative value throws
    /// here; otherwise listeners of this area see a Bleed change.
    /// </summary>
    protected void OnBleedPropertyChanged(
      object sender = null,
      EventArgs e = null)
    {
      ValidateMargin(_bleed, "bleed");

      OnPropertyChanged("Bleed");
    }

    public Margin Slug
    {
      get
      {
        return _slug;
      }

      set
      {
        if ((_slug == null && value == null) ||
            (_slug != null && _slug.Equals(value)))
          return;

        ValidateMargin(value, "slug");

        // remove event handler from old margin
        if (_slug != null)
          _slug.PropertyChanged -= OnSlugPropertyChanged;

        _slug = value ?? new Margin(0f);

        // subscribe on new margin changing
        _slug.PropertyChanged += OnSlugPropertyChanged;

        OnPropertyChanged();
      }
    }

    protected void OnSlugPropertyChanged(
      object sender = null,
      EventArgs e = null)
    {
      ValidateMargin(_slug, "slug");

      OnPropertyChanged("Slug");
    }

    /// <summary>
    /// Creates a PrintArea when none is given, then appends clones of every crop mark and safety
    /// line to the clone's collections. Bleed and Slug go through the setters, so the clone
    /// subscribes to its own margin copies. ParentSurface is left unset.
    /// </summary>
    public override TItem DeepClone<TItem>(
      TItem clone = null,
      bool keepIds = false)
    {
      if (clone == null)
        clone = new PrintArea() as TItem;

      base.DeepClone(clone, keepIds);

      (clone as PrintArea).Bounds = new RectangleF(Bounds.Location, Bounds.Size);
      (clone as PrintArea).CropMarks.AddRange(CropMarks.Select(x => x.Clone()));
      (clone as PrintArea).SafetyLines.AddRange(SafetyLines.Select(x => x.Clone()));
      (clone as PrintArea).Bleed = Bleed.Clone();
      (clone as PrintArea).Slug = Slug.Clone();

      return clone;
    }

    public RectangleF? GetCropRectangle(string safetyLineName)
    {
      if (string.IsNullOrEmpty(safetyLineName))
        return null;

      // Suppose the area has any bleed or slug. Then a name equal to "bleed", ignoring case,
      // yields the bleed bounds and "trim" yields Bounds. Any other name, or any name when both
      // margins are empty, is matched against SafetyLines and shrunk from Bounds by that line's
      // margin; null comes back when no line matches.
      var isTrimLine = string.Equals(
        safetyLineName,
        BleedSafetyLineName,
        StringComparison.InvariantCultureIgnoreCase);

      var isBleedLine = string.Equals(
        safetyLineName,
        TrimSafetyLineName,
        StringComparison.InvariantCultureIgnoreCase);

      if (!(isTrimLine || isBleedLine) || !HasMargin)
        return SafetyLines.FirstOrDefault(
          x => string.Equals(x.Name, safetyLineName, StringComparison.CurrentCultureIgnoreCase))
          ?.GetRectangle(Bounds);

      return isTrimLine
        ? GetBounds(PrintAreaBoundsType.Bleed)
        : GetBounds(PrintAreaBoundsType.Trim);
    }

    [JsonIgnore]
    public bool HasMargin => !Margin.IsEmpty(Bleed) || !Margin.IsEmpty(Slug);

    /// <summary>
    /// Trim, the default, returns Bounds unchanged. Bleed inflates it by the bleed margin, and
    /// Total inflates it by Bleed + Slug.
    /// </summary>
    public RectangleF GetBounds(PrintAreaBoundsType printAreaBoundsType = PrintAreaBoundsType.Trim)
    {
      switch (printAreaBoundsType)
      {
        case PrintAreaBoundsType.Bleed:
          return Bounds.GetInflated(Bleed);
        case PrintAreaBoundsType.Total:
          return Bounds.GetInflated(Bleed + Slug);
        default:
          return Bounds;
      }
    }

    /// <summary>
    /// Adds the left and top components of both margins. For example, bleed left 3 and slug left 5
    /// give X 8.
    /// </summary>
    public PointF GetOffset()
    {
      return new PointF(Bleed.Left + Slug.Left, Bleed.Top + Slug.Top);
    }

    /// <summary>
    /// Safety lines and crop marks must match element by element in the same order. Bleed and Slug
    /// use the static object.Equals, which also handles nulls.
    /// </summary>
    protected bool Equals(PrintArea other)
    {
      var baseEquals = base.Equals(other);
      var boundsEquals = Bounds.Equals(other.Bounds);
      var safetyLinesEqaluts = SafetyLines.SequenceEqual(other.SafetyLines);
      var cropMarksEqaluts = CropMarks.SequenceEqual(other.CropMarks);
      var bleedEquals = Equals(Bleed, other.Bleed);
      var slugEquals = Equals(Slug, other.Slug);

      return baseEquals &&
             boundsEquals &&
             safetyLinesEqaluts &&
             cropMarksEqaluts &&
             bleedEquals &&
             slugEquals;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      if (obj.GetType() != GetType())
        return false;

      return Equals((PrintArea)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = base.GetHashCode();
        hashCode = (hashCode * 397) ^ Bounds.GetHashCode();
        hashCode = (hashCode * 397) ^ (ParentSurface != null ? ParentSurface.GetHashCode() : 0);

        return hashCode;
      }
    }

    /// <summary>
    /// Null passes, as do zero components; any negative side throws ArgumentException naming the
    /// margin.
    /// </summary>
    private void ValidateMargin(Margin margin, string marginName)
    {
      if (margin == null)
        return;

      if (margin.Left < 0 || margin.Top < 0 || margin.Right < 0 || margin.Bottom < 0)
      {
        throw new ArgumentException($"{nameof(PrintArea)}.cs: {marginName} margin members cannot be negative!");
      }
    }
  }
}
