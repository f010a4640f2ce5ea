/*
 * Polls the asset storage for the full font list under one root, including subfolders, and raises
 * Changed when a hash over each font's id and last-modified date differs from the last hash seen.
 * The baseline hash is replaced on each poll that detects a change. It is also replaced by
 * UpdateFonts, which FontStorage calls with a listing it fetched itself and which also resets the
 * base timer.
 */
using System;
using System.Threading.Tasks;
using NLog;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    public class FontWatcher : BaseScheduledWatcher
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        #region Initialization

        public FontWatcher(
            IAssetStorageService assetStorageService,
            INotificationService notificationService,
            string rootPath)
            : base(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1))
        {
            _assetStorageService = assetStorageService;
            _notificationService = notificationService;
            _fontsRootPath = rootPath;

            _logger.TraceExt("FontWatcher created");
        }

        #endregion

        private readonly IAssetStorageService _assetStorageService;
        private readonly INotificationService _notificationService;
        private readonly string _fontsRootPath;
        /// <summary>
        /// Starts at 0, so the first poll before any UpdateFonts reports a change unless the
        /// computed hash is exactly 0.
        /// </summary>
        private int _lastHashcode;

        public void UpdateFonts(PagedOfFontDto fonts)
        {
            _lastHashcode = CalculateFontsHash(fonts);

            ResetTimer();
        }

        protected override async Task CheckForChanges(object state)
        {
            _logger.TraceExt("CheckForChanges started");

            var fonts = await _assetStorageService
                .GetFonts(_fontsRootPath, true)
                .ConfigureAwait(false);

            // Only a hash that differs from the baseline raises Changed; an identical listing
            // stays silent.
            if (IsFontsChanged(fonts))
            {
                InvokeChanged(EventArgs.Empty);
            }

            _logger.TraceExt("CheckForChanges done");
        }

        private bool IsFontsChanged(PagedOfFontDto fonts)
        {
            var newHashCode = CalculateFontsHash(fonts);

            if (newHashCode == _lastHashcode)
            {
                return false;
            }

            // The new hash becomes the baseline, so one change is reported only once.
            _lastHashcode = newHashCode;
            return true;
        }

        private int CalculateFontsHash(PagedOfFontDto fonts)
        {
            var result = 17;

            foreach (var font in fonts.Items)
            {
                // Multiplication binds tighter than ^, so each step is (result * 397) ^ hash and
                // wraps on overflow in the default unchecked context. The result depends on item
                // order, and an empty list gives 17.
                result = result * 397 ^ font.Id.GetHashCode();
                result = result * 397 ^ font.LastModified.GetHashCode();
            }

            return result;
        }
    }
}
