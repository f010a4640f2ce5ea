/*
 * Lists a user's gallery files, either grouped into date categories or as one flat list, under an
 * optional path. By default date categories come in descending order and today's category is
 * ensured to exist; file queries accept optional FilesHandlerOptions.
 */
using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.ImagePicker;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IUserGalleryFilesService
    {
        IEnumerable<DateGalleryCategory> GetDateCategories(string userId, string[] allowedExtensions, bool orderByDescending = true, bool ensureCreateTodayCategory = true, string path = null);

        IEnumerable<FileInfo> GetDateCategoryFiles(string userId, string categoryId, string path = null, FilesHandlerOptions filesHandlerOptions = null);

        IEnumerable<FileInfo> GetFiles(string userId, string path = null, FilesHandlerOptions filesHandlerOptions = null);
    }
}
