namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Specifies all available <see cref="PresserFootSubTabs"/>.
    /// </summary>
    public enum PresserFootSubTabs
    {
        /// <summary>
        /// PresserFootCorrection.
        /// </summary>
        PresserFootCorrections,

        /// <summary>
        /// WData
        /// </summary>
        PresserFootWData,

        /// <summary>
        /// EData
        /// </summary>
        PresserFootEData
    }
}
