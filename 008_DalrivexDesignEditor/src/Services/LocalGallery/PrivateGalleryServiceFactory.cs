/*
 * Keeps one gallery service per user id, each rooted at that user's image folder, in a concurrent
 * dictionary together with the time it was last used. Every lookup refreshes that time. A timer
 * that fires once a minute drops holders idle for more than a minute. Cleanup removes a holder and
 * then checks it again, putting it back if a lookup refreshed it in the meantime.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignEditor.Services.LocalGallery
{
    public class PrivateGalleryServiceFactory
    {
        private readonly ICategoriesManager _categoriesManager;
        private readonly IMetaDataCache _metadataCache;
        private readonly IFileCache _fileCache;

        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly ISpConfiguration _configuration;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
        private readonly Timer _timer;

        /// <summary>
        /// This value is both the idle limit and the timer period, so a holder can stay for almost
        /// two minutes: last used at 0:30, it is kept at the 1:00 tick and removed at the 2:00
        /// tick.
        /// </summary>
        private TimeSpan _userServiceExpireTime = TimeSpan.FromMinutes(1);
        private readonly ConcurrentDictionary<string, UserServiceHolder> _userServices = new ConcurrentDictionary<string, UserServiceHolder>();

        public PrivateGalleryServiceFactory(ICategoriesManager categoriesManager, IMetaDataCache metaDataCache, IFileCache fileCache, IUserDataPathResolver userDataPathResolver, ISpConfiguration configuration, IFileCacheImageParamsReader fileCacheImageParamsReader)
        {
            _categoriesManager = categoriesManager;
            _metadataCache = metaDataCache;
            _fileCache = fileCache;
            _userDataPathResolver = userDataPathResolver;
            _configuration = configuration;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            // The first tick fires one period after construction, then once per period after that.
            _timer = new Timer(CleanupServices, null, _userServiceExpireTime, _userServiceExpireTime);
        }

        public IPrivateGalleryService GetPrivateGalleryServiceForUser(string userId)
        {
            // ConcurrentDictionary may run this factory more than once under concurrent calls, but
            // only one holder is stored and returned.
            var holder = _userServices.GetOrAdd(userId, key =>
            {
                var rootPath = _userDataPathResolver.GetImageFolderPath(userId);

                var userGalleryService = new LocalPublicGalleryService(_categoriesManager, _metadataCache, _fileCache, _fileCacheImageParamsReader, rootPath, null, null, _configuration.AppUrl, false, true);
                return new UserServiceHolder
                {
                    Service = userGalleryService,
                    LastAccessTime = DateTime.Now
                };
            });
            // Refreshes the time on existing holders too, because the factory only sets it for new
            // entries.
            holder.LastAccessTime = DateTime.Now;
            return holder.Service;
        }

        private void CleanupServices(object state)
        {
            // Keys are copied to a list first, so the dictionary is not changed while the query is
            // still enumerating it.
            foreach (var userId in _userServices.Where(userServiceHolder => IsExpired(userServiceHolder.Value)).Select(userServiceHolder => userServiceHolder.Key).ToList())
                TryCleanupService(userId);
        }

        private void TryCleanupService(string userId)
        {
            UserServiceHolder userServiceHolder;
            _userServices.TryRemove(userId, out userServiceHolder);
            // Checks the removed holder again, because a lookup between selection and removal may
            // have refreshed it; if so, it is added back.
            if (!IsExpired(userServiceHolder))
                _userServices.TryAdd(userId, userServiceHolder);
        }

        private bool IsExpired(UserServiceHolder userServiceHolder)
        {
            // A holder last used at time t counts as expired once the current time passes t plus
            // one minute.
            return userServiceHolder.LastAccessTime.Add(_userServiceExpireTime) < DateTime.Now;
        }

        private class UserServiceHolder
        {
            public IPrivateGalleryService Service { get; set; }

            public DateTime LastAccessTime { get; set; }
        }
    }
}
