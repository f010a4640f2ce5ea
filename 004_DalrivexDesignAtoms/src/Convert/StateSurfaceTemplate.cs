/*
 * Binds surface settings to a State and a surface number, with StateId serving as the path behind
 * ConfigFileName.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using System;
    using Dalrivex.DesignAtoms.Convert.TemplateStorage;
    using Dalrivex.DesignAtoms.Convert.Unit;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Model.Math;
    using Newtonsoft.Json;

    public class StateSurfaceTemplate : SurfaceTemplate
    {
        public string StateId;

        public State State;

        public int? Surface;

        protected override string FilenameForConfig => this.StateId;

        /// <summary>
        /// When both States are null, the inherited SurfaceTemplate comparison decides. Otherwise
        /// only State.Product and Surface count: two templates with the same Product and Surface 1
        /// are equal even if DesignFilename differs. A State set on only one side makes them
        /// unequal.
        /// </summary>
        protected bool Equals(StateSurfaceTemplate other)
        {
            if (base.Equals(other) == false || this.State != null || other.State != null)
            {
                return this.State != null && other.State != null
                                 && this.State.Product.Equals(other.State.Product)
                                 && this.Surface == other.Surface;
            }

            return true;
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

            return this.Equals((StateSurfaceTemplate)obj);
        }

        /// <summary>
        /// With a State, the hash mixes Product and Surface, where a null Surface hashes to 0,
        /// using an unchecked multiply and xor so overflow wraps. Without a State it falls back to
        /// the inherited hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.State != null)
            {
                unchecked
                {
                    return (this.State.Product.GetHashCode() * 397) ^ this.Surface.GetHashCode();
                }
            }

            return base.GetHashCode();
        }
    }
}
