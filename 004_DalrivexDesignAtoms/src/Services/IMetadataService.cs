/*
 * Returns image metadata for a key. One callback judges existing MetadataInfo, and another
 * supplies the image stream only when it is asked for.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model.Items;

    public interface IMetadataService
    {
        Task<ImageMetaData> GetMetadata(string key, GetMetadataParams metadataParams,
            Func<MetadataInfo, bool> validateMetadataCallback, Func<Task<Stream>> requestStreamCallback);
    }
}
