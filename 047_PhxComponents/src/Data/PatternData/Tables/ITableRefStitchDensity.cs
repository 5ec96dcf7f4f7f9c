using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the StitchDensity table.
/// </summary>
public interface ITableRefStitchDensity :
    ITableRefBase<ITableItemRefStitchDensity>,
    IPhxCloneable<ITableRefStitchDensity>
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
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
