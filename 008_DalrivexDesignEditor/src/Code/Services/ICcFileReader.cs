/*
 * Reads a file into a CcFile using a crop rectangle, a size and a rotation angle.
 */
using System.Drawing;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface ICcFileReader
    {
        CcFile GetFile(string filePath, Rectangle cropArea, Size fileSize, float angle);
    }
}
