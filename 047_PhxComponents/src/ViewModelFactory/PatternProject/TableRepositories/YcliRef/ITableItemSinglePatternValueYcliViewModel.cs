using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for a pattern-step value of the ycli pattern step.
/// </summary>
public interface ITableItemSinglePatternValueYcliViewModel : ITableItemSinglePatternValuesViewModelBase,
    INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Gets the yarn carrier collection.
    /// </summary>
    /// <value>The yarn carrier collection.</value>
    ReadOnlyObservableCollection<ITableItemSinglePatternValueYcliYarnCarrierViewModel> YarnCarrierCollection { get; }
}
