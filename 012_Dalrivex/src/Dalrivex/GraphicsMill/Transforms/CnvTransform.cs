using ImagingFramework.StripeTransforms;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// A base class for matrix convolution filters.
    /// </summary>
    public abstract class CnvTransform : MaskTransform
    {
        /// <summary>
        /// Only derived classes within this assembly can implement or call this method.
        /// </summary>
        private unsafe protected abstract CnvMatrix* CreateMatrix(CnvMatrix* pMatrix);


        private protected CnvTransform(string name) : base(name) { }
    }
}
