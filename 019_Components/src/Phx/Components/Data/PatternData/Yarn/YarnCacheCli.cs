using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native;
namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Cache stub: holds no native resource yet, so disposal only tracks whether Dispose was
    /// called.
    /// </summary>
    public class YarnCacheCli : IYarnNativeCache, IDisposable
    {
        private bool isDisposed;

        public YarnCacheCli()
        {
            this.isDisposed = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the finalizer path an undisposed instance logs an error and then runs Dispose, which
        /// suppresses further finalization.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The explicit Dispose path does nothing here and never sets isDisposed.
            if (!disposing)
            {
                if (!isDisposed)
                {
                    Trace.TraceError("!!!! YarnCacheCli::Finalizer() without previous Dispose() !!!!!");
                    Dispose();
                }
            }
        }

        ~YarnCacheCli()
        {
            Dispose(false);
        }

        /// <summary>
        /// The native yarn cache that the fabric view renders from is not here (see the native
        /// renderer stand-in), so there is no cached yarn to add or update.
        /// </summary>
        public void AddOrUpdateElement(IYarnBaseElementData element)
        {
        }

        /// <summary>
        /// Reads the picked image's pixel size (the caller checks it against the largest yarn
        /// texture and stores the file's bytes); a file that does not decode as an image gives an
        /// unsuccessful result.
        /// </summary>
        public IFileImportResult LoadImageFromFile(string filePath)
        {
            var result = new FileImportResult { FilePath = filePath };
            try
            {
                var frame = BitmapDecoder.Create(new Uri(Path.GetFullPath(filePath)), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                result.Width = (uint)frame.PixelWidth;
                result.Height = (uint)frame.PixelHeight;
                result.Success = true;
            }
            catch (Exception exception) when (exception is NotSupportedException || exception is IOException || exception is FileFormatException)
            {
                Trace.TraceError("YarnCacheCli::LoadImageFromFile({0}): {1}", filePath, exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Not implemented; any call throws.
        /// </summary>
        public void RemoveElement(IYarnBaseElementData newIYarnBaseElementData)
        {
            throw new NotImplementedException();
        }
    }
}
