/*
 * Describes one printable surface: its design file, mockup files up and down, preview mockups,
 * containers, size and two optional print areas, with value equality over part of these fields.
 * Nested types turn guide settings into drawable items. FoldingLine places a dashed line across
 * print area bounds, and Spine widens it into a filled band outlined by four dashed edges; both
 * take their line style from Pen. BgFoldingModeParams carries background folding and flip flags,
 * and two nested exceptions report a missing template file or an unsupported medium.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using PointF = System.Drawing.PointF;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Convert.Unit;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class SurfaceTemplate : BaseTemplate
    {
        public string DesignFilename;

        public string MockupFileNameUp;

        public string MockupFileNameDown;

        /// <summary>
        /// Left out of JSON, so it is computed from the three mockup fields after loading instead
        /// of being stored.
        /// </summary>
        [JsonIgnore]
        public bool HasMockup => this.MockupName != null || this.MockupFileNameDown != null || this.MockupFileNameUp != null;

        public List<string> PreviewMockupsFileNamesUp = new List<string>();

        public List<string> PreviewMockupsFileNamesDown = new List<string>();

        public List<string> PreviewMockupsNames = new List<string>();

        public string PrintAreaName;

        public string MockupName;

        public List<SurfaceContainer> Containers = new List<SurfaceContainer>();

        public SizeF? Size;

        public PrintAreaTemplate PrintArea;

        public PrintAreaTemplate SecondPrintArea;

        public PdfBleedBoxMode PdfBleedBoxMode;

        protected override string FilenameForConfig => this.DesignFilename;

        /// <summary>
        /// On top of the BaseTemplate fields, compares the design and mockup file names, the three
        /// preview lists in order, Size and both print areas. Containers, PrintAreaName, MockupName
        /// and PdfBleedBoxMode are not compared.
        /// </summary>
        protected bool Equals(SurfaceTemplate other)
        {
            var sameDesignFilename = this.DesignFilename == other.DesignFilename;
            var sameMockupFileNameUp = this.MockupFileNameUp == other.MockupFileNameUp;
            var sameMockupFileNameDown = this.MockupFileNameDown == other.MockupFileNameDown;
            var samePreviewMockupsFileNamesUp = this.PreviewMockupsFileNamesUp.SequenceEqual(other.PreviewMockupsFileNamesUp);
            var samePreviewMockupsFileNamesDown = this.PreviewMockupsFileNamesDown.SequenceEqual(other.PreviewMockupsFileNamesDown);
            var samePreviewMockupsNames = this.PreviewMockupsNames.SequenceEqual(other.PreviewMockupsNames);
            var sameSize = this.Size.Equals(other.Size);
            // True when both are null, or when this side is set and PrintAreaTemplate.Equals
            // agrees. If only this side is missing, the null-conditional yields null, which ==
            // true turns into false.
            var samePrintArea = (this.PrintArea == null && other.PrintArea == null) || this.PrintArea?.Equals(other.PrintArea) == true;
            var sameSecondPrintArea = (this.SecondPrintArea == null && other.SecondPrintArea == null) || this.SecondPrintArea?.Equals(other.SecondPrintArea) == true;

            return base.Equals(other) && sameDesignFilename && sameMockupFileNameDown && sameMockupFileNameUp && samePreviewMockupsFileNamesUp && samePreviewMockupsFileNamesDown && samePrintArea && sameSize && samePreviewMockupsNames && sameSecondPrintArea;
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

            return this.Equals((SurfaceTemplate)obj);
        }

        /// <summary>
        /// Line style for guide items. By default it has width 1, dash step 5, black colour and a
        /// transparent alternate colour.
        /// </summary>
        public class Pen
        {
            public float Width = 1f;

            public float DashStep = 5f;

            public RgbColor Color = RgbColors.Black;

            public RgbColor AltColor = RgbColors.Transparent;

            /// <summary>
            /// Width and DashStep match within Model.Math.Utils.DefaultTolerance instead of
            /// exactly; the colours must be equal.
            /// </summary>
            protected bool Equals(Pen other)
            {
                var sameWidth = Model.Math.Utils.EqualsOfFloatNumbers(this.Width, other.Width, Model.Math.Utils.DefaultTolerance);
                var sameDashStep = Model.Math.Utils.EqualsOfFloatNumbers(this.DashStep, other.DashStep, Model.Math.Utils.DefaultTolerance);
                var sameColor = this.Color.Equals(other.Color);
                var sameAltColor = this.AltColor.Equals(other.AltColor);
                return sameWidth && sameDashStep && sameColor && sameAltColor;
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

                return this.Equals((Pen)obj);
            }
        }

        /// <summary>
        /// A guide line across a print area. By default it is vertical at 50% of the width and
        /// spans the full length less Bleed at each end.
        /// </summary>
        public class FoldingLine
        {
            public bool IsVertical = true;

            public Unit.Unit Margin = Unit.Unit.Percentage(50);

            public float Bleed;

            public Pen Pen = new Pen();

            /// <summary>
            /// Validates the bounds, places the line in coordinates local to the bounds, then
            /// shifts it by the bounds location. Example: bounds at (10, 20) sized 200 by 100,
            /// vertical, 50%, Bleed 5. The margin is 100, giving (100, 5) to (100, 95), and after
            /// the shift (110, 25) to (110, 115).
            /// </summary>
            public Item CreateItem(RectangleF printAreaBounds)
            {
                // Both checks throw ArgumentException, so callers must pass bounds with positive
                // width and height.
                if (printAreaBounds.IsEmpty)
                {
                    throw new ArgumentException("Invalid printArea bounds");
                }

                SizeF s = printAreaBounds.Size;
                if (s.Width <= 0 || s.Height <= 0)
                {
                    throw new ArgumentException("Invalid printArea size");
                }

                float margin = this.CalcMargin(s);

                PointF point1;
                PointF point2;
                if (this.IsVertical)
                {
                    point1 = new PointF(margin, this.Bleed);
                    point2 = new PointF(margin, s.Height - this.Bleed);
                }
                else
                {
                    point1 = new PointF(this.Bleed, margin);
                    point2 = new PointF(s.Width - this.Bleed, margin);
                }

                var offset = new SizeF(printAreaBounds.Location);
                // Skipped when the bounds start at the origin, where the shift would change
                // nothing.
                if (!offset.IsEmpty)
                {
                    point1 += offset;
                    point2 += offset;
                }

                return this.CreateDashedLineItem(point1, point2);
            }

            /// <summary>
            /// Returns the line's offset along the axis it crosses: a vertical line's x comes from
            /// the width, a horizontal line's y from the height. A percentage scales that length,
            /// so height 80 at 25% gives 20. Any other unit type returns the raw value unchanged.
            /// </summary>
            public float CalcMargin(SizeF size)
            {
                float length = this.IsVertical ? size.Width : size.Height;
                float margin = (float)this.Margin.Value;
                if (this.Margin.Type != UnitType.Percentage)
                {
                    return margin;
                }

                return length * (margin / 100);
            }

            /// <summary>
            /// Copies the Pen into a fixed-width DashedLineItem and uses DashStep for both dash
            /// widths, so one setting drives the pattern.
            /// </summary>
            internal DashedLineItem CreateDashedLineItem(PointF point0, PointF point1)
            {
                var logicItem = new DashedLineItem
                {
                    SourcePoint0 = point0,
                    SourcePoint1 = point1,
                    FixedWidth = true,
                    Width = this.Pen.Width,
                    Color = this.Pen.Color,
                    AltColor = this.Pen.AltColor,
                    DashWidth = this.Pen.DashStep,
                    AltDashWidth = this.Pen.DashStep
                };
                return logicItem;
            }

            /// <summary>
            /// Orientation, Margin and Pen must match, and Bleed must match within
            /// DefaultTolerance. Spine's extra fields are compared by Spine's own method.
            /// </summary>
            protected bool Equals(FoldingLine other)
            {
                var sameOrientation = this.IsVertical.Equals(other.IsVertical);
                var sameMargin = this.Margin.Equals(other.Margin);
                var sameBleed = Model.Math.Utils.EqualsOfFloatNumbers(this.Bleed, other.Bleed, Model.Math.Utils.DefaultTolerance);
                var samePen = this.Pen.Equals(other.Pen);
                return sameOrientation && sameMargin && sameBleed && samePen;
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

                return this.Equals((FoldingLine)obj);
            }
        }

        /// <summary>
        /// A folding line widened into a band of Width centred on the margin; a Width of zero falls
        /// back to a single dashed line.
        /// </summary>
        public class Spine : FoldingLine
        {
            public float Width = 10;

            public RgbColor FillColor = RgbColors.DarkGray;

            /// <summary>
            /// Returns a filled RectangleItem first, then dashed edges from point1 to point2,
            /// point2 to point3, point3 to point4 and point4 back to point1. Example: vertical,
            /// bounds (0, 0, 200, 100), 50%, Width 10, Bleed 0. The margin is 100 - 5 = 95, giving
            /// corners (95, 0), (105, 0), (105, 100) and (95, 100).
            /// </summary>
            public Item[] CreateItems(RectangleF printAreaBounds)
            {
                // A width of zero, within tolerance, hands off to CreateItem, which runs its own
                // bounds checks; the checks below apply only to real bands.
                if (Model.Math.Utils.EqualsOfFloatNumbers(this.Width, 0, Model.Math.Utils.DefaultTolerance))
                {
                    return new[] { this.CreateItem(printAreaBounds) };
                }

                if (printAreaBounds.IsEmpty)
                {
                    throw new ArgumentException("Invalid printArea bounds");
                }

                SizeF s = printAreaBounds.Size;
                if (s.Width <= 0 || s.Height <= 0)
                {
                    throw new ArgumentException("Invalid printarea size");
                }

                PointF point1, point2, point3, point4;
                if (this.IsVertical)
                {
                    // Same value as CalcMargin but computed in double before the cast, minus half
                    // the width so the band straddles the line position.
                    float margin = (float)(this.Margin.Type == UnitType.Percentage ? s.Width * (this.Margin.Value / 100) : this.Margin.Value)
                        - (this.Width / 2);
                    point1 = new PointF(margin, this.Bleed);
                    point2 = new PointF(margin + this.Width, this.Bleed);
                    point3 = new PointF(margin + this.Width, s.Height - this.Bleed);
                    point4 = new PointF(margin, s.Height - this.Bleed);
                }
                else
                {
                    float margin = (float)(this.Margin.Type == UnitType.Percentage
                                               ? s.Height * (this.Margin.Value / 100)
                                               : this.Margin.Value) - (this.Width / 2);
                    point1 = new PointF(this.Bleed, margin);
                    point2 = new PointF(s.Width - this.Bleed, margin);
                    point3 = new PointF(s.Width - this.Bleed, margin + this.Width);
                    point4 = new PointF(this.Bleed, margin + this.Width);
                }

                var offset = new SizeF(printAreaBounds.Location);
                if (!offset.IsEmpty)
                {
                    point1 += offset;
                    point2 += offset;
                    point3 += offset;
                    point4 += offset;
                }

                // In both orientations point1 and point3 are opposite corners, so together they
                // define the band rectangle.
                var spineRectangle = RectangleF.FromLTRB(point1.X, point1.Y, point3.X, point3.Y);

                // BorderWidth 0 leaves the outline to the four dashed items.
                var fillItem = new RectangleItem()
                {
                    SourceRectangle = spineRectangle,
                    FillColor = this.FillColor,
                    BorderWidth = 0f
                };

                var item1 = this.CreateDashedLineItem(point1, point2);
                var item2 = this.CreateDashedLineItem(point2, point3);
                var item3 = this.CreateDashedLineItem(point3, point4);
                var item4 = this.CreateDashedLineItem(point4, point1);

                return new Item[] { fillItem, item1, item2, item3, item4 };
            }

            /// <summary>
            /// Width is compared exactly with float.Equals, unlike the tolerance the base
            /// comparison uses for Bleed and the Pen values.
            /// </summary>
            protected bool Equals(Spine other)
            {
                var sameBase = base.Equals(other);
                var sameWidth = this.Width.Equals(other.Width);
                var sameFillColor = this.FillColor.Equals(other.FillColor);
                return sameBase && sameWidth && sameFillColor;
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

                return this.Equals((Spine)obj);
            }
        }

        /// <summary>
        /// Background folding settings; Flip.Order defaults to Even, the first enum value.
        /// </summary>
        public class BgFoldingModeParams
        {
            public enum FlipOrder
            {
                Even,
                Odd
            }

            public bool Enabled;

            public FlipParams Flip = new FlipParams();

            public class FlipParams
            {
                public bool Enabled;

                /// <summary>
                /// Serialized as the enum name, "Even" or "Odd", instead of its number.
                /// </summary>
                [JsonConverter(typeof(StringEnumConverter))]
                public FlipOrder Order;
            }
        }

        /// <summary>
        /// Reports a missing template file. The message names the description and the file, and
        /// both stay available as properties.
        /// </summary>
        public class TemplateFileNotFound : Exception
        {
            public TemplateFileNotFound(string templateName, string templateDescription)
                : base($"The specified {templateDescription} file cannot be found: {templateName}")
            {
                this.TemplateName = templateName;
                this.TemplateDescription = templateDescription;
            }

            public string TemplateName { get; }

            public string TemplateDescription { get; }
        }

        public class TemplateMediaUnsupportedException : Exception
        {
            public TemplateMediaUnsupportedException(string message)
                : base(message)
            {
            }
        }
    }
}
