namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages
{
    /// <summary>
    /// evidence message host which can show or hide raster image control data
    /// </summary>
    public interface IEvidenceMessageHostWithControlData : IEvidenceMessageHostBase
    {
        /// <summary>
        /// Shows or hides one raster image control data kind; shows it when isVisible is omitted.
        /// </summary>
        void SetVisibilityOfRasterImageControlDataKind(Phx.Components.Native.RasterImageControlDataKind rasterImageControlDataKind, bool isVisible = true);
    }
}
