using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for a single item of the table <see cref="ITableYcliViewModel" />
/// </summary>
public interface ITableItemNodeYcliViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeYcli>
{
    /// <summary>
    /// Occurs when [node changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYcliProperties>> NodeChanged;

    /// <summary>
    /// Gets the values of the parameter set.
    /// </summary>
    /// <value>The values.</value>
    [NotNull] IEnumerable<IYcliYarnCarrierValue> Values { get; }

    /// <summary>
    /// Gets the yarn carrier collection.
    /// </summary>
    /// <value>The yarn carrier collection.</value>
    ReadOnlyObservableCollection<ITableItemNodeYcliYarnCarrierValueViewModel> YarnCarrierCollection { get; }

    /// <summary>
    /// Gets the table item ycli view model.
    /// </summary>
    /// <value>The table item ycli view model.</value>
    ITableItemYcliViewModel TableItemYcliViewModel { get; }

    /// <summary>
    /// Gets the ycli index sortable.
    /// </summary>
    /// <value>The ycli index sortable.</value>
    uint? YcliIndexSortable { get; }

    /// <summary>
    /// Gets the <see cref="ITableItemNodeYcliYarnCarrierValueViewModel" /> with the specified yarn carrier number.
    /// </summary>
    /// <value>The <see cref="ITableItemNodeYcliYarnCarrierValueViewModel" />.</value>
    /// <param name="yarnCarrierNumber">The yarn carrier number.</param>
    /// <returns>ITableItemNodeYcliYarnCarrierValueViewModel.</returns>
    ITableItemNodeYcliYarnCarrierValueViewModel this[byte yarnCarrierNumber] { get; }
}
