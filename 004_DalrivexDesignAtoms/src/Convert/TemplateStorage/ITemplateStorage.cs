/*
 * Reads template images by kind and name: a content stream, metadata, or an existence check.
 */
using System.IO;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public interface ITemplateStorage
    {
        #region Methods
        Stream GetStream(TemplateImageType type, string name);

        TemplateImageMetadata GetMetadata(TemplateImageType type, string name);

        bool IsExists(TemplateImageType type, string name);
        #endregion
    }
}
