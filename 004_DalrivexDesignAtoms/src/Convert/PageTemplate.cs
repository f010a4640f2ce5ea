/*
 * Adds an optional page Index to the SurfaceTemplate settings, and equality checks the index
 * before the inherited fields.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using System;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Convert.Unit;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;

    public class PageTemplate : SurfaceTemplate
    {
        public int? Index;

        /// <summary>
        /// Two null indexes are equal, while null never equals a number, 0 included. Here
        /// base.Equals resolves to SurfaceTemplate's comparison.
        /// </summary>
        protected bool Equals(PageTemplate other)
        {
            return this.Index == other.Index && base.Equals(other);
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

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.Equals((PageTemplate)obj);
        }
    }
}
