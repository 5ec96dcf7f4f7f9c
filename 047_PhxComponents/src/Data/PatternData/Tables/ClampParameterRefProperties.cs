/*
 * Names the IClampParameterRef property that its Changed event reports.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum ClampParameterRefProperties
{
    Kind,
    Offset,
    RowKind,
    RowOffset,
    Open,
    OpenRowOffset,
}
