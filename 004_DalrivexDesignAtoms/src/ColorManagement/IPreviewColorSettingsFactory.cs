/*
 * Asynchronously builds the colour settings used for previews from both the proof image and the
 * hi-res output rendering configurations.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IPreviewColorSettingsFactory
    {
        Task<IRenderingColorSettings> CreatePreviewColorSettingsAsync(
            RenderingConfig.ProofImageRendering proofRenderingConfig,
            RenderingConfig.HiResOutputRendering hiResRenderingConfig);
    }
}
