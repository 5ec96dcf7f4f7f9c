namespace Phx.SintralCheck.Protocol
{
    /// <summary>
    /// The pipe communication commands.
    /// </summary>
    public enum PipeCommunicationCommand
    {
        /// <summary>
        /// Command for starting process.
        /// </summary>
        StartApplication,

        /// <summary>
        /// Command for closing process.
        /// </summary>
        CloseApplication,

        /// <summary>
        /// Command that the checking machine has started.
        /// </summary>
        StartTP,

        /// <summary>
        /// Command that a sintral line has been selected.
        /// </summary>
        SelectSintralLine,

        /// <summary>
        /// Command that a jacquard line has been selected.
        /// </summary>
        SelectJacquardLine,

        /// <summary>
        /// Command that an error has been occurred in a sintral line.
        /// </summary>
        ErrorInSintralLine,

        /// <summary>
        /// Command that an error has been occurred in a jacquard line.
        /// </summary>
        ErrorInJacquardLine,

        /// <summary>
        /// Command tells about the knitting time.
        /// </summary>
        KnittingTime,

        /// <summary>
        /// Command that the checking machine has finished.
        /// </summary>
        EndTP,
    }
}
