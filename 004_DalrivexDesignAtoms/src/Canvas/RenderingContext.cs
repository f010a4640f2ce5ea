/*
 * Carries per-render state: a legacy text flag and a cache of content draw objects. For each
 * content id, the cache keeps one in-memory copy of the source stream and the draw objects built
 * from it, keyed by page and DPI. GetContentDrawObject loads, builds and fetches in that order, so
 * the stream factory is called only the first time an id is seen. Reusable objects stay cached and
 * are handed out as proxies; non-reusable ones leave the cache and belong to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignAtoms.Model.Configuration;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// Encapsulates an internal state of rendering process. <para />
    /// Allows to temporary overrides a set of internal rendering process parameters. <para />
    /// You must not rely on public members of this class, because they may depend on its implementation, <para />
    /// and must not call any members of internal classes except sealed classes defined in Dalrivex.DesignAtoms assemblies. Otherwise the behavior is undefined..
    /// </summary>
    public class RenderingContext : IDisposable
    {
        /// <summary>
        /// Create a new instance of <see cref="RenderingContext"/> with default settings.
        /// </summary>
        public RenderingContext()
        {
            ContentDrawingCache = new ContentDrawingCacheClass();
            ForceLegacyTextRendering = false;
        }


        internal ContentDrawingCacheClass ContentDrawingCache { get; }

        /// <summary>
        /// If set to <c>true</c> the rendering process will use legacy text rendering engine. Default is <c>false</c>.
        /// </summary>
        public bool ForceLegacyTextRendering { get; set; }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            ContentDrawingCache.Dispose();
        }

        internal class ContentDrawingCacheClass : IDisposable
        {
            private readonly Dictionary<string, ContentDrawObjectHolder> _contentDrawObjectsCache =
                new Dictionary<string, ContentDrawObjectHolder>();

            private readonly HashSet<string> _enabledCachingObjects =
                new HashSet<string>();

            internal ContentDrawObject GetContentDrawObject(
                string id,
                int pageIndex,
                float dpi,
                Func<string, Stream> getContentStream,
                Func<Stream, bool, ContentDrawObject> createObjectFunc)
            {
                // The order matters: Init indexes the entry that Preload creates, and the private
                // Get expects the object Init built for the same page and DPI.
                PreloadContentDrawObject(id, getContentStream);
                InitContentDrawObject(id, pageIndex, dpi, createObjectFunc);

                var originalDrawObject = GetContentDrawObject(id, pageIndex, dpi);
                // Get has already removed a non-reusable object from its holder, so the caller
                // owns and must dispose it; the next request for that page and DPI builds a new
                // one.
                if (!originalDrawObject.Reusable)
                    return originalDrawObject;

                // Reusable objects are wrapped so the caller can dispose its copy without
                // releasing the cached container or stream.
                return CreateProxy(originalDrawObject);
            }

            public bool Enabled { get; set; }

            internal void PreloadContentDrawObjects(IEnumerable<string> ids, Func<string, Stream> getContentStream)
            {
                foreach (var id in ids)
                    PreloadContentDrawObject(id, getContentStream);
            }

            internal void PreloadContentDrawObject(string id, Func<string, Stream> getContentStream)
            {
                // A null or empty id is not stored, so a following Init or Get for it fails at the
                // dictionary lookup.
                if (string.IsNullOrEmpty(id))
                    return;

                if (_contentDrawObjectsCache.ContainsKey(id))
                    return;

                // The stream the factory returns is disposed once the holder has copied it.
                using (var contentStream = getContentStream.Invoke(id))
                {
                    var contentObjectHolder = new ContentDrawObjectHolder(contentStream);
                    _contentDrawObjectsCache.Add(id, contentObjectHolder);
                }
            }

            internal void ReleaseContentDrawObjects(IEnumerable<string> ids)
            {
                foreach (var id in ids)
                    ReleaseContentDrawObject(id);
            }

            internal void EnableCachingForSourceId(string id)
            {
                // The set ignores duplicate ids.
                _enabledCachingObjects.Add(id);
            }

            internal bool IsCachingEnabled(string id)
            {
                return _enabledCachingObjects.Contains(id);
            }

            private ContentDrawObject GetContentDrawObject(string id, int pageIndex, float dpi)
            {
                return _contentDrawObjectsCache[id].Get(pageIndex, dpi);
            }

            private void ReleaseContentDrawObject(string id)
            {
                if (string.IsNullOrEmpty(id))
                    return;

                if (!_contentDrawObjectsCache.ContainsKey(id))
                    return;

                // Disposing the holder releases its memory stream and every object it still holds;
                // the id is then removed, so a later request calls the stream factory again.
                _contentDrawObjectsCache[id].Dispose();
                _contentDrawObjectsCache.Remove(id);
            }

            private ContentDrawObject CreateProxy(ContentDrawObject source)
            {
                // Only vector and raster objects can be proxied; any other reusable type,
                // including EmptyContentDrawObject, reaches the exception.
                if (source is VectorContentDrawObject vectorSource)
                    return new VectorContentDrawObjectProxy(vectorSource);

                if (source is RasterContentDrawObject rasterSource)
                    return new RasterContentDrawObjectProxy(rasterSource);

                throw new NotImplementedException($"ContentDrawObject of type {source.GetType().FullName} is not expected.");
            }

            private void InitContentDrawObject(
                string id,
                int pageIndex,
                float dpi,
                Func<Stream, bool, ContentDrawObject> createObjectFunc)
            {
                _contentDrawObjectsCache[id].Init(pageIndex, dpi, createObjectFunc);
            }

            public void Dispose()
            {
                foreach (var keyValuePair in _contentDrawObjectsCache)
                {
                    keyValuePair.Value.Dispose();
                }
            }

            /// <summary>
            /// Owns the copied content for one id and the draw objects built from it, keyed by page
            /// index and DPI.
            /// </summary>
            private class ContentDrawObjectHolder : IDisposable
            {
                private readonly MemoryStream _stream;

                private readonly Dictionary<string, ContentDrawObject> _objects =
                    new Dictionary<string, ContentDrawObject>();

                public ContentDrawObjectHolder(Stream stream)
                {
                    // Copying into a MemoryStream lets the source stream be disposed right away
                    // and lets the content be rewound for each build.
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    ms.Seek(0, SeekOrigin.Begin);

                    _stream = ms;
                }

                public void Dispose()
                {
                    _stream.Dispose();

                    // Non-reusable objects that Get has already handed out are no longer here, so
                    // the holder does not dispose them.
                    foreach (var keyValuePair in _objects)
                    {
                        keyValuePair.Value.Dispose();
                    }
                }

                public void Init(int pageIndex, float dpi, Func<Stream, bool, ContentDrawObject> createObjectFunc)
                {
                    var key = GetKey(pageIndex, dpi);
                    if (_objects.ContainsKey(key))
                        return;

                    // Rewinds first because an earlier build may have left the shared stream at
                    // its end.
                    _stream.Seek(0, SeekOrigin.Begin);
                    var obj = createObjectFunc(_stream, true); // Pre-processing is always true

                    _objects.Add(key, obj);
                }

                private string GetKey(int pageIndex, float dpi)
                {
                    // DPI is rounded to three decimals, so page 0 at 150 and at 150.0001 both give
                    // the key 0-150.000 and share one object; the number uses the current
                    // culture's format.
                    return $"{pageIndex}-{dpi:F3}";
                }

                public ContentDrawObject Get(int pageIndex, float dpi)
                {
                    var key = GetKey(pageIndex, dpi);
                    // Throws KeyNotFoundException if Init was not called for this page and DPI.
                    var obj = _objects[key];

                    if (!obj.Reusable)
                        _objects.Remove(key);

                    return obj;
                }
            }
        }
    }
}
