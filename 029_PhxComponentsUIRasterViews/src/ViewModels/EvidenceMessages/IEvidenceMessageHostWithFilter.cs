namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages
{
    /// <summary>
    /// evidence message host with a filter that can be deactivated
    /// </summary>
    public interface IEvidenceMessageHostWithFilter : IEvidenceMessageHostWithControlData
    {
        /// <summary>
        /// Turns off the host's active filter.
        /// </summary>
        void DeactivateFilter();
    }
}
