using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;

/// <summary>
/// Interface for class "ControlDataLockRearrangeRowViewModel".
/// </summary>
public interface IControlDataLockRearrangeRowViewModel : IControlDataRepository<IControlDataItemLockRearrangeRowViewModel, IControlDataLockRearrangeRowRw>
{

}
