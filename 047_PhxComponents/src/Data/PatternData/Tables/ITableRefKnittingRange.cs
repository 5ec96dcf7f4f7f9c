using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the KnittingRange table.
/// </summary>
public interface ITableRefKnittingRange :
    ITableRefBase<ITableItemRefKnittingRange>
{
    /// <summary>
    /// Gets the grading data.
    /// </summary>
    [NotNull]
    IGradingData GradingData { get; }

    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    /// <returns>The next free main key.</returns>
    Key16 GetNextFreeMainKey();

    /// <summary>
    /// Gets the next free sub key.
    /// </summary>
    /// <param name="mainKey">The main key.</param>
    /// <returns>The next free sub key.</returns>
    Key16 GetNextFreeSubKey(Key16 mainKey);

    /// <summary>
    /// Returns all subitems of a main item.
    /// </summary>
    /// <param name="mainKey">The main key of the main item.</param>
    /// <returns>All subitems of the main item.</returns>
    ITableItemRefKnittingRange[] GetSubItems(ushort mainKey);

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
