/*
 * Mirrors color profiles from an IColorProfileStorage into an in-memory map keyed by profile
 * description. The constructor subscribes to storage change events and starts a full load.
 * Queries, saves and change notifications go through a replaceable state object: the manager hands
 * it task factories, and the state can swap itself via SetState. A change event recomputes a
 * difference against storage, loading new or changed files and dropping entries whose files have
 * gone. A save writes the profile's stream under a name derived from its description and then
 * records it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public class ColorProfileManager : IColorProfileManagerStateContext, IColorProfileManager, IDisposable
    {
        public ColorProfileManager(IColorProfileStorage colorProfilesStorage)
        {
            _colorProfilesStorage = colorProfilesStorage;
            _colorProfiles = new ConcurrentDictionary<string, StoredColorProfile>();
            // The idle state is replaced right away by the updating state built in
            // StartLoadColorProfiles. The constructor does not await the load.
            _state = new IdleState(this, SetState);
            _colorProfilesStorage.ColorProfileChanged += OnColorProfileChanged;

            StartLoadColorProfiles();
        }

        public IReadOnlyDictionary<string, StoredColorProfile> ColorProfiles => _colorProfiles;

        /// <summary>
        /// Builds a fresh snapshot list on every access. In GetProfilesToLoad it is rebuilt for
        /// each storage entry that is checked.
        /// </summary>
        private IEnumerable<string> SavedProfilesFilenames
            => _colorProfiles.Values.Select(storedProfile => storedProfile.Filename).ToList();

        public Task<bool> ContainsColorProfileAsync(string description)
        {
            return _state.ContainsColorProfileAsync(description);
        }

        public Task<ColorProfile> GetColorProfileAsync(string description)
        {
            return _state.GetColorProfileAsync(description);
        }

        public Task SaveColorProfileAsync(ColorProfile colorProfile)
        {
            if (colorProfile == null)
                throw new ArgumentNullException(nameof(colorProfile));

            // The state receives a factory rather than a running task, so it decides when the save
            // actually starts.
            return _state.SaveColorProfileAsync(colorProfile, () => CreateSaveColorProfileTask(colorProfile));
        }

        private string GetColorProfileFilename(ColorProfile colorProfile)
        {
            // The filename is the description with illegal path characters replaced, plus ".icc".
            // Descriptions that sanitize to the same text share one file.
            return $"{PathUtils.ReplaceIllegalChars(colorProfile.Description)}.icc";
        }

        public void Dispose()
        {
            _colorProfilesStorage.ColorProfileChanged -= OnColorProfileChanged;

            // Disposes every profile still in the map when the manager is disposed.
            foreach (var colorProfile in _colorProfiles.Values)
            {
                colorProfile?.Dispose();
            }
        }

        private void StartLoadColorProfiles()
        {
            // Empties the map before the full load repopulates it.
            _colorProfiles.Clear();
            var task = CreateLoadColorProfilesTask();
            _state = new UpdatingState(this, SetState, task);
        }

        private void OnColorProfileChanged(object sender, ColorProfileEventArgs args)
        {
            _state.OnColorProfileChanged(() => CreateUpdateColorProfilesTask(args.Filename));
        }

        private void SetState(IColorProfileManagerState state)
        {
            _state = state;
        }

        private async Task CreateLoadColorProfilesTask()
        {
            var storageProfiles = await _colorProfilesStorage.ListColorProfilesAsync().ConfigureAwait(false);
            await LoadColorProfiles(storageProfiles.ToList());
        }

        private async Task CreateUpdateColorProfilesTask(string profileFilename)
        {
            var storageProfiles = await _colorProfilesStorage.ListColorProfilesAsync();
            // Both lists are computed before anything loads, so files added in this pass are never
            // candidates for deletion.
            var profilesToLoad = GetProfilesToLoad(storageProfiles, profileFilename);
            var toDelete = GetProfilesToDelete(storageProfiles);

            await LoadColorProfiles(profilesToLoad);
            toDelete.ForEach(RemoveSavedColorProfile);
        }

        private async Task CreateSaveColorProfileTask(ColorProfile colorProfile)
        {
            var filename = GetColorProfileFilename(colorProfile);
            // The storage write finishes before the profile is recorded in the map.
            await _colorProfilesStorage.SaveColorProfileAsync(filename, colorProfile.GetStream()).ConfigureAwait(false);
            AddOrReplaceSavedColorProfile(new StoredColorProfile(colorProfile, filename));
        }

        private async Task LoadColorProfiles(IEnumerable<string> filenames)
        {
            foreach (var filename in filenames)
            {
                using (var stream = await _colorProfilesStorage.LoadColorProfileAsync(filename).ConfigureAwait(false))
                {
                    var colorProfile = new ColorProfile(stream);
                    AddOrReplaceSavedColorProfile(new StoredColorProfile(colorProfile, filename));
                }
            }
        }

        private List<string> GetProfilesToLoad(IEnumerable<string> storageProfiles, string changedProfile)
        {
            // Example: storage holds a, b and c, the map knows a and b, and b changed, so the
            // result is c then b. A changed file already in the map is re-read only while storage
            // still lists it; a new changed file is already covered as unseen.
            var toLoad = storageProfiles.Where(profile => !SavedProfilesFilenames.Contains(profile))
                .ToList();

            if (storageProfiles.Contains(changedProfile) && SavedProfilesFilenames.Contains(changedProfile))
            {
                toLoad.Add(changedProfile);
            }

            return toLoad;
        }

        private List<string> GetProfilesToDelete(IEnumerable<string> storageProfiles)
        {
            // Returns filenames the map still knows but storage no longer lists.
            return SavedProfilesFilenames.Where(profile => !storageProfiles.Contains(profile))
                .ToList();
        }

        private void AddOrReplaceSavedColorProfile(StoredColorProfile profile)
        {
            // Keyed by description, so a profile from a different file with the same description
            // replaces the earlier entry.
            _colorProfiles.AddOrUpdate(profile.ColorProfile.Description, profile, (key, value) => profile);
        }

        private void RemoveSavedColorProfile(string filename)
        {
            // The values are copied to a list first, and then every entry with that filename is
            // removed by its description key.
            _colorProfiles
                .Values
                .ToList()
                .Where(profile => profile.Filename == filename)
                .ForEach(profile => _colorProfiles.TryRemove(profile.ColorProfile.Description, out var removed));
        }

        private readonly IColorProfileStorage _colorProfilesStorage;

        /// <summary>
        /// Keys are ColorProfile.Description values, not filenames.
        /// </summary>
        private ConcurrentDictionary<string, StoredColorProfile> _colorProfiles;
        private IColorProfileManagerState _state;
    }
}
