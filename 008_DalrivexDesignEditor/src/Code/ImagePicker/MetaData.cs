/*
 * Holds dimensions, page information and flags for a gallery image, and persists them as JSON
 * through Newtonsoft's serializer, which writes every public field.
 */
using System.IO;
using Newtonsoft.Json;
using System.Drawing;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public class MetaData
    {
        public float Width;
        public float Height;
        public double DateCreated;
        public string SourceStorageId;
        /// <summary>
        /// Newtonsoft keeps this initializer value when the field is missing from the JSON being
        /// loaded.
        /// </summary>
        public bool EditingEnabled = true;
        public bool IsVector;
        public int PageCount;
        public Size[] PageSizes;
        public float ShapeWidth;
        public float ShapeHeight;

        public void SaveToFile(string filePath)
        {
            // Passing false for append overwrites any existing file.
            using (var sw = new StreamWriter(filePath, false))
            {
                new JsonSerializer().Serialize(sw, this);
            }
        }

        public static MetaData LoadFromFile(string filePath)
        {
            // The false argument turns off byte-order-mark encoding detection.
            using (var sw = new StreamReader(filePath, false))
            {
                return new JsonSerializer().Deserialize(sw, typeof(MetaData)) as MetaData;
            }
        }
    }
}
