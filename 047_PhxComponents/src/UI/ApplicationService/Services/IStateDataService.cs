/*
 * Sets the needle bed center index, with overloads for a state view model and for raw state data.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base.State;

namespace Phx.Components.UI.ApplicationService.Services;
public interface IStateDataService
{
    void SetNeedleBedCenter(IStateBaseViewModel stateViewModel, int newNeedleBedCenterIndex);

    void SetNeedleBedCenter(IStateDataBase stateData, int newNeedleBedCenterIndex);
}
