using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;

/// <summary>
/// The contract of ControlDataFournisseurAdditionalViewModel, as its callers use it.
/// </summary>
public interface IControlDataFournisseurAdditionalViewModel : IControlDataRepository<IControlDataItemFournisseurAdditionalViewModel, IControlDataFournisseurRw>
{
}
