/*
 * Root view model of one pattern collection, linking configuration, machine data, metadata,
 * orders, the project view model and the single patterns. One single pattern can be current:
 * SetCurrentSinglePattern accepts null, CurrentSinglePatternDataViewModel may be null, and
 * CurrentSinglePatternChanged passes the nullable value. Single patterns can be looked up by data
 * object or by Key16 key. The events forward collection, order and configuration changes together
 * with the changed properties.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

public interface IPatternCollectionViewModel: IRepositoryBindingBase, INotifyPropertyChanged
{
	[NotNull]
	IConfigurationDataViewModel ConfigurationDataViewModel { get; }

	[CanBeNull]
	ISinglePatternDataViewModel? CurrentSinglePatternDataViewModel { get; }

	bool IsOnlyOneOrderAvailable { get; }

	bool IsWorkingWithOrders { get; set; }

	bool IsWorkingWithGroups { get; set; }

	[NotNull]
	IMachineDataViewModel MachineDataViewModel { get; }

	[NotNull]
	IPatternCollectionMetaDataViewModel PatternCollectionMetaDataViewModel { get; }

	[NotNull]
	ReadOnlyObservableCollection<IOrderDataViewModel> OrderCollection { get; }

	/// <summary>
	/// Typed only as IEnumerable, so binding code gets no element type from this member.
	/// </summary>
	IEnumerable DynamicOrderListCollectionView { get; }

	IPatternCollection PatternCollection { get; }

	IProjectConfigurationData ProjectConfigurationData { get; }

	[NotNull]
	IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

	ReadOnlyObservableCollection<ISinglePatternDataViewModel> AllSinglePatternCollection { get; }

	/// <summary>
	/// Overloaded lookup by data object or by Key16; neither return type carries a nullable marker.
	/// </summary>
	ISinglePatternDataViewModel GetSinglePatternViewModel(ISinglePatternData singlePattern);

	ISinglePatternDataViewModel GetSinglePatternViewModel(Key16 singlePatternKey);

	void SetCurrentSinglePattern([CanBeNull]
		ISinglePatternDataViewModel? singlePatternDataViewModel);

	event EventHandler<EventArgs<PatternCollectionProperties>>? PatternCollectionChanged;
	
	event EventHandler<EventArgs<ISinglePatternDataViewModel?>>? CurrentSinglePatternChanged;

	/// <summary>
	/// Passes a SinglePatternsChangeType with the affected ISinglePatternData, so listeners receive
	/// the data object rather than its view model.
	/// </summary>
	event EventHandler<EventArgs<SinglePatternsChangeType, ISinglePatternData>>? SinglePatternCollectionChanged;

	/// <summary>
	/// Both this and the configuration event pass the sender view model along with the changed
	/// properties.
	/// </summary>
	event EventHandler<EventArgs<IOrderDataViewModel, OrderDataProperties>>? OrderPropertyChanged;

	event EventHandler<EventArgs<IConfigurationDataViewModel, ConfigurationProperties>>? ConfigurationPropertyChanged;
}
