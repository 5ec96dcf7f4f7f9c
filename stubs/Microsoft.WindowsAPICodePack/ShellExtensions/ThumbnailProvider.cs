// Stand-in for Microsoft.WindowsAPICodePack.ShellExtensions: the base of an Explorer thumbnail
// provider and its registration attribute. No shell hosts it here; GetThumbnail asks the provider
// for the bitmap of a file the way Explorer would.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.ShellExtensions
{
    public interface IThumbnailFromFile
    {
        Bitmap ConstructBitmap(FileInfo info, int sideSize);
    }

    public abstract class ThumbnailProvider : IDisposable
    {
        public Bitmap GetThumbnail(string path, int sideSize)
        {
            if (this is IThumbnailFromFile fromFile) return fromFile.ConstructBitmap(new FileInfo(path), sideSize);
            throw new InvalidOperationException($"{GetType().Name} makes no thumbnail from a file.");
        }

        public void Dispose()
        {
        }
    }

    public enum ThumbnailAdornment
    {
        Default = -1,
        None = 0,
        DropShadow = 1,
        PhotoBorder = 2,
        VideoSprockets = 3,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ThumbnailProviderAttribute : Attribute
    {
        public ThumbnailProviderAttribute(string name, string extensions)
        {
            Name = name;
            Extensions = extensions;
        }

        public string Name { get; }

        public string Extensions { get; }

        public ThumbnailAdornment ThumbnailAdornment { get; set; } = ThumbnailAdornment.Default;

        public bool DisableProcessIsolation { get; set; }
    }
}
