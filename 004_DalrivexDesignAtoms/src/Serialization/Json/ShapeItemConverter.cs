/*
 * Serializes ShapeItem objects and moves large source paths out of the JSON into file storage.
 * When the path's SVG text exceeds a byte limit or the item already has a SourcePathId, WriteJson
 * stores that text in runtime storage under an MD5-based file name. It then writes the JSON with a
 * rectangle path built from SourceRectangle and copies the file to serialization storage;
 * otherwise it defers to ItemConverter. ReadJson lets ItemConverter build the item, then, when a
 * SourcePathId is present, brings the file into runtime storage if needed and reloads SourcePath
 * from it. Without runtime storage, both directions keep the base behavior.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Autofac;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ShapeItemConverter : ItemConverter
    {
        private const string _typePropertyName = "$type";
        private const string _sourcePathPropertyName = "sourcePath";
        /// <summary>
        /// Limit in UTF-8 bytes of the SVG path text; a longer path goes to storage when runtime
        /// storage is available.
        /// </summary>
        private const int _maxPathLength = 15360;
        private const string _sourcePathFileExtension = "txt";
        /// <summary>
        /// Runtime storage holds path files while the program runs; serialization storage receives
        /// copies on write and supplies them on read. Both are optional.
        /// </summary>
        private readonly ISerializableStorage _runTimeStorage;        
        private readonly ISerializableStorage _serializationStorage;

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();    
        
        public ShapeItemConverter(ILifetimeScope scope, ISerializableStorage runTimeStorage = null, ISerializableStorage serializationStorage = null) : base(scope)
        {
            _serializationStorage = serializationStorage;
            _runTimeStorage = runTimeStorage;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            const string methodDebugPrefix = "ShapeItemConverter.WriteJson";
            
            _logger.TraceExt(methodDebugPrefix + " start", null, nameof(WriteJson));

            try
            {
                var shapeItem = (ShapeItem)value;

                // The limit applies to the UTF-8 byte count, not to characters: an SVG string of
                // 20,000 bytes exceeds 15360 and is stored, while one of 10,000 bytes is stored
                // only when SourcePathId is set.
                var pathBytes = System.Text.Encoding.UTF8.GetBytes(shapeItem.SourcePath.ToSvgString());

                _logger.TraceExt(string.Format("{0} pathLength {1}, runtime storage is {2}", methodDebugPrefix,pathBytes.Length, _runTimeStorage), null, nameof(WriteJson));

                if (pathBytes.Length > _maxPathLength || !string.IsNullOrEmpty(shapeItem.SourcePathId))
                {
                    // With no runtime storage the path stays inline, even past the limit, through
                    // base.WriteJson below.
                    if (_runTimeStorage != null)
                    {
                        _logger.TraceExt(methodDebugPrefix + " saving path to runtime storage", null, nameof(WriteJson));

                        string sourcePathFileName;
                        using (var stream = new MemoryStream(pathBytes))
                        {
                            // The name is the MD5 hash of the SVG bytes plus ".txt", so identical
                            // paths share one file.
                            sourcePathFileName = Md5Utils.CalculateMD5(stream) + "." + _sourcePathFileExtension;
                            _runTimeStorage.AddFileWithId(sourcePathFileName, stream);
                        }

                        // Writing changes the item: SourcePathId is set on the object being
                        // serialized, so later writes with runtime storage take this branch again.
                        shapeItem.SourcePathId = sourcePathFileName;

                        //temporary remove this converter
                        serializer.Converters.Remove(this);
                        try
                        {
                            var jItem = JObject.FromObject(shapeItem, serializer);

                            // The JSON keeps only a rectangle path built from SourceRectangle;
                            // ReadJson replaces it from the stored file through SourcePathId.
                            jItem[_sourcePathPropertyName] = Path.CreateRectanglePath(shapeItem.SourceRectangle).ToSvgString(); 
                            // This branch skips base.WriteJson, so the type name is added here.
                            jItem[_typePropertyName] = shapeItem.GetType().Name;
                            jItem.WriteTo(writer);
                        }
                        finally
                        {
                            serializer.Converters.Add(this);
                        }

                        // The copy happens once per file name; a file that already exists in
                        // serialization storage is left as it is.
                        if (_serializationStorage != null && !_serializationStorage.FileExists(sourcePathFileName))
                        {
                            using (var readStream = _runTimeStorage.GetReadStream(sourcePathFileName))
                            {
                                _serializationStorage.AddFileWithId(sourcePathFileName, readStream);
                            }
                        }
                        // Returning here keeps base.WriteJson from writing the item a second time.
                        return;
                    }
                }

                base.WriteJson(writer, value, serializer);
            }
            finally
            {
                _logger.TraceExt(methodDebugPrefix + " end", null, nameof(WriteJson));
            }
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            const string methodDebugPrefix = "ShapeItemConverter.ReadJson";
            _logger.TraceExt(methodDebugPrefix + " start", null, nameof(ReadJson));
            var item = base.ReadJson(reader, objectType, existingValue, serializer);

            var shapeItem = item as ShapeItem;
            // A SourcePathId with no runtime storage leaves SourcePath as it was read from the
            // JSON.
            if (shapeItem != null && shapeItem.SourcePathId != null && _runTimeStorage != null)
            {
                _logger.TraceExt(methodDebugPrefix + " processing SourcePathId", null, nameof(ReadJson));
                var sourcePathFileName = shapeItem.SourcePathId;

                // Copies the file into runtime storage when only serialization storage has it, so
                // the read below finds it.
                if (_serializationStorage != null && _serializationStorage.FileExists(sourcePathFileName) && !_runTimeStorage.FileExists(sourcePathFileName))
                {
                    using (var readStream = _serializationStorage.GetReadStream(sourcePathFileName))
                    {
                        _runTimeStorage.AddFileWithId(sourcePathFileName, readStream);
                    }
                    _logger.TraceExt(methodDebugPrefix + " saved path file to runtime storage", null, nameof(ReadJson));
                }

                if(_runTimeStorage.FileExists(sourcePathFileName)) { 
                    _logger.TraceExt(methodDebugPrefix + " reading SourcePath from runtime storage", null, nameof(ReadJson));
                    using (var stream = _runTimeStorage.GetReadStream(sourcePathFileName))
                    using (var streamReader = new StreamReader(stream))
                    {
                        var svgString = streamReader.ReadToEnd();
                        shapeItem.SourcePath = Path.FromSvgString(svgString);
                    }
                }
                else
                {
                    // A file missing from both storages fails the whole read rather than keeping
                    // the rectangle path.
                    throw new FileStorageFileNotFound($"Path with id {sourcePathFileName} not found in storage {_runTimeStorage.GetType()}!");
                }
            }

            _logger.TraceExt(methodDebugPrefix + " end", null, nameof(ReadJson));

            return item;
        }

        /// <summary>
        /// Matches ShapeItem exactly; derived types are not handled here.
        /// </summary>
        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(ShapeItem);
        }
    }
}
