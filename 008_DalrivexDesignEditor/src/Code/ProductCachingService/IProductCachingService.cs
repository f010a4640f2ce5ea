/*
 * Caches built products keyed by their template set and an optional user id. Callers can test
 * whether a product is cached, fetch it by its templates or by a cache id, store it with optional
 * design image names, find the cache id, or get the id and the product together as a Tuple.
 * CheckProductImagesExist checks whether a product's images exist.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignEditor.Code.ProductCachingService
{
    public interface IProductCachingService
    {
        bool IsProductCached(IEnumerable<BaseTemplate> productTemplates, string userId = null);

        Product GetCachedProduct(IEnumerable<BaseTemplate> productTemplates, string userId = null);

        Product GetCachedProduct(string templatesCacheId);

        void CacheProduct(IEnumerable<BaseTemplate> productTemplates, Product product, List<string> designImageNames = null, string userId = null);

        string FindTemplatesCacheId(IEnumerable<BaseTemplate> productTemplates, string userId = null);

        bool CheckProductImagesExist(Product product);

        Tuple<string,Product> FindTemplatesCacheIdAndProduct(IEnumerable<BaseTemplate> productTemplates, string userId = null);
    }
}
