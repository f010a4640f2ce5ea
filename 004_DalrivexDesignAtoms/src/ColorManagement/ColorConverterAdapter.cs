/*
 * Passes a color through a chain of GraphicsMill color converters in the order they were given,
 * and lets the same chain be appended to a pipeline or disposed as a group. Each converter's
 * output color becomes the next one's input. The adapter takes ownership of the converters:
 * Dispose disposes every non-null one, so they should not be used after the adapter is disposed.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class ColorConverterAdapter : IColorConverter, IDisposable
    {
        private readonly IReadOnlyCollection<ColorConverter> _colorConverters;

        public ColorConverterAdapter(params ColorConverter[] colorConverters)
        {
            // Copies the array, so later changes to the caller's array do not alter the chain.
            _colorConverters = new List<ColorConverter>(colorConverters);
        }

        public IReadOnlyCollection<ColorConverter> Converters => _colorConverters;

        public Color ConvertColor(Color color, ColorProfile sourceProfile = null)
        {
            // A color that already has a profile keeps it. sourceProfile is applied only when the
            // color has none.
            if (color.Profile == null)
            {
                color.Profile = sourceProfile;
            }

            foreach (var colorConverter in _colorConverters)
            {
                color = colorConverter.ConvertColor(color);
            }
            return color;
        }

        public void AddTo(Pipeline pipeline)
        {
            _colorConverters.ForEach(pipeline.Add);
        }

        public void AddTo<T>(List<T> pipeline) where T : PipelineElement
        {
            pipeline.AddRange(_colorConverters as IEnumerable<T>);
        }

        public void Dispose()
        {
            foreach (var colorConverter in _colorConverters)
            {
                colorConverter?.Dispose();
            }
        }
    }
}
