using System.Collections.Generic;

namespace Dalrivex.ImageUploader
{
    static partial class LocalizationHelper
    {
        /// <summary>
        /// Static, so one lookup is shared by every control instance in the application.
        /// </summary>
        static Dictionary<string, string> _resources;
    }
}
