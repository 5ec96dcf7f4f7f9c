using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;

/// <summary>
/// The contract of ControlDataCombViewModel, as its callers use it.
/// </summary>
public interface IControlDataCombViewModel : IControlDataRepository<IControlDataItemCombViewModel, IControlDataCombRw>
{
}
