/*
 * Disposable async store of colour profiles addressed by their description: check whether one
 * exists, fetch it, or save it.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public interface IColorProfileManager : IDisposable
    {
        Task<bool> ContainsColorProfileAsync(string description);

        Task<ColorProfile> GetColorProfileAsync(string description);

        Task SaveColorProfileAsync(ColorProfile colorProfile);
    }
}
