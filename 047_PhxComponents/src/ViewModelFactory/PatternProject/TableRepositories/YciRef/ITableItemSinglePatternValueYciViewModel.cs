using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for a pattern-step value of the yci pattern step.
/// </summary>
public interface ITableItemSinglePatternValueYciViewModel : ITableItemSinglePatternValuesViewModelBase,
    INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Gets the yarn carrier collection.
    /// </summary>
    /// <value>The yarn carrier collection.</value>
    ReadOnlyObservableCollection<ITableItemSinglePatternValueYciYarnCarrierViewModel> YarnCarrierCollection { get; }
}
