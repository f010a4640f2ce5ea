namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Visualization permissions of a mockup container.
    /// </summary>
    public class MockupVisualizationPermissions : VisualizationPermissions
    {
        /// <summary>
        /// Whether the mockup container is left out of proof images.
        /// </summary>
        public bool NoProof { get; set; }

        public new MockupVisualizationPermissions Clone()
        {
            return (MockupVisualizationPermissions)base.Clone();
        }
    }
}
