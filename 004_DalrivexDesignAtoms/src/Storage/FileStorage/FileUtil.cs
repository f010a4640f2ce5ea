using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    /// <summary>
    /// Finds the processes that hold a file open, by reading each process's open file
    /// descriptors under /proc. Where /proc is not available the list is empty.
    /// </summary>
    public static class FileUtil
    {
        public static List<Process> WhoIsLocking(string path)
        {
            var result = new List<Process>();
            var fullPath = Path.GetFullPath(path);
            if (!Directory.Exists("/proc"))
                return result;

            foreach (var process in Process.GetProcesses())
            {
                var fdDirectory = $"/proc/{process.Id}/fd";
                try
                {
                    foreach (var fd in Directory.EnumerateFileSystemEntries(fdDirectory))
                    {
                        if (ReadLink(fd) == fullPath)
                        {
                            result.Add(process);
                            break;
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (System.UnauthorizedAccessException)
                {
                }
            }

            return result;
        }

        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length <= 0 ? null : System.Text.Encoding.UTF8.GetString(buffer, 0, length);
        }

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int bufferSize);
    }
}
