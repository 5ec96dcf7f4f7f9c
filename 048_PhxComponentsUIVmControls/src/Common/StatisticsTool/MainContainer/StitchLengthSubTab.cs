namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Specify so called stitchlength subtabs for step mode.
    /// </summary>
    public enum StitchLengthSubTab
    {
        /// <summary>
        /// These are the statistics tool's stitch length subtabs.
        /// </summary>
        StitchLength,
        StitchLengthWithNeedleAction
    }
}
