namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Specify so called Racking subtabs of racking.
    /// </summary>
    public enum RackingSubTab
    {
        /// <summary>
        /// These are the statistics tool's racking subtabs.
        /// </summary>
        RackingCorrection,
        Racking
    }
}
