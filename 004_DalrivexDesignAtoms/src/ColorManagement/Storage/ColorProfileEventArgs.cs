/*
 * Carries the name of a color profile file that storage reported as changed.
 */
namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public class ColorProfileEventArgs
    {
        public ColorProfileEventArgs(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; }
    }
}
