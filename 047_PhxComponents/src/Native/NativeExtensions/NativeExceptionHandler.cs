using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Stands in for the native runtime's exception handler, which is in no file: the main
    /// application registers it at start (beside its dispatcher handler) for the exceptions raised
    /// outside the UI dispatcher, which it writes to the trace.
    /// </summary>
    internal class NativeExceptionHandler : INativeExceptionHandler
    {
        private bool isRegistered;

        /// <summary>
        /// Registers once; later calls do nothing.
        /// </summary>
        public void Register()
        {
            if (isRegistered)
            {
                return;
            }

            isRegistered = true;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Trace.TraceError("Unhandled exception (terminating: {0}): {1}", e.IsTerminating, e.ExceptionObject);
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Trace.TraceError("Unobserved task exception: {0}", e.Exception);
        }
    }
}
