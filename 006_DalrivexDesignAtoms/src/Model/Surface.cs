/*
 * Models one side of a product: its size, rotation, a mockup with under and over containers,
 * preview mockups, print areas and surface containers, plus deep cloning, equality and hashing.
 * The constructor and the property setters keep parent links pointing back at the surface. Print
 * areas are named by position whenever their name is blank or template-like, both at construction
 * and on later additions. GetAllItems flattens the containers, in under, over, then surface order,
 * into one item list that can be expanded with group and placeholder children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Defines a single sided product model.
    /// </summary>
    public class Surface : ModelComponent
    {
        /// <summary>
        /// The Mockup getter creates a mockup here on first read, so the property never yields
        /// null.
        /// </summary>
        private SurfaceMockup _mockup;
        private Dalrivex.DesignAtoms.Canvas.Collection.Collection<SurfaceMockup> _previewMockups;

        /// <summary>
        /// Surfaces width.
        /// </summary>
        public float Width;

        /// <summary>
        /// Surfaces height.
        /// </summary>
        public float Height;

        /// <summary>
        /// Angle which used with rotated images.
        /// </summary>
        public float RotateAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="Surface"/> class.
        /// </summary>
        public Surface()
            : this(0, 0)
        {
        }
         
        /// <summary>
        /// Case-insensitive and without a start anchor, so PrintArea_7 and topPrintArea_3 both
        /// count as template names.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _printAreaTemplateNameRegex = new System.Text.RegularExpressions.Regex("printArea_\\d+$", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="Surface"/> class.
        /// </summary>
        /// <param name="width">Surface width.</param>
        /// <param name="height">Surface height.</param>
        /// <param name="mockup">The <see cref="SurfaceMockup"/> object.</param>
        /// <param name="printAreas">The collection of the <see cref="Dalrivex.DesignAtoms.Model.PrintArea"/> objects.</param>
        public Surface(float width, float height, SurfaceMockup mockup = null, Dalrivex.DesignAtoms.Canvas.Collection.Collection<PrintArea> printAreas = null)
        {
            Width = width;
            Height = height;
            Mockup = mockup;
            // Assigning through the property attaches the mockup to this surface, or, for null,
            // leaves it to be created on first read.
            PrintAreas = printAreas ?? new Dalrivex.DesignAtoms.Canvas.Collection.Collection<PrintArea>();
            Containers = new Dalrivex.DesignAtoms.Canvas.Collection.Collection<SurfaceContainer>();
            PreviewMockups = new Dalrivex.DesignAtoms.Canvas.Collection.Collection<SurfaceMockup>();

            // Existing print areas are normalized before the handler is attached, so each of them
            // is handled exactly once here.
            for (var i = 0; i < PrintAreas.Count; i++)
            {
                NormalizePrintArea(PrintAreas[i], i);
            }

            // Later additions are normalized with the index that the collection reports for them.
            PrintAreas.ItemAdded += (sender, args) =>
            {
                NormalizePrintArea(args.Item, args.Index);
            };
        }

        /// <summary>
        /// Sets the parent link and replaces a blank or template-like name with printArea_ plus the
        /// index: a print area named PrintArea_9 at index 0 becomes printArea_0, while Sleeve keeps
        /// its name. A null entry throws.
        /// </summary>
        private void NormalizePrintArea(PrintArea printArea, int index)
        {
            if (printArea == null)
            {
                throw new ArgumentException("null print area is not acceptable");
            }

            printArea.ParentSurface = this;

            if (string.IsNullOrWhiteSpace(printArea.Name) || _printAreaTemplateNameRegex.IsMatch(printArea.Name))
            {
                printArea.Name = $"printArea_{index}";
            }
        }

        /// <summary>
        /// Gets or sets the parent <see cref="Product"/>.
        /// </summary>
        public Product ParentProduct
        {
            get; set;
        }

        /// <summary>
        /// Gets a <see cref="SizeF"/> structure that represents the width and height of the current <see cref="Surface"/> object.
        /// </summary>
        public SizeF Size => new SizeF(this.Width, this.Height);

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> of all <see cref="BaseItem"/>'s that container items or these children contain.
        /// </summary>
        /// <param name="options">A <see cref="GetAllItemsOptions"/> object that contains options of returning items.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of all <see cref="BaseItem"/>.</returns>
        public IEnumerable<BaseItem> GetAllItems(GetAllItemsOptions options = null)
        {
            if (options == null)
            {
                options = new GetAllItemsOptions();
            }

            // Get all container items.
            var containers = new List<Container>();
            // Reading Mockup never yields null, so the under and over containers are always
            // available here.
            containers.AddRange(Mockup.UnderContainers);
            containers.AddRange(Mockup.OverContainers);
            containers.AddRange(Containers);

            // This is a lazy query that the later steps enumerate again, each time reading the
            // current container contents.
            var items = containers.SelectMany(c => c.Items);

            var resultItems = new List<BaseItem>(items);

            // Get all group item children.
            if (options.IncludeGroupItemChildren)
            {
                // Nested group children are appended after all top-level items, not next to their
                // own group.
                var groupItemChildren = items.OfType<GroupItem>().SelectMany(gi => gi.GetNestedItems(true));
                resultItems.AddRange(groupItemChildren);
            }

            // Get all placeholder children.
            if (options.IncludePlaceholderItemChildren)
            {
                // For each placeholder, the bottom frames, the content and the top frames are
                // appended in that order, and null parts are skipped.
                foreach (var placeholder in items.OfType<PlaceholderItem>())
                {
                    if (placeholder.BottomFrames != null)
                    {
                        resultItems.AddRange(placeholder.BottomFrames);
                    }

                    if (placeholder.Content != null)
                    {
                        resultItems.Add(placeholder.Content);
                    }

                    if (placeholder.TopFrames != null)
                    {
                        resultItems.AddRange(placeholder.TopFrames);
                    }
                }
            }

            if (options.IncludeVariablesOnly)
            {
                // Filters the combined list, top-level and nested entries alike, down to those
                // whose IsVariable is true.
                resultItems = resultItems.Cast<Item>().Where(x => x.IsVariable).ToList<BaseItem>();
            }

            return resultItems;
        }

        /// <summary>
        /// Gets or sets the watermark on the preview (is applied only in the preview rendering config).
        /// </summary>
        public Watermark Watermark { get; set; }

        /// <summary>
        /// Gets the background surface container.
        /// </summary>
        [JsonIgnore]
        public SurfaceContainer BgContainer => Containers.FirstOrDefault(c => c.Name == Const.BgContainerName);

        /// <summary>
        /// Gets the main surface container.
        /// </summary>
        [JsonIgnore]
        public SurfaceContainer MainContainer => Containers.FirstOrDefault(c => c.Name == Const.MainContainerName);

        /// <summary>
        /// Gets the foreground surface container.
        /// </summary>
        [JsonIgnore]
        public SurfaceContainer FgContainer => Containers.FirstOrDefault(c => c.Name == Const.FgContainerName);

        /// <summary>
        /// The getter creates and attaches an empty mockup on first read. The setter ignores the
        /// instance it already holds, attaches a new one to this surface, and leaves a replaced
        /// mockup's parent link as it was; assigning null makes the next read create a fresh
        /// mockup.
        /// </summary>
        public SurfaceMockup Mockup
        {
            get
            {
                return _mockup ??= new SurfaceMockup() { ParentSurface = this };
            }

            set
            {
                if (value == _mockup)
                {
                    return;
                }

                _mockup = value;

                if (_mockup != null)
                {
                    _mockup.ParentSurface = this;
                }
            }
        }

        public Dalrivex.DesignAtoms.Canvas.Collection.Collection<SurfaceMockup> PreviewMockups
        {
            get
            {
                return _previewMockups;
            }

            // Detaches every mockup in the old collection before attaching every mockup in the new
            // one, so reassigning the same collection still leaves each mockup pointing at this
            // surface.
            set
            {
                if (_previewMockups != null)
                {
                    foreach (var mockup in this._previewMockups)
                    {
                        mockup.ParentSurface = null;
                    }
                }

                _previewMockups = value;

                if (_previewMockups != null)
                {
                    foreach (var mockup in this._previewMockups)
                    {
                        mockup.ParentSurface = this;
                    }
                }
            }
        }

        /// <summary>
        /// Never below 1: no preview mockups gives 1, and three give 3.
        /// </summary>
        [JsonIgnore]
        public int PreviewMockupsCount => PreviewMockups.Count > 0 ? PreviewMockups.Count : 1;

        /// <summary>
        /// Only the constructor assigns this collection, so the handler that normalizes new print
        /// areas stays attached; Containers, by contrast, can be replaced from outside.
        /// </summary>
        public Dalrivex.DesignAtoms.Canvas.Collection.Collection<PrintArea> PrintAreas { get; private set; }

        public Dalrivex.DesignAtoms.Canvas.Collection.Collection<SurfaceContainer> Containers { get; set; }


        /// <summary>
        /// Creates a surface of the same size when no target is given and copies the base state. It
        /// then appends clones of the containers, preview mockups and print areas to the target's
        /// collections and replaces its mockup and watermark with clones. A target passed in by the
        /// caller keeps whatever its collections already held.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new Surface(this.Width, this.Height) as TItem;
            }

            base.DeepClone(clone, keepIds);
            var cloneAsSurface = clone as Surface;
            cloneAsSurface.RotateAngle = this.RotateAngle;
            cloneAsSurface.Containers.AddRange(from x in this.Containers select x.Clone() as SurfaceContainer);

            if (this.Mockup == null)
            {
                cloneAsSurface.Mockup = null;
            }
            else
            {
                cloneAsSurface.Mockup = this.Mockup.Clone() as SurfaceMockup;
            }

            cloneAsSurface.PreviewMockups.AddRange(from x in this.PreviewMockups select x.Clone() as SurfaceMockup);
            cloneAsSurface.PrintAreas.AddRange(from x in this.PrintAreas select x.Clone() as PrintArea);
            if (Watermark == null)
            {
                cloneAsSurface.Watermark = null;
            }
            else
            {
                cloneAsSurface.Watermark = Watermark.Clone() as Watermark;
            }

            return clone;
        }

        /// <summary>
        /// Collections are compared in order. Watermark takes no part in equality.
        /// </summary>
        protected bool Equals(Surface other)
        {
            var baseEquals = base.Equals(other);
            var widthEquals = Width.Equals(other.Width);
            var heightEquals = Height.Equals(other.Height);
            var rotateEquals = RotateAngle.Equals(other.RotateAngle);
            var mockUpEquals = Equals(Mockup, other.Mockup);
            var printAreasEquals = PrintAreas.SequenceEqual(other.PrintAreas);
            var containersEquals = Containers.SequenceEqual(other.Containers);
            // Two null preview collections count as equal; one null and one present do not.
            var previewMockupsEquals = PreviewMockups == null
                ? other.PreviewMockups == null
                : other.PreviewMockups != null && PreviewMockups.SequenceEqual(other.PreviewMockups);

            return baseEquals && widthEquals && heightEquals && rotateEquals && mockUpEquals && printAreasEquals && containersEquals && previewMockupsEquals;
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

            // The exact runtime types must match, so a Surface never equals an instance of a
            // derived type.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return this.Equals((Surface)obj);
        }

        /// <summary>
        /// Mixes the base hash, size, angle, mockup and each preview mockup in order. Print areas
        /// and containers, which Equals compares, are left out, so surfaces that differ only there
        /// share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            hash = (hash * 397) ^ this.Width.GetHashCode();
            hash = (hash * 397) ^ this.Height.GetHashCode();
            hash = (hash * 397) ^ this.RotateAngle.GetHashCode();
            hash = (hash * 397) ^ this.Mockup.GetHashCode();
            if (this.PreviewMockups != null)
            {
                foreach (var mockup in this.PreviewMockups)
                {
                    hash = (hash * 397) ^ mockup.GetHashCode();
                }
            }

            return hash;
        }
    }
}
