namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Parameter table of the yarn measure NP entries of a pattern project.
/// </summary>
public interface ITableRefYarnMeasureNp :
    ITableRefParameterBase<ITableItemRefYarnMeasureNp>
{
}
