namespace Phx.Components.UI
{
    #region Asynchronous Result
    /// <summary>
    /// Stage of processing an Asynchronous action
    /// </summary>
    public enum AsynchronousResult
    {
        /// <summary>
        /// Asynchronous is finished with success
        /// </summary>
        Success = 0,
        /// <summary>
        /// Asynchronous is paused, because an asynchronous UI-Dialog is opened
        /// the asynchronous process will be processed after the dialog is closed
        /// it will be paused in the HandleAsynchronousContextMessage
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// Asynchronous process has been failed
        /// </summary>
        Failed = 2
    }
    #endregion
}
