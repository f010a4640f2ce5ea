using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting
{
    /// <summary>
    /// Steps one pixel along the basis's major axis per call and rounds the minor axis, visiting
    /// the pixels Bresenham's algorithm visits for the same line.
    /// </summary>
    public class BresenhamRay : IRay
    {
        private readonly float _stepX;
        private readonly float _stepY;
        private int _steps;

        public BresenhamRay(VectorInt origin, VectorF basis)
        {
            Origin = origin;
            Current = origin;
            Basis = basis;

            var major = System.Math.Max(System.Math.Abs(basis.X), System.Math.Abs(basis.Y));
            _stepX = major == 0 ? 0 : basis.X / major;
            _stepY = major == 0 ? 0 : basis.Y / major;
        }

        public VectorF Basis { get; }

        public VectorInt Origin { get; }

        public VectorInt Current { get; private set; }

        public VectorInt GetNext()
        {
            _steps++;
            Current = new VectorInt(
                Origin.X + (int)System.Math.Round(_stepX * _steps, System.MidpointRounding.AwayFromZero),
                Origin.Y + (int)System.Math.Round(_stepY * _steps, System.MidpointRounding.AwayFromZero));
            return Current;
        }
    }
}
