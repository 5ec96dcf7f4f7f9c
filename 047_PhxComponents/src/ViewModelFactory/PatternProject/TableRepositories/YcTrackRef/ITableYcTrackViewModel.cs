using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;

/// <summary>
/// Contract for the 'YcTrack' table.
/// </summary>
public interface ITableYcTrackViewModel :
    ITableRefBaseViewModel<ITableRefYcTrack, ITableItemRefYcTrack, ITableItemYcTrackViewModel>
{
    /// <summary>
    /// Gets the order data view model.
    /// </summary>
    /// <value>The order data view model.</value>
    IOrderDataViewModel OrderDataViewModel { get; }

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<ITableItemYcTrackViewModel, TableItemRefYcTrackProperties>> ItemChanged;
}
