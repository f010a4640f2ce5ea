using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    /// <summary>
    /// Walks a ray from the normal's origin pixel by pixel and reports, at each step, whether the
    /// ray is on a zero gradient, a non-zero gradient, or has left the image.
    /// </summary>
    public class NormalCaster
    {
        private readonly IRay _ray;
        private readonly ImageColorGradient _colorGradient;
        private State _state;

        public NormalCaster(IRayFactory rayFactory, VectorF normal, VectorInt origin, ImageColorGradient colorGradient)
        {
            _ray = rayFactory.Create(origin, normal);
            _colorGradient = colorGradient;
            _state = State.Initial;
        }

        /// <summary>
        /// The gradient at the ray's current pixel; null before the first step and once the ray
        /// has left the image.
        /// </summary>
        public LocatedGradientVector CurrentGradient { get; private set; }

        /// <summary>
        /// The first call examines the origin itself; each later call advances the ray one pixel.
        /// Once out of the image the caster stays there.
        /// </summary>
        public Transition Next()
        {
            var fromState = _state;
            if (fromState != State.OutOfImage)
            {
                var location = fromState == State.Initial ? _ray.Current : _ray.GetNext();
                if (_colorGradient.Contains(location.X, location.Y))
                {
                    var gradient = _colorGradient.GetGradientAt(location.X, location.Y);
                    CurrentGradient = new LocatedGradientVector(gradient, location);
                    _state = gradient.IsZero ? State.InZeroGradient : State.InNonZeroGradient;
                }
                else
                {
                    CurrentGradient = null;
                    _state = State.OutOfImage;
                }
            }

            return new Transition(fromState, _state);
        }

        public enum State
        {
            Initial,
            InZeroGradient,
            InNonZeroGradient,
            OutOfImage
        }

        public class Transition
        {
            public Transition(State fromState, State toState)
            {
                FromState = fromState;
                ToState = toState;
            }

            public State FromState { get; }

            public State ToState { get; }
        }
    }
}
