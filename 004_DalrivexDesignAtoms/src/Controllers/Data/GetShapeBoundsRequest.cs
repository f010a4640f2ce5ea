/*
 * Request that carries a single Path string for a shape-bounds query.
 */
namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetShapeBoundsRequest
    {
        public string Path { get; set; }
    }
}
