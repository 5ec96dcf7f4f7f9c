using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.Base.State;

namespace Phx.Components.UI.ApplicationService.StateData
{
    /// <summary>
    /// Application service for state data edits (written from IStateDataService and its callers;
    /// no file held it).
    /// </summary>
    internal class StateDataService : IStateDataService
    {
        public StateDataService(IApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        public IApplicationService ApplicationService { get; }

        public void SetNeedleBedCenter(IStateBaseViewModel stateViewModel, int newNeedleBedCenterIndex)
        {
            this.SetNeedleBedCenter(stateViewModel.State, newNeedleBedCenterIndex);
        }

        /// <summary>
        /// The index is one-based (needle 1 is column 0, as the raster views pass it); exactly that
        /// column is marked as the needle bed center, in one undoable step.
        /// </summary>
        public void SetNeedleBedCenter(IStateDataBase stateData, int newNeedleBedCenterIndex)
        {
            var columnIndex = newNeedleBedCenterIndex - 1;
            if (stateData == null || columnIndex < 0 || columnIndex >= stateData.Columns.Count)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.StateData_SetNeedleBedCenter))
            {
                foreach (var column in stateData.Columns)
                {
                    if (column.IsNeedleBedCenter)
                    {
                        column.IsNeedleBedCenter = false;
                    }
                }

                stateData.Columns[columnIndex].IsNeedleBedCenter = true;
            }
        }
    }
}
