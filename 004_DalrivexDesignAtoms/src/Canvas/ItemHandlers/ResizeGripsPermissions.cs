/*
 * Records whether edge grips may resize and which corner resize modes are allowed, as an ordered
 * array of mode strings. The two corner booleans are views over that array. Setting either one
 * rebuilds the whole array through SetCornerValues, which uses _arbitraryFirst to order the array
 * when both modes are allowed. Equality compares Edge and the corner array including its order.
 */
using System;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ResizeGripsPermissions : ICloneable
    {
        private bool _arbitraryFirst;

        public bool Edge { get; set; }

        public string[] Corner { get; set; }

        /// <summary>
        /// With no arguments every permission is granted, arbitrary mode listed first.
        /// </summary>
        public ResizeGripsPermissions() : this(true)
        {
            
        }

        public ResizeGripsPermissions(bool defaultValue) : this(defaultValue, defaultValue, true)
        {
            
        }

        public ResizeGripsPermissions(bool proportional, bool arbitrary, bool arbitraryFirst = true)
        {
            _arbitraryFirst = arbitraryFirst;
            // Edge follows only the arbitrary flag, not the proportional one.
            Edge = arbitrary;
            SetCornerValues(proportional, arbitrary);
        }

        private void SetCornerValues(bool proportional, bool arbitrary)
        {
            if(proportional && arbitrary)
                Corner = _arbitraryFirst
                    ? new[] {Model.Items.ResizeGripsPermissions.Arbitrary, Model.Items.ResizeGripsPermissions.Proportional}
                    : new[] {Model.Items.ResizeGripsPermissions.Proportional, Model.Items.ResizeGripsPermissions.Arbitrary}
                        ;
            else if(proportional)
                Corner = new[] { Model.Items.ResizeGripsPermissions.Proportional };
            else if(arbitrary)
                Corner = new[] { Model.Items.ResizeGripsPermissions.Arbitrary };
            else
                Corner = new string[0];
        }

        /// <summary>
        /// Only Edge and Corner are serialized. _arbitraryFirst is a private field, so an instance
        /// built from JSON starts from the parameterless constructor with arbitrary first.
        /// </summary>
        [JsonIgnore]
        public bool CornerArbitrary
        {
            get => Corner.Contains(Model.Items.ResizeGripsPermissions.Arbitrary);
            // The other flag is read before rebuilding. With Corner holding only the proportional
            // mode, setting this to true yields both modes, ordered by _arbitraryFirst.
            set => SetCornerValues(CornerProportional, value);
        }

        [JsonIgnore]
        public bool CornerProportional
        {
            get => Corner.Contains(Model.Items.ResizeGripsPermissions.Proportional);
            set => SetCornerValues(value, CornerArbitrary);
        }

        /// <summary>
        /// The corner array is cloned, so changes to one instance do not show in the copy.
        /// </summary>
        public object Clone() => new ResizeGripsPermissions
        {
            _arbitraryFirst = _arbitraryFirst,
            Edge = Edge,
            Corner = (string[])Corner.Clone()
        };

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so a subclass instance never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ResizeGripsPermissions)obj);
        }

        public bool Equals(ResizeGripsPermissions other)
        {
            return 
                   Edge == other.Edge 
                && (Corner == null && other.Corner == null || Corner != null && other.Corner != null && Corner.SequenceEqual(other.Corner));
        }
    }
}
