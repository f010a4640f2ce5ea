/*
 * Stores, reads, lists and deletes backup state files at paths from BackupStatePathResolver. Reads
 * and writes take a lock from a named locker, keyed by state id only, so the same state id under
 * two users shares a lock. Every method logs failures and rethrows them wrapped with the ids, and
 * the path once it is known. GetState is the only method that throws its own exception types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Threading;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class BackupStateStorage : IBackupStateStorage
    {
        private readonly BackupStatePathResolver _pathResolver;

        private static readonly NLog.Logger _logger = NLog.LogManager.GetLogger(nameof(BackupStateStorage));
        private readonly IReaderWriterLocker _locker;

        public BackupStateStorage(BackupStatePathResolver pathResolver, ILockerProvider lockerProvider)
        {
            _pathResolver = pathResolver;
            _locker = lockerProvider.GetLocker(nameof(BackupStateStorage));
        }

        public bool IsStateExists(string userId, string stateId)
        {
            var msgArgs = $"userId '{userId}' stateId '{stateId}'";

            try
            {
                // Invalid or path-escaping ids make GetBackupStatePath throw, so this throws a
                // wrapped exception rather than returning false.
                var exists = File.Exists(_pathResolver.GetBackupStatePath(userId, stateId));

                _logger.TraceExt(exists
                    ? $"IsStateExists. Found: {msgArgs}"
                    : $"IsStateExists. Not found: {msgArgs}");

                return exists;
            }
            catch (Exception e)
            {
                var error = $"IsStateExists. Failed: {msgArgs}";

                _logger.ErrorExt(e, error);

                throw new Exception(error, e);
            }
        }

        public async Task BackupState(string userId, string stateId, Stream stream)
        {
            var msgArgs = $"userId '{userId}' stateId '{stateId}' size '{stream.Length}'";

            _logger.TraceExt($"BackupState. Started: {msgArgs}");

            // CopyToAsync copies from the current position, so a stream that has already been
            // partly read would store a truncated state.
            if (stream.Position != 0)
            {
                var error = $"BackupState. Invalid stream position ({stream.Position}). {msgArgs}";
                _logger.Error(error);
                throw new Exception(error);
            }

            try
            {
                // The user's backup folder is created before the path is resolved, so that
                // File.Create has a directory to write into.
                PathUtils.EnsureFolderExists(_pathResolver.GetBackupStateFolderPath(userId));

                var filePath = _pathResolver.GetBackupStatePath(userId, stateId);

                msgArgs = $"{msgArgs} path '{filePath}'";

                // File.Create truncates any existing backup with this id. Holding the write lock
                // keeps readers from seeing a half-written file.
                using (await _locker.AcquireWriteLockAsync(stateId).ConfigureAwait(false))
                using (var fileStream = File.Create(filePath))
                    await stream.CopyToAsync(fileStream).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var error = $"BackupState. Failed: {msgArgs}";

                _logger.ErrorExt(e, error);

                throw new Exception(error, e);
            }
        }

        public void RemoveState(string userId, string stateId)
        {
            var msgArgs = $"userId '{userId}' stateId '{stateId}'";

            _logger.Trace($"RemoveState. Started: {msgArgs}");

            try
            {
                var filePath = _pathResolver.GetBackupStatePath(userId, stateId);

                msgArgs = $"{msgArgs} path '{filePath}'";

                // A missing file is only a warning, so removing the same state twice succeeds. The
                // existence check runs before the lock is taken.
                if (!File.Exists(filePath))
                {
                    _logger.WarnExt($"RemoveState. Not found: {msgArgs}");

                    return;
                }

                using (_locker.AcquireWriteLock(stateId))
                {
                    File.Delete(filePath);

                    _logger.TraceExt($"RemoveState. Removed: {msgArgs}");
                }
            }
            catch (Exception e)
            {
                var error = $"RemoveState. Failed: {msgArgs}";

                _logger.ErrorExt(e, error);

                throw new Exception(error, e);
            }
        }

        [ItemCanBeNull]
        public async Task<Stream> GetState(string userId, string stateId)
        {
            var msgArgs = $"userId '{userId}' stateId '{stateId}'";

            _logger.TraceExt($"GetState. Started: {msgArgs}");

            try
            {
                var filePath = _pathResolver.GetBackupStatePath(userId, stateId);

                if (filePath == null)
                {
                    var error = $"GetState. Not found: {msgArgs}";
                    _logger.ErrorExt(error);
                    throw new StateNotFoundException(error, stateId, userId);
                }

                msgArgs = $"{msgArgs} path '{filePath}'";

                // The whole file is copied into memory under the read lock, so the returned stream
                // holds neither the file nor the lock. The caller owns the MemoryStream, which is
                // rewound to position 0. A missing file makes File.OpenRead throw, and that
                // surfaces as a StateServiceException.
                using (await _locker.AcquireReadLockAsync(stateId).ConfigureAwait(false))
                {
                    var ms = new MemoryStream();

                    using (var fs = File.OpenRead(filePath))
                        await fs.CopyToAsync(ms).ConfigureAwait(false);

                    ms.Seek(0, SeekOrigin.Begin);

                    _logger.TraceExt($"GetState. Found: {msgArgs} size '{ms.Length}'");

                    return ms;
                }
            }
            catch (StateNotFoundException)
            {
                // StateNotFoundException is passed through unchanged so callers can tell "not
                // found" apart from other failures.
                throw;
            }
            catch (Exception e)
            {
                var error = $"GetState. Failed: {msgArgs}";

                _logger.ErrorExt(error);

                throw new StateServiceException(error, e, stateId, userId);
            }
        }

        [NotNull]
        public KeyValuePair<string, string>[] GetStates()
        {
            try
            {
                // ToList forces the lazy file enumeration inside the try, so any IO error is
                // wrapped here. Each pair is (user folder name, state id).
                var result = _pathResolver.GetBackupStateFiles()
                    .Select(BackupStatePathResolver.GetBackupStateIds)
                    .ToList();

                _logger.Trace($"GetStates. Finished: states {JsonConvert.SerializeObject(result)}");

                return result.ToArray();
            }
            catch (Exception e)
            {
                var error = $"GetStates. Failed: {e.Message}";

                _logger.ErrorExt(error);

                throw new Exception(error, e);
            }
        }
    }
}
