using System;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Rendering
{
    //The ParentProduct property of the Surface is not set until rendering is completed.
    public class SurfaceParentProductRestorer : IDisposable
    {
        private readonly Surface _surface;
        private readonly Product _origParentProduct;

        public SurfaceParentProductRestorer(Surface surface)
        {
            _surface = surface;
            // The parent is captured at construction, so create this before rendering changes it;
            // Dispose restores exactly this value, even if it was null.
            _origParentProduct = surface.ParentProduct;
        }

        public void Dispose()
        {
            _surface.ParentProduct = _origParentProduct;
        }
    }
}
