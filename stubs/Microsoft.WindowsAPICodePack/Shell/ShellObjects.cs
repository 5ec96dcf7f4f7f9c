// Stand-in for Microsoft.WindowsAPICodePack.Shell: shell folders named by their file system path
// (for the places list of the file dialogs) and icon references.
using System;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum FileDialogAddPlaceLocation
    {
        Bottom = 0,
        Top = 1,
    }

    public abstract class ShellObject : IDisposable
    {
        protected ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; }

        /// <summary>
        /// The last path segment, taken from the path string; the library gives the shell's display
        /// name instead, so a drive root such as C:\ gives an empty name here.
        /// </summary>
        public string Name => Path.GetFileName(ParsingName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

        /// <summary>The shell object of a file or folder path.</summary>
        public static ShellObject FromParsingName(string parsingName) =>
            Directory.Exists(parsingName) ? ShellFileSystemFolder.FromFolderPath(parsingName) : new ShellFile(Path.GetFullPath(parsingName));

        /// <summary>
        /// Releases nothing here; the library frees its native shell item.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class ShellContainer : ShellObject
    {
        protected ShellContainer(string parsingName) : base(parsingName)
        {
        }
    }

    public abstract class ShellFolder : ShellContainer
    {
        protected ShellFolder(string parsingName) : base(parsingName)
        {
        }
    }

    public class ShellFileSystemFolder : ShellFolder
    {
        private ShellFileSystemFolder(string path) : base(path)
        {
        }

        public string Path => ParsingName;

        public static ShellFileSystemFolder FromFolderPath(string path)
        {
            var fullPath = System.IO.Path.GetFullPath(path);
            if (!Directory.Exists(fullPath)) throw new DirectoryNotFoundException(fullPath);
            return new ShellFileSystemFolder(fullPath);
        }
    }

    public class ShellFile : ShellObject
    {
        internal ShellFile(string path) : base(path)
        {
        }

        public string Path => ParsingName;
    }

    /// <summary>An icon in a module (exe or dll) by its resource index.</summary>
    public struct IconReference
    {
        public IconReference(string moduleName, int resourceId)
        {
            ModuleName = moduleName;
            ResourceId = resourceId;
        }

        public string ModuleName { get; set; }

        public int ResourceId { get; set; }
    }
}
