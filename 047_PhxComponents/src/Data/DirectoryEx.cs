using System.Collections.Concurrent;
using System.IO;

namespace Phx.Components.Data
{
    /// <summary>
    /// Working directories of the opened projects and their parts. A locked directory holds a file
    /// named "lock" that stays open while the directory is in use, so that another program instance
    /// can neither delete the file nor the directory; the zip writers leave that file out.
    /// </summary>
    public static class DirectoryEx
    {
        private const string LockFileName = "lock";

        private static readonly ConcurrentDictionary<string, FileStream> locks = new();

        /// <summary>
        /// Creates the directory (if missing) and opens its lock file; a directory that this process
        /// has already locked keeps its lock.
        /// </summary>
        public static void CreateLockedDirectory(string path)
        {
            Directory.CreateDirectory(path);
            var key = Path.GetFullPath(path);
            if (!locks.ContainsKey(key))
            {
                locks[key] = new FileStream(Path.Combine(path, LockFileName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read, 1, FileOptions.DeleteOnClose);
            }
        }

        /// <summary>
        /// Closes the lock file of the directory and deletes the directory with all its content.
        /// </summary>
        public static void DeleteLockedDirectory(string path)
        {
            if (locks.TryRemove(Path.GetFullPath(path), out var lockFile))
            {
                lockFile.Dispose();
            }

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
