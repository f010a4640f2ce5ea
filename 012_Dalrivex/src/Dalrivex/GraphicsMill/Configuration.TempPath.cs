using System;
using System.IO;

namespace Dalrivex.GraphicsMill
{
    public sealed partial class Configuration
    {
        /// <summary>Gets or sets the folder the library writes its temporary files to; by default the system's temporary folder.</summary>
        public static string TempPath
        {
            get { return string.IsNullOrEmpty(_tempPath) ? Path.GetTempPath() : _tempPath; }
            set { _tempPath = value; }
        }

        /// <summary>Hands the temporary folder to the engine before a decoder is created.</summary>
        internal static void SetIfwTempPath()
        {
            ImagingHelper.SetTempPath(TempPath);
        }
    }
}
