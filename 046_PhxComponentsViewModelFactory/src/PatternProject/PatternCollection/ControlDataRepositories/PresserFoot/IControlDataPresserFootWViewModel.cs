using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;

/// <summary>
/// Interface for class "ControlDataPresserFootWViewModel".
/// </summary>
public interface IControlDataPresserFootWViewModel : IControlDataRepository<IControlDataItemPresserFootWViewModel, IControlDataPresserFootWRw>
{
        
}
