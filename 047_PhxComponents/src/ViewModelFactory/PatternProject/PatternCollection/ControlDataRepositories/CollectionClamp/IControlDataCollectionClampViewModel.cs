using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;

/// <summary>
/// The contract of ControlDataCollectionClampViewModel, as its callers use it.
/// </summary>
public interface IControlDataCollectionClampViewModel : IControlDataRepository<IControlDataItemCollectionClampViewModel, IControlDataCollectionClampRw>
{
}
