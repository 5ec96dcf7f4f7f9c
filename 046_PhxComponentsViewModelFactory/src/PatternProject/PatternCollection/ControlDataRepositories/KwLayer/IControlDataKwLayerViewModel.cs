using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using KwLayer = Phx.Components.Data.PatternData.State.KwLayer;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;

/// <summary>
/// Interface for class "ControlDataKwLayerViewModel".
/// </summary>
public interface IControlDataKwLayerViewModel : IControlDataRepository<IControlDataItemKwLayerViewModel, IControlDataKwLayerRw>
{

}
