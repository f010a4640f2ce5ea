/*
 * Pairs a loaded ColorProfile with the file name it came from; disposing the pair disposes the
 * profile, so the holder controls its lifetime.
 */
using System;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public class StoredColorProfile : IDisposable
    {
        public StoredColorProfile(ColorProfile colorProfile, string filename)
        {
            ColorProfile = colorProfile;
            Filename = filename;
        }

        public ColorProfile ColorProfile { get; }

        public string Filename { get; }

        public void Dispose()
        {
            ColorProfile.Dispose();
        }
    }
}
