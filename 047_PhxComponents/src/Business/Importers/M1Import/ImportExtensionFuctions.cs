/*
 * Helpers for the importer that merge table items, store symbol rows while keeping their needle
 * actions consistent, measure empty column margins of a module, and fill symbol ranges. The four
 * margin methods share one scheme: they start from NrOfNeedles and walk every row, and each row
 * lowers the count to the first occupied column it finds. Later rows therefore scan only up to the
 * current minimum, and the result is the smallest margin over all rows.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import;

internal static class ImportExtensionFuctions
{
    /// <summary>
    /// Merges by key. If the key exists, d's values are copied into the stored item, so existing
    /// references to that item see the new values. If the key is new, a clone is added, so later
    /// changes to d do not reach the table.
    /// </summary>
    internal static void AddOrReplace(this ITableRefBase t, ITableItemRefBase d)
    {
        if (t.ContainsKey(d.Key))
        {
            // Interface operands compare by reference here, so nothing is copied when d is the
            // very instance already stored.
            if (t[d.Key] != d)
            {
                d.CopyTo(t[d.Key], true);
            }
        }
        else
        {
            t.Add(d.PhxClone());
        }
    }

    /// <summary>
    /// Unlike AddOrReplace, the table ends up holding d itself. Any item already under that key is
    /// removed first, and references to it no longer point into the table.
    /// </summary>
    internal static void AddOrReplaceRef(this ITableRefBase t, ITableItemRefBase d)
    {
        if (t.ContainsKey(d.Key))
        {
            t.Remove(d.Key);
            t.Add(d);
        }
        else
        {
            t.Add(d);
        }
    }

    /// <summary>
    /// When symbol ids are set with processData, the row's front and rear needle actions are
    /// brought in line: feeder-within symbols get Undefined, any other non-default symbol gets
    /// Knit, and default symbols leave the actions untouched.
    /// </summary>
    internal static void SetEx(this IRowData row, NeedleDataKind kind, INeedleDataBaseRw dataArray, bool processData = true)
    {
        // The data is stored before any processing, so it is kept even when processData is false
        // or dataArray is null.
        row.Set(kind, dataArray);
        if (dataArray != null && processData && kind == NeedleDataKind.SymbolId)
        {
            // Both action arrays are read once. Writable copies are made lazily through ??= on the
            // first needle that needs a change, so a row that needs no change keeps its arrays and
            // gets no extra Set.
            INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            INeedleDataNeedleActionFrontRw needleActionFrontNew = null;
            INeedleDataNeedleActionRearRw needleActionRearNew = null;
            for (int i = 0; i < dataArray.Length; i++)
            {
                // Assumes that dataArray holds symbol ids, which the kind check above ensures for
                // this branch.
                if (((INeedleDataSymbolIdRw)dataArray)[i] == SymbolId.FeederWithinNotKnitted || ((INeedleDataSymbolIdRw)dataArray)[i] == SymbolId.FeederWithinKnitted)
                {
                    if (needleActionFront[i] != NeedleActionId.Undefined)
                    {
                        needleActionFrontNew ??= needleActionFront.GetWriteable();

                        needleActionFrontNew[i] = NeedleActionId.Undefined;
                    }

                    if (needleActionRear[i] != NeedleActionId.Undefined)
                    {
                        needleActionRearNew ??= needleActionRear.GetWriteable();

                        needleActionRearNew[i] = NeedleActionId.Undefined;
                    }
                }
                else if (((INeedleDataSymbolIdRw)dataArray)[i] != default(SymbolId))
                {
                    if (needleActionFront[i] != NeedleActionId.Stitch)
                    {
                        needleActionFrontNew ??= needleActionFront.GetWriteable();

                        needleActionFrontNew[i] = NeedleActionId.Stitch;
                    }

                    if (needleActionRear[i] != NeedleActionId.Stitch)
                    {
                        needleActionRearNew ??= needleActionRear.GetWriteable();

                        needleActionRearNew[i] = NeedleActionId.Stitch;
                    }
                }
            }

            // Only modified copies are written back.
            if (needleActionFrontNew != null)
            {
                row.Set(NeedleDataKind.NeedleActionFront, needleActionFrontNew);
            }

            if (needleActionRearNew != null)
            {
                row.Set(NeedleDataKind.NeedleActionRear, needleActionRearNew);
            }
        }
    }

    /// <summary>
    /// Returns the smallest first non-empty column over all rows. A column is empty for
    /// (Undefined, DontCare), (DontCare, Undefined) or (Undefined, Undefined);
    /// DontCare (transparent) on both beds is not empty. With no rows, or all columns empty, NrOfNeedles is
    /// returned.
    /// </summary>
    internal static int GetCountOfTransparentColsAtLeft(this IModuleData ke)
    {
        INeedleDataNeedleAction front = null;
        INeedleDataNeedleAction rear = null;
        int needleCnt = ke.StateData.NrOfNeedles;

        foreach (IRowData rw in ke.StateData.Rows)
        {
            front = rw.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
            rear = rw.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            // The bound shrinks as rows are processed. Example: with NrOfNeedles 10, if row 1
            // first has a non-empty column at 4, needleCnt becomes 4. If row 2 has one at 2, it
            // scans only 0..3 and the result becomes 2.
            for (int i = 0; i < needleCnt; i++)
            {
                if ((front[i] != NeedleActionId.Undefined || rear[i] != NeedleActionId.DontCare) &&
                    (front[i] != NeedleActionId.DontCare || rear[i] != NeedleActionId.Undefined) &&
                    (front[i] != NeedleActionId.Undefined || rear[i] != NeedleActionId.Undefined))
                {
                    needleCnt = i;
                    break;
                }
            }
        }

        return needleCnt;
    }

    /// <summary>
    /// Mirrors GetCountOfTransparentColsAtLeft from the right end, using the same three empty
    /// combinations of front and rear action. It returns how many trailing columns are empty in
    /// every row.
    /// </summary>
    internal static int GetCountOfTransparentColsAtRight(this IModuleData ke)
    {
        INeedleDataNeedleAction front = null;
        INeedleDataNeedleAction rear = null;
        int needleCnt = ke.StateData.NrOfNeedles;

        foreach (IRowData rw in ke.StateData.Rows)
        {
            front = rw.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
            rear = rw.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            for (int i = 0; i < needleCnt; i++)
            {
                // Maps the offset i to a needle counted from the right. Example: with NrOfNeedles
                // 10, i = 0 gives needle 9 and i = 2 gives needle 7.
                int needle = ke.StateData.NrOfNeedles - (1 + i);
                if ((front[needle] != NeedleActionId.Undefined || rear[needle] != NeedleActionId.DontCare) && (front[needle] != NeedleActionId.DontCare || rear[needle] != NeedleActionId.Undefined) && (front[needle] != NeedleActionId.Undefined || rear[needle] != NeedleActionId.Undefined))
                {
                    needleCnt = i;
                    break;
                }
            }
        }

        return needleCnt;
    }

    /// <summary>
    /// Same left margin scan, but it is based on the yarn color of each column instead of the
    /// needle actions.
    /// </summary>
    internal static int GetCountOfTransparentPreconditionColsAtLeft(this IModuleData ke)
    {
        INeedleDataColorIndex colorIndex = null;
        int needleCnt = ke.StateData.NrOfNeedles;

        foreach (IRowData rw in ke.StateData.Rows)
        {
            colorIndex = rw.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.YarnColor);
            for (int i = 0; i < needleCnt; i++)
            {
                // A column counts as occupied when its color key is neither 0xFFFF nor 0, and the
                // scan stops at the first such column.
                if (colorIndex[i].Key != 0xFFFF && colorIndex[i].Key != 0)
                {
                    needleCnt = i;
                    break;
                }
            }
        }
        return needleCnt;
    }

    /// <summary>
    /// Right-hand counterpart of the yarn color margin, using the same occupied test on needles
    /// counted from the right end.
    /// </summary>
    internal static int GetCountOfTransparentPreconditionColsAtRight(this IModuleData ke)
    {
        INeedleDataColorIndex colorIndex = null;
        int needleCnt = ke.StateData.NrOfNeedles;

        foreach (IRowData rw in ke.StateData.Rows)
        {
            colorIndex = rw.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.YarnColor);
            for (int i = 0; i < needleCnt; i++)
            {
                int needle = ke.StateData.NrOfNeedles - (1 + i);
                if (colorIndex[needle].Key != 0xFFFF && colorIndex[needle].Key != 0)
                {
                    needleCnt = i;
                    break;
                }
            }
        }
        return needleCnt;
    }

    /// <summary>
    /// Both ends are inclusive. Example: from 3 to 5 fills 5 - 3 + 1 = 3 cells, and when to is less
    /// than from nothing is filled.
    /// </summary>
    internal static void FillFromTo(this INeedleDataSymbolIdRw symbolIds, int from, int to, SymbolId symId)
    {
        if (to >= from)
        {
            symbolIds.Fill(from, to - from + 1, symId);
        }
    }
}
