using System.IO;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// File access for files that several program instances use at the same time (the repository
    /// index and change files, images written by helper programs).
    /// </summary>
    public static class SafeIO
    {
        public static class File
        {
            /// <summary>
            /// Reads the whole file while other processes may still read, write or delete it, and
            /// returns its content as a stream positioned at the start; the file is closed again
            /// before this returns.
            /// </summary>
            public static Stream ReadFile(string path)
            {
                var content = new MemoryStream();
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    fileStream.CopyTo(content);
                }

                content.Position = 0;
                return content;
            }

            /// <summary>
            /// Deletes the file; a file that does not exist is no error.
            /// </summary>
            public static void Delete(string path)
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
            }

            /// <summary>
            /// Moves the file to the new name, which must not exist yet.
            /// </summary>
            public static void Move(string sourceFileName, string destFileName)
            {
                System.IO.File.Move(sourceFileName, destFileName);
            }
        }
    }
}
