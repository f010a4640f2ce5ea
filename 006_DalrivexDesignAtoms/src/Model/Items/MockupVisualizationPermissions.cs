namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Visualization permissions of a mockup container.
    /// </summary>
    public class MockupVisualizationPermissions : VisualizationPermissions
    {
        public new MockupVisualizationPermissions Clone()
        {
            return (MockupVisualizationPermissions)MemberwiseClone();
        }
    }
}
