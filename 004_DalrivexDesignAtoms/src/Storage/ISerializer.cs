/*
 * Writes an ICanvas to a stream and fills an existing canvas from a stream instead of returning a
 * new one.
 */
using System.IO;

using Dalrivex.DesignAtoms.Canvas;

namespace Dalrivex.DesignAtoms.Storage
{
    public interface ISerializer
    {
        void Deserialize(Stream stream, ICanvas canvas);

        void Serialize(ICanvas canvas, Stream stream);
    }
}
