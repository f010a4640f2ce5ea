/*
 * Stores and loads SpState objects in an IFileCache, keyed by a name built from the state id and
 * the user id. Serialize writes the state through StateSerializer into a memory stream and adds it
 * to the cache. Deserialize reads it back as Unicode text and can optionally check the product's
 * images through IProductCachingService. GetStateHash hashes the stored bytes. All three build
 * their key with GetCacheId, so an entry written by Serialize is found by the other two.
 */
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using System;
using System.IO;
using System.Text;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.ProductCachingService;

namespace Dalrivex.DesignEditor.Code;

public class FileCacheStateSerializer
{
    private readonly StateSerializer _stateSerializer;
    private readonly IFileCache _fileCache;
    private readonly IProductCachingService _productCachingService;

    public FileCacheStateSerializer(IFileCache fileCache, StateSerializer stateSerializer, IProductCachingService productCachingService)
    {
        _fileCache = fileCache;
        _stateSerializer = stateSerializer;
        _productCachingService = productCachingService;
    }

    /// <summary>
    /// This overload discards the cache id, but a null stateId is still replaced and returned
    /// through ref.
    /// </summary>
    public void Serialize(string userId, SpState state, ref string stateId) => Serialize(userId, state, ref stateId, out _);

    public void Serialize(string userId, SpState state, ref string stateId, out string cacheId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            throw new ArgumentException($"Parameter {nameof(userId)} cannot be null or an empty string.");
        }

        if (state is null)
        {
            throw new ArgumentNullException(nameof(state));
        }

        // Only null gets a freshly generated id, which flows back to the caller; an empty or
        // whitespace stateId is kept as it is.
        stateId ??= State.GenerateId();

        cacheId = GetCacheId(userId, stateId);
        using var stateStream = new MemoryStream();
        _stateSerializer.Serialize(state, stateStream);

        // Rewinds the stream so the cache receives the written content from its start rather than
        // from the end position the serializer left.
        stateStream.Seek(0, SeekOrigin.Begin);

        _fileCache.AddFileWithId(cacheId, stateStream, false);
    }

    /// <summary>
    /// Calculates a hash of the user's state file saved in FileCache.
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="stateId"></param>
    /// <returns>Hash of the MD5 of the stored state file.</returns>
    /// <exception cref="StateNotFoundException">The state is not found in FileCache.</exception>
    public byte[] GetStateHash(string userId, string stateId)
    {
        // Unlike Deserialize, the arguments are not checked here; the result is ComputeObjectsHash
        // applied to the file's MD5, not the MD5 itself.
        var cacheId = GetCacheId(userId, stateId);
        using var stateStream = _fileCache.GetReadStream(cacheId, false);

        if (stateStream == null) throw new StateNotFoundException("State not found in FileCache", stateId, userId);

        var md5 = Md5Utils.CalculateMD5(stateStream);

        return Md5Utils.ComputeObjectsHash(md5);
    }

    public SpState Deserialize(string userId, string stateId, bool validate = false)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            throw new ArgumentException($"Parameter {nameof(userId)} cannot be null or an empty string.");
        }

        if (string.IsNullOrWhiteSpace(stateId))
        {
            throw new ArgumentException($"Parameter {nameof(stateId)} cannot be null or an empty string.");
        }

        var cacheId = GetCacheId(userId, stateId);

        using var stateStream = _fileCache.GetReadStream(cacheId, false);

        // A missing cache entry yields null, whereas GetStateHash throws StateNotFoundException in
        // the same case.
        if (stateStream == null) return null;

        try
        {
            using var reader = new StreamReader(stateStream, Encoding.Unicode);

            var content = reader.ReadToEnd();
            var state = _stateSerializer.Deserialize<SpState>(content);

            // With validate set, a state for which CheckProductImagesExist returns false is
            // treated as missing and gives null.
            if (validate && !_productCachingService.CheckProductImagesExist(state.Product))
            {
                return null;
            }

            return state;
        }
        catch (FileStorageFileNotFound)
        {
            // FileStorageFileNotFound becomes null only when validating; otherwise it is rethrown
            // to the caller.
            if (validate)
            {
                return null;
            }

            throw;
        }
    }

    /// <summary>
    /// For example, stateId "abc" and userId "u1" give "abc_u1.json".
    /// </summary>
    public static string GetCacheId(string userId, string stateId)
    {
        return $"{stateId}_{userId}.json";
    }
}
