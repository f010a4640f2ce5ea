namespace Dalrivex.DesignAtoms.Model.Math
{
    /// <summary>
    /// A 3x2 affine matrix of the model, stored as the six elements m11, m12, m21, m22, dx, dy;
    /// a new matrix is the identity.
    /// </summary>
    public class Matrix
    {
        public Matrix()
        {
            Elements = new float[] { 1, 0, 0, 1, 0, 0 };
        }

        public float[] Elements { get; }
    }
}
