/*
 * Extends the control-data host with the same state-to-virtual position lookups, run against a
 * secondary raster image, plus a needle search area filter.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages
{
    public interface IEvidenceMessageHostWithSecondaryRasterImage : IEvidenceMessageHostWithControlData
    {
        Phx.Components.Data.Position<int>? GetVirtualPositionByStateIndexesBySecondaryRasterImage(Int32 stateColIndex, Int32 stateRowIndex);
        Phx.Components.Data.Position<int>? GetVirtualPositionByUniqueStatePositionBySecondaryRasterImage(Phx.Components.Data.Position<UInt32> uidPosition);
        Phx.Components.Data.Filters.IStateFilter NeedleSearchAreaFilter { get; }
    }
}
