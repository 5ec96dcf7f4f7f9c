using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the NeedleBedDistance table.
/// </summary>
public interface ITableRefNeedleBedDistance :
    ITableRefBase<ITableItemRefNeedleBedDistance>
{
    /// <summary>
    /// Gets the next free key.
    /// </summary>
    /// <returns>The next free key,</returns>
    Key16 GetNextFreeKey();

    /// <summary>
    /// Loads specific data from a template.
    /// </summary>
    /// <param name="node">Xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>True if loading was successful, otherwise false.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
