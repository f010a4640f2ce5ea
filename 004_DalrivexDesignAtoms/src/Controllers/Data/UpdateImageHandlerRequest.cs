/*
 * Handler update request extended with image options: actual size, aspect-ratio preservation and a
 * source URL.
 */
namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class UpdateImageHandlerRequest : UpdateHandlerRequest
    {
        public bool ActualSize { get; set; }
        public bool PreserveAspectRatio { get; set; }
        public string Url { get; set; }
    }
}
