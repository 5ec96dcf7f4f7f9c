namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Specify so called NeedleData subtabs.
    /// </summary>
    public enum NeedleDataSubTab
    {
        /// <summary>
        /// Stitches
        /// </summary>
        Stitches,

        /// <summary>
        /// Colors
        /// </summary>
        Colors
    }
}
