/*
 * Thin wrappers over File and Directory calls. Each does nothing for a null or empty path, or when
 * the target is already in the wanted state, so callers need not check existence first.
 */
using System.IO;

namespace BackupAgent.Utils.IO
{
    public static class FileSystemHelper
    {
        public static void CheckAndDeleteFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void CreateDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
       

        /// <summary>
        /// With recursive false, Directory.Delete throws if the folder still has content.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }
    }
}
