using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for a single item of the table <see cref="ITableYciViewModel" />
/// </summary>
public interface ITableItemYciViewModel :
    ITableItemRefParameterBaseViewModel<ITableItemRefYci, ITableItemNodeYciViewModel, ITableItemRefNodeYci>
{
    /// <summary>
    /// Gets or sets the yci type.
    /// </summary>
    /// <value>The yci type.</value>
    TableItemYciType ItemType { get; set; }

    /// <summary>
    /// Gets or sets the yci index.
    /// </summary>
    /// <value>The index.</value>
    ushort? YciIndex { get; set; }

    /// <summary>
    /// Gets the index validation.
    /// </summary>
    /// <value>The index validation.</value>
    Validator IndexValidation { get; }

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYciProperties>> ItemChanged;

    /// <summary>
    /// Builds the yci values for one pattern step from the given single pattern data view model.
    /// The result exposes one read-only entry per yarn carrier, with the correction and speed
    /// values held in integer types rather than the double? editing properties of the node. It
    /// implements ICleanup and INotifyPropertyChanged, so callers holding it should clean it up
    /// when done.
    /// </summary>
    ITableItemSinglePatternValueYciViewModel GetSinglePatternValueYci(
        ISinglePatternDataViewModel singlePatternDataViewModel);
}
