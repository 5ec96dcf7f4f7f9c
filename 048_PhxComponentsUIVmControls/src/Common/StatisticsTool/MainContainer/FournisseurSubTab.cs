namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
    /// <summary>
    /// Is used to determine which <see cref="FournisseurSubTab" /> should be selected if <see cref="StatisticsToolTab" />
    ///  Fournisseur is selected
    /// </summary>
    public enum FournisseurSubTab
    {
        /// <summary>
        /// This is the only Fournisseur subtab in the statistics tool, unlike the setup editor's
        /// three.
        /// </summary>
        Sfo
    }
}
