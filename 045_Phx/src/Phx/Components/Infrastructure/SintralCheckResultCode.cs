namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// AppError is 0, the default of int, so an unset result reads as AppError rather than Closed.
    /// </summary>
    public enum SintralCheckResultCode : int
    {
        /// <summary>
        /// Application error occurred while sintral check.
        /// </summary>
        AppError  =  0,

        /// <summary>
        /// Application was closed.
        /// </summary>
        Closed    =  1,
    }
}
