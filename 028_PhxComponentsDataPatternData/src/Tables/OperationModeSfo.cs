namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Specifies operation mode for sfo.
    /// </summary>
    public enum OperationModeSfo
    {
        /// <summary>
        /// Descent voltage of SFO.
        /// </summary>
        DescentVoltage = 1,

        /// <summary>
        /// Working voltage of SFO.
        /// </summary>
        WorkingVoltage = 2,

        /// <summary>
        /// Commuting.
        /// </summary>
        Commute = 3,
    }
}
