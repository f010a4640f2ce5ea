/*
 * Casts one ray per normal across a color gradient and reports how far it travels before reaching
 * the far edge of a stroke. Measure pulls normals lazily and yields only successful casts.
 * TryMeasure steps a NormalCaster through gradient states.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Normals;
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring
{
    public class WidthMeasurer
    {
        private readonly IRayFactory _rayFactory;

        public WidthMeasurer(IRayFactory rayFactory)
        {
            _rayFactory = rayFactory;
        }

        public IEnumerable<Measurement> Measure(INormalSource normalSource, ImageColorGradient colorGradient)
        {
            // Normals whose ray leaves the image before it finishes are dropped, so the output can
            // hold fewer measurements than there are normals.
            foreach (var normal in normalSource.GetNormals())
            {
                var result = TryMeasure(normal, colorGradient);

                if (result.Item1)
                {
                    yield return result.Item2; 
                }
            }
        }

        private Tuple<bool, Measurement> TryMeasure(Math.LocatedVectorF normal, ImageColorGradient colorGradient)
        {
            // The floating-point normal location is converted to an integer pixel, which becomes
            // both the ray origin and the measurement origin.
            var normalOriginInt = (Math.VectorInt)normal.Location;
            var normalCaster = new NormalCaster(_rayFactory, normal.Vector, normalOriginInt, colorGradient);

            NormalCaster.Transition transition;
            // Stepping stops at the first move from a zero-gradient pixel into a non-zero one. A
            // ray that starts on an edge must first cross flat interior, and the edge it enters
            // next is taken as the far side.
            do
            {
                transition = normalCaster.Next();
                if (transition.ToState == NormalCaster.State.OutOfImage)
                {
                    return new Tuple<bool, Measurement>(false, null);
                }
            } while (!(transition.FromState == NormalCaster.State.InZeroGradient
                       && transition.ToState == NormalCaster.State.InNonZeroGradient));

            // The end point is the pixel where the caster entered non-zero gradient.
            return new Tuple<bool, Measurement>(
                true, 
                new Measurement(normalOriginInt, normalCaster.CurrentGradient.Location));
        }
    }
}
