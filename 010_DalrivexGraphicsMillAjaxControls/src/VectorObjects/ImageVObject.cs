using System;
using System.IO;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Image kept in the private file cache, stretched over the object's rectangle. The drawing
    /// members live in ImageVObject.Drawing.cs.
    /// </summary>
    public partial class ImageVObject : ClipVObject
    {
        public ImageVObject()
        {
            FillColor = System.Drawing.Color.Transparent;
            BorderWidth = 0;
        }

        /// <summary>
        /// Name of the source image in the private file cache.
        /// </summary>
        public string PrivateCacheFileName { get; set; }

        public string PrivateCacheFullFileName
        {
            get
            {
                return string.IsNullOrEmpty(PrivateCacheFileName) ? null : FileCache.GetInstance().GetAbsolutePrivateCachePath(PrivateCacheFileName);
            }
        }

        public override VObjectData GetVObjectData()
        {
            return new ImageVObjectData(this);
        }

        /// <summary>
        /// The source image as base64, or null when there is none.
        /// </summary>
        public override string SerializeFiles()
        {
            string fileName = PrivateCacheFullFileName;
            if (fileName == null || !File.Exists(fileName))
                return null;

            return global::System.Convert.ToBase64String(File.ReadAllBytes(fileName));
        }

        public override void DeserializeFiles(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;

            DeserializeFiles(global::System.Convert.FromBase64String(data));
        }

        /// <summary>
        /// Stores the image bytes as a new file of the private cache and makes it the source.
        /// </summary>
        public void DeserializeFiles(byte[] data)
        {
            IFileCache fileCache = FileCache.GetInstance();
            string fileName = fileCache.GetPrivateTempFileName(Path.GetExtension(PrivateCacheFileName ?? string.Empty));
            File.WriteAllBytes(fileCache.GetAbsolutePrivateCachePath(fileName), data);
            PrivateCacheFileName = fileName;
        }
    }

    public class ImageVObjectData : ClipVObjectData
    {
        /// <summary>
        /// The private cache file name of the source image.
        /// </summary>
        public string PvtFN { get; set; }

        public ImageVObjectData()
        {
        }

        public ImageVObjectData(ImageVObject obj)
            : base(obj)
        {
            PvtFN = obj.PrivateCacheFileName;
        }

        public override void ApplyState(VObject obj)
        {
            base.ApplyState(obj);
            ((ImageVObject)obj).PrivateCacheFileName = PvtFN;
        }
    }
}
