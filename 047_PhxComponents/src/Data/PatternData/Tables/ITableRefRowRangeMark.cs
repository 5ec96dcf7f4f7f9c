using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a reference to table KnittingRowRange.
/// </summary>
public interface ITableRefRowRangeMark : ITableRefBase<ITableItemRefRowRangeMark>
{
    /// <summary>
    /// Gets the reference to the knitting module.
    /// </summary>
    [CanBeNull]
    IModuleData Module { get; }

    /// <summary>
    /// Gets the reference to the knitting colorarrangement.
    /// </summary>
    [CanBeNull]
    IColorArrangementData ColorArrangement { get; }

    /// <summary>
    /// Gets the reference to the knitting patternelement.
    /// </summary>
    [CanBeNull]
    IPatternElementData PatternElement { get; }

    /// <summary>
    /// Gets the reference to the parent element.
    /// </summary>
    [NotNull]
    IDataContractRef ParentElement { get; }

    /// <summary>
    /// Gets the next free subkey for a specific main key.
    /// </summary>
    /// <param name="mainKey">The main key.</param>
    /// <returns>The next free subkey.</returns>
    Key16 GetNextFreeSubKey(Key16 mainKey);

    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    /// <returns>The next free main key.</returns>
    Key16 GetNextFreeMainKey();

    /// <summary>
    /// Loads a template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>True if successful, otherwise false.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
