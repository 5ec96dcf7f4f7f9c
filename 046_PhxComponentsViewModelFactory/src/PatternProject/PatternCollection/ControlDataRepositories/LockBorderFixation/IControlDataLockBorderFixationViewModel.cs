using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;

/// <summary>
/// Interface for class "ControlDataLockBorderFixationViewModel".
/// </summary>
public interface IControlDataLockBorderFixationViewModel : IControlDataRepository<IControlDataItemLockBorderFixationViewModel, IControlDataLockBorderFixationRw>
{

}
