/*
 * Flags naming row data properties. Each one has its own bit, so several can be combined; for
 * example RowNumber | RowId is 3, and IsInsertedForStartInPendingForm is 1024.
 */
using System;

namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum RowDataProperty
{
    RowNumber = 1 << 0,
    RowId = 1 << 1,
    VisualRowNumber = 1 << 2,
    IsRowSelected = 1 << 3,
    IsDesignRow = 1 << 4,
    RegionOrSinglePatternKey = 1 << 5,
    KnitOutInfos = 1 << 6,
    KnitInInfos = 1 << 7,
    RowKind = 1 << 8,
    JacWorkFlowYc = 1 << 9,
    IsInsertedForStartInPendingForm = 1 << 10,
}
