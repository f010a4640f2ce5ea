using System;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Resize grips an item shows: Edge allows the edge grips, Corner lists the corner modes
    /// (Arbitrary, Proportional) in order of preference. Changes raise PropertyChanged.
    /// </summary>
    public class ResizeGripsPermissions : ICloneable, INotifyPropertyChanged
    {
        public const string Arbitrary = "Arbitrary";

        public const string Proportional = "Proportional";

        private bool _arbitraryFirst;
        private bool _edge;
        private string[] _corner;

        public ResizeGripsPermissions() : this(true)
        {
        }

        public ResizeGripsPermissions(bool defaultValue) : this(defaultValue, defaultValue, true)
        {
        }

        public ResizeGripsPermissions(bool proportional, bool arbitrary, bool arbitraryFirst = true)
        {
            // Must be set before SetCornerValues, which reads it to order the two modes.
            _arbitraryFirst = arbitraryFirst;
            Edge = arbitrary;
            SetCornerValues(proportional, arbitrary);
        }

        public bool Edge
        {
            get => _edge;
            set
            {
                if (_edge == value)
                    return;
                _edge = value;
                OnPropertyChanged(nameof(Edge));
            }
        }

        public string[] Corner
        {
            get => _corner;
            set
            {
                if (_corner == value || _corner != null && value != null && _corner.SequenceEqual(value))
                    return;
                _corner = value;
                OnPropertyChanged(nameof(Corner));
            }
        }

        private void SetCornerValues(bool proportional, bool arbitrary)
        {
            if (proportional && arbitrary)
                Corner = _arbitraryFirst ? new[] { Arbitrary, Proportional } : new[] { Proportional, Arbitrary };
            else if (proportional)
                Corner = new[] { Proportional };
            else if (arbitrary)
                Corner = new[] { Arbitrary };
            else
                Corner = new string[0];
        }

        [JsonIgnore]
        public bool CornerArbitrary
        {
            get => Corner != null && Corner.Contains(Arbitrary);
            // Each setter rebuilds Corner from both flags, so the order follows the preference
            // given at construction, not the previous array order.
            set => SetCornerValues(CornerProportional, value);
        }

        [JsonIgnore]
        public bool CornerProportional
        {
            get => Corner != null && Corner.Contains(Proportional);
            set => SetCornerValues(value, CornerArbitrary);
        }

        /// <summary>
        /// Corner is copied so a clone can change its array without affecting the original; the
        /// clone has no subscribers.
        /// </summary>
        public object Clone() => new ResizeGripsPermissions
        {
            _arbitraryFirst = _arbitraryFirst,
            _edge = _edge,
            _corner = (string[])_corner?.Clone()
        };

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ResizeGripsPermissions)obj);
        }

        public bool Equals(ResizeGripsPermissions other)
        {
            return Edge == other.Edge
                && (Corner == null && other.Corner == null || Corner != null && other.Corner != null && Corner.SequenceEqual(other.Corner));
        }

        public override int GetHashCode()
        {
            return (Edge ? 1 : 0) ^ (Corner?.Length ?? 0) << 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
