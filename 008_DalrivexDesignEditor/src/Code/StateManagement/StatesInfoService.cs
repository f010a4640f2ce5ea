/*
 * Builds paged listings of saved states, reading the public storage when the user is the
 * configured master user and that user's own storage otherwise. The simple listing gives each
 * state's id and formatted modification time. The extended listing also loads each state to add
 * its surface count and custom user tag. Extended entries are kept in a memory cache keyed by user
 * and state id. The constructor's StateChanged subscription evicts an entry when its state
 * changes, so later listings reload it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.StateManagement.Model;
using Dalrivex.DesignEditor.ServiceFactory;
using NLog;
using StateInfo = Dalrivex.DesignEditor.Code.StateManagement.Model.StateInfo;
using StorageStateInfo = Dalrivex.DesignAtoms.StorageServices.StateInfo;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class StatesInfoService : IStatesInfoService
	{
		#region [Variables]

		private readonly IStatesService _statesService;
		private readonly IStateStorageFactory _stateStorageFactory;
		/// <summary>
		/// Holds only extended entries; the simple listing neither reads nor writes it.
		/// </summary>
		private readonly ICache<ExtendedStateInfo> _cache;
		private readonly ISpConfiguration _spConfiguration;

		private static readonly ILogger _logger = LogManager.GetLogger("StatesService");

		#endregion

		#region ".ctor"

		public StatesInfoService(IStatesService statesService, IStateStorageFactory stateStorageFactory, IMemoryCachingService memoryCachingService, ISpConfiguration spConfiguration)
		{
			_statesService = statesService;
			_stateStorageFactory = stateStorageFactory;
			_cache = memoryCachingService.GetCache<ExtendedStateInfo>("StatesInfoService");
			_spConfiguration = spConfiguration;
			// Without this subscription, cached extended info would keep reporting a state's data
			// from before it changed.
			_stateStorageFactory.StateChanged += StateStorageFactoryOnStateChanged;
		}

		#endregion

		#region [EvenetHandlers]

		private void StateStorageFactoryOnStateChanged(object sender, StateChangedEventArgs e)
		{
			ClearCache(e.UserId, e.StateId);
		}

		#endregion

		#region [Public methods]

		public StatesInfoResult GetStatesInfo(string userId)
		{
			return GetStatesInfo(userId, false, null, null);
		}

		public StatesInfoResult GetStatesInfo(string userId, bool isExtended, int? pageNumber, int? pageSize)
		{
			var storage = userId == _spConfiguration.MasterUserId ? GetPublicStateStorage() : GetUserStateStorage(userId);

			int? stateFilesLimit = null;
			int? stateFilesOffset = null;
			// Paging applies only when both values are given; pageNumber is one-based, so page 3
			// of size 10 gives offset 20 and limit 10.
			if (pageNumber != null && pageSize != null)
			{
				stateFilesLimit = pageSize.Value;
				stateFilesOffset = (pageNumber.Value - 1) * pageSize.Value;
			}

			var stateFileInfos = storage.GetStateFileInfos(stateFilesLimit, stateFilesOffset, null);
			// A paged query returns at most pageSize entries, so the total needs a second, unpaged
			// query.
			var stateFilesCount = stateFilesLimit != null
				? storage.GetStateFileInfos(null, null, null).Count()
				: stateFileInfos.Count();
			// For 25 states and pageSize 10 this gives ceil(2.5) = 3; without a positive pageSize
			// the result counts as one page.
			var pageCount = (pageSize != null && pageSize > 0)
				? (int)Math.Ceiling((double)stateFilesCount / pageSize.Value)
				: 1;

			var result = isExtended
				? GetExtendedStateInfos(userId, stateFileInfos)
				: GetSimpleStateInfos(userId, stateFileInfos);

			result.PageCount = pageCount;
			// Zero marks an unpaged result.
			result.PageSize = pageSize ?? 0;
			result.ItemsCount = stateFilesCount;

			return result;
		}

		#endregion

		#region [Private methods]

		private void ClearCache(string userId, string stateId)
		{
			var cacheId = GetStateInfoCacheId(userId, stateId);
			_cache.Remove(cacheId);
		}

		private StatesInfoResult GetSimpleStateInfos(string userId, IEnumerable<StorageStateInfo> stateFileInfos)
		{
			var stateInfos = stateFileInfos.Select(CreateStateInfo).ToArray();
			return new StatesInfoResult
			{
				StatesInfo = stateInfos
			};
		}

		private StateInfo CreateStateInfo(StorageStateInfo stateInfo)
		{
			// "g" is short date plus short time in the current culture.
			var lastModified = stateInfo.LastModified.ToString("g");
			return new StateInfo(stateInfo.StateId, lastModified);
		}

		private IStateStorage GetUserStateStorage(string userId)
		{
			return _stateStorageFactory.CreateUserStorage(userId);
		}

		private IStateStorage GetPublicStateStorage()
		{
			return _stateStorageFactory.CreatePublicStorage();
		}

		private static string GetStateInfoCacheId(string userId, string stateId)
		{
			return $"{userId}+{stateId}";
		}

		private StatesInfoResult GetExtendedStateInfos(string userId, IEnumerable<StorageStateInfo> stateFiles)
		{
			// Cache hits go straight into this map; misses are loaded in parallel and added once
			// every task finishes; a repeated StateId would make Add throw.
			var stateInfos = new Dictionary<string, StateInfo>();

			var stateFileTasks = new List<Task<StateInfo>>();

			foreach (var stateFile in stateFiles)
			{
				var stateInfoFromCache = GetStateInfoFromCache(userId, stateFile.StateId);
				if (stateInfoFromCache != null)
				{
					stateInfos.Add(stateFile.StateId, stateInfoFromCache);
					continue;
				}

				stateFileTasks.Add(Task.Factory.StartNew<StateInfo>(() =>
				{
					var extendedStateInfo = GetExtendedStateInfo(userId, stateFile);
					if (extendedStateInfo != null)
						AddStateInfoToCache(userId, stateFile.StateId, extendedStateInfo);

					// A failed load falls back to the simple entry and is not cached, so the next
					// extended listing tries it again.
					return extendedStateInfo ?? CreateStateInfo(stateFile);
				}));
			}

			// Blocks the calling thread until all loads complete.
			foreach (var item in Task.WhenAll(stateFileTasks).Result)
			{
				stateInfos.Add(item.StateId, item);
			}

			// Tasks finish in any order, so the output is rebuilt in storage order; stateFiles is
			// enumerated again here and must yield the same entries.
			var result = stateFiles.Select(stateFile => stateInfos[stateFile.StateId]).ToArray();

			return new StatesInfoResult { StatesInfo = result };
		}

		private void AddStateInfoToCache(string userId, string stateId, ExtendedStateInfo stateInfo)
		{
			var cacheId = GetStateInfoCacheId(userId, stateId);
			_cache.Set(cacheId, stateInfo);
		}

		private ExtendedStateInfo GetStateInfoFromCache(string userId, string stateId)
		{
			var cacheId = GetStateInfoCacheId(userId, stateId);
			return _cache.Get(cacheId);
		}

		private ExtendedStateInfo GetExtendedStateInfo(string userId, StorageStateInfo stateInfo)
		{
			var stateId = stateInfo.StateId;
			var lastModified = stateInfo.LastModified.ToString("g");
			var usePublicStorage = userId == _spConfiguration.MasterUserId;
			try
			{
				var state = LoadState(userId, stateId, usePublicStorage);
				// Returning null makes the caller use the simple entry instead.
				if (state.Product == null)
				{
					_logger.Error($"Loaded state does not have Product. userId: {userId} stateId: {stateId}");
					return null;
				}
				// When the tag is absent, customUserValue keeps its default and the info is still
				// built.
				state.Product.Tags.TryGetValue(DesignAtoms.Model.Const.CustomUserKey, out var customUserValue);
				return new ExtendedStateInfo(stateId, lastModified, state.Product.Surfaces.Count, customUserValue);
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed so one bad state does not fail the whole
				// listing.
				_logger.ErrorExt($"GetExtendedStateInfo userId={userId}, stateId={stateId}. Failed to get state product. Exception message={e.Message}");
			}
			return null;
		}

		private Code.Model.SpState LoadState(string userId, string stateId, bool usePublicStorage)
		{
			// Blocks on the async load; it runs inside the worker tasks started by
			// GetExtendedStateInfos.
			return _statesService.LoadStateAsync(userId, stateId, usePublicStorage).GetAwaiter().GetResult();
		}

		#endregion
	}
}
