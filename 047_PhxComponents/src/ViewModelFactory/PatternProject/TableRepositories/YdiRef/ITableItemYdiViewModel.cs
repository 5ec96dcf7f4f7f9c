using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

/// <summary>
/// Contract for a single item of the table <see cref="ITableYdiViewModel" />
/// </summary>
public interface ITableItemYdiViewModel :
    ITableItemRefParameterBaseViewModel<ITableItemRefYdi, ITableItemNodeYdiViewModel, ITableItemRefNodeYdi>
{
    /// <summary>
    /// Gets or sets the ydi type.
    /// </summary>
    /// <value>The ydi type.</value>
    TableItemYdiType ItemType { get; set; }

    /// <summary>
    /// Gets or sets the ydi index.
    /// </summary>
    /// <value>The index.</value>
    ushort? YdiIndex { get; set; }

    /// <summary>
    /// Gets the index validation.
    /// </summary>
    /// <value>The index validation.</value>
    Validator IndexValidation { get; }

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYdiProperties>> ItemChanged;

    /// <summary>
    /// Builds the ydi values for one pattern step from the given single pattern data view model.
    /// Although the collection is named for yarn carriers, each entry is keyed by Track and carries
    /// PositionLeft and PositionRight as double?. The result implements ICleanup and
    /// INotifyPropertyChanged, so callers holding it should clean it up when done.
    /// </summary>
    ITableItemSinglePatternValueYdiViewModel GetSinglePatternValueYdi(
        ISinglePatternDataViewModel singlePatternDataViewModel);
}
