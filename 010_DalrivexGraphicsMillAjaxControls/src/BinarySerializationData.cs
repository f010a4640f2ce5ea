/*
 * Packs a canvas into a serializable snapshot and restores it. The constructor captures the canvas
 * state through CanvasData and copies the bytes of its color profile files and of each image
 * object's private cache file into fields. Serialize writes that snapshot with BinaryFormatter.
 * Deserialize reads it back, applies the captured state to a target canvas, then writes the
 * profile bytes to temporary .icm files and hands each image object its cached bytes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Provides a mechanism for binary serialization of <see cref="Canvas"/> objects. 
    /// </summary>
    [Serializable]
    public class BinarySerializationData
    {
        /// <summary>
        /// Canvas state other than file contents; it is applied to the target before any file bytes
        /// are restored.
        /// </summary>
        internal readonly CanvasData Data;
        
        /// <summary>
        /// Each profile field holds the raw bytes of the matching profile file, or null when the
        /// canvas had no file name for that profile.
        /// </summary>
        public readonly byte[] GrayscaleColorProfileData;

        public readonly byte[] RgbColorProfileData;

        public readonly byte[] CmykColorProfileData;

        /// <summary>
        /// Indexed as [layer][object] in the order layers and objects had at capture; an entry is
        /// null unless the object was an ImageVObject with a non-empty cache file name.
        /// </summary>
        public readonly byte[][][] VObjectFiles;

        /// <summary>
        /// Serializes the specified canvas.
        /// </summary>
        /// <param name="stream">A stream to serialize the canvas data to.</param>
        /// <param name="canvas">A canvas for serialization.</param>
        public static void Serialize(Stream stream, Canvas canvas)
        {
            var binarySerializationData = new BinarySerializationData(canvas);
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(stream, binarySerializationData);
        }

        /// <summary>
        /// Deserializes the specified stream into the specified canvas.
        /// </summary>
        /// <param name="stream">A stream to deserialize the canvas data from.</param>
        /// <param name="canvas">A canvas to apply the deserialized data to.</param>
        public static void Deserialize(Stream stream, Canvas canvas)
        {
            var binaryFormatter = new BinaryFormatter();

            var serializationData = (BinarySerializationData)binaryFormatter.Deserialize(stream);
            // ApplyState must run first. The loop below walks canvas.Layers as rebuilt here and
            // uses the same positions to index VObjectFiles, so layer and object counts must match
            // those captured.
            serializationData.Data.ApplyState(canvas);

            if (serializationData.GrayscaleColorProfileData != null)
                canvas.GrayscaleColorProfileFileName = Common.DeserializeIntoTempFile(serializationData.GrayscaleColorProfileData, ".icm");

            if (serializationData.RgbColorProfileData != null)
                canvas.RgbColorProfileFileName = Common.DeserializeIntoTempFile(serializationData.RgbColorProfileData, ".icm");

            if (serializationData.CmykColorProfileData != null)
                canvas.CmykColorProfileFileName = Common.DeserializeIntoTempFile(serializationData.CmykColorProfileData, ".icm");
            
            for (int layerIndex = 0; layerIndex < canvas.Layers.Count; layerIndex++)
            {
                for (int vObjectIndex = 0; vObjectIndex < canvas.Layers[layerIndex].VObjects.Count; vObjectIndex++)
                {
                    VObject vObject = canvas.Layers[layerIndex].VObjects[vObjectIndex];

                    // Both checks are needed: objects that are not images, and images that had no
                    // cache file, get no bytes.
                    if (serializationData.VObjectFiles[layerIndex][vObjectIndex] != null && vObject is ImageVObject)
                        ((ImageVObject)vObject).DeserializeFiles(serializationData.VObjectFiles[layerIndex][vObjectIndex]);
                }
            }
        }

        public BinarySerializationData(Canvas canvas)
        {
            Data = new CanvasData(canvas);
            
            if (canvas.GrayscaleColorProfileFileName != null)
                GrayscaleColorProfileData = File.ReadAllBytes(canvas.GrayscaleColorProfileFileName);

            if (canvas.RgbColorProfileFileName != null)
                RgbColorProfileData = File.ReadAllBytes(canvas.RgbColorProfileFileName);

            if (canvas.CmykColorProfileFileName != null)
                CmykColorProfileData = File.ReadAllBytes(canvas.CmykColorProfileFileName);


            // One inner array per layer, sized to that layer's object count, so two layers holding
            // 3 and 1 objects give inner arrays of length 3 and 1.
            VObjectFiles = new byte[canvas.Layers.Count][][];
            for (int layerIndex = 0; layerIndex < canvas.Layers.Count; layerIndex++)
            {
                VObjectFiles[layerIndex] = new byte[canvas.Layers[layerIndex].VObjects.Count][];
                for (int vObjectIndex = 0; vObjectIndex < canvas.Layers[layerIndex].VObjects.Count; vObjectIndex++)
                {
                    var imageVObject = canvas.Layers[layerIndex].VObjects[vObjectIndex] as ImageVObject;
                    // Objects without a cache file name leave their slot null, and Deserialize
                    // skips that slot.
                    if (imageVObject != null && !string.IsNullOrEmpty(imageVObject.PrivateCacheFileName))
                    {
                        VObjectFiles[layerIndex][vObjectIndex] = File.ReadAllBytes(imageVObject.PrivateCacheFullFileName);
                    }
                }
            }
        }
    }
}
