/*
 * Calls the token service's UpdateDb over and over on a System.Timers timer. The constructor only
 * sets up the timer; nothing runs until Init starts it, and after that each tick calls UpdateDb
 * again.
 */
using System.Timers;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class UpdateAuthDbService
    {
        private readonly Timer _updateTimer;
        private readonly ITokenService _tokenService;

        public UpdateAuthDbService(ITokenService tokenService)
        {
            _tokenService = tokenService;
            // UpdateTimeoutMs is read only once, here, so later changes to it on the service do
            // not change the period.
            _updateTimer = new Timer
            {
                AutoReset = true,
                Interval = tokenService.UpdateTimeoutMs
            };
            _updateTimer.Elapsed += UpdateTimerElapsed;
        }

        public void Init()
        {
            _updateTimer.Start();
        }

        private void UpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so this call is off the caller's thread and
            // can overlap the next tick if it runs longer than the interval.
            _tokenService.UpdateDb();
        }
    }
}
