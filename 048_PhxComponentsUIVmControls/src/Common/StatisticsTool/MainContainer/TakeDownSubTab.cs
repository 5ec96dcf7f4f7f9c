namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Is used to specify which takedown subtab should be selected
    /// </summary>
    public enum TakeDownSubTab
    {
        /// <summary>
        /// Main
        /// </summary>
        Main,

        /// <summary>
        /// Auxiliary
        /// </summary>
        Auxiliary
    }
}
