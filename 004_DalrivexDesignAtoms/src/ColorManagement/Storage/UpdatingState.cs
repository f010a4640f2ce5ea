/*
 * Manager state while a profile update or save task is pending. Each query awaits that task,
 * returns the manager to IdleState and then answers from the context's dictionary. If the task
 * failed, the error reaches the caller after the reset to idle. A new change notice chains another
 * update onto the pending one and installs a fresh UpdatingState.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    internal class UpdatingState : IColorProfileManagerState
    {
        private readonly IColorProfileManagerStateContext _context;
        private readonly Action<IColorProfileManagerState> _setState;
        private readonly Task _updateProfilesTask;
        private readonly object _sync = new object();
        /// <summary>
        /// Set once a newer UpdatingState has been installed, so this state no longer switches the
        /// manager to idle.
        /// </summary>
        private bool _superseded;

        public UpdatingState(
            IColorProfileManagerStateContext context,
            Action<IColorProfileManagerState> setState,
            Task updateProfilesTask)
        {
            _context = context;
            _setState = setState;
            _updateProfilesTask = updateProfilesTask;
        }


        public async Task<bool> ContainsColorProfileAsync(string description)
        {
            await AwaitUpdateAsync().ConfigureAwait(false);

            SetIdleState();
            return _context.ColorProfiles.ContainsKey(description);
        }

        public async Task<ColorProfile> GetColorProfileAsync(string description)
        {
            await AwaitUpdateAsync().ConfigureAwait(false);

            SetIdleState();

            if (!_context.ColorProfiles.ContainsKey(description))
                throw new ArgumentException($"Color profile with description '{description}' is missing in storage");

            return _context.ColorProfiles[description].ColorProfile;
        }

        public async Task SaveColorProfileAsync(ColorProfile colorProfile, Func<Task> saveColorProfileTaskFactory)
        {
            await AwaitUpdateAsync().ConfigureAwait(false);

            // A stored description returns here without switching to idle; otherwise the save runs
            // after the pending update, and idle is set once it completes.
            if (_context.ColorProfiles.ContainsKey(colorProfile.Description))
                return;

            await saveColorProfileTaskFactory();
            SetIdleState();
        }

        public void OnColorProfileChanged(Func<Task> updateColorProfilesTaskFactory)
        {
            // ContinueWith starts the factory after the current task ends, whether it succeeded or
            // failed, and Unwrap completes only when the factory's own task does.
            var nextUpdateProfilesTask = _updateProfilesTask.ContinueWith(_ => updateColorProfilesTaskFactory()).Unwrap();
            lock (_sync)
            {
                _superseded = true;
                _setState(new UpdatingState(_context, _setState, nextUpdateProfilesTask));
            }
        }

        /// <summary>
        /// Awaits the pending update; if it failed, the manager returns to idle before the error is
        /// rethrown, so later calls do not meet the same failed task.
        /// </summary>
        private async Task AwaitUpdateAsync()
        {
            try
            {
                await _updateProfilesTask.ConfigureAwait(false);
            }
            catch
            {
                SetIdleState();
                throw;
            }
        }

        private void SetIdleState()
        {
            // The superseded check and the switch share the lock with OnColorProfileChanged, so an
            // idle state cannot replace a newer UpdatingState installed concurrently.
            lock (_sync)
            {
                if (!_superseded)
                    _setState(new IdleState(_context, _setState));
            }
        }
    }
}
