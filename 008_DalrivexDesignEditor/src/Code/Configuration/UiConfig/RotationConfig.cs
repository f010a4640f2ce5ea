/*
 * Rotation settings whose field initializers and GetDefault give the same values, so any new
 * instance starts at Workspace and Rotate90.
 */
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    public class RotationConfig
    {
        public static RotationConfig GetDefault()
        {
            return new RotationConfig
            {
                Algorithm = RotationAlgorithm.Workspace,
                Type = RotationType.Rotate90
            };
        }

        public RotationAlgorithm Algorithm = RotationAlgorithm.Workspace;
        public RotationType Type = RotationType.Rotate90;
    }
}
