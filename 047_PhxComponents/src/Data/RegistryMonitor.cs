using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace Phx.Components.Data
{
    /// <summary>
    /// Watches one registry key (and its subkeys) for changes made by any process and raises
    /// <see cref="RegChanged"/> on a background thread after each change. InterprocessData uses it
    /// to learn of settings that another running instance has written.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        private readonly RegistryKey registryKey;
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private Thread thread;

        public RegistryMonitor(RegistryKey registryKey)
        {
            this.registryKey = registryKey ?? throw new ArgumentNullException(nameof(registryKey));
        }

        /// <summary>
        /// Raised after a change of the watched key; the sender is this monitor.
        /// </summary>
        public event EventHandler RegChanged;

        /// <summary>
        /// What counts as a change; all kinds by default.
        /// </summary>
        public RegChangeNotifyFilter RegChangeNotifyFilter { get; set; } =
            RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Attribute | RegChangeNotifyFilter.Value | RegChangeNotifyFilter.Security;

        public bool IsMonitoring => this.thread != null;

        /// <summary>
        /// Starts watching; a second call while watching does nothing.
        /// </summary>
        public void Start()
        {
            lock (this.stopEvent)
            {
                if (this.thread != null)
                {
                    return;
                }

                this.stopEvent.Reset();
                this.thread = new Thread(this.WatchKey) { IsBackground = true, Name = "RegistryMonitor" };
                this.thread.Start();
            }
        }

        /// <summary>
        /// Stops watching and waits for the watching thread to end.
        /// </summary>
        public void Stop()
        {
            Thread running;
            lock (this.stopEvent)
            {
                running = this.thread;
                this.thread = null;
                this.stopEvent.Set();
            }

            running?.Join();
        }

        public void Dispose()
        {
            this.Stop();
        }

        private void WatchKey()
        {
            using var changed = new AutoResetEvent(false);
            var waitHandles = new WaitHandle[] { changed, this.stopEvent };
            while (true)
            {
                int result = RegNotifyChangeKeyValue(this.registryKey.Handle, true, this.RegChangeNotifyFilter,
                    changed.SafeWaitHandle, true);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                if (WaitHandle.WaitAny(waitHandles) != 0)
                {
                    return;
                }

                this.RegChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(Microsoft.Win32.SafeHandles.SafeRegistryHandle hKey, bool watchSubtree,
            RegChangeNotifyFilter notifyFilter, Microsoft.Win32.SafeHandles.SafeWaitHandle hEvent, bool asynchronous);
    }
}
