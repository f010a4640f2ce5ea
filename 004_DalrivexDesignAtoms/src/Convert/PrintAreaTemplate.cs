/*
 * Holds one print area: its name, source file, an optional location and rectangle, and bleed and
 * slug margins, with value equality over all six fields.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using PointF = System.Drawing.PointF;
    using System;
    using System.Drawing;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Convert.Unit;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;

    public class PrintAreaTemplate
    {
        public string Name;

        public string Filename;

        public PointF? Location;

        public RectangleF? Area;

        public Margin Bleed;

        public Margin Slug;

        protected bool Equals(PrintAreaTemplate other)
        {
            var bool1 = this.Name == other.Name;
            var bool2 = this.Filename == other.Filename;
            // Nullable Equals treats two nulls as equal and otherwise compares the float
            // coordinates exactly, with no tolerance.
            var bool3 = this.Location.Equals(other.Location);
            var bool4 = this.Area.Equals(other.Area);
            // Bleed and Slug match when both are null or when Margin.Equals agrees; one null
            // against one set value never matches.
            var bool5 = (this.Bleed == null && other.Bleed == null) || (this.Bleed != null && other.Bleed != null && this.Bleed.Equals(other.Bleed));
            var bool6 = (this.Slug == null && other.Slug == null) || (this.Slug != null && other.Slug != null && this.Slug.Equals(other.Slug));
            return bool1 && bool2 && bool3 && bool4 && bool5 && bool6;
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

            // Needs an exact type match, so an instance of a subclass never equals a plain
            // PrintAreaTemplate.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((PrintAreaTemplate)obj);
        }
    }
}
