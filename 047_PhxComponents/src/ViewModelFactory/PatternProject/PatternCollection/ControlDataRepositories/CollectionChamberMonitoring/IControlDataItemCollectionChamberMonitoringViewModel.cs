#nullable enable

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;

/// <summary>
/// Collection chamber monitoring control data for a row.
/// </summary>
public interface IControlDataItemCollectionChamberMonitoringViewModel : IControlDataRepositoryItem<IControlDataCollectionChamberMonitoringRw>
{
	/// <summary>
	/// Gets or sets the collection chamber monitoring instruction.
	/// </summary>
	/// <value>
	/// The new collection chamber monitoring instruction, or <c>null</c> if the original collection chamber monitoring
	/// should not be changed.
	/// </value>
	Phx.Components.Data.PatternData.State.CollectionChamberMonitoring? CollectionChamberMonitoringInstruction { get; set; }
}
