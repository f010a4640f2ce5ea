/*
 * Holds a file's name, path, size and creation time as plain settable properties, built either
 * from explicit values or from a FileInfo.
 */
using System;
using System.IO;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class CcFileInfo
    {
        public CcFileInfo(string fullName, string name, long length, DateTime creationTime)
        {
            FullName = fullName;
            Name = name;
            Length = length;
            CreationTime = creationTime;
        }

        public CcFileInfo(FileInfo info)
        {
            Name =  info.Name;
            FullName = info.FullName;

            // FileInfo.Length throws for a missing file, so for one that does not exist Length
            // stays 0 and CreationTime stays default(DateTime).
            if (!File.Exists(info.FullName))
            {
                return;
            }

            Length = info.Length;
            CreationTime = info.CreationTime;
        }

        public string FullName { get; set; }

        public string Name { get; set; }

        public long Length { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
