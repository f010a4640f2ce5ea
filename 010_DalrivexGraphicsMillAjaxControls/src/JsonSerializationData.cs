/*
 * Saves a canvas's state as a JSON string and restores it. Serializing builds a snapshot of the
 * canvas data, each color profile file as Base64 text, and each vector object's serialized files,
 * indexed by layer and object. Deserializing parses the snapshot with the same type resolver and
 * length limit. It then applies the snapshot to a canvas, writing the profiles to temporary .icm
 * files and giving each object its saved file string by position.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Web.Script.Serialization;

using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Resources;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    class JsonSerializationData
    {
        public readonly CanvasData Data;

        public readonly String GrayscaleColorProfileData;
        public readonly String RgbColorProfileData;
        public readonly String CmykColorProfileData;

        /// <summary>
        /// The outer index is the layer and the inner index is the object within that layer, so the
        /// layout matches the canvas at save time.
        /// </summary>
        public readonly String[][] VObjectFiles;

        /// <summary>
        /// Returns null when the name is empty or the resolved file does not exist. A relative name
        /// is resolved under the file cache's private path, while a rooted path is used as given.
        /// </summary>
        private string GetColorProfileData(string colorProfileFileName)
        {
            string result = null;

            var fileCache = FileCache.GetInstance();

            if (!string.IsNullOrEmpty(colorProfileFileName))
            {
                string fileName = Path.IsPathRooted(colorProfileFileName) ? colorProfileFileName : fileCache.GetAbsolutePrivateCachePath(colorProfileFileName);

                if (File.Exists(fileName))
                {
                    result = Convert.ToBase64String(File.ReadAllBytes(fileName));
                }
            }

            return result;
        }

        /// <summary>
        /// Gives the serializer an empty instance to fill from JSON.
        /// </summary>
        public JsonSerializationData()
        {
        }

        public JsonSerializationData(ICanvas canvas)
        {
            // Any ICanvas other than Canvas or CanvasSlim is rejected, so only these two can be
            // saved.
            if (canvas is Canvas)
                Data = new CanvasData((Canvas)canvas);
            else if (canvas is CanvasSlim)
                Data = new CanvasData((CanvasSlim)canvas);
            else
                throw new ArgumentException("canvas");

            if (canvas.GrayscaleColorProfileFileName != null)
                GrayscaleColorProfileData = GetColorProfileData(canvas.GrayscaleColorProfileFileName);

            if (canvas.RgbColorProfileFileName != null)
                RgbColorProfileData = GetColorProfileData(canvas.RgbColorProfileFileName);

            if (canvas.CmykColorProfileFileName != null)
                CmykColorProfileData = GetColorProfileData(canvas.CmykColorProfileFileName);

            VObjectFiles = new String[canvas.Layers.Count][];

            for (int i = 0; i < canvas.Layers.Count; i++)
            {
                VObjectFiles[i] = new String[canvas.Layers[i].VObjects.Count];

                for (int j = 0; j < canvas.Layers[i].VObjects.Count; j++)
                {
                    VObject vObject = canvas.Layers[i].VObjects[j];
                    // A null result is stored as an empty string, so every slot in the array holds
                    // a value.
                    VObjectFiles[i][j] = vObject.SerializeFiles() ?? String.Empty;
                }
            }
        }

        internal void ApplyState(ICanvas canvas)
        {
            // When the JSON has no Data, only the profiles and object files are applied.
            if (Data != null)
            {
                if (canvas is Canvas)
                    Data.ApplyState((Canvas)canvas);
                else if (canvas is CanvasSlim)
                    Data.ApplyState((CanvasSlim)canvas);
                else
                    throw new ArgumentException("canvas");
            }
        
            canvas.GrayscaleColorProfileFileName = Common.DeserializeIntoTempFile(GrayscaleColorProfileData, ".icm");
            canvas.RgbColorProfileFileName = Common.DeserializeIntoTempFile(RgbColorProfileData, ".icm");
            canvas.CmykColorProfileFileName = Common.DeserializeIntoTempFile(CmykColorProfileData, ".icm");

            // The loops follow the target canvas's counts, so VObjectFiles needs at least as many
            // entries per layer, or indexing throws.
            for (int i = 0; i < canvas.Layers.Count; i++)
            {

                for (int j = 0; j < canvas.Layers[i].VObjects.Count; j++)
                {
                    canvas.Layers[i].VObjects[j].DeserializeFiles(VObjectFiles[i][j]);
                }
            }
        }

        public static String Serialize(ICanvas canvas)
        {
            // The limit comes from the canvas, so saving and loading share one maximum length.
            var serializer = new JavaScriptSerializer(new TypeResolver())
            {
                MaxJsonLength = canvas.MaxJsonLength
            };
            return serializer.Serialize(new JsonSerializationData(canvas));
        }

        public static void Deserialize(string data, ICanvas canvas)
        {
            JsonSerializationData serializationData = null;
            // Only parsing is wrapped, so errors from ApplyState reach the caller unwrapped.
            try
            {
                var serializer = new JavaScriptSerializer(new TypeResolver())
                {
                    MaxJsonLength = canvas.MaxJsonLength
                };
                serializationData = serializer.Deserialize<JsonSerializationData>(data);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Exceptions.UnableDeserializeCanvas, ex);
            }

            // A JSON literal null gives a null result and leaves the canvas unchanged.
            if (serializationData != null)
                serializationData.ApplyState(canvas);
        }
    }
}
