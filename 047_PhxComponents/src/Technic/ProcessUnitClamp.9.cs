using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Phx.Components.Technic;

public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
{
        /// <summary>
        /// Per-yarn-carrier bookkeeping of where a carrier is used, with a first and a second usage
        /// range and the section flags it appears in.
        /// </summary>
        private class YcUsage
    {
        /// <summary>
        /// If the first usage of this color is section 1, the home position is right of this color key.
        /// </summary>
        public bool isHomePositionLeft;

        public IRowData startRowFirstUsage;
        public IRowData endRowFirstUsage;

        public IRowData startRowSecondUsage;
        public IRowData endRowSecondUsage;

        public bool usedInSection2;
        public bool usedInSection3;
        public Key16 designColor;
        public Key16 definitionColorKey;
        public IRowData firstRowSection2;
        public IRowData lastRowSection1;
        public IRowData maxEndRow;
    }

    /// <summary>
    /// Keyed by yarn carrier key, one usage record per carrier.
    /// </summary>
    private readonly Dictionary<Key16, YcUsage> ycUsages = [];

    private Key16 rs17cycle = Key16.Empty;


    private readonly List<IRowData> rowsKnitInBeforeStart = [];

    // Description of the colorFieldsWithoutGap
    // variable colorFields[colorKey] is a list of all rows where colorKey is not clamped. In this list there
    // are continous ranges of rows described as semi-open intervals rowBegin,rowEnd]. E.g. the first element 
    // of this list describes rows rowBegin+1,rowBegin+2,...,rowEnd
    // Pruning this to elimianate rows where the transition between rows has a gap is only possible in phase 2
    // when all lockedness is already determined. Pruning it after phase 2 but before phase 3 results in colours
    // being clamped in the middle of a transition which is not allowed
    // structure: Dict<ycKey,Dict<designColorKey,List<colorField>>>
    private readonly Dictionary<Key16, Dictionary<Key16, List<colorField>>> colorFieldsWithoutGap = [];

    // required for determining preferred clamp positions, similar to colorFieldsWithoutGap but includes rows with gap
    private readonly Dictionary<Key16, Dictionary<Key16, List<colorField>>> colorFieldsWithGap = [];

    //list of keys of YCs which fulfil the criteria of being a comb yc based on technic color
    private readonly Dictionary<Key16, List<IRowData>> combThreadRows = [];

    private readonly List<string> clampConflictList = [];
    private readonly List<string> clampOpenConflictList = [];
    private readonly List<string> senBorderConflictList = [];
    private readonly List<string> ycKnitsAlreadyList = [];
    private readonly List<uint> toBorderPosInsteadClampRowIdList = [];
    private readonly List<string> ycKnitsSoonList = [];
    private readonly Dictionary<Key16, List<string>> ycWrongSideList = [];

    private readonly List<(uint? rowId, uint pin, ControlDataKind? cdKind)> clampConflictPinPositions = [];
    private readonly List<(uint? rowId, uint pin, ControlDataKind? cdKind)> clampOpenConflictPinPositions = [];
    private readonly List<(uint? rowId, uint pin, ControlDataKind? cdKind)> senBorderConflictPinPositions = [];
    private readonly List<(uint? rowId, uint pin, ControlDataKind? cdKind)> ycKnitsAlreadyPinPositions = [];
    private readonly List<(uint? rowId, uint pin, ControlDataKind? cdKind)> ycKnitsSoonPinPositions = [];
    private readonly Dictionary<Key16, List<(uint? rowId, uint pin, ControlDataKind? cdKind)>> ycWrongSidePinPositions = [];

    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

    private readonly List<ForcedClampOpen> forcedClampOpenList = [];

    // keeps track of all rows whose transition is locked. This is used in phase 3 to check which rows cannot be clamp rows
    private readonly List<IRowData> rowsFloatLock = [];

    // keeps track of all pseudoYc
    private readonly HashSet<Key16> pseudoYc = [];

    // keys of all yarn carriers in use
    private readonly HashSet<Key16> ycInUse = new HashSet<Key16>();

    private class ClampRow
    {
        public Key16 ycColor;
        public Key16 designColor;
        public IRowData rowDest;
        public IRowData colorFieldRow;
        public bool separateRowRequired;
        public bool isFromControlColumn;
    }

    private class ForcedClampOpen
    {
        public IRowData row;
        public Key16 ycColor;
        public ushort forcedClampOpenValue;
    }

    private struct RowRange
    {
        public IRowData From;
        public IRowData To;
    }

    /// <summary>
    /// When comb-thread rows were collected, every carrier in the last row of each comb thread is
    /// clamped in that row without a separate row; otherwise a separate clamp row is inserted at
    /// the first row for each comb-thread color coming from a Sintral function.
    /// </summary>
    private void ClampCombThreadIfClampingDisableAfterKnitIn(int fromRowIndex)
    {
        if (combThreadRows.Any())
        {
            foreach (KeyValuePair<Key16, List<IRowData>> combThread in combThreadRows)
            {
                // Last() throws on an empty list, so every list stored in combThreadRows must hold
                // at least one row.
                IRowData lastRow = combThread.Value.Last();
                foreach (IControlDataYcRw ycRw in lastRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable())
                {
                    ClampRow clampRow = new ClampRow() { ycColor = ycRw.YcColorKey, designColor = ycRw.UsedDesignColorKey, separateRowRequired = false, rowDest = lastRow, colorFieldRow = lastRow };
                    AddToClampList(clampRow);
                }
            }
        }
        else
        {
            // Entries with key 65535 are skipped and never considered as comb-thread colors.
            foreach (ITableItemRefColorParameter cpEntry in tableCp.Where(entry => entry.Key.Key != 65535))
            {
                if (IsCombThreadColor(cpEntry.Key))
                {
                    Key16 ycColor = GetYcColor(cpEntry.Key);
                    if (tableYc.TableTechnicColor[cpEntry.Key].IsFromSintralFunction)
                    {
                        // First() throws when the pattern has no rows.
                        IRowData firstRow = State.Rows.First();
                        ClampRow clampRow = new ClampRow() { ycColor = ycColor, designColor = cpEntry.Key, separateRowRequired = true, rowDest = firstRow, colorFieldRow = firstRow };
                        InsertClampRow(firstRow, clampRow, false, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the last row, scanning backwards, whose yarn insert data contains the used start
    /// key, or null when no start key is set or no row contains it.
    /// </summary>
    private IRowData GetLastRowOfStart()
    {
        KeKey16 startKey = State.UsedStartKey; 
        if (startKey.Key == KeKey16.Empty.Key)
        {
            return null;
        }
        foreach (IRowData row in Enumerable.Reverse(State.Rows))
        {
            INeedleDataKeKey nd = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            if (nd.Contains(startKey))
            {
                return row;
            }
        }
        return null;
    }

    //-------------------------------------------------------------------
    // Fills the list colorFields with color areas. If a color is reverted, the corresponding color field is cut off.
    //-------------------------------------------------------------------
    private class colorField
    {
        public IRowData rowBegin;    // open interval start
        public IRowData rowEnd;      // open interval end
        public Key16 ycColor;
        public Key16 designColor;        
    }

    private readonly Dictionary<Key16, IRowData> lastYcRows = [];

    /// <summary>
    /// Builds colorFields[cptColor][ycKey] as a list of row ranges; a new range starts when the
    /// visual row distance to the end of the previous range exceeds maxGap.
    /// </summary>
    private void GetColorFields(System.Collections.Generic.Dictionary<Phx.Components.Data.Key16, System.Collections.Generic.Dictionary<Phx.Components.Data.Key16, System.Collections.Generic.List<ProcessUnitClamp.colorField>>> colorFields, bool ignoreCPT)
    {
        foreach (IRowData row in State.Rows)
        {
            IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            foreach (IControlDataYcRw ycRw in ycs.GetWriteable())
            {
                Key16 ycKey = ycRw.YcColorKey;
                Key16 cptColor = GetCPTColor(ycRw);

                // With ignoreCPT set, only directly adjacent rows stay in one range: rows 10 and
                // 11 continue a range, rows 10 and 12 (gap 2) start a new one.
                int maxGap = 1;
                if (!ignoreCPT)
                    maxGap = tableCp[cptColor].KnitOut.GetCountRowsNotUsed();

                if (!colorFields.ContainsKey(cptColor))
                {
                    colorFields[cptColor] = [];
                }
                
                colorField colorAreaEntry;
                if (!colorFields[cptColor].ContainsKey(ycKey))
                {
                    // there is no color area entry
                    colorFields[cptColor][ycKey] = [];
                    colorField colorAreaEntry1= new colorField() {rowBegin = row, designColor = ycRw.UsedDesignColorKey, ycColor = ycKey};
                    colorFields[cptColor][ycKey].Add(colorAreaEntry1);
                    colorAreaEntry = colorAreaEntry1;
                }
                else
                {
                    // there is a color field, check if it breaks (happens when search color is knit out between row index of last entry and current row index)
                    colorAreaEntry = colorFields[cptColor][ycKey].Last();
                    // rowEnd is always set before an entry is reused, so it is never null here.
                    int rowGapBetween = row.VisualRowNumber - colorAreaEntry.rowEnd.VisualRowNumber;

                    if (rowGapBetween > maxGap)
                    {
                        colorField colorAreaEntry1 = new colorField() { rowBegin = row, designColor = ycRw.UsedDesignColorKey, ycColor = ycKey };
                        colorFields[cptColor][ycKey].Add(colorAreaEntry1);
                        colorAreaEntry = colorAreaEntry1;                        
                    }
                }
                
                // Every row where the carrier appears extends the current range, so rowEnd is the
                // last row seen for this carrier.
                colorAreaEntry.rowEnd = row;
                // Overwritten on every occurrence, so after the loop each carrier maps to the last
                // row it appears in.
                lastYcRows[ycKey] = row;

            }
        }

        // build color fields for comb thread
        List<ITableItemRefTechnicColor> fictiveColorTableEntries = tableYc.TableTechnicColor.Where(x => x.IsFromSintralFunction).ToList();
        foreach (ITableItemRefTechnicColor fictiveColorTableEntry in fictiveColorTableEntries)
        {
            // Comb-thread colors get a placeholder range at row index 0 unless clamping is
            // disabled after knit-in; an existing entry is left untouched.
            if (IsCombThreadColor(fictiveColorTableEntry.Key)&&!Configuration.IsClampingDisableAfterKnitIn)
            {
                // the main color number matches to the yarn carrier number in this table
                Key16 YcKey = fictiveColorTableEntry.AssignedYarnCarrierKey;
                Key16 designColor = fictiveColorTableEntry.Key;

                if (!colorFields.ContainsKey(designColor))
                {
                    colorFields[designColor] = [];
                }

                if (!colorFields[designColor].ContainsKey(YcKey))
                {
                    colorFields[designColor][YcKey] = [];
                    // Begin and end are the same first row, so the range covers no rows under the
                    // semi-open interpretation.
                    colorField colorAreaEntry = new(){rowBegin = State.GetRowByIndex(0), rowEnd= State.GetRowByIndex(0) ,ycColor = YcKey, designColor = designColor };
                    colorFields[designColor][YcKey].Add(colorAreaEntry);
                }
            }
        }
    }

    //returns the keys of all yarn carriers knitting the given design color
    private HashSet<Key16> GetYcColorsForDesignColor(Key16 designColor)
    {
        HashSet<Key16> yarnCarriersUsingDesignColor = new HashSet<Key16>();

        // A plain yarn carrier color maps to exactly one carrier; the rows are not scanned.
        if (designColor.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            // designColor fix to one yc (no plating etc)
        {
            yarnCarriersUsingDesignColor.Add(sharedMethods.GetMainColorOfColor(designColor));
            return yarnCarriersUsingDesignColor;
        }
        else // designColor is a Yarn carrier design color, there can be multiple yc making one color (plating, inlay)
        {
            // For other colors every row is scanned, which makes the cost proportional to rows
            // times carriers per row.
            foreach (IRowData row in State.Rows)
            {
                foreach (IControlDataYc ycRw in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                {
                    // check plating cds
                    if (ycRw.UsedDesignColorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                    {
                        // A plating color counts as using designColor when designColor is one of
                        // its member color keys.
                        foreach (Key16 key in PatternProject.TablePlatingColor[ycRw.UsedDesignColorKey].ColorKeys)
                        {
                            if (key.Key == designColor.Key)
                            {
                                yarnCarriersUsingDesignColor.Add(ycRw.YcColorKey);
                            }
                        }
                    }
                    else
                    {
                        // no plating cd, compare cds    
                        if (ycRw.UsedDesignColorKey.Key == designColor.Key)
                        {
                            yarnCarriersUsingDesignColor.Add(ycRw.YcColorKey);
                        }
                    }
                }
            }
        }
        return yarnCarriersUsingDesignColor;
    }

    //returns true if span1 and span2 overlap
    private bool SpansOverlap(PhxSpan<int> span1, PhxSpan<int> span2)
    {
        // Count is the number of elements, so the last covered index is Start + Count - 1; a span
        // with Start 5 and Count 3 ends at 7.
        int span1End = span1.Start + span1.Count - 1;
        int span2End = span2.Start + span2.Count - 1;

        int overlapStart = Math.Max(span1.Start, span2.Start);
        int overlapEnd = Math.Min(span1End, span2End);

        // Touching spans overlap here: Start 5 Count 3 and Start 7 Count 2 share index 7.
        return overlapStart <= overlapEnd;
    }

    private static bool IsInlayType(YcType ycType)
    {
        return ycType is YcType.InlayThread or YcType.InlayThreadQw; // other version: or YcType.InlayThreadLaserCutter or YcType.InlayThreadIntramat or YcType.InlayThreadVariableQw
    }

    //-------------------------------------------------------------------
    // Sets the clamping instruction or the border position.
    //-------------------------------------------------------------------
    private bool SetClampToItem(IControlDataYcRw yc, ITableRefYc tableYc)
    {

        // Only yarn carrier colors can be excluded from clamping, which is looked up by the main
        // color number.
        if (yc.YcColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
        {
            Key16 mainKey = (Key16)yc.YcColorKey.GetColorKeyMainNumber();
            if (tableYc[mainKey].IsExcludingYcForClamping)
            {
                // An excluded carrier is sent to the border position instead of being clamped;
                // true tells the caller this happened.
                yc.BorderPos = IControlDataEnums.YCBorderPos.SenPos;
                return true;
            }
        }

        yc.Clamp = ClampInstruction.Clamp;
        return false;
    }

    private bool IsCombThreadColor(Key16 colorKey)
    {
        // Keys 208 and 211 are the comb-thread colors; 208 is comb thread 1 as used in
        // GetCombThread1RailPosition.
        if ((colorKey.Key == 208) || (colorKey.Key == 211))
            return true;
        return false;
    }

    //-------------------------------------------------------------------
    // Checks for every row whether there is a blockade (border position).
    //-------------------------------------------------------------------

    private Key16 innerYcIfCombThreatIsAtOuterPosition = Key16.Empty;
    private uint rowIdOfAllowClampInnerYcOfCombThread = 0xffffffff;

    private void GetCombThread1RailPosition()
    {
        Key16 CF1 = Key16.Empty;
        foreach (ITableItemRefTechnicColor entry in tableYc.TableTechnicColor)
        {
            if (entry.Key.Key == 208) // comb thread 1
            {
                CF1 = entry.AssignedYarnCarrierKey;
                break;
            }
        }

        if (CF1.Key != Key16.Empty.Key && tableYc.ContainsKey(CF1))
        {
            // With comb thread 1 at RR the inner neighbour is the carrier with the key one lower;
            // at LL it is the one with the key one higher.
            if (tableYc[CF1].BasePosition == BasePosition.RR)
            {
                innerYcIfCombThreatIsAtOuterPosition = (Key16)(CF1.Key - 1);
                isIsCombThread1AtOuterPosition = true;
            }
            if (tableYc[CF1].BasePosition == BasePosition.LL)
            {
                innerYcIfCombThreatIsAtOuterPosition = (Key16)(CF1.Key+1);
                isIsCombThread1AtOuterPosition = true;
            }
        }
    }

    private bool IsBasePosYcLeft(Key16 color)
    {
        ITableItemRefYc tableItemRefYc = tableYc.FirstOrDefault(entry => entry.Key.Key == color.Key);

        if (tableItemRefYc is not null)
        {
            // Every left-side base position counts as left; an unknown color key yields false.
            if (tableItemRefYc.BasePosition == BasePosition.Left ||
                tableItemRefYc.BasePosition == BasePosition.L ||
                tableItemRefYc.BasePosition == BasePosition.LL ||
                tableItemRefYc.BasePosition == BasePosition.LLL ||
                tableItemRefYc.BasePosition == BasePosition.LLLL)
                return true;
        }

        return false;
    }
}
