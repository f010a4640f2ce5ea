/*
 * Asynchronously builds rendering colour settings. Hi-res output settings need only the hi-res
 * config, while proof image settings take both the proof and the hi-res configs.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IRenderingColorSettingsFactory
    {
        Task<IRenderingColorSettings> CreateHiResRenderingColorSettingsAsync(
            RenderingConfig.HiResOutputRendering hiResRenderingConfig);

        Task<IRenderingColorSettings> CreateProofRenderingColorSettingsAsync(
            RenderingConfig.ProofImageRendering proofRenderingConfig,
            RenderingConfig.HiResOutputRendering hiResRenderingConfig);
    }
}
