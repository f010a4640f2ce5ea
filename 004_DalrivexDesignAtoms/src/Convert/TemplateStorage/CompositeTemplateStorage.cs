/*
 * Presents several template storages as one, asking them in the order given to the constructor.
 * For a stream or metadata, the first storage whose IsExists reports the image serves it. An empty
 * list, or no storage finding the image, ends in TemplateImageNotFoundException carrying the
 * composite's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public class CompositeTemplateStorage : ITemplateStorage
    {
        private const string StorageName = "CompositeStorage";

        private readonly IEnumerable<ITemplateStorage> _storages;

        public CompositeTemplateStorage(IEnumerable<ITemplateStorage> storages)
        {
            // Copying into a list fixes the order and membership at construction, so later changes
            // to the caller's sequence don't reach lookups.
            _storages = new List<ITemplateStorage>(storages);
        }

        public Stream GetStream(TemplateImageType type, string name)
        {
            foreach (var storage in _storages)
            {
                if (storage.IsExists(type, name))
                    return storage.GetStream(type, name);
            }

            throw new TemplateImageNotFoundException(StorageName, type, name);
        }

        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            foreach (var storage in _storages)
            {
                if (storage.IsExists(type, name))
                    return storage.GetMetadata(type, name);
            }

            throw new TemplateImageNotFoundException(StorageName, type, name);
        }

        public bool IsExists(TemplateImageType type, string name)
        {
            return _storages.Any(x => x.IsExists(type, name));
        }
    }
}
