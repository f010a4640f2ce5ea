/*
 * Internal state behind the profile manager. Save and change handling receive task factories
 * rather than tasks, so the state controls whether and when that work starts.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    internal interface IColorProfileManagerState
    {
        Task<bool> ContainsColorProfileAsync(string description);

        Task<ColorProfile> GetColorProfileAsync(string description);

        Task SaveColorProfileAsync(ColorProfile colorProfile, Func<Task> saveColorProfileTaskFactory);

        void OnColorProfileChanged(Func<Task> updateColorProfilesTaskFactory);
    }
}
