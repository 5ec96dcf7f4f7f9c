using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;

/// <summary>
/// The contract of ControlDataCollectionChamberMonitoringViewModel, as its callers use it.
/// </summary>
public interface IControlDataCollectionChamberMonitoringViewModel : IControlDataRepository<IControlDataItemCollectionChamberMonitoringViewModel, IControlDataCollectionChamberMonitoringRw>
{
}
