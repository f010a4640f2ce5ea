using System;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// Scale, rotation (degrees) and translation applied to an item on top of its source
    /// geometry. Scale and rotation act about the item's center; the translation moves the
    /// center. Every change raises TransformChanged once.
    /// </summary>
    public class Transform
    {
        private double _scaleX;
        private double _scaleY;
        private double _translateX;
        private double _translateY;
        private double _angle;

        public Transform()
            : this(1, 1, 0, 0, 0)
        {
        }

        public Transform(double scaleX, double scaleY, double translateX, double translateY, double angle)
        {
            _scaleX = scaleX;
            _scaleY = scaleY;
            _translateX = translateX;
            _translateY = translateY;
            _angle = angle;
        }

        public event EventHandler TransformChanged;

        public double ScaleX
        {
            get => _scaleX;
            set => Update(scaleX: value);
        }

        public double ScaleY
        {
            get => _scaleY;
            set => Update(scaleY: value);
        }

        public double TranslateX
        {
            get => _translateX;
            set => Update(translateX: value);
        }

        public double TranslateY
        {
            get => _translateY;
            set => Update(translateY: value);
        }

        public double Angle
        {
            get => _angle;
            set => Update(angle: value);
        }

        [JsonIgnore]
        public bool HasScale => !Utils.EqualsOfFloatNumbers(_scaleX, 1) || !Utils.EqualsOfFloatNumbers(_scaleY, 1);

        [JsonIgnore]
        public bool HasTranslate => !Utils.EqualsOfFloatNumbers(_translateX, 0) || !Utils.EqualsOfFloatNumbers(_translateY, 0);

        [JsonIgnore]
        public bool IsEmpty => !HasScale && !HasTranslate && Utils.EqualsOfFloatNumbers(_angle, 0);

        /// <summary>
        /// Sets the given values; null leaves a value as it is. TransformChanged is raised once,
        /// and only when a value changed.
        /// </summary>
        public void Update(double? scaleX = null, double? scaleY = null, double? translateX = null, double? translateY = null, double? angle = null)
        {
            var changed = false;
            changed |= Set(ref _scaleX, scaleX);
            changed |= Set(ref _scaleY, scaleY);
            changed |= Set(ref _translateX, translateX);
            changed |= Set(ref _translateY, translateY);
            changed |= Set(ref _angle, angle);
            if (changed)
                TransformChanged?.Invoke(this, EventArgs.Empty);
        }

        private static bool Set(ref double field, double? value)
        {
            if (value == null || field == value.Value)
                return false;
            field = value.Value;
            return true;
        }

        public void Copy(Transform transform)
        {
            Update(transform.ScaleX, transform.ScaleY, transform.TranslateX, transform.TranslateY, transform.Angle);
        }

        /// <summary>
        /// Resets scale and translation; the angle is reset too unless keepAngle is set.
        /// </summary>
        public void Clear(bool keepAngle = false)
        {
            Update(1, 1, 0, 0, keepAngle ? (double?)null : 0);
        }

        /// <summary>
        /// Multiplies the scale factors by the given factors.
        /// </summary>
        public void Scale(double scaleX, double scaleY)
        {
            Update(scaleX: _scaleX * scaleX, scaleY: _scaleY * scaleY);
        }

        /// <summary>
        /// Moves the translation by the given offsets.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            Update(translateX: _translateX + dx, translateY: _translateY + dy);
        }

        /// <summary>
        /// The transform that undoes this one about the same center: reciprocal scale, opposite
        /// angle, and the negated translation taken through that scale and rotation. Exact when the
        /// scale is uniform or the angle is zero.
        /// </summary>
        public Transform GetInverted()
        {
            var translate = new PointF((float)-_translateX, (float)-_translateY).Scale(1 / _scaleX, 1 / _scaleY).Rotate(-_angle);
            return new Transform(1 / _scaleX, 1 / _scaleY, translate.X, translate.Y, -_angle);
        }

        public Transform Clone()
        {
            return new Transform(_scaleX, _scaleY, _translateX, _translateY, _angle);
        }

        public static bool AreEqualValues(Transform a, Transform b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            return Utils.EqualsOfFloatNumbers(a.ScaleX, b.ScaleX) && Utils.EqualsOfFloatNumbers(a.ScaleY, b.ScaleY)
                && Utils.EqualsOfFloatNumbers(a.TranslateX, b.TranslateX) && Utils.EqualsOfFloatNumbers(a.TranslateY, b.TranslateY)
                && Utils.EqualsOfFloatNumbers(a.Angle, b.Angle);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null || obj.GetType() != GetType()) return false;
            return AreEqualValues(this, (Transform)obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "scale({0}, {1}) translate({2}, {3}) rotate({4})", _scaleX, _scaleY, _translateX, _translateY, _angle);
        }
    }
}
