/*
 * Manager state used while no profile update is pending. Lookups answer at once from the context's
 * profile dictionary, keyed by profile description. A save or change notice starts a task and
 * hands the manager to an UpdatingState that waits on it.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    internal class IdleState : IColorProfileManagerState
    {
        private readonly IColorProfileManagerStateContext _context;
        private readonly Action<IColorProfileManagerState> _setState;

        public IdleState(IColorProfileManagerStateContext context, Action<IColorProfileManagerState> setState)
        {
            _context = context;
            _setState = setState;
        }


        public Task<bool> ContainsColorProfileAsync(string description)
        {
            return Task.FromResult(_context.ColorProfiles.ContainsKey(description));
        }

        public Task<ColorProfile> GetColorProfileAsync(string description)
        {
            // A missing description yields a faulted task instead of throwing at the call.
            if (!_context.ColorProfiles.ContainsKey(description))
                return Task.FromException<ColorProfile>(
                    new ArgumentException($"Color profile with description '{description}' is missing in storage"));

            return Task.FromResult(_context.ColorProfiles[description].ColorProfile);
        }

        public async Task SaveColorProfileAsync(ColorProfile colorProfile, Func<Task> saveColorProfileTaskFactory)
        {
            if (_context.ColorProfiles.ContainsKey(colorProfile.Description))
                return;

            var saveColorProfileTask = saveColorProfileTaskFactory();
            // The state switches before the save is awaited, so calls made meanwhile wait on that
            // task; a description that is already stored returns early without calling the
            // factory.
            _setState(new UpdatingState(_context, _setState, saveColorProfileTask));

            await saveColorProfileTask;
        }

        public void OnColorProfileChanged(Func<Task> updateColorProfilesTaskFactory)
        {
            _setState(new UpdatingState(_context, _setState, updateColorProfilesTaskFactory()));
        }
    }
}
