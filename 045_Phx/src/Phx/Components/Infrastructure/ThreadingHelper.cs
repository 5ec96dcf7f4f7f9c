namespace Phx.Components.Infrastructure;

using System;
using System.Windows;
using System.Windows.Threading;

/// <summary>
/// Threading Helper Methods
/// </summary>
public static class ThreadingHelper
{
    /// <summary>
    /// Invokes the specific action to UI thread.
    /// </summary>
    /// <param name="action">The action.</param>
    [ThreadSafe]
    public static void InvokeToUiThread(this System.Action action) => SyncToUiThread(action);

    /// <summary>
    /// Invokes the specific action to UI thread.
    /// </summary>
    /// <param name="func">The action.</param>
    /// <typeparam name="T">Any type.</typeparam>
    [ThreadSafe]
    public static void InvokeToUiThread<T>(this Func<T> func) => SyncToUiThread(func);

    /// <summary>
    /// Invokes the specific action to UI thread.
    /// </summary>
    [ThreadSafe]
    public static void SyncToUiThread<T>(Func<T> func)
    {
        // With no dispatcher set, or when already on the UI thread, the call runs at once on the
        // current thread.
        if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
        {
            _ = func();
        }
        else
        {
            // From another thread the call is queued and this method returns without waiting; the
            // result of func is dropped.
            _ = ApplicationSettings.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => func()));
        }
    }

    /// <summary>
    /// Invokes the specific action to UI thread.
    /// </summary>
    [ThreadSafe]
    public static void SyncToUiThread(Action action)
    {
        if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            _ = ApplicationSettings.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }

    /// <summary>
    /// Invokes the specific action to UI thread synchronously and waits until the method has returned.
    /// </summary>
    public static void SyncToUiThreadAndWait(Action action)
    {
        if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            // Invoke blocks until the action has run on the UI thread, so calling it while the UI
            // thread waits on this thread would deadlock.
            ApplicationSettings.UIDispatcher.Invoke(action);
        }
    }
}
