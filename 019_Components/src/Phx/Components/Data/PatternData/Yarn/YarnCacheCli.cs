using System;
using System.Diagnostics;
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
        /// Not implemented; any call throws.
        /// </summary>
        public void RemoveElement(IYarnBaseElementData newIYarnBaseElementData)
        {
            throw new NotImplementedException();
        }
    }
}
