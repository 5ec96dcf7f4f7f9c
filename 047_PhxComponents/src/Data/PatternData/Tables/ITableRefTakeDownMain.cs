using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the TakeDownMain table.
/// </summary>
public interface ITableRefTakeDownMain :
    ITableRefParameterBase<ITableItemRefTakeDownMain>
{
    /// <summary>
    /// PropertyChanged event handler.
    /// </summary>
    event EventHandler<EventArgs<TableRefTakeDownMainProperties>> TablePropertyChanged;

    /// <summary>
    /// Gets the next free WMF index.
    /// </summary>
    /// <returns>The next free WMF index.</returns>
    [Pure]
    ushort? GetNextFreeWMFIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);

    /// <summary>
    /// Gets a value indicating whether WMF data should be shown.
    /// </summary>
    bool IsShowWMFData { get; set; }

    /// <summary>
    /// Gets a value indicating whether WBF data should be shown.
    /// </summary>
    bool IsShowWBFData { get; set; }
}
