namespace Dalrivex.DesignAtoms.Rendering
{
    /// <summary>
    /// Tells a <see cref="ICanvasBuilder"/> what canvas it should prepare.
    /// </summary>
    /// <remarks>
    /// NOTE! Each <see cref="ItemInfo" /> instance holds a <see cref="ItemInfo.ClientCanvasData" /> property
    /// in addition to <see cref="ItemInfo.HiresCanvasData" /> and <see cref="ItemInfo.ProofCanvasData" /> ones.
    /// It is intended to specify what shape, respecting what geometry should be utilized by interactive user interface.
    /// </remarks>
    public enum CanvasType
    {
        /// <summary>
        /// Make a canvas with Hires geometry.
        /// </summary>
        Hires,

        /// <summary>
        /// Make a canvas with Proof geometry.
        /// </summary>
        Proof,

        /// <summary>
        /// Canvas built with the geometry the interactive client interface uses, as opposed to the
        /// hi-res or proof output geometry.
        /// </summary>
        ClientCanvas,

        /// <summary>
        /// No canvas geometry: nothing such as watermarks is added for it.
        /// </summary>
        None
    }
}
