/*
 * Names the scalar IYarnAreaData property that its Changed event reports.
 */
namespace Phx.Components.Data.PatternData.State;

public enum YarnAreaDataProperties
{
    DesignColorKey,

    FirstRowIndex,
    LastRowIndex,
    FirstNeedlePosInStartRow,

    FirstDesignRow,
    LastDesignRow,
}
