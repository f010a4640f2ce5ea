/*
 * Request that names an image by id together with a page index.
 */
namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetImageSizeRequest
    {
        public string ImageId { get; set; }
        public int PageIndex { get; set; }
    }
}
