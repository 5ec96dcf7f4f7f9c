using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

/// <summary>
/// Contract for a pattern-step value of the ydi pattern step.
/// </summary>
public interface ITableItemSinglePatternValueYdiViewModel : ITableItemSinglePatternValuesViewModelBase,
    INotifyPropertyChanged, ICleanup
{
    /// <summary>
    /// Gets the yarn carrier collection.
    /// </summary>
    /// <value>The yarn carrier collection.</value>
    ReadOnlyObservableCollection<ITableItemSinglePatternValueYdiYarnCarrierViewModel> YarnCarrierCollection { get; }
}
