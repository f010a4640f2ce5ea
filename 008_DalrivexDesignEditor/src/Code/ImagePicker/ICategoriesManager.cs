/*
 * Lists image categories under optional root and subfolder paths, filtered by allowed extensions,
 * with filterEmptyCategory defaulting to true; a single tree item can be fetched by its parent
 * directory hash.
 */
using System.Collections.Generic;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public interface ICategoriesManager
    {
        IEnumerable<CategoriesManager.Category> GetCategories(string subfolderPath = null, string rootFolderPath = null, string[] allowedExtensions = null, bool filterEmptyCategory = true);

        CategoriesManager.Category GetTreeItemByHash(string parentDirHash);
    }
}
