namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the StitchLengthGroup table.
/// </summary>
public interface ITableRefStitchLengthGroup :
    ITableRefParameterBase<ITableItemRefStitchLengthGroup>
{
    /// <summary>
    /// Gets the next free NPGK index.
    /// </summary>
    /// <returns>The next free NPGK index.</returns>
    ushort? GetNextFreeNpgkIndex();
}
