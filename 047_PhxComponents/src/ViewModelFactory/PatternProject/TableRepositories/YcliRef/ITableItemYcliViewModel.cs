using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for a single item of the table <see cref="ITableYcliViewModel" />
/// </summary>
public interface ITableItemYcliViewModel :
    ITableItemRefParameterBaseViewModel<ITableItemRefYcli, ITableItemNodeYcliViewModel, ITableItemRefNodeYcli>
{
    /// <summary>
    /// Gets or sets the ycli type.
    /// </summary>
    /// <value>The ycli type.</value>
    TableItemYcliType ItemType { get; set; }

    /// <summary>
    /// Gets or sets the ycli index.
    /// </summary>
    /// <value>The index.</value>
    ushort? YcliIndex { get; set; }

    /// <summary>
    /// Gets the index validation.
    /// </summary>
    /// <value>The index validation.</value>
    Validator IndexValidation { get; }

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYcliProperties>> ItemChanged;

    /// <summary>
    /// Builds the ycli values for one pattern step from the given single pattern data view model.
    /// The result lists one read-only entry per yarn carrier, with horizontal, vertical and swing
    /// corrections as short? and the autarcic speed as ushort?, unlike the double? node properties.
    /// It implements ICleanup and INotifyPropertyChanged, so callers should clean it up.
    /// </summary>
    ITableItemSinglePatternValueYcliViewModel GetSinglePatternValueYcli(
        ISinglePatternDataViewModel singlePatternDataViewModel);
}
