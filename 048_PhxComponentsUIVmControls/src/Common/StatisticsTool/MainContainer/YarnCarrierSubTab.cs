namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Specifies all available <see cref="YarnCarrierSubTab"/>.
    /// </summary>
    public enum YarnCarrierSubTab
    {
        /// <summary>
        /// YDI subtab.
        /// </summary>
        YDI,

        /// <summary>
        /// YCI subtab.
        /// </summary>
        YCI,

        /// <summary>
        /// YPI subtab.
        /// </summary>
        YPI,

        /// <summary>
        /// Ycs
        /// </summary>
        YCs
    }
}
