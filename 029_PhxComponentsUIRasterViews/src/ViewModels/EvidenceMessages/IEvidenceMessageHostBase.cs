/*
 * Declares what a view model host offers evidence messages: finding the state position at the
 * centre of the visible area, by index or by unique id, turning such positions into virtual
 * positions, and scrolling or centering the view.
 */
using phdpds = Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages

{
    public interface IEvidenceMessageHostBase
    {
        string ErrorMessage { set; }
        Phx.Components.Data.Position<int> GetCenteredVisibleStateDataPositionIndex();
        Phx.Components.Data.Position<UInt32> GetCenteredVisibleStateDataPositionId();
        /// <summary>
        /// Both lookups return a nullable position, so callers must handle a state that maps to no
        /// virtual position.
        /// </summary>
        Phx.Components.Data.Position<int>? GetVirtualPositionByStateIndexes(Int32 stateColIndex, Int32 stateRowIndex);
        Phx.Components.Data.Position<int>? GetVirtualPositionByUniqueStatePosition(Phx.Components.Data.Position<UInt32> uidPosition);

        /// <summary>
        /// As a result, The view will be rendered with new scroll offset
        /// </summary>
        /// <param name="virtualNeedlePositionIndex"></param>
        void ScrollToVirtualNeedlePositionIndexRequest(Phx.Components.Data.Position<int> virtualNeedlePositionIndex);
        void CenterView(Phx.Components.Data.Position<int> needlePositionIndex);
        Phx.Components.Data.Filters.IStateFilter RasterImageStateFilter { get; }
        phdpds.IStateDataBase StateData { get; }
    }
}
