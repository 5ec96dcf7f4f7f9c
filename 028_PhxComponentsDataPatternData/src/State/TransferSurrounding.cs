namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Specifies the decision of the transfer surrounding.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport(true)]
    public enum TransferSurrounding
    {
        /// <summary>
        /// No transfer.
        /// </summary>
        Off,

        /// <summary>
        /// No transfer in able rack.
        /// </summary>
        ToFront,

        /// <summary>
        /// Transfer in able rack.
        /// </summary>
        ToRear,

        /// <summary>
        /// Transfer in both rack.
        /// </summary>
        SeparateLayers,

        /// <summary>
        /// Depends next row.
        /// </summary>
        DependsNextRow,
        NotAssigned = Off,
        TransferSurroundingOff = Off,
        TransferSurroundToFront = ToFront,
        TransferSurroundToRear = ToRear,
        TransferSurroundSeparateLayers = SeparateLayers,
    }
}
