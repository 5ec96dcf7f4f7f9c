/*
 * Implements shared helper members that the process units call on one pattern state. They read
 * per-needle colour, yarn carrier and needle action data of rows, check colours and carriers
 * against the project and order tables, and read knitting element data. They also compute colour
 * and yarn carrier ranges and copy stitch lengths and form data between rows. The State setter is
 * the hub: assigning a state stores it, empties the data gathered for the previous state and picks
 * up the plating, multi-system and carrier tables. Most public members read rows through State, so
 * it must be set before they are called. The range computations store their results in row meta
 * data, and the stitch length members run in two steps: SetStitchLength fills arrays and flags,
 * then EvaluateStitchLength writes them to the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic;

/// <summary>
/// The members of <see cref="IProcessUnitSharedMethods"/> that no piece of the class held, written
/// from the interface's doc comments, the callers and this version's data: colours stand per needle
/// (<see cref="NeedleDataKind.ColorIndexFront"/>/Rear are design colours,
/// <see cref="NeedleDataKind.YcDefinitionColorKeyFront"/>/Rear yarn carrier colours), yarn carrier
/// ranges are kept in the row meta data "YcColorRanges" and colour ranges in "IntarsiaColorRanges"
/// (what the units read back), and knitting element information is read from the element's own state.
/// </summary>
public partial class ProcessUnitSharedMethods
{
    #region | Fields (written) |

    /// <summary>
    /// Backing field of State, written only by its setter, so the tables and collections below are
    /// always reset together with it.
    /// </summary>
    private IStateDataBase stateData;

    /// <summary>
    /// The pattern project's plating colour table, refreshed in the State setter; null when no
    /// state or no project is set.
    /// </summary>
    private ITableRefPlatingColor tablePlating;

    /// <summary>
    /// The order's plating yarn carrier table; null whenever the current state is not a
    /// single-pattern state or has no order.
    /// </summary>
    private ITableRefPlatingYarnCarrier tablePlatingYc;

    /// <summary>
    /// The pattern project's multi-system colour table; null under the same conditions as
    /// tablePlating.
    /// </summary>
    private ITableRefMultiSystemColor tableMultiSystem;

    /// <summary>
    /// The order's multi-system yarn carrier table; null under the same conditions as
    /// tablePlatingYc.
    /// </summary>
    private ITableRefMultiSystemYarnCarrier tableMultiSystemYc;

    /// <summary>
    /// The order's yarn carrier table; CheckTrackAssignment reads it and reports no conflict while
    /// it is null.
    /// </summary>
    private ITableRefYc tableYc;

    /// <summary>
    /// Cached row ranges of colour arrangements (see GetCaRowRange); cleared with each new state.
    /// </summary>
    private List<PhxSpan<int>> rowRangesOfCa;

    #endregion

    /// <inheritdoc />
    public IStateDataBase State
    {
        // No null check: members that read rows through State dereference this value directly, so
        // it must hold a state before they run.
        get => stateData;
        // Every assignment, even of the same state again, resets the derived data, so nothing
        // worked out for an earlier state survives a switch.
        set
        {
            // The field is stored first; the clearing and the table lookups below use the new
            // value, so the order of these statements matters.
            stateData = value;
            rowRangesOfCa = null;
            // Clear is called without a null check, so keData and dictKeDatas must never be null
            // when a state is assigned.
            keData.Clear();
            dictKeDatas.Clear();

            // The plating and multi-system colour tables are the pattern project's, the yarn
            // carrier tables the order's (as the process units read them).
            tablePlating = value?.PatternProject?.TablePlatingColor;
            // A null state or project leaves both colour tables null through the null-conditional
            // chain, rather than throwing.
            tableMultiSystem = value?.PatternProject?.TableMultiSystemColor;
            // The as-cast gives null for any state that is not a single-pattern state, so all
            // three carrier tables then become null.
            IOrderData order = (value as ISinglePatternStateDataBase)?.SinglePattern?.Order;
            tablePlatingYc = order?.TablePlatingYarnCarrier;
            tableMultiSystemYc = order?.TableMultiSystemYarnCarrier;
            // Set last; CheckTrackAssignment depends on it alone.
            tableYc = order?.TableYc;
        }
    }

    #region | Needle data helpers |

    /// <summary>
    /// Needle actions that hand a loop to the other bed. GetNeedleActionToSysFuncMapping maps each
    /// of them to the give function of the bed, and GetTransferAndCastOffSpans counts them as
    /// transfers; both test membership with Contains.
    /// </summary>
    private static readonly NeedleActionId[] transferActions =
    {
        NeedleActionId.Deliver, NeedleActionId.DeliverAdditionalCross, NeedleActionId.ReceiveAdditionalCross, NeedleActionId.DeliverAuto,
        NeedleActionId.DeliverAutoAdditionalCross, NeedleActionId.ReceiveAutoAdditionalCross, NeedleActionId.OptionalCollectingTransfer,
        NeedleActionId.DeliverTechnic,
    };

    /// <summary>
    /// Needle actions that cast off. BindingOffRangesOfRow builds its ranges from runs of these,
    /// and GetTransferAndCastOffSpans counts them together with the transfers.
    /// </summary>
    private static readonly NeedleActionId[] castOffActions =
    {
        NeedleActionId.CastOff, NeedleActionId.CastOffWithoutStitchDissolving, NeedleActionId.CastOffFloat,
    };

    /// <summary>
    /// A needle action that lays yarn (the knitting, tucking, splitting and float actions, 0x80 and up).
    /// </summary>
    private static bool IsYarnAction(NeedleActionId na) => na >= NeedleActionId.Stitch && na < NeedleActionId.NeedleActionIdEnumSize;

    /// <summary>
    /// Narrower than IsYarnAction: only stitch, tuck and split, plus their transfer-to-this-side
    /// variants. Of the to-other-side variants only StitchWithTransferToOtherSide counts.
    /// IsRangeKnitting and the gap filling of BeautifyKnitRows use it.
    /// </summary>
    private static bool IsKnittingAction(NeedleActionId na) =>
        na is NeedleActionId.Stitch or NeedleActionId.Tuck or NeedleActionId.SplitStitch or NeedleActionId.StitchWithTransferToThisSide
            or NeedleActionId.TuckWithTransferToThisSide or NeedleActionId.SplitStitchWithTransferToThisSide or NeedleActionId.StitchWithTransferToOtherSide;

    /// <summary>
    /// One design colour per needle of the chosen bed. FillColorGapsOfKnitNeedles edits the
    /// returned array and then stores it explicitly through WriteKeys.
    /// </summary>
    private static Key16[] DesignColors(IRowData row, bool front) =>
        row.GetOrDefault<INeedleDataColorIndex>(front ? NeedleDataKind.ColorIndexFront : NeedleDataKind.ColorIndexRear).CopyToArray();

    /// <summary>
    /// One yarn carrier colour per needle of the chosen bed, read like DesignColors.
    /// </summary>
    private static Key16[] YcColors(IRowData row, bool front) =>
        row.GetOrDefault<INeedleDataYcDefinitionColorKey>(front ? NeedleDataKind.YcDefinitionColorKeyFront : NeedleDataKind.YcDefinitionColorKeyRear).CopyToArray();

    /// <summary>
    /// One needle action per needle of the chosen bed; front and rear arrays may differ in length,
    /// so callers bound their loops by both.
    /// </summary>
    private static NeedleActionId[] NeedleActions(IRowData row, bool front) =>
        row.GetOrDefault<INeedleDataNeedleAction>(front ? NeedleDataKind.NeedleActionFront : NeedleDataKind.NeedleActionRear).CopyToArray();

    /// <summary>
    /// Key 0 is the no-colour marker throughout this class; every colour collection that must name
    /// real colours passes through here or a similar test.
    /// </summary>
    private static IEnumerable<Key16> NonEmpty(IEnumerable<Key16> keys) => keys.Where(key => key.Key != 0);

    /// <summary>
    /// The yarnCarrierColor flag picks the carrier columns or the design columns. The row counts as
    /// using the colour when any needle of either bed holds it. The first and last row searches
    /// below call this once per row.
    /// </summary>
    private static bool RowUsesColor(IRowData row, Key16 color, bool yarnCarrierColor) =>
        yarnCarrierColor
            ? row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).Contains(color)
              || row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear).Contains(color)
            : row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).Contains(color)
              || row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).Contains(color);

    /// <summary>
    /// Spans of consecutive positions for which <paramref name="predicate"/> holds.
    /// </summary>
    private static List<PhxSpan<int>> SpansOf(int count, Func<int, bool> predicate)
    {
        // Spans are added in increasing order of start position and never overlap.
        var spans = new List<PhxSpan<int>>();
        // A start of -1 means no span is open.
        int start = -1;
        // The loop runs one step past the end, so a span that reaches the last position is closed
        // in that extra pass. For example, count 5 with the predicate true at 1, 2 and 4 gives the
        // spans (1,2) and (4,1).
        for (int i = 0; i <= count; i++)
        {
            // The predicate is never called with i == count, so it may index arrays of exactly
            // count elements.
            bool inside = i < count && predicate(i);
            if (inside && start < 0)
            {
                start = i;
            }
            else if (!inside && start >= 0)
            {
                // Span length is i - start because i is the first position outside the span.
                spans.Add(new PhxSpan<int>(start, i - start));
                start = -1;
            }
        }
        // A count of 0 or a predicate that never holds gives an empty list.
        return spans;
    }

    #endregion

    #region | Colours and rows |

    /// <inheritdoc />
    public bool CheckForValidYcNeedleData(ITechnicStateData technicState, bool withException)
    {
        // Every needle that lays yarn (front or rear) must name a yarn carrier colour (> 0).
        foreach (IRowData row in technicState.Rows)
        {
            // Side 0 is the front bed and side 1 the rear bed; both are checked in every row.
            for (int side = 0; side < 2; side++)
            {
                // NeedleActions and YcColors take the bed as a flag, so the side index becomes
                // one.
                bool front = side == 0;
                NeedleActionId[] actions = NeedleActions(row, front);
                Key16[] ycColors = YcColors(row, front);
                // Bound by the shorter of the two arrays, so a needle that only one of them covers
                // is never checked.
                for (int needle = 0; needle < actions.Length && needle < ycColors.Length; needle++)
                {
                    // Only needles that lay yarn need a carrier; transfers, cast-offs and empty
                    // needles may carry key 0.
                    if (IsYarnAction(actions[needle]) && ycColors[needle].Key == 0)
                    {
                        // The first fault ends the check, so later rows and needles are not
                        // examined in either mode.
                        if (withException)
                        {
                            // The message names row, needle and action so the failing position can
                            // be found.
                            throw new InvalidOperationException($"Row {row.RowIndex}, needle {needle}: needle action {actions[needle]} without yarn carrier colour.");
                        }
                        return false;
                    }
                }
            }
        }
        // Also reached when the state has no rows.
        return true;
    }

    /// <inheritdoc />
    public IEnumerable<Key16> GetAllDesignColorsFromState(int fromRowIndex, int toRowIndex)
    {
        // A HashSet keeps each colour once; the returned order is not defined.
        var colors = new HashSet<Key16>();
        // The rows come from State.GetRowRange for the given indices, so State must be set.
        foreach (IRowData row in State.GetRowRange(fromRowIndex, toRowIndex))
        {
            // Empty keys are dropped on both beds, so the result holds only real design colours.
            colors.UnionWith(NonEmpty(row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).Occurrences));
            colors.UnionWith(NonEmpty(row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).Occurrences));
        }
        return colors;
    }

    /// <inheritdoc />
    public IEnumerable<Key16> GetAllYcColorsFromState(int fromRowIndex, int toRowIndex)
    {
        // Same gathering as GetAllDesignColorsFromState, over the yarn carrier columns.
        var colors = new HashSet<Key16>();
        foreach (IRowData row in State.GetRowRange(fromRowIndex, toRowIndex))
        {
            colors.UnionWith(NonEmpty(row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences));
            colors.UnionWith(NonEmpty(row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear).Occurrences));
        }
        return colors;
    }

    /// <inheritdoc />
    public IEnumerable<Key16> GetColorsFromState(bool acceptEmptyColor, bool isOnlyKnitRows)
    {
        // Design and yarn carrier colours share this one set, so a key used in both columns
        // appears once.
        var colors = new HashSet<Key16>();
        // With isOnlyKnitRows false every row of the state is read.
        foreach (IRowData row in State.Rows.Where(row => !isOnlyKnitRows || row.IsKnitRow))
        {
            // Unlike the range methods above, empty keys are collected here too and removed only
            // at the end, depending on acceptEmptyColor.
            colors.UnionWith(row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).Occurrences);
            colors.UnionWith(row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).Occurrences);
            colors.UnionWith(row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences);
            colors.UnionWith(row.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear).Occurrences);
        }
        if (!acceptEmptyColor)
        {
            // Key 0 is removed after all rows are united, so it is absent from the result whenever
            // acceptEmptyColor is false.
            colors.RemoveWhere(color => color.Key == 0);
        }
        return colors;
    }

    /// <inheritdoc />
    public Key16 GetMainColorOfColor(Key16 color)
    {
        // A sub colour carries its parent's main number in its low byte (ColorTableKeyExtension);
        // plating and multi-system keys are their own main colour.
        return new Key16(color.GetColorKeyMainNumber());
    }

    /// <inheritdoc />
    public int GetLastRowOfDesignColor(int fromRowIndex, int toRowIndex, Key16 color)
    {
        // Searching from toRowIndex downward makes the first hit the last row that uses the
        // colour. From > to, or no such row, gives -1.
        for (int rowIndex = toRowIndex; rowIndex >= fromRowIndex; rowIndex--)
        {
            // The design columns are checked (yarnCarrierColor false) on both beds.
            if (RowUsesColor(State.GetRowByIndex(rowIndex), color, false))
                return rowIndex;
        }
        return -1;
    }

    /// <inheritdoc />
    public Dictionary<Key16, int> GetLastRowsOfColors(int fromRowIndex, int toRowIndex, IEnumerable<Key16> colors)
    {
        // Duplicate colours in the input collapse here, so each colour is searched once.
        var missing = new HashSet<Key16>(colors);
        var result = new Dictionary<Key16, int>();
        // Stops as soon as every colour has been found, so rows further down are not read.
        for (int rowIndex = toRowIndex; rowIndex >= fromRowIndex && missing.Count > 0; rowIndex--)
        {
            // Each row is fetched once and tested against all colours still missing.
            IRowData row = State.GetRowByIndex(rowIndex);
            // ToList is needed because the loop removes from the set that the Where query
            // enumerates.
            foreach (Key16 color in missing.Where(color => RowUsesColor(row, color, false)).ToList())
            {
                result[color] = rowIndex;
                missing.Remove(color);
            }
        }
        // A colour never used in the range gets no entry; it is not mapped to -1. For example,
        // colours {5, 7} over rows 10 to 12, with row 12 using 5 and row 11 using 7, give {5: 12,
        // 7: 11}, and the loop ends after row 11.
        return result;
    }

    /// <inheritdoc />
    public int GetFirstRowOfColor(int fromRowIndex, int toRowIndex, Key16 color)
    {
        // Ascending search, so the first hit is the lowest row; -1 when none or when from > to.
        for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
        {
            if (RowUsesColor(State.GetRowByIndex(rowIndex), color, false))
                return rowIndex;
        }
        return -1;
    }

    /// <inheritdoc />
    public Dictionary<Key16, (Key16 designColor, int row)> GetFirstRowsOfYcColors(int fromRowIndex, int toRowIndex, IEnumerable<Key16> ycColors)
    {
        // The carrier colours still to be found; the search ends once this set is empty.
        var missing = new HashSet<Key16>(ycColors);
        var result = new Dictionary<Key16, (Key16 designColor, int row)>();
        // Each carrier colour maps to the design colour under it and the row where it first
        // appears.
        for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex && missing.Count > 0; rowIndex++)
        {
            IRowData row = State.GetRowByIndex(rowIndex);
            // Within a row the front bed is searched before the rear bed.
            for (int side = 0; side < 2; side++)
            {
                Key16[] ycs = YcColors(row, side == 0);
                Key16[] designs = DesignColors(row, side == 0);
                // Bound by the carrier array alone; a shorter design array is handled where the
                // result is written.
                for (int needle = 0; needle < ycs.Length; needle++)
                {
                    // Remove is true only for a colour still missing, so the first needle found
                    // wins and later ones are ignored.
                    if (missing.Remove(ycs[needle]))
                    {
                        // The design colour at the same needle of the same bed, or Key16.Empty
                        // when the design array does not reach that needle.
                        result[ycs[needle]] = (needle < designs.Length ? designs[needle] : Key16.Empty, rowIndex);
                    }
                }
            }
        }
        // Carrier colours not used in the range have no entry.
        return result;
    }

    /// <inheritdoc />
    public int GetLastRowOfYcInColorField(int fromRowIndex, int toRowIndex, Key16 colorIndex, Key16 designColorIndex)
    {
        // Top-down search, so the first row found is the last one that holds the pair.
        for (int rowIndex = toRowIndex; rowIndex >= fromRowIndex; rowIndex--)
        {
            IRowData row = State.GetRowByIndex(rowIndex);
            for (int side = 0; side < 2; side++)
            {
                Key16[] ycs = YcColors(row, side == 0);
                Key16[] designs = DesignColors(row, side == 0);
                // Bound by both arrays, since the carrier and design colour must be compared at
                // the same needle.
                for (int needle = 0; needle < ycs.Length && needle < designs.Length; needle++)
                {
                    // Both keys must match at one needle of one bed; a row that holds them at
                    // different needles does not count.
                    if (ycs[needle] == colorIndex && designs[needle] == designColorIndex)
                        return rowIndex;
                }
            }
        }
        // -1 when no row holds the carrier over that design colour.
        return -1;
    }

    /// <inheritdoc />
    public int GetLastRowOfYc(int fromRowIndex, int toRowIndex, Key16 colorIndex)
    {
        // Like GetLastRowOfDesignColor, but RowUsesColor reads the yarn carrier columns of both
        // beds.
        for (int rowIndex = toRowIndex; rowIndex >= fromRowIndex; rowIndex--)
        {
            if (RowUsesColor(State.GetRowByIndex(rowIndex), colorIndex, true))
                return rowIndex;
        }
        return -1;
    }

    /// <inheritdoc />
    public bool IsYcColorValid(IStateDataBase state, Key16 color, out bool wrongAssignment)
    {
        // Stays false on every path except a named carrier that is missing from the carrier table.
        wrongAssignment = false;
        // An empty carrier colour counts as valid.
        if (color.Key == 0)
            return true;

        // A state that is not a single-pattern state, or has no order or carrier table, makes
        // every non-empty colour invalid without a wrong assignment.
        ITableRefYc ycTable = (state as ISinglePatternStateDataBase)?.SinglePattern?.Order?.TableYc;
        if (ycTable == null)
            return false;

        // A plating or multi-system carrier colour is valid when each of its carriers is defined;
        // one that names an undefined carrier is a wrong assignment.
        IOrderData order = ((ISinglePatternStateDataBase)state).SinglePattern.Order;
        // Which carriers the colour stands for: a plating carrier gives its non-zero carriers, a
        // multi-system carrier its carriers or plating carriers, any other key only itself. Each
        // table is checked with Any before its indexer is used.
        IEnumerable<Key16> members = color.GetTableColorType() switch
        {
            TableColorTypes.PlatingYcColor => order.TablePlatingYarnCarrier.Any(item => item.Key == color) ? order.TablePlatingYarnCarrier[color].NonZeroYcColorKeys : null,
            TableColorTypes.MultiSystemYcColor => order.TableMultiSystemYarnCarrier.Any(item => item.Key == color) ? order.TableMultiSystemYarnCarrier[color].NonZeroYcOrPlatingYcColorKeys : null,
            _ => new[] { color },
        };
        // A plating or multi-system key without a table entry is invalid, but not a wrong
        // assignment.
        if (members == null)
            return false;

        // Every member must pass; the first one that fails ends the check.
        foreach (Key16 member in members)
        {
            // A plating carrier inside a multi-system entry is checked recursively. The nested
            // call's wrongAssignment is discarded, and any failure there marks this colour as
            // wrongly assigned.
            if (member.GetTableColorType() == TableColorTypes.PlatingYcColor)
            {
                if (!IsYcColorValid(state, member, out _))
                {
                    wrongAssignment = true;
                    return false;
                }
            }
            else if (!ycTable.Any(item => item.Key == member))
            {
                // True only when the missing carrier is a member of an entry. For example, plating
                // entry P with carriers B and C, where C is not in the carrier table, gives false
                // with wrongAssignment true. A plain carrier C that is missing gives false with
                // wrongAssignment false.
                wrongAssignment = color != member;
                return false;
            }
        }
        // Also reached when a plating or multi-system entry lists no non-zero carriers.
        return true;
    }

    /// <inheritdoc />
    public bool IsDesignColorValid(IStateDataBase state, Key16 color, out bool wrongAssignment)
    {
        // Set only in the plating and multi-system cases.
        wrongAssignment = false;
        // An empty design colour counts as valid.
        if (color.Key == 0)
            return true;

        // Design colours are checked against the pattern project's tables, not the order's.
        IPatternProjectData project = state.PatternProject;
        // The key's table colour type decides which table must hold it.
        switch (color.GetTableColorType())
        {
            // A plating key without an entry is invalid but not a wrong assignment. An entry whose
            // colours are not all defined is a wrong assignment.
            case TableColorTypes.PlatingColor:
                {
                    // A plating colour is valid when its entry exists and all its colours are
                    // defined; otherwise the assignment is wrong.
                    if (!project.TablePlatingColor.Any(item => item.Key == color))
                        return false;
                    // Empty member keys are skipped; every other member is checked recursively, so
                    // a member may itself be a plating or multi-system key.
                    wrongAssignment = !project.TablePlatingColor[color].ColorKeys.All(key => key.Key == 0 || IsDesignColorValid(state, key, out _));
                    // The result is always the opposite of wrongAssignment here.
                    return !wrongAssignment;
                }
            // Same rule as for plating colours, against the multi-system colour table.
            case TableColorTypes.MultiSystemColor:
                {
                    if (!project.TableMultiSystemColor.Any(item => item.Key == color))
                        return false;
                    wrongAssignment = !project.TableMultiSystemColor[color].ColorKeys.All(key => key.Key == 0 || IsDesignColorValid(state, key, out _));
                    return !wrongAssignment;
                }
            // Plain colours are never a wrong assignment.
            default:
                // A colour is valid when the colour table holds it or its main colour, so a sub
                // colour of a defined main colour passes.
                return project.TableColor.Any(item => item.Key == color || item.Key == GetMainColorOfColor(color));
        }
    }

    /// <inheritdoc />
    public string GetYcNumberAndNameOfYcItem(ITechnicStateData technicStateData, ITableItemRefYc itemYc, out int number)
    {
        // Four carriers per track (boards A to D, as the YCI values name them); the carriers of a
        // track are numbered from the outer left base position to the outer right one.
        if (itemYc.Track == 0)
        {
            // A carrier on no track has number 0 and is named by its key number.
            number = 0;
            return itemYc.Key.Key.ToString();
        }

        // Without a table to compare against, the carrier counts as the first of its track.
        int board = 1;
        if (itemYc.Table != null)
        {
            // Board = 1 + the number of carriers on the same track with a smaller base position.
            board = itemYc.Table.Where(item => item.Track == itemYc.Track && item.BasePosition < itemYc.BasePosition).Count() + 1;
        }
        // For example, track 2 with two carriers further left gives board 3, number 4 * 1 + 3 = 7
        // and the name "2C".
        number = 4 * (itemYc.Track - 1) + board;
        // The modulo wraps a fifth carrier on one track back to 'A', while its number still grows
        // past the track's four.
        string name = $"{itemYc.Track}{(char)('A' + (board - 1) % 4)}";
        // A description is only looked up for single-pattern states; other states get the bare
        // name.
        string description = technicStateData is ISinglePatternStateDataBase spState ? itemYc.GetDescription(spState.SinglePattern) : null;
        // The name stands alone when there is no description; otherwise the two are joined by a
        // space.
        return string.IsNullOrEmpty(description) ? name : $"{name} {description}";
    }

    /// <inheritdoc />
    public IEnumerable<Key16> GetYcColorKeysForTableItemRefMultiSystemYarnCarrier(IOrderData orderData, ITableItemRefMultiSystemYarnCarrier tableItemRefMultiSystemYarnCarrier, int index)
    {
        // The carrier at the given index of the multi-system entry; a plating carrier there gives
        // its own carriers.
        Key16[] keys = tableItemRefMultiSystemYarnCarrier.NonZeroYcOrPlatingYcColorKeys.ToArray();
        // An index outside the entry's carriers gives an empty sequence rather than an error.
        if (index < 0 || index >= keys.Length)
            return Enumerable.Empty<Key16>();

        // Indices count only the non-zero keys of the entry.
        Key16 key = keys[index];
        // A plating carrier at the index is expanded to its own non-zero carriers. For example,
        // keys [A, P] with P plating over [B, C] give [B, C] for index 1 and [A] for index 0.
        return key.GetTableColorType() == TableColorTypes.PlatingYcColor
            ? orderData.TablePlatingYarnCarrier[key].NonZeroYcColorKeys.ToList()
            : new List<Key16> { key };
    }

    /// <inheritdoc />
    public int GetTrackGroupIndex(int track, int trackCount)
    {
        // No track gives -1; the tracks 1..trackCount give their own number.
        if (track <= 0 || trackCount <= 0)
            return -1;
        // Tracks beyond trackCount wrap around. For example, track 5 with trackCount 4 gives (4 %
        // 4) + 1 = 1, and track 3 gives 3.
        return (track - 1) % trackCount + 1;
    }

    #endregion

    #region | Shape |

    /// <inheritdoc />
    public IReadOnlyList<ShapeRangeInfo> GetShapeRangesInsideOutside(IRowData row)
    {
        // The list alternates outside, inside, outside, so it always starts and ends with an
        // outside range.
        var ranges = new List<ShapeRangeInfo>();
        // Each inside span comes with its part number and its piece number, both copied into the
        // inside range.
        var inside = row.GetInsideShapeSpansWithPieceNumbers();
        // A row without inside spans gives an empty list, not one outside range covering the whole
        // row.
        if (inside.Count == 0)
            return ranges;

        // Outside before, between and after the inside spans (possibly empty): 2 * count + 1.
        int position = 0;
        // Sorted by start so the gaps between spans can be measured from the previous span's end.
        foreach (var (span, partNumber, kwPieceNumber) in inside.OrderBy(item => item.span.Start))
        {
            // Math.Max keeps the gap's count at 0 when a span starts at or before the previous
            // end, as with touching spans.
            ranges.Add(new ShapeRangeInfo { outside = true, span = new PhxSpan<int>(position, Math.Max(0, span.Start - position)) });
            ranges.Add(new ShapeRangeInfo { outside = false, span = span, multiPieceNumber = partNumber, kwPieceNumber = kwPieceNumber });
            // The next gap starts right after this span.
            position = span.Start + span.Count;
        }
        // Without a state the row ends at the last span, so the final outside range is empty.
        int needles = row.State?.NrOfNeedles ?? position;
        // For example, 10 needles with inside spans (2,3) and (7,2) give outside (0,2), inside
        // (2,3), outside (5,2), inside (7,2), outside (9,1).
        ranges.Add(new ShapeRangeInfo { outside = true, span = new PhxSpan<int>(position, Math.Max(0, needles - position)) });
        return ranges;
    }

    /// <inheritdoc />
    public PhxSpan<int> GetMaxInsideShapeWidthOfPattern()
    {
        // Start values that any real span replaces: left only decreases and right only increases.
        int left = int.MaxValue;
        int right = -1;
        foreach (IRowData row in State.Rows)
        {
            foreach (PhxSpan<int> span in row.GetInsideShapeSpans())
            {
                left = Math.Min(left, span.Start);
                // Right is the last needle inside, not the end past it.
                right = Math.Max(right, span.Start + span.Count - 1);
            }
        }
        // For example, spans (3,4) and (1,2) give left 1 and right 6, so (1,6); no inside span in
        // any row gives Empty.
        return right < 0 ? PhxSpan<int>.Empty : new PhxSpan<int>(left, right - left + 1);
    }

    /// <inheritdoc />
    public void CopyOutsideFormInformation(IRowData srcRow, IRowData dstRow, bool outerBordersOnly, int multiPieceNumber)
    {
        // The outside-shape information of this version is the needle form data.
        NeedleDataKind[] formKinds = { NeedleDataKind.FormFlags, NeedleDataKind.FormFlagsL1, NeedleDataKind.FormModuleKey, NeedleDataKind.FormModuleKeyL1, NeedleDataKind.FormPieceSeparation };
        // The shorter row decides, so no needle past either row's end is copied.
        int needles = Math.Min(srcRow.State.NrOfNeedles, dstRow.State.NrOfNeedles);
        if (!outerBordersOnly)
        {
            // All form kinds over the whole shared width.
            srcRow.CopyNeedles(0, needles, false, formKinds, dstRow);
            return;
        }

        // Outer borders only: the needles left of the first and right of the last inside span
        // (of the given piece; of all pieces when none is given).
        var inside = srcRow.GetInsideShapeSpansWithShapePartNumber().Where(item => multiPieceNumber < 0 || item.partNumber == multiPieceNumber).Select(item => item.span).ToList();
        // When the piece has no inside span in this row, the whole width is copied as if
        // outerBordersOnly were false.
        if (inside.Count == 0)
        {
            srcRow.CopyNeedles(0, needles, false, formKinds, dstRow);
            return;
        }
        // First is the leftmost inside needle; last is one past the rightmost inside needle.
        int first = inside.Min(span => span.Start);
        int last = inside.Max(span => span.Start + span.Count);
        // Copies needles 0 to first - 1. For example, with 20 needles and inside spans (4,3) and
        // (10,5), needles 0 to 3 and 15 to 19 are copied, while the gap 7 to 9 between the spans
        // is left alone.
        if (first > 0)
            srcRow.CopyNeedles(0, first, false, formKinds, dstRow);
        // Copies from last to the end of the shared width; nothing when the inside reaches the
        // end.
        if (last < needles)
            srcRow.CopyNeedles(last, needles - last, false, formKinds, dstRow);
    }

    /// <inheritdoc />
    public void CopyShapeFlags(IRowData srcRow, IRowData dstRow)
    {
        // Only FormFlags and FormFlagsL1 are copied, not the form module keys or piece separation.
        int needles = Math.Min(srcRow.State.NrOfNeedles, dstRow.State.NrOfNeedles);
        srcRow.CopyNeedles(0, needles, false, new[] { NeedleDataKind.FormFlags, NeedleDataKind.FormFlagsL1 }, dstRow);
    }

    /// <inheritdoc />
    public uint FirstRowUidOfFabricPieceWithData(uint startRowId, byte multiPieceNumber, CarriageDirection? carriageDirection)
    {
        // From the start row upward, the first row that knits inside the piece (in the given
        // direction, when one is given); uint.MaxValue when there is none.
        IRowData row = State.GetRowByUid(startRowId);
        // A start id that names no row gives null at once, so the method returns uint.MaxValue.
        for (; row != null; row = State.GetNextRow(row))
        {
            // The row must be a knit row and must have an inside span of exactly this piece
            // number.
            if (!row.IsKnitRow || !row.GetInsideShapeSpansWithShapePartNumber().Any(item => item.partNumber == multiPieceNumber))
                continue;
            // A row whose direction is not written never matches a given direction.
            if (carriageDirection.HasValue && row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != carriageDirection)
                continue;
            // The row's id is returned, not its index.
            return row.RowId;
        }
        return uint.MaxValue;
    }

    /// <inheritdoc />
    public Position<uint>[] CheckForAdjacentRectanglesAndGetPinPositions(List<(Position<uint> GlobalUpperLeft, Position<uint> GlobalBottomRight)> rectanglesPointsByIdToCheck)
    {
        // Each rectangle is pinned at its upper left corner; a rectangle touching one already
        // pinned at the same place is pinned one needle further right, so no two pins overlap.
        var pins = new List<Position<uint>>();
        // Only the upper left corner is used; the lower right corner plays no part.
        foreach (var (upperLeft, _) in rectanglesPointsByIdToCheck)
        {
            var pin = upperLeft;
            // Moves right one needle at a time until no earlier pin is on the same spot. For
            // example, three rectangles with upper left (5,2) get the pins (5,2), (6,2) and (7,2).
            while (pins.Any(p => p.X == pin.X && p.Y == pin.Y))
            {
                pin = new Position<uint>(pin.X + 1, pin.Y);
            }
            pins.Add(pin);
        }
        // One pin per rectangle, in the input order.
        return pins.ToArray();
    }

    #endregion

    #region | Machine |

    /// <inheritdoc />
    public Tuple<int, int> GetMaxRackingValueForClamp(IMachineData machineData)
    {
        // The machine data hold no clamp-specific racking limit: rows with a clamp may rack as far
        // as the rear bed does, to either side (Item1 left, Item2 right).
        int maxRacking = (int)machineData.Attrib.NeedleBed.MaxRackRear;
        // The same value goes to both sides, cast from the machine's rear rack limit.
        return Tuple.Create(maxRacking, maxRacking);
    }

    /// <inheritdoc />
    public bool GetCombRepeatWidthReducedHook(int gaugeId, double widthNBInch, ref int hookDist, ref int firstHookPos)
    {
        // The machine data of this version hold no comb hook table (no gauge gives a hook
        // distance or first hook position), so nothing is found and the values stay.
        return false;
    }

    /// <inheritdoc />
    public IEnumerable<IControlDataEnums.KnittingSystem> GetValidSystemsForSysFuncsOfRow(IRowData row)
    {
        // The row's written knitting system is the only valid one.
        IControlDataEnums.KnittingSystem? system = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
        // A row without a written system gives an empty sequence.
        return system.HasValue ? new[] { system.Value } : Array.Empty<IControlDataEnums.KnittingSystem>();
    }

    /// <inheritdoc />
    public Dictionary<NeedleActionId, SysFunction> GetNeedleActionToSysFuncMapping(IControlDataEnums.NeedleBed nb)
    {
        // The cam function that does each action on the given bed; a transfer gives to the other
        // bed (front beds give to the back bed and back beds to the front, as the cam import reads).
        bool isFront = nb == IControlDataEnums.NeedleBed.Front || nb == IControlDataEnums.NeedleBed.AuxFront;
        // AuxFront counts as a front bed here, so it too gives to the back bed.
        SysFunction give = isFront ? SysFunction.GiveToBackNeedleBed : SysFunction.GiveToFrontNeedleBed;
        // Cast-off actions and all other actions not listed here get no entry.
        var mapping = new Dictionary<NeedleActionId, SysFunction>
        {
            [NeedleActionId.Stitch] = SysFunction.Stitch,
            [NeedleActionId.Tuck] = SysFunction.Tuck,
            [NeedleActionId.SplitStitch] = SysFunction.GiveSplitt,
            [NeedleActionId.LoopSinking] = SysFunction.LoopSinking,
        };
        // The transfer actions are added after the base entries; none of them is a key there, so
        // nothing is overwritten.
        foreach (NeedleActionId transfer in transferActions)
        {
            mapping[transfer] = give;
        }
        return mapping;
    }

    /// <inheritdoc />
    public bool IsNeedleRaisingAction(NeedleActionId na)
    {
        // The raising actions the contract names (RFI1..RFI6, RHI, RPI, RNI) are another version's;
        // NeedleActionId holds none of them.
        return false;
    }

    /// <inheritdoc />
    public bool CheckTrackAssignment(out CheckTrackAssignmentErrorKind errorKind, out int errorTrack, out ITableItemRefYc yc1, out ITableItemRefYc yc2, IList<EvidenceMessage> errorList)
    {
        // The carriers sharing a track must be of one carrier type.
        errorKind = CheckTrackAssignmentErrorKind.noConflict;
        // All out values get defaults first, so every return path leaves them set.
        errorTrack = 0;
        yc1 = null;
        yc2 = null;
        // Without a carrier table there is nothing to check.
        if (tableYc == null)
            return true;

        // Carriers on track 0 are on no track and take part in no conflict.
        foreach (var track in tableYc.Where(item => item.Track != 0).GroupBy(item => item.Track))
        {
            // Each carrier is compared with the first of its track, so the first carrier of
            // another type is reported.
            ITableItemRefYc first = track.First();
            ITableItemRefYc other = track.FirstOrDefault(item => item.YarnCarrierType != first.YarnCarrierType);
            if (other != null)
            {
                errorKind = CheckTrackAssignmentErrorKind.ycTypeConflict;
                // The track number is the group key.
                errorTrack = track.Key;
                yc1 = first;
                yc2 = other;
                // The first conflicting track ends the check.
                return false;
            }
        }
        // Also reached when the table is empty.
        return true;
    }

    #endregion

    #region | Knitting elements |

    /// <inheritdoc />
    public KeFromDbReturnValue GetKeDataFromGuid(Guid guid, out IModuleData keData, IModuleCollection moduleCollection)
    {
        // A module already localized into the collection is taken from there; otherwise from the
        // repository, where a module of a negative validity version is invalid.
        moduleCollection ??= State?.PatternProject?.ModuleCollection;
        // Searches the hosts of the module collection for a module with this id; with no
        // collection at all the repository is asked directly.
        IModuleData localized = moduleCollection?.ModuleRegionHosts.Select(host => host.Module).FirstOrDefault(module => module != null && module.Id == guid);
        // A localized module is returned without checking its validity version.
        if (localized != null)
        {
            keData = localized;
            return KeFromDbReturnValue.KeIsLocalized;
        }

        // The repository item is read only when the module is not localized.
        keData = GetUncheckedKnittingElementFromDB(guid);
        // An id that names no module in the repository leaves keData null.
        if (keData == null)
            return KeFromDbReturnValue.KeNotFound;

        // A negative validity version marks the module invalid, but it is still handed out through
        // keData so callers can inspect it.
        return keData.MetaData.ValidOfVersion < 0 ? KeFromDbReturnValue.KeFoundButInvalid : KeFromDbReturnValue.KeIsFromDB;
    }

    /// <inheritdoc />
    public bool GetNeedleActionsFromGuid(Guid guid, out NeedleActionId naFront, out NeedleActionId naRear)
    {
        // needleActions keeps the pair found for each id, so the repository is asked once per id.
        if (!needleActions.TryGetValue(guid, out var actions))
        {
            // An id that is no needle action item gives Undefined on both beds and false. It is
            // not stored, so the next call asks again.
            if (repositoryProvider.GetItem(guid) is not IRepositoryNeedleAction needleAction)
            {
                naFront = NeedleActionId.Undefined;
                naRear = NeedleActionId.Undefined;
                return false;
            }
            // Only the two actions are kept, not the repository item.
            actions = (needleAction.FrontNeedleAction, needleAction.RearNeedleAction);
            needleActions[guid] = actions;
        }
        (naFront, naRear) = actions;
        return true;
    }

    /// <inheritdoc />
    public IModuleData GetUncheckedKnittingElementFromDB(Guid guid)
    {
        // An item that is not a module, or no item at all, gives null; the validity version is not
        // checked.
        return (repositoryProvider.GetItem(guid) as IRepositoryModule)?.ModuleData;
    }

    /// <inheritdoc />
    public IModuleData LoadAndLocalizeKe(Guid guid)
    {
        // The element from the database is localized into the state's module collection (without
        // a check; the callers test its validity version).
        KeFromDbReturnValue result = GetKeDataFromGuid(guid, out IModuleData module, null);
        // Already localized, not found, or no project: the module found, which may be null, is
        // returned unchanged. An invalid module is still localized.
        if (module == null || result == KeFromDbReturnValue.KeIsLocalized || State?.PatternProject == null)
            return module;

        // The caller receives the localizer's out module, not the one read from the repository.
        localizer.LocalizeKnittingElement(module, State.PatternProject.ModuleCollection, out IModuleData localizedModule);
        return localizedModule;
    }

    /// <summary>
    /// The form flags of the element's rows <paramref name="startRowIndex"/> to
    /// <paramref name="endRowIndex"/> (all rows when negative) at the needles that carry any.
    /// </summary>
    private static IEnumerable<FormFlags> FormFlagsOfModule(IRegionizedModuleData module, int startRowIndex = -1, int endRowIndex = -1)
    {
        // A null module or a module without rows yields nothing.
        IStateDataBase state = module?.StateData;
        if (state == null || state.NrOfRows == 0)
            yield break;

        // Negative means from the first row; an index past the end is clamped to the last row. For
        // example, 10 rows with start 3 and end 50 read rows 3 to 9.
        int from = startRowIndex < 0 ? 0 : Math.Min(startRowIndex, state.NrOfRows - 1);
        int to = endRowIndex < 0 ? state.NrOfRows - 1 : Math.Min(endRowIndex, state.NrOfRows - 1);
        // Rows are read lazily as the caller enumerates; the callers take ToList once so the rows
        // are read once.
        foreach (IRowData row in state.GetRowRange(from, to))
        {
            foreach (FormFlags flags in row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences)
            {
                // Needles without flags are skipped, so the encoder calls below see only flags
                // that are set.
                if (flags != 0)
                    yield return flags;
            }
        }
    }

    /// <summary>
    /// Reads the module for the id and, when a region kind is given, sets it as the module's active
    /// region kind.
    /// </summary>
    private IModuleData ModuleOfGuid(Guid guid, ModuleRegionKind? regionKind, IModuleCollection moduleCollection)
    {
        // The result kind is ignored, so modules found but invalid are used as well.
        GetKeDataFromGuid(guid, out IModuleData module, moduleCollection);
        // This changes the module object found, whether it comes from the collection or from the
        // repository.
        if (module != null && regionKind.HasValue)
            module.MetaData.ActiveRegionKind = regionKind.Value;
        return module;
    }

    /// <inheritdoc />
    public void GetNarrowingInfoFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth, IModuleCollection moduleCollection)
    {
        // -1 and -1 select all rows of the element.
        GetNarrowingInfoFromKe(ModuleOfGuid(guidOfKe, regionKind, moduleCollection), -1, -1, out shapeNarrowing, out overlapWidth);
    }

    /// <inheritdoc />
    public void GetNarrowingInfoFromKe(IRegionizedModuleData regionizedModuleData, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth)
    {
        // The narrowing look and overlap width stand in the element's form flags (FormFlagsEncoder).
        var flags = FormFlagsOfModule(regionizedModuleData).ToList();
        // Distinct and sorted, so each look appears once in ascending order.
        shapeNarrowing = flags.Select(FormFlagsEncoder.GetNarrowingLook).Distinct().OrderBy(look => look).ToList();
        overlapWidth = flags.Select(FormFlagsEncoder.GetNarrowingOverlapWidth).Distinct().OrderBy(width => width).ToList();
    }

    /// <inheritdoc />
    public void GetNarrowingInfoFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth)
    {
        // Same as the overload above, limited to the given row range with the clamping of
        // FormFlagsOfModule.
        var flags = FormFlagsOfModule(moduleData, startRowIndex, endRowIndex).ToList();
        shapeNarrowing = flags.Select(FormFlagsEncoder.GetNarrowingLook).Distinct().OrderBy(look => look).ToList();
        overlapWidth = flags.Select(FormFlagsEncoder.GetNarrowingOverlapWidth).Distinct().OrderBy(width => width).ToList();
    }

    /// <inheritdoc />
    public void GetWideningInfoFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<ShapeOverlapWidthWidening> overlapWidth, IModuleCollection moduleCollection)
    {
        // Reads all rows of the element with the given region kind active.
        GetWideningInfoFromKe(ModuleOfGuid(guidOfKe, regionKind, moduleCollection), -1, -1, out overlapWidth);
    }

    /// <inheritdoc />
    public void GetWideningInfoFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<ShapeOverlapWidthWidening> overlapWidth)
    {
        // Each widening overlap width appears once, in ascending order.
        overlapWidth = FormFlagsOfModule(moduleData, startRowIndex, endRowIndex).Select(FormFlagsEncoder.GetWideningOverlapWidth).Distinct().OrderBy(width => width).ToList();
    }

    /// <inheritdoc />
    public void GetWideningInfoFromKe(IRegionizedModuleData regionizedModuleData, out IList<ShapeOverlapWidthWidening> overlapWidth)
    {
        // Same as the overload above, over all rows of the element.
        overlapWidth = FormFlagsOfModule(regionizedModuleData).Select(FormFlagsEncoder.GetWideningOverlapWidth).Distinct().OrderBy(width => width).ToList();
    }

    /// <summary>
    /// The widths of the element's repeat ranges: the runs of needles with a repeat mark in its
    /// rows; the insert mode with a row offset is no attribute of this version's elements.
    /// </summary>
    private static void RepetitionWidths(IRegionizedModuleData module, int startRowIndex, int endRowIndex, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset)
    {
        // Always false.
        hasAttributeInsertModeWithRowOffset = false;
        // A SortedSet keeps each width once and in ascending order.
        var widths = new SortedSet<int>();
        IStateDataBase state = module?.StateData;
        if (state != null && state.NrOfRows > 0)
        {
            // Rows are clamped as in FormFlagsOfModule: negative means the whole range, and
            // indices past the end go to the last row.
            int from = startRowIndex < 0 ? 0 : Math.Min(startRowIndex, state.NrOfRows - 1);
            int to = endRowIndex < 0 ? state.NrOfRows - 1 : Math.Min(endRowIndex, state.NrOfRows - 1);
            foreach (IRowData row in state.GetRowRange(from, to))
            {
                // Each repeat segment contributes its needle count, so two segments of one width
                // give one entry.
                foreach (PhxSpan<int> segment in row.GetRepeatRowSegments())
                {
                    widths.Add(segment.Count);
                }
            }
        }
        // Empty when the module is missing or has no rows.
        repetitionWidth = widths.ToList();
    }

    /// <inheritdoc />
    public void GetRepetitionWidthFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset)
    {
        // A null collection makes GetKeDataFromGuid fall back to the current state's module
        // collection.
        RepetitionWidths(ModuleOfGuid(guidOfKe, regionKind, null), -1, -1, out repetitionWidth, out hasAttributeInsertModeWithRowOffset);
    }

    /// <inheritdoc />
    public void GetRepetitionWidthFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset)
    {
        // Reads the given rows of the element with the clamping of RepetitionWidths.
        RepetitionWidths(moduleData, startRowIndex, endRowIndex, out repetitionWidth, out hasAttributeInsertModeWithRowOffset);
    }

    /// <inheritdoc />
    public void GetRepetitionWidthFromKe(IRegionizedModuleData regionizedModuleData, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset)
    {
        // Reads all rows of the element.
        RepetitionWidths(regionizedModuleData, -1, -1, out repetitionWidth, out hasAttributeInsertModeWithRowOffset);
    }

    /// <inheritdoc />
    public void GetProcessingOrderFromKe(Guid guidOfKe, ModuleRegionKind? regionKind, out List<int> processingOrder)
    {
        // The element's rows are processed in their own order (bottom to top).
        IModuleData module = ModuleOfGuid(guidOfKe, regionKind, null);
        // The row indices 0 to NrOfRows - 1 in order; a missing module gives an empty list. For
        // example, 4 rows give [0, 1, 2, 3].
        processingOrder = Enumerable.Range(0, module?.StateData?.NrOfRows ?? 0).ToList();
    }

    #endregion

    #region | Binding off |

    /// <inheritdoc />
    public List<RangeInfo> BindingOffRangesOfRow(IPatternProjectData patternProject, IRowData row, INeedleDataBaseRw<KeKey16> formModuleKeys)
    {
        // A binding-off range is a run of needles that cast off on either bed.
        NeedleActionId[] front = NeedleActions(row, true);
        // Both beds are read because a needle that casts off on either bed belongs to a range.
        NeedleActionId[] rear = NeedleActions(row, false);
        Key16[] designFront = DesignColors(row, true);
        // Only the front bed's colours are read for the ranges.
        Key16[] ycFront = YcColors(row, true);
        var ranges = new List<RangeInfo>();
        // The shorter bed array sets the width, so needles covered by only one bed are ignored.
        int width = Math.Min(front.Length, rear.Length);
        // For example, front cast-offs at needles 3 to 5 and a rear cast-off at 6 give one span
        // (3,4), that is needles 3 to 6.
        foreach (PhxSpan<int> span in SpansOf(width, needle => castOffActions.Contains(front[needle]) || castOffActions.Contains(rear[needle])))
        {
            // ToNeedle is inclusive.
            int to = span.Start + span.Count - 1;
            // The current and the original needle bounds start equal.
            var range = new RangeInfo
            {
                Row = row,
                SrcRow = row,
                FromNeedle = span.Start,
                ToNeedle = to,
                FromNeedleOrg = span.Start,
                ToNeedleOrg = to,
                KeKey = formModuleKeys != null && span.Start < formModuleKeys.Length ? formModuleKeys[span.Start] : KeKey16.Empty,
                IsValid = true,
                IsWholeWidth = span.Start == 0 && span.Count == width,
            };
            // Design colours under the range, empty keys removed, each once, in needle order.
            range.Colors.AddRange(NonEmpty(designFront.Skip(span.Start).Take(span.Count)).Distinct());
            // The yarn carrier colours are gathered the same way, also from the front bed only.
            range.Ycolors.AddRange(NonEmpty(ycFront.Skip(span.Start).Take(span.Count)).Distinct());
            ranges.Add(range);
        }
        return ranges;
    }

    /// <inheritdoc />
    public List<RangeInfo> GetBindingOffRanges()
    {
        // Collects ranges from every row of the current state.
        var ranges = new List<RangeInfo>();
        foreach (IRowData row in State.Rows)
        {
            // The writeable form module keys are passed so each range can take its knitting
            // element key.
            var keys = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            ranges.AddRange(BindingOffRangesOfRow(State.PatternProject, row, keys));
        }
        // Ranges keep the order of rows and, within a row, of needles.
        return ranges;
    }

    /// <inheritdoc />
    public bool GetKnittingElementsFromBindingOffRanges(List<RangeInfo> bindingOffRanges, out Dictionary<KeKey16, IRegionizedModuleData> dictKeRegionDatas, bool isCloned)
    {
        // A fresh dictionary on every call, so entries from earlier calls never appear.
        dictKeRegionDatas = new Dictionary<KeKey16, IRegionizedModuleData>();
        // Ranges without a knitting element key are skipped.
        foreach (RangeInfo range in bindingOffRanges.Where(range => range.KeKey.Key != 0))
        {
            // Several ranges may share an element; the first one decides.
            if (dictKeRegionDatas.ContainsKey(range.KeKey))
                continue;
            // The module is looked up in the current state's collection, so State must be set.
            IRegionizedModuleData module = State.PatternProject.ModuleCollection.GetRegionizedModule(range.KeKey);
            // With isCloned the dictionary holds a clone, not the collection's own module
            // instance.
            if (module != null)
                dictKeRegionDatas[range.KeKey] = isCloned ? module.PhxClone() : module;
        }
        // True when at least one element was found.
        return dictKeRegionDatas.Count > 0;
    }

    /// <inheritdoc />
    public List<Key16> GetAdditionalColorsFromBindingOffRanges(IStateDataBase state)
    {
        // The design and yarn carrier colours of the binding-off ranges of the given state.
        IStateDataBase previous = State;
        // Assigning State runs the setter, so the derived data are cleared on entry and again on
        // restore, also for the original state.
        State = state;
        // The finally block restores the previous state even when reading the ranges throws.
        try
        {
            // Design and carrier colours of all ranges, each once.
            return GetBindingOffRanges().SelectMany(range => range.Colors.Concat(range.Ycolors)).Distinct().ToList();
        }
        finally
        {
            State = previous;
        }
    }

    /// <inheritdoc />
    public bool IsRangeKnitting(IRowData row, int from, int to)
    {
        // The front array sets the bound; the rear bed is read at the same needles.
        NeedleActionId[] front = NeedleActions(row, true);
        NeedleActionId[] rear = NeedleActions(row, false);
        // From and to are inclusive; from > to gives true without any check.
        for (int needle = from; needle <= to; needle++)
        {
            // A needle past the front array, or a needle that knits on neither bed, ends the test
            // with false.
            if (needle >= front.Length || (!IsKnittingAction(front[needle]) && !IsKnittingAction(rear[needle])))
                return false;
        }
        return true;
    }

    /// <inheritdoc />
    public List<PhxSpan<int>> GetTransferAndCastOffSpans(IRowData row, bool hasConsiderKeAndJacKeys)
    {
        // Both beds are read; a needle counts when either bed transfers or casts off.
        NeedleActionId[] front = NeedleActions(row, true);
        NeedleActionId[] rear = NeedleActions(row, false);
        bool IsTransferOrCastOff(NeedleActionId na) => transferActions.Contains(na) || castOffActions.Contains(na);
        // The spans cover only the width both bed arrays reach.
        return SpansOf(Math.Min(front.Length, rear.Length), needle => IsTransferOrCastOff(front[needle]) || IsTransferOrCastOff(rear[needle]));
    }

    /// <inheritdoc />
    /// <remarks>
    /// Written from the doc comment and the sort rows' message SOR_BeautifyRowsError ("fill spaces
    /// with the correct color was not in all cases successful"): in each knit row of the range
    /// (with doOnlyRowsWithRacking only the rows racked against the front bed), a needle that knits
    /// on a bed but has no design or carrier colour there takes the missing colours of the nearest
    /// knitting needle of the same bed that has them, left before right. Returns whether every
    /// such needle got its colours. isRowSeparated changes nothing here.
    /// </remarks>
    public bool BeautifyKnitRows(int fromRowIndex, int toRowIndex, bool isRowSeparated, bool doOnlyRowsWithRacking)
    {
        // Combined over all rows and both beds.
        bool allFilled = true;
        // Negative starts are raised to 0, and the loop never passes the last row of the state.
        for (int rowIndex = Math.Max(0, fromRowIndex); rowIndex <= toRowIndex && rowIndex < State.NrOfRows; rowIndex++)
        {
            // Only knit rows are filled.
            IRowData row = State.GetRowByIndex(rowIndex);
            if (!row.IsKnitRow)
                continue;
            // A racking value that is not written counts as 0, so such rows are skipped when only
            // racked rows are wanted.
            if (doOnlyRowsWithRacking && (row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0) == 0)
                continue;

            // The non-short-circuit &= always runs both sides, so the rear bed is filled even when
            // the front bed left gaps.
            allFilled &= FillColorGapsOfKnitNeedles(row, true);
            allFilled &= FillColorGapsOfKnitNeedles(row, false);
        }
        // False when any needle in any processed row found no source.
        return allFilled;
    }

    /// <summary>
    /// Fills the missing colours of knitting needles on one bed, writes the bed back only when
    /// something changed, and reports whether every gap was filled.
    /// </summary>
    private static bool FillColorGapsOfKnitNeedles(IRowData row, bool front)
    {
        // The three arrays are edited locally and written to the row only at the end.
        NeedleActionId[] actions = NeedleActions(row, front);
        Key16[] design = DesignColors(row, front);
        Key16[] yc = YcColors(row, front);
        // The shortest array bounds the work, so needles past any of them are neither filled nor
        // used as sources.
        int count = Math.Min(actions.Length, Math.Min(design.Length, yc.Length));
        // A source needle must knit and hold both colours.
        bool HasColors(int needle) => IsKnittingAction(actions[needle]) && design[needle].Key != 0 && yc[needle].Key != 0;

        // allFilled turns false when any gap has no source; changed decides whether the row is
        // written.
        bool allFilled = true, changed = false;
        for (int needle = 0; needle < count; needle++)
        {
            // Non-knitting needles and needles that already hold both colours are left as they
            // are.
            if (!IsKnittingAction(actions[needle]) || (design[needle].Key != 0 && yc[needle].Key != 0))
                continue;

            // Searches outward one needle at a time. At each distance the left needle is tried
            // before the right one.
            int source = -1;
            // For example, needle 3 without colours, needles 2 and 4 without colours and needle 1
            // with both: distance 1 finds nothing, distance 2 finds needle 1.
            for (int distance = 1; source < 0 && (needle - distance >= 0 || needle + distance < count); distance++)
            {
                if (needle - distance >= 0 && HasColors(needle - distance))
                    source = needle - distance;
                else if (needle + distance < count && HasColors(needle + distance))
                    source = needle + distance;
            }
            // A gap without any source stays empty, but the other gaps are still filled.
            if (source < 0)
            {
                allFilled = false;
                continue;
            }
            // Only the missing colour is taken; a colour already there is kept.
            if (design[needle].Key == 0)
                design[needle] = design[source];
            // A needle filled earlier in this loop already holds both colours, so it can serve as
            // the source for gaps further right.
            if (yc[needle].Key == 0)
                yc[needle] = yc[source];
            // Marks the bed for writing back.
            changed = true;
        }

        // A bed without changes is not written.
        if (changed)
        {
            if (front)
            {
                // Both the design and the carrier colours of the front bed are stored.
                WriteKeys(row, NeedleDataKind.ColorIndexFront, row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable(), design);
                WriteKeys(row, NeedleDataKind.YcDefinitionColorKeyFront, row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable(), yc);
            }
            else
            {
                // The rear bed is stored the same way through its own column kinds.
                WriteKeys(row, NeedleDataKind.ColorIndexRear, row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable(), design);
                WriteKeys(row, NeedleDataKind.YcDefinitionColorKeyRear, row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable(), yc);
            }
        }
        // Reports only this bed.
        return allFilled;
    }

    /// <summary>
    /// Copies the keys into the writeable data and stores it in the row under the given kind.
    /// </summary>
    private static void WriteKeys(IRowData row, NeedleDataKind kind, INeedleDataBaseRw<Key16> data, Key16[] keys)
    {
        // Bounded by both lengths, so a shorter key array leaves the remaining needles unchanged.
        for (int needle = 0; needle < keys.Length && needle < data.Length; needle++)
            data[needle] = keys[needle];
        // The data reach the row only through this Set.
        row.Set(kind, data);
    }

    /// <inheritdoc />
    public int FindLastRowOfStart(ISinglePatternStateDataBase state)
    {
        // The start ends below the first design row of the pattern.
        for (int rowIndex = 0; rowIndex < state.NrOfRows; rowIndex++)
        {
            // The start ends one row below the first design row, so a design row at index 0 gives
            // -1.
            if (state.GetRowByIndex(rowIndex).IsDesignRow)
                return rowIndex - 1;
        }
        // Without any design row, the whole state counts as the start.
        return state.NrOfRows - 1;
    }

    #endregion

    #region | Directions |

    /// <inheritdoc />
    public CarriageDirection? GetContrareDirection(CarriageDirection? carriageDirection) =>
        carriageDirection switch
        {
            CarriageDirection.LeftToRight => CarriageDirection.RightToLeft,
            CarriageDirection.RightToLeft => CarriageDirection.LeftToRight,
            CarriageDirection.LeftToRightYCA => CarriageDirection.RightToLeftYCA,
            CarriageDirection.RightToLeftYCA => CarriageDirection.LeftToRightYCA,
            _ => carriageDirection,
        };

    /// <inheritdoc />
    public bool IsDirectionLeftToRight(CarriageDirection? carDir) => carDir is CarriageDirection.LeftToRight or CarriageDirection.LeftToRightYCA;

    /// <inheritdoc />
    public bool IsDirectionRightToLeft(CarriageDirection? carDir) => carDir is CarriageDirection.RightToLeft or CarriageDirection.RightToLeftYCA;

    /// <inheritdoc />
    public bool IsVerticalDirection(CarriageDirection? carDir) =>
        carDir is CarriageDirection.VerticalKnittingPosYCA or CarriageDirection.VerticalUpperPosYCA or CarriageDirection.VerticalLowerPosYCA;

    /// <inheritdoc />
    public bool IsSameYarnDirection(CarriageDirection? carDir1, CarriageDirection? carDir2) =>
        (IsDirectionLeftToRight(carDir1) && IsDirectionLeftToRight(carDir2)) || (IsDirectionRightToLeft(carDir1) && IsDirectionRightToLeft(carDir2));

    /// <inheritdoc />
    public CarriageDirection? GetStartKnitDirection(IRowData actRow, SingleColorSpan[] singleColors, out bool isForcedDirection, out bool isOppositeDirection, ushort? ycColor, YcRangeInfo prevYcRange,
        bool isYcUsedFirstTimeInMSColor, bool isWorkInNeck, bool isWorkMultiFabricPiece, bool isWorkEntireWidth, bool isWorkJacquard, IList<EvidenceMessage> errorList)
    {
        // A direction written in the row's carriage direction column is forced; otherwise the
        // carrier continues opposite to its previous range.
        isOppositeDirection = false;
        // The row's written carriage direction, if any.
        CarriageDirection? instruction = actRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
        // A vertical instruction is not forced; the search goes on with the previous range.
        if (instruction.HasValue && !IsVerticalDirection(instruction))
        {
            // A written horizontal direction is taken as is.
            isForcedDirection = true;
            return instruction;
        }

        // Set here, so every path leaves it assigned.
        isForcedDirection = false;
        // The carrier's previous range must have a horizontal direction to be reversed.
        if (prevYcRange?.Direction != null && !IsVerticalDirection(prevYcRange.Direction))
        {
            isOppositeDirection = true;
            // For example, a previous range running LeftToRight gives RightToLeft, with
            // isOppositeDirection true.
            return GetContrareDirection(prevYcRange.Direction);
        }
        // Neither the row nor the previous range gives a direction.
        return null;
    }

    /// <inheritdoc />
    public CarriageDirection? GetStartKnitDirection(int actRowIndex, KeKey16[] keKeys, ushort[] keOffsetY, List<(PhxSpan<int> Range, byte Fabric, byte SubFabric)> shapeSpans, SingleColorSpan[] singleColors,
        out bool isForcedDirection, out bool isOppositeDirection, ushort? ycColor, YcRangeInfo prevYcRange, bool isYcUsedFirstTimeInMSColor, bool isWorkInNeck, bool isWorkMultiFabricPiece,
        bool isWorkEntireWidth, bool isWorkJacquard, IList<EvidenceMessage> errorList)
    {
        // The row-based overload decides first.
        CarriageDirection? direction = GetStartKnitDirection(State.GetRowByIndex(actRowIndex), singleColors, out isForcedDirection, out isOppositeDirection, ycColor, prevYcRange,
            isYcUsedFirstTimeInMSColor, isWorkInNeck, isWorkMultiFabricPiece, isWorkEntireWidth, isWorkJacquard, errorList);
        // Only when it finds nothing, and knitting element keys and colour spans are given, are
        // the elements consulted.
        if (direction.HasValue || keKeys == null || singleColors == null)
            return direction;

        // Without a row or carrier direction the knitting elements under the colour decide.
        CarriageDirection? moduleDirection = GetKnitDirectionByModules(keKeys, keOffsetY, singleColors.Select(color => color.span), out bool yarnOpposite);
        // The element-based answer replaces isOppositeDirection but leaves isForcedDirection
        // false.
        isOppositeDirection = yarnOpposite;
        // May still be null when no element row holds a direction.
        return moduleDirection;
    }

    /// <inheritdoc />
    public CarriageDirection? GetKnitDirectionByModules(KeKey16[] keKeys, ushort[] keOffsetY, IEnumerable<PhxSpan<int>> spans, out bool yarnOppositeDirection)
    {
        // The carriage direction that the knitting elements' own rows give at the element row of
        // the needles (the first one written); none when no element row has one.
        yarnOppositeDirection = false;
        // Without a module collection no element can be read.
        IModuleCollection collection = State?.PatternProject?.ModuleCollection;
        // Also the result when State or its project is null.
        if (collection == null)
            return null;

        // Spans are searched in the given order; the first usable direction ends the search.
        foreach (PhxSpan<int> span in spans)
        {
            // Bound by the span and by the key array.
            for (int needle = span.Start; needle < span.Start + span.Count && needle < keKeys.Length; needle++)
            {
                // Needles without a knitting element are skipped.
                if (keKeys[needle].Key == 0)
                    continue;
                // The element's own state, found in the collection by its key.
                IStateDataBase moduleState = collection.GetRegionizedModule(keKeys[needle])?.StateData;
                // The element row comes from the needle's y offset; without offsets it is the
                // element's first row.
                int moduleRow = keOffsetY != null && needle < keOffsetY.Length ? keOffsetY[needle] : 0;
                // Elements that are missing, or offsets past the element's last row, are skipped.
                if (moduleState == null || moduleRow >= moduleState.NrOfRows)
                    continue;
                // The direction written in that element row.
                CarriageDirection? direction = moduleState.GetRowByIndex(moduleRow).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                // Vertical directions are skipped, as in GetStartKnitDirection.
                if (direction.HasValue && !IsVerticalDirection(direction))
                    return direction;
            }
        }
        // No element row gave a horizontal direction.
        return null;
    }

    /// <inheritdoc />
    public bool EvaluateKnitOutDirection(ITableItemRefColorParameter colorParameterTableEntry, ushort ycColor, PhxSpan<int> actSpan, CarriageDirection? actDirection, KnitInAndOutInfo knitOutInfo,
        out CarriageDirection? knitOutDirection, out int knitOutToPos)
    {
        // The carrier knits out in the direction it knits the range, to the range's end on that side.
        knitOutDirection = null;
        // Defaults for the case without a horizontal direction.
        knitOutToPos = -1;
        // Left to right knits out at the last needle of the range. For example, span (4,6) gives
        // position 9.
        if (IsDirectionLeftToRight(actDirection))
        {
            knitOutDirection = actDirection;
            // The right end is inclusive: Start + Count - 1.
            knitOutToPos = actSpan.Start + actSpan.Count - 1;
            return true;
        }
        // Right to left knits out at the range's first needle; span (4,6) gives position 4.
        if (IsDirectionRightToLeft(actDirection))
        {
            knitOutDirection = actDirection;
            knitOutToPos = actSpan.Start;
            return true;
        }
        // A null or vertical direction gives false, with the out values left at null and -1.
        return false;
    }

    #endregion

    #region | Colour and yarn carrier ranges |

    /// <inheritdoc />
    public void ComputeColorRangesOfRows(int fromRowIndex, int toRowIndex)
    {
        // One colour range per run of needles of one design colour (front, else rear) inside the
        // shape; stored as the row's "IntarsiaColorRanges".
        for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
        {
            // Each row is read and its ranges are rebuilt from nothing.
            IRowData row = State.GetRowByIndex(rowIndex);
            Key16[] front = DesignColors(row, true);
            Key16[] rear = DesignColors(row, false);
            // The new ranges replace whatever the row's meta data held before.
            var ranges = new List<ColorRangeInfo>();
            // Ranges are built per inside span, so a range never crosses a span border.
            foreach (PhxSpan<int> inside in row.GetInsideShapeSpans())
            {
                // The front colour wins; a needle whose front colour is empty takes the rear
                // colour.
                Key16 ColorAt(int needle) => needle < front.Length && front[needle].Key != 0 ? front[needle] : needle < rear.Length ? rear[needle] : Key16.Empty;
                // Start of the current run of one colour.
                int start = inside.Start;
                // The loop runs one needle past the span so the last run is closed.
                for (int needle = inside.Start; needle <= inside.Start + inside.Count; needle++)
                {
                    // Extends the run while the colour stays the same.
                    if (needle < inside.Start + inside.Count && ColorAt(needle) == ColorAt(start))
                        continue;
                    // The run that just ended.
                    Key16 color = ColorAt(start);
                    // Runs of the empty colour give no range. For example, front colours
                    // [3,3,0,0,5,5] with empty rear colours give the ranges (0,2) of colour 3 and
                    // (4,2) of colour 5.
                    if (color.Key != 0)
                    {
                        ranges.Add(new ColorRangeInfo
                        {
                            Color = color,
                            Span = new PhxSpan<int>(start, needle - start),
                            LeftNeighbor = new ColorRangeInfo.NeighborInfo { color = start > 0 ? ColorAt(start - 1).Key : 0, isOutside = start == inside.Start },
                            RightNeighbor = new ColorRangeInfo.NeighborInfo { color = needle < front.Length ? ColorAt(needle).Key : 0, isOutside = needle == inside.Start + inside.Count },
                            UsedColorInfo = GetSingleColors(color.Key).Select(single => new ColorRangeInfo.SingleColorInfo(single.Key, single.GetColorKeyMainNumber())).ToHashSet(),
                            Valid = true,
                            IsWholeWidth = start == 0 && needle == row.State.NrOfNeedles,
                        });
                    }
                    // The needle that ended the run starts the next one.
                    start = needle;
                }
            }
            // Written even when the list is empty, so a row without colours still replaces its old
            // ranges.
            row.MetaData.SetCustomMetaData(CustomMetaDataKind.IntarsiaColorRanges, new CustomMetaDataItem { Value = ranges });
        }
    }

    /// <inheritdoc />
    public void ComputeYcRangesOfRows(int fromRowIndex, int toRowIndex, bool doLeftAndRightNeighborWithCa)
    {
        // Each row of the range is rebuilt in turn.
        for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
        {
            IRowData row = State.GetRowByIndex(rowIndex);
            // Per needle the front bed's data where it lays yarn, else the rear bed's.
            NeedleActionId[] naFront = NeedleActions(row, true);
            // Both beds are read so the rear bed can stand in where the front lays no yarn.
            NeedleActionId[] naRear = NeedleActions(row, false);
            Key16[] ciFront = DesignColors(row, true);
            Key16[] ciRear = DesignColors(row, false);
            Key16[] ycFront = YcColors(row, true);
            Key16[] ycRear = YcColors(row, false);
            // Bound by both action arrays.
            for (int needle = 0; needle < naFront.Length && needle < naRear.Length; needle++)
            {
                // The rear bed counts only where the front lays no yarn and the rear does.
                if (!IsYarnAction(naFront[needle]) && IsYarnAction(naRear[needle]))
                {
                    // The merged values live only in these local arrays, which are passed on;
                    // nothing here writes them back to the row.
                    naFront[needle] = naRear[needle];
                    ciFront[needle] = ciRear[needle];
                    ycFront[needle] = ycRear[needle];
                }
            }

            // The knit areas with their piece and primary part numbers; ranges never cross their
            // borders.
            var knitAreas = row.GetInsideShapeSpansWithPieceNumbers().Select(item => (item.span, item.partNumber, item.kwPrimaryPatternPartNumber)).ToList();
            // Only the merged front arrays are passed, the other caches stay null. A CA that is
            // not automatic counts as a CA in the row.
            List<YcRangeInfo> ranges = ComputeYcRangesOfRowByDataOnly(naFront, ciFront, ycFront, null, null, null, null, null, null, null, null, null, null,
                !row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).IsAuto, knitAreas, rowIndex, doLeftAndRightNeighborWithCa);

            // The row's carriage direction, where written, is the direction of its ranges.
            CarriageDirection? direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
            // Every range of a row gets the row's direction, or null when none is written.
            foreach (YcRangeInfo range in ranges)
            {
                range.Direction = direction;
                // A vertical direction is not kept as the last horizontal one.
                range.LastHorizontalDirection = IsVerticalDirection(direction) ? null : direction;
                // Forced whenever the row names a direction, vertical ones included.
                range.IsForcedDirection = direction.HasValue;
            }
            // Replaces the row's earlier carrier ranges.
            row.MetaData.SetCustomMetaData(CustomMetaDataKind.YcColorRanges, new CustomMetaDataItem { Value = ranges });
        }
    }

    /// <inheritdoc />
    public List<YcRangeInfo> ComputeYcRangesOfRowByDataOnly(NeedleActionId[] naFrontCache, Key16[] ciFrontCache, Key16[] ycFrontCache, FormFlags[] shapeFlagsCache, ExpandFlags[] expandFlagsCache,
        KeKey16[] keKeyCache, JKey16[] jacKeyCache, ushort[] keOffsetX, ushort[] keOffsetY, ushort[] caOffsetX, ushort[] caOffsetY, uint[] sourceRowCache, ushort[] sourceNeedleCache, bool isCaInRow,
        IReadOnlyList<(PhxSpan<int> Range, byte Fabric, byte SubFabric)> knitAreas, int rowIndex, bool doLeftAndRightNeighborWithCa)
    {
        // A yarn carrier range: the needles of one knit area from the first to the last one that
        // a main carrier colour lays yarn on, without another carrier colour in between (a
        // plating or multi-system carrier stands for each of its carriers). Needles without yarn
        // do not end a range.
        var ranges = new List<YcRangeInfo>();
        // Each knit area is scanned on its own, so ranges never reach across areas.
        foreach (var (area, fabric, subFabric) in knitAreas)
        {
            // Open ranges keyed by single main carrier colour, each with the last needle where
            // that colour laid yarn.
            var open = new Dictionary<ushort, (YcRangeInfo Range, int LastNeedle)>();

            // Closes a range at the last needle where its colour laid yarn, so needles without
            // yarn after that needle do not widen it.
            void Close(ushort color)
            {
                // The range's start is kept; only its count is set here.
                var (range, lastNeedle) = open[color];
                // Count = last needle - start + 1.
                range.Span = new PhxSpan<int>(range.Span.Start, lastNeedle - range.Span.Start + 1);
                ranges.Add(range);
                // After removal, the colour's next appearance opens a new range.
                open.Remove(color);
            }

            // Bound by the area and by the action array.
            for (int needle = area.Start; needle < area.Start + area.Count && needle < naFrontCache.Length; needle++)
            {
                // The merged carrier colour of the needle.
                Key16 yc = ycFrontCache[needle];
                // Needles without yarn or without a carrier are skipped without closing anything.
                if (!IsYarnAction(naFrontCache[needle]) || yc.Key == 0)
                    continue;

                // The carrier key is broken into its single carriers' main colours, each once. A
                // plating or multi-system carrier thus keeps several ranges open at once.
                var singles = GetSingleColors(yc.Key).Select(GetSingleMainColor).Distinct().ToList();
                // An open range whose colour the needle does not use is closed, because another
                // carrier now lays yarn. ToList is needed since Close removes from the dictionary.
                foreach (ushort color in open.Keys.Where(color => !singles.Contains(color)).ToList())
                {
                    // For example, carriers A A - A B B A A, where - lays no yarn, give A over
                    // needles 0 to 3, B over 4 and 5, and a new A range over 6 and 7.
                    Close(color);
                }
                // Each single colour continues its open range or opens a new one.
                foreach (ushort single in singles)
                {
                    if (!open.TryGetValue(single, out var entry))
                    {
                        // A new range starts here with count 1; Close later sets its real count.
                        entry = (new YcRangeInfo(single, needle, 1, fabric, subFabric, rowIndex), needle);
                    }
                    // Records the needle's design and carrier colour in the range.
                    AddUsedColor(entry.Range, ciFrontCache[needle].Key, yc.Key, single, needle);
                    // Stores the range with this needle as its latest yarn needle.
                    open[single] = (entry.Range, needle);
                }
            }
            // Ranges still open at the area's end are closed there.
            foreach (ushort color in open.Keys.ToList())
            {
                Close(color);
            }
        }
        // Sorted by start needle across all areas.
        return ranges.OrderBy(range => range.Span.Start).ToList();
    }

    /// <summary>
    /// Adds the needle to the range's used colours, extending the last entry of the same colours.
    /// </summary>
    private static void AddUsedColor(YcRangeInfo range, ushort designColor, ushort ycColor, ushort singleYcColor, int needle)
    {
        // Only the latest entry can be extended.
        YcRangeInfo.UsedColorInfo last = range.UsedColors.LastOrDefault();
        // It is extended when the colours match and the needle follows it directly; a needle
        // skipped for lack of yarn starts a new entry.
        if (last != null && last.DesignColor == designColor && last.YcDefinitionColor == ycColor && last.Span.Start + last.Span.Count == needle)
        {
            // Grows the entry by one needle.
            last.Span = new PhxSpan<int>(last.Span.Start, last.Span.Count + 1);
            return;
        }
        // A new entry of one needle at this position.
        range.UsedColors.Add(new YcRangeInfo.UsedColorInfo(designColor, designColor, ycColor, singleYcColor, needle, 1));
    }

    #endregion

    #region | Stitch length |

    /// <inheritdoc />
    public void SetStitchLength(IControlDataStitchLengthFront cdSrcStitchLengthFront, IControlDataStitchLengthRear cdSrcStitchLengthRear, Key16[] ndSrcStitchLengthFrontCache,
        Key16[] ndSrcStitchLengthRearCache, ref Key16[] ndDestStitchLengthFrontCache, ref Key16[] ndDestStitchLengthRearCache, int startSrcPos, int cntPos, int startDestPos, sbyte rackingAmount,
        ref bool[] stitchLengthFrontFromControlColumn, ref bool[] stitchLengthRearFromControlColumn, ref bool isUsedNullFront, ref bool isUsedNullRear)
    {
        // The needles' own stitch lengths are copied; a needle without one (key 0) takes the
        // source row's control column value, which is flagged. The rear bed is shifted by the
        // racking. The destination arrays grow to hold what is copied.
        int destEnd = startDestPos + cntPos + Math.Abs(rackingAmount);
        // Room for the copied needles plus the largest racking shift. For example, startDestPos
        // 10, cntPos 5 and racking -2 give 17.
        EnsureLength(ref ndDestStitchLengthFrontCache, destEnd);
        EnsureLength(ref ndDestStitchLengthRearCache, destEnd);
        // The flag arrays grow together with the key arrays, so both always have room for the same
        // needles.
        EnsureLength(ref stitchLengthFrontFromControlColumn, destEnd);
        EnsureLength(ref stitchLengthRearFromControlColumn, destEnd);

        // One source needle per step, copied to the front and to the racked rear position.
        for (int i = 0; i < cntPos; i++)
        {
            // The same source needle feeds both beds.
            int src = startSrcPos + i;
            // The front bed is not shifted.
            CopyStitchLength(ndSrcStitchLengthFrontCache, src, ndDestStitchLengthFrontCache, stitchLengthFrontFromControlColumn, startDestPos + i, cdSrcStitchLengthFront?.Key, ref isUsedNullFront);
            // The rear destination is shifted by the racking. For example, racking -2 at
            // destination 5 writes rear needle 3.
            int destRear = startDestPos + i + rackingAmount;
            // Rear needles racked past the left edge are dropped.
            if (destRear >= 0)
                CopyStitchLength(ndSrcStitchLengthRearCache, src, ndDestStitchLengthRearCache, stitchLengthRearFromControlColumn, destRear, cdSrcStitchLengthRear?.Key, ref isUsedNullRear);
        }
    }

    /// <summary>
    /// Copies one needle's stitch length key, or falls back to the control column value and flags
    /// the needle.
    /// </summary>
    private static void CopyStitchLength(Key16[] source, int src, Key16[] dest, bool[] fromControlColumn, int dst, Key16? controlKey, ref bool isUsedNull)
    {
        // A null source or a position outside it counts as no key.
        Key16 key = source != null && src >= 0 && src < source.Length ? source[src] : Key16.Empty;
        // A needle's own key is copied and the needle is marked as not coming from the control
        // column.
        if (key.Key != 0)
        {
            dest[dst] = key;
            fromControlColumn[dst] = false;
            return;
        }
        // Flagged even when no control value exists, so EvaluateStitchLength can decide later.
        fromControlColumn[dst] = true;
        // With a control value the key is written now.
        if (controlKey.HasValue)
            dest[dst] = controlKey.Value;
        else
            isUsedNull = true;
    }

    /// <summary>
    /// Grows an array to at least the given length and never shrinks it.
    /// </summary>
    private static void EnsureLength<T>(ref T[] array, int length)
    {
        // A null array is created at the needed length.
        if (array == null)
            array = new T[length];
        else if (array.Length < length)
            Array.Resize(ref array, length);
    }

    /// <inheritdoc />
    public void EvaluateStitchLength(IRowData row, bool[] stitchLengthFrontFromControlColumn, bool[] stitchLengthRearFromControlColumn, Key16? defaultKeyFront, Key16? defaultKeyRear, bool isUsedNullFront,
        bool isUsedNullRear)
    {
        // Null caches mean the row's own values are kept, and only the flagged needles change.
        EvaluateStitchLength(row, null, null, stitchLengthFrontFromControlColumn, stitchLengthRearFromControlColumn, defaultKeyFront, defaultKeyRear, isUsedNullFront, isUsedNullRear);
    }

    /// <inheritdoc />
    public void EvaluateStitchLength(IRowData row, Key16[] ndDestStitchLengthFrontCache, Key16[] ndDestStitchLengthRearCache, bool[] stitchLengthFrontFromControlColumn,
        bool[] stitchLengthRearFromControlColumn, Key16? defaultKeyFront, Key16? defaultKeyRear, bool isUsedNullFront, bool isUsedNullRear)
    {
        // The flagged needles take the row's control column value (the default where the column
        // has none, and where a copied control value was empty); the cached values go to the row.
        EvaluateStitchLengthSide(row, NeedleDataKind.StitchLengthIndexFront, row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key,
            ndDestStitchLengthFrontCache, stitchLengthFrontFromControlColumn, defaultKeyFront, isUsedNullFront);
        // The rear bed is evaluated the same way through its own columns.
        EvaluateStitchLengthSide(row, NeedleDataKind.StitchLengthIndexRear, row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key,
            ndDestStitchLengthRearCache, stitchLengthRearFromControlColumn, defaultKeyRear, isUsedNullRear);
    }

    /// <summary>
    /// Writes the cached values to the row and then overrides the flagged needles with the control
    /// column or default key.
    /// </summary>
    private static void EvaluateStitchLengthSide(IRowData row, NeedleDataKind kind, Key16? controlKey, Key16[] cache, bool[] fromControlColumn, Key16? defaultKey, bool isUsedNull)
    {
        // Starts from the row's own values, so needles beyond the cache keep them.
        INeedleDataBaseRw<Key16> data = row.GetOrDefault<INeedleDataStitchLengthIndex>(kind).GetWriteable();
        // The row's control column wins over the default.
        Key16? flaggedKey = controlKey ?? defaultKey;
        // Runs over the row's needle count; the cache and flag arrays may be shorter.
        for (int needle = 0; needle < data.Length; needle++)
        {
            // The cached value is taken first.
            if (cache != null && needle < cache.Length)
                data[needle] = cache[needle];
            // A flagged needle is then overridden.
            if (fromControlColumn != null && needle < fromControlColumn.Length && fromControlColumn[needle])
            {
                // With a key available the flagged needle takes it; without one it is emptied only
                // when isUsedNull is set and otherwise keeps the cached value.
                if (flaggedKey.HasValue)
                    data[needle] = flaggedKey.Value;
                else if (isUsedNull)
                    data[needle] = Key16.Empty;
            }
        }
        // Stores the whole bed in the row.
        row.Set(kind, data);
    }

    /// <inheritdoc />
    public void SetAndEvaluateStitchLength(IRowData srcRow, IRowData dstRow, int srcFromPos, int srcCntPos, int dstFromPos, Key16? defaultKeyFront, Key16? defaultKeyRear)
    {
        // The destination starts from dstRow's own values, so needles outside the copied range
        // keep theirs.
        Key16[] destFront = dstRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).CopyToArray();
        Key16[] destRear = dstRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).CopyToArray();
        // Flag arrays of the destination's length; SetStitchLength grows them when needed.
        bool[] fromControlFront = new bool[destFront.Length];
        bool[] fromControlRear = new bool[destRear.Length];
        // Filled by SetStitchLength.
        bool isUsedNullFront = false;
        bool isUsedNullRear = false;
        // Copies without racking, taking fallbacks from the source row's control column.
        SetStitchLength(srcRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront), srcRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear),
            srcRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).CopyToArray(),
            srcRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).CopyToArray(), ref destFront, ref destRear, srcFromPos, srcCntPos, dstFromPos, 0,
            ref fromControlFront, ref fromControlRear, ref isUsedNullFront, ref isUsedNullRear);
        // The control column values copied into the destination are its own from now on.
        for (int needle = 0; needle < fromControlFront.Length; needle++)
            fromControlFront[needle] = false;
        // With every flag cleared, EvaluateStitchLength only writes the arrays, and isUsedNull no
        // longer changes any needle.
        for (int needle = 0; needle < fromControlRear.Length; needle++)
            fromControlRear[needle] = false;
        // Writes both beds of the destination row.
        EvaluateStitchLength(dstRow, destFront, destRear, fromControlFront, fromControlRear, defaultKeyFront, defaultKeyRear, isUsedNullFront, isUsedNullRear);
    }

    #endregion
}
