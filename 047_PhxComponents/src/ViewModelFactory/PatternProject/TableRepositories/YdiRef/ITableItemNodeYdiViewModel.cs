using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

/// <summary>
/// Contract for the track value of an item of the table <see cref="ITableYdiViewModel" />
/// </summary>
public interface ITableItemNodeYdiTrackValueViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets the position left.
    /// </summary>
    /// <value>The position left.</value>
    double? PositionLeft { get; set; }

    /// <summary>
    /// Gets or sets the position right.
    /// </summary>
    /// <value>The position right.</value>
    double? PositionRight { get; set; }

    /// <summary>
    /// Gets the track.
    /// </summary>
    /// <value>The track.</value>
    byte Track { get; }

    /// <summary>
    /// Ges the validation for the <see cref="PositionLeft" /> and the <see cref="PositionRight" />
    /// </summary>
    Validator PositionValidation { get; }

    /// <summary>
    /// Gets the table item ydi view model.
    /// </summary>
    /// <value>The table item ydi view model.</value>
    ITableItemNodeYdiViewModel TableItemNodeYdiViewModel { get; }

    /// <summary>
    /// Occurs when [value changed].
    /// </summary>
    event EventHandler<EventArgs<YdiTrackValueProperties>> ValueChanged;
}

/// <summary>
/// Contract for a single iten of the table <see cref="ITableYdiViewModel" />
/// </summary>
public interface ITableItemNodeYdiViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeYdi>
{
    /// <summary>
    /// Gets the track values.
    /// </summary>
    /// <value>The track values.</value>
    [NotNull]
    IEnumerable<IYdiTrackValue> TrackValues { get; }

    /// <summary>
    /// Gets the track value view model collection.
    /// </summary>
    /// <value>The track value view model collection.</value>
    ReadOnlyCollection<ITableItemNodeYdiTrackValueViewModel> TrackValueViewModelCollection { get; }

    /// <summary>
    /// Gets the table item ydi view model.
    /// </summary>
    /// <value>The table item ydi view model.</value>
    ITableItemYdiViewModel TableItemYdiViewModel { get; }

    /// <summary>
    /// Gets the ydi index sortable.
    /// </summary>
    /// <value>The ydi index sortable.</value>
    uint? YdiIndexSortable { get; }

    /// <summary>
    /// Gets the <see cref="ITableItemNodeYdiTrackValueViewModel" /> with the specified track.
    /// </summary>
    /// <value>The <see cref="ITableItemNodeYdiTrackValueViewModel" />.</value>
    /// <param name="track">The track.</param>
    /// <returns>ITableItemNodeYdiTrackValueViewModel.</returns>
    ITableItemNodeYdiTrackValueViewModel this[byte track] { get; }

    /// <summary>
    /// Occurs when [node changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYdiProperties>> NodeChanged;
}
