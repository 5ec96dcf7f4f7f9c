using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for a single iten of the table <see cref="ITableYciViewModel" />
/// </summary>
public interface ITableItemNodeYciViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeYci>
{
    /// <summary>
    /// Occurs when [node changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYciProperties>> NodeChanged;

    /// <summary>
    /// Gets the values of the parameter set.
    /// </summary>
    /// <value>The values.</value>
    [NotNull] IEnumerable<IYciYarnCarrierValue> Values { get; }

    /// <summary>
    /// Gets the yarn carrier collection.
    /// </summary>
    /// <value>The yarn carrier collection.</value>
    ReadOnlyObservableCollection<ITableItemNodeYciYarnCarrierValueViewModel> YarnCarrierCollection { get; }

    /// <summary>
    /// Gets the table item yci view model.
    /// </summary>
    /// <value>The table item yci view model.</value>
    ITableItemYciViewModel TableItemYciViewModel { get; }

    /// <summary>
    /// Gets the yci index sortable.
    /// </summary>
    /// <value>The yci index sortable.</value>
    uint? YciIndexSortable { get; }

    /// <summary>
    /// Gets the <see cref="ITableItemNodeYciYarnCarrierValueViewModel" /> with the specified yarn carrier number.
    /// </summary>
    /// <value>The <see cref="ITableItemNodeYciYarnCarrierValueViewModel" />.</value>
    /// <param name="yarnCarrierNumber">The yarn carrier number.</param>
    /// <returns>ITableItemNodeYciYarnCarrierValueViewModel.</returns>
    ITableItemNodeYciYarnCarrierValueViewModel this[byte yarnCarrierNumber] { get; }
}
