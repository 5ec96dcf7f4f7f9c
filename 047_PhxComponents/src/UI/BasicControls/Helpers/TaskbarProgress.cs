namespace Phx.Components.UI.BasicControls.Helpers
{
    using System.Threading.Tasks;

    using Microsoft.WindowsAPICodePack.Taskbar;

    /// <summary>
    /// Manages the taskbar progress
    /// </summary>
    public static class TaskbarProgress
    {
        /// <summary>
        /// Sets the state to Indeterminate
        /// </summary>
        public static void SetTaskbarProgressIndeterminate()
        {
            // Runs on a pool thread and is not awaited, so it can complete after a following
            // StopTaskbarProgress call and leave the busy state showing.
            Task.Factory.StartNew(() =>
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Indeterminate));
        }

        /// <summary>
        /// Removes the progress from the taskbar
        /// </summary>
        public static void StopTaskbarProgress()
        {
            // Runs synchronously on the caller's thread, unlike the indeterminate call above.
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
        }
    }
}
