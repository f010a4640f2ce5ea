/*
 * Enumerates the artifacts of a product under a given rendering config, and builds storage
 * prefixes and storage ids for hi-res and proof output from the user id, state id, state hash and
 * parameters.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignEditor.Code
{
    public interface IProductArtifactsHelper
    {
        IEnumerable<ProductArtifact> ProductArtifacts(Product product, RenderingConfig renderConfig);

        string GetHiresStoragePrefix(string userId, string stateId);

        string GetProofStoragePrefix(string userId, string stateId);

        string GetHiresStorageId(string userId, string stateId, string stateHash, string parameters);

        /// <summary>
        /// surfaceIndexes defaults to null, so a caller may omit it and build a proof id without
        /// naming surfaces.
        /// </summary>
        string GetProofStorageId(string userId, string stateId, string stateHash, string parameters, IEnumerable<int> surfaceIndexes = null);
    }

    /// <summary>
    /// Mutable value type with public fields; containerIndex is nullable, so an artifact can carry
    /// no container index.
    /// </summary>
    public struct ProductArtifact
    {
        public int surfaceIndex;

        public int printAreaIndex;

        public int? containerIndex;
    }
}
