/*
 * Lists the files in a user's image folder, or in a subfolder of it, after passing them through
 * FilesHandler. It then groups them by the calendar day of their last write time, shifted by the
 * server's UTC offset. GetDateCategories turns each day into a DateGalleryCategory whose Id and
 * DateCreated are a JSON UTC date string, and can add an empty category for today.
 * GetDateCategoryFiles rebuilds the same groups and returns the files of the group whose formatted
 * date equals the given id. Both calls re-read the disk, so ids match only because GetUtcJsonDate
 * formats both sides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.ImagePicker;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class UserGalleryFilesService : IUserGalleryFilesService
    {
        private readonly IUserDataPathResolver _userDataPathResolver;

        public UserGalleryFilesService(IUserDataPathResolver userDataPathResolver)
        {
            _userDataPathResolver = userDataPathResolver;
        }

        public IEnumerable<DateGalleryCategory> GetDateCategories(string userId, string[] allowedExtensions,
            bool orderByDescending = true, bool ensureCreateTodayCategory = true, string path = null)
        {
            var fileGroups = GetUserFileGroups(userId, new FilesHandlerOptions {AllowedExtensions = allowedExtensions },  path);
            // Sorting on the DateTime key before projection keeps category order chronological
            // rather than string-ordered.
            fileGroups = orderByDescending ? fileGroups.OrderByDescending(g => g.Key) : fileGroups.OrderBy(g => g.Key);

            // Select, GroupBy and OrderBy are lazy, so the Any check below and each later
            // enumeration by the caller redo the grouping and re-read last write times.
            var result = fileGroups.Select(g =>
            {
                var id = GetUtcJsonDate(g.Key);
                return new DateGalleryCategory {Id = id, FileCount = g.Count(), DateCreated = id};
            });

            // Today's id goes through the same GetUtcJsonDate as the group keys so the Equals
            // comparison can match an existing category.
            var todayUtcDate = GetUtcJsonDate(DateTime.Now.Date);
            // When the flag is off or today already has files, the lazy sequence is returned
            // untouched.
            if (!(ensureCreateTodayCategory && !result.Any(c => c.Id.Equals(todayUtcDate))))
                return result;

            var collection = result.ToList();
            // FileCount is left at its default because no files exist for this day yet.
            var group = new DateGalleryCategory
            {
                Id = todayUtcDate,
                DateCreated = todayUtcDate
            };

            // Today goes first in descending order and last in ascending order, which is where it
            // sorts unless some file carries a later date.
            if (orderByDescending)
            {
                collection.Insert(0, group);
            }
            else
            {
                collection.Add(group);
            }

            return collection;
        }

        public IEnumerable<FileInfo> GetDateCategoryFiles(string userId, string categoryId, string path = null, FilesHandlerOptions filesHandlerOptions = null)
        {
            // No matching group, including a missing folder, yields an empty sequence rather than
            // null.
            var group = GetUserFileGroups(userId, filesHandlerOptions, path).FirstOrDefault(g => GetUtcJsonDate(g.Key).Equals(categoryId));
            return @group == null ? Enumerable.Empty<FileInfo>() : @group.Select(f => new FileInfo(f));
        }

        private IEnumerable<IGrouping<DateTime, string>> GetUserFileGroups(string userId, FilesHandlerOptions filesHandlerOptions = null, string path = null)
        {
            return GetUserFiles(userId, path, filesHandlerOptions).GroupBy(filePath =>
            {
                var creationTime = System.IO.File.GetLastWriteTime(filePath);
                
                // Convert to UTC
                creationTime = creationTime.AddHours(-TimeUtils.GetServerTimeZoneUtcOffset());

                // The time of day is dropped so every file from the same adjusted day shares one
                // key; with an offset of 3, a file written at 02:00 becomes 23:00 on the previous
                // day and lands in that day's group.
                return creationTime.Date;
            });
        }

        private IEnumerable<string> GetUserFiles(string userId, string path = null, FilesHandlerOptions filesHandlerOptions = null)
        {
            var userImageFolderPath = _userDataPathResolver.GetImageFolderPath(userId);
            // A null path means the user's image folder itself; otherwise the normalized path is
            // joined beneath it.
            var folderPath = path != null
                ? Path.Combine(userImageFolderPath, PathUtils.NormalizePath(path))
                : userImageFolderPath;

            // A folder that does not exist gives an empty result instead of an exception.
            if (!Directory.Exists(folderPath))
            {
                return Enumerable.Empty<string>();
            }

            // EnumerateFiles without a search option reads only the top level of the folder, and
            // ToList takes a snapshot before filtering.
            var ccFileInfos = Directory.EnumerateFiles(folderPath).Select(x => new CcFileInfo(new FileInfo(x))).ToList();
            return new FilesHandler(filesHandlerOptions).GetFiles(ccFileInfos);
        }

        /// <summary>
        /// The resulting string serves both as the category id and as the lookup key in
        /// GetDateCategoryFiles.
        /// </summary>
        private static string GetUtcJsonDate(DateTime date)
        {
            return TimeUtils.JsonUtcDateString(TimeUtils.MilliTimeStampFromCompEra(date));
        }

        /// <summary>
        /// Returns the same filtered list with no date grouping.
        /// </summary>
        public IEnumerable<FileInfo> GetFiles(string userId, string path = null, FilesHandlerOptions filesHandlerOptions = null)
        {
            return GetUserFiles(userId, path, filesHandlerOptions).Select(x => new FileInfo(x));
        }
    }
}
