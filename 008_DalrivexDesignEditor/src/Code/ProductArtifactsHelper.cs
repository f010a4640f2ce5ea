using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignEditor.Code
{
    /// <summary>
    /// The hi-res outputs a product is rendered to, and the file cache ids of rendered hi-res
    /// outputs and proof images. Ids of one state share a prefix, so saving the state removes its
    /// outputs; they carry the state's hash, so a changed state never reuses an old output.
    /// </summary>
    public class ProductArtifactsHelper : IProductArtifactsHelper
    {
        /// <summary>
        /// Without HiResOutputToSeparateFiles one file holds every surface (surface and print area
        /// -1); with it there is one file for each print area of each surface. With
        /// HiResOutputChannelContainersToSeparateFiles each channel (non-normal) container gets a
        /// file of its own as well.
        /// </summary>
        public IEnumerable<ProductArtifact> ProductArtifacts(Product product, RenderingConfig renderConfig)
        {
            var separateFiles = renderConfig?.HiResOutputToSeparateFiles ?? false;
            var channelsToSeparateFiles = renderConfig?.HiResOutputChannelContainersToSeparateFiles ?? false;

            if (!separateFiles)
            {
                yield return new ProductArtifact { surfaceIndex = -1, printAreaIndex = -1 };
                if (channelsToSeparateFiles)
                {
                    var channelCount = product.Surfaces.Select(ChannelContainerCount).DefaultIfEmpty(0).Max();
                    for (var k = 0; k < channelCount; k++)
                    {
                        yield return new ProductArtifact { surfaceIndex = -1, printAreaIndex = -1, containerIndex = k };
                    }
                }
                yield break;
            }

            for (var i = 0; i < product.Surfaces.Count; i++)
            {
                var surface = product.Surfaces[i];
                for (var j = 0; j < surface.PrintAreas.Count; j++)
                {
                    yield return new ProductArtifact { surfaceIndex = i, printAreaIndex = j };
                    if (channelsToSeparateFiles)
                    {
                        for (var k = 0; k < ChannelContainerCount(surface); k++)
                        {
                            yield return new ProductArtifact { surfaceIndex = i, printAreaIndex = j, containerIndex = k };
                        }
                    }
                }
            }
        }

        public string GetHiresStoragePrefix(string userId, string stateId)
        {
            return $"hires_{userId}_{stateId}_";
        }

        public string GetProofStoragePrefix(string userId, string stateId)
        {
            return $"proof_{userId}_{stateId}_";
        }

        /// <summary>
        /// The parameters (such as "0_0.pdf") end the id, so it keeps the output's extension.
        /// </summary>
        public string GetHiresStorageId(string userId, string stateId, string stateHash, string parameters)
        {
            return $"{GetHiresStoragePrefix(userId, stateId)}{stateHash}_{parameters}";
        }

        public string GetProofStorageId(string userId, string stateId, string stateHash, string parameters, IEnumerable<int> surfaceIndexes = null)
        {
            var pages = surfaceIndexes == null ? string.Empty : $"p{string.Join("-", surfaceIndexes)}_";
            return $"{GetProofStoragePrefix(userId, stateId)}{stateHash}_{pages}{parameters}";
        }

        private static int ChannelContainerCount(Surface surface)
        {
            return surface.Containers.Count(c => c.RenderingType != RenderingType.Normal);
        }
    }
}
