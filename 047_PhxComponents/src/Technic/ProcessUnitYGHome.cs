/*
 * Adds knitting-element rows after the last knitted rows so that each yarn carrier is driven from
 * its last knitted position back over the inside shape ranges, towards the side of its base
 * position. Start collects the inside shape ranges, then ComputeInsertRows picks an anchor row per
 * range and ComputeYcForKnitOut records the last use of every carrier. KnitToBorder turns those
 * records into InsertInfo entries, merges plating partners, loads the normal and V-neck knitting
 * elements, and calls InsertKeRows. The steps pass their results through fields (shapeRanges,
 * insertRowsRegular, ycList, the tile and search/repeat data, insertList), so they only work in
 * this order. Each inserted row copies needle data from a knitting-element row and is recoloured
 * for its carriers. It then gets a carriage direction, imported control data, new carrier records,
 * and not-moved entries taken from the row above.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// The unit inherits State, Order, Configuration, MachineData, SinglePattern, PatternProject
    /// and the message methods from ProcessUnitTechnicBase. It writes its results directly into
    /// State by inserting rows and editing their needle and control data.
    /// </summary>
    public class ProcessUnitYGHome : ProcessUnitTechnicBase, IProcessUnitYGHome
    {
        /// <summary>
        /// Direction attribute of a knitting-element tile, set in GetTileData. Rows marked dirUndef
        /// are inserted for both travel directions. The other two values are inserted only for the
        /// matching direction: dirToRight for left-to-right passes, dirToLeft for right-to-left
        /// passes.
        /// </summary>
        private enum AttributeDir
        {
            dirUndef = 0,
            dirToLeft = 1,
            dirToRight = 2
        }

        /// <summary>
        /// Record of one yarn carrier at its last knitted row. ComputeYcForKnitOut creates it and,
        /// in a second pass, completes basePosition, color, drawColor, platingColor and
        /// countPlating. KnitToBorder later rewrites direction.
        /// </summary>
        private class YcInfo
        {
            public IControlDataYc ycData;
            /// <summary>
            /// Starts as the carriage direction of orgRow. KnitToBorder overwrites it with the
            /// direction of the return pass, so every later reader sees the inserted direction, not
            /// the original one.
            /// </summary>
            public CarriageDirection direction;
            /// <summary>
            /// Copied from the carrier table entry. IsYcLeft on this value decides the home side
            /// and the sort order in SortInsertInfoList.
            /// </summary>
            public BasePosition basePosition;
            public Key16 color;
            /// <summary>
            /// Colour written into the needles of inserted rows. It is set to 0 on carriers that
            /// are folded into another entry's plating group, and set to the plating colour on the
            /// entry that receives them.
            /// </summary>
            public Key16 drawColor;
            public Key16 platingColor;
            /// <summary>
            /// Number of non-zero carrier keys in the plating carrier entry. KnitToBorder merges
            /// entries only when exactly this many entries share the plating colour and direction.
            /// </summary>
            public int countPlating;
            /// <summary>
            /// True unless the carrier still knits wholly inside a shape range after that range's
            /// anchor row, or lies on the same track farther out than such a carrier. Regular
            /// carriers insert after the anchor of their span; the others insert after the last
            /// knit row.
            /// </summary>
            public bool regular;
            /// <summary>
            /// Row where the carrier was last used. InsertKeRow sets every carrier of this row to
            /// clamp immediately once the return row is inserted.
            /// </summary>
            public IRowData orgRow;
            /// <summary>
            /// True when the last pass already reached the outer edge of the inside spans, or when
            /// the row's preset border position says so. It stops the end span from being cut. When
            /// the carrier already travelled towards its home side, it also stops any entry from
            /// being created.
            /// </summary>
            public bool endsAtBorder;
            /// <summary>
            /// Design colours under which this carrier appears in a plating carrier entry whose
            /// second key is 1. KnitToBorder uses them as extra grouping keys when no plain plating
            /// group formed.
            /// </summary>
            public HashSet<Key16> alternativePlatingColors;
            /// <summary>
            /// Set from the same plating entry when its carrier key at the matching index is this
            /// carrier. The insert methods then add a missing-plating-colour message unless the
            /// draw colour has a plating type.
            /// </summary>
            public bool isWeftYarn;
            /// <summary>
            /// Result of IsClampingImmediatelyFromFPM. Carriers with true get no return pass at
            /// all.
            /// </summary>
            public bool clampImmediately;
        }

        /// <summary>
        /// One planned return pass. ycInfoList[0] leads, and further entries are plating partners
        /// merged in KnitToBorder. The entry also holds the copy ranges, the spans to knit and the
        /// row after which the knitting-element rows go.
        /// </summary>
        private class InsertInfo
        {
            public List<YcInfo> ycInfoList;
            public List<KeInsertData> keInsertList;
            /// <summary>
            /// Cleared on entries absorbed into another entry's plating group. Those entries are
            /// then skipped by grouping and by insertion.
            /// </summary>
            public bool knit;
            /// <summary>
            /// True when more than one span, outside gaps included, is knitted. This selects the
            /// V-neck knitting element and its insertion path.
            /// </summary>
            public bool vNeck;
            /// <summary>
            /// Set only when the carrier's last needle lies inside the span it travels back over.
            /// posFloat then holds that needle, and InsertKeRow writes a float there.
            /// </summary>
            public bool setFloat;
            public int posFloat;
            /// <summary>
            /// Anchor row. InsertKeRow inserts the first row after it, and each further row follows
            /// the previous one.
            /// </summary>
            public IRowData insertRow;
            public List<ShapeRangeInfo> knitOutSpans;
        }

        /// <summary>
        /// One copy instruction: length needles starting at fromPosKe in the knitting-element row
        /// are placed countInsert times side by side from toPosState in the state row.
        /// SetColorToRowRange colours the same stretch. Example: fromPosKe 10, length 4,
        /// countInsert 3, toPosState 100 covers state needles 100 to 111.
        /// </summary>
        private class KeInsertData
        {
            public int fromPosKe;
            public int length;
            public int countInsert;
            public int toPosState;
        }

        /// <summary>
        /// A knitting-element row to be inserted. A rangeIndex of int.MaxValue marks a row inserted
        /// without carrier data; any other value gives a row that carries the return-pass carriers
        /// and their colours.
        /// </summary>
        private class KeRowRangeInfo
        {
            public int rowIndexKe;
            public int rangeIndex;
            public AttributeDir attributeDirection;
        }

        /// <summary>
        /// A run of needles with equal colour and symbols along the reference rows of a tile.
        /// symbol is the repeat-row symbol of the run, 0 for fixed parts. shapeRangeIndex is the
        /// search range the run falls in, 0 when none matches.
        /// </summary>
        private class SearchAndRepeatRowInfo
        {
            public int fromPosKe;
            public int length;
            public SymbolId symbol; 
            public int shapeRangeIndex;
        }

        public override string UnitAbbreviation => EvidenceMessageKind.YGH.ToString();

        private IConfigurationData configurationData;
        /// <summary>
        /// Knitting element for single-span passes, resolved in KnitToBorder from the KnitYgHomeKe
        /// configuration entry.
        /// </summary>
        private IRegionizedModuleData regionizedKeNormal;
        /// <summary>
        /// Knitting element for multi-span passes, resolved from YgForOpenNeckKe.
        /// GetSearchAndRepeatRowRanges reads its reference rows.
        /// </summary>
        private IRegionizedModuleData regionizedKeVNeck;
        /// <summary>
        /// Shape ranges of the chosen last knit row, in needle order. Start removes an outside
        /// range at either end, so the list starts and ends with an inside range while inner
        /// outside gaps remain.
        /// </summary>
        private List<ShapeRangeInfo> shapeRanges;
        private IKEInsert keInsert;
        private IProcessUnitSharedMethods sharedMethods;
        private IYarnCarrierCommonFunctions common;
        /// <summary>
        /// Anchor row per inside span, filled by ComputeInsertRows. The keys are the span values
        /// from shapeRanges, so KnitToBorder looks them up before it cuts any span.
        /// </summary>
        private Dictionary<PhxSpan<int>, IRowData> insertRowsRegular;
        /// <summary>
        /// Last knit row of the whole state. It is the insert point for non-regular carriers and
        /// the default anchor in ComputeInsertRows.
        /// </summary>
        private IRowData insertRowLast;
        /// <summary>
        /// Rows queued by GetTileData for the normal and V-neck elements. Both lists are only
        /// appended to.
        /// </summary>
        private readonly List<KeRowRangeInfo> keRowRangeListNormal = [];
        private readonly List<KeRowRangeInfo> keRowRangeListVNeck = [];
        /// <summary>
        /// One entry per carrier colour key, in the order the rows are met from the bottom up. It
        /// is readonly, and Start does not clear it.
        /// </summary>
        private readonly List<YcInfo> ycList = [];
        /// <summary>
        /// Runs of the normal and V-neck tiles from GetSearchAndRepeatRowRanges, read by
        /// ComputeKeInsertList.
        /// </summary>
        private IEnumerable<SearchAndRepeatRowInfo> srListNormal;
        private IEnumerable<SearchAndRepeatRowInfo> srListVNeck;
        /// <summary>
        /// Tiles ComputeKeInsertList uses for left-to-right and right-to-left passes. Both are set
        /// by GetTileData as tiles are processed.
        /// </summary>
        private KeTile actTileLeft;
        private KeTile actTileRight;
        /// <summary>
        /// Set by the last tile processed in GetTileData. Multi-span entries only get copy ranges
        /// in ComputeKeInsertList when it is true.
        /// </summary>
        private bool keWithSearchAndRepeatRow;
        private List<InsertInfo> insertList;
        /// <summary>
        /// Entry currently handled by InsertKeRowsRegularOrLastNormal. InsertKeRow reads posFloat
        /// from it when writing a float.
        /// </summary>
        private InsertInfo actInsertInfo;
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
        /// <summary>
        /// Set when a 1x1 variant of the configured element was missing and the standard variant is
        /// used instead. InsertKeRow reports this on the first inserted row of that kind and then
        /// clears the flag.
        /// </summary>
        private bool oneXoneRegionMissingForRegular;
        private bool oneXoneRegionMissingForVNeck;
        /// <summary>
        /// Colour key and row id of each inserted row whose knitting-element row runs against the
        /// insert direction. Later rows for a carrier on the same track may be placed before such a
        /// row instead of after the current insert index.
        /// </summary>
        private List<Tuple<Key16, uint>> kickingToLeftList;
        private List<Tuple<Key16, uint>> kickingToRightList;



        public ProcessUnitYGHome() { }

        /// <summary>
        /// Runs the unit over every row of the state.
        /// </summary>
        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// The row range only limits the search for the knit row whose shape ranges are used.
        /// Carrier collection, insertRowLast and the insertions still look at all rows.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            if (!State.Rows.Any(a => a.IsKnitRow))
            {
                return;  //if no knit row exists->no work to do, return
            }

            // The services are fetched on every call. sharedMethods and common get State before
            // any of their calls below.
            configurationData = Configuration;
            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsert.IsTechnicMode = true;
            sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedMethods.State = State;
            common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            common.StateData = State;

            ClearMessages();

            // If no knit row lies in the range, this stays the very last row. Otherwise the loop
            // takes the first knit row seen from the bottom of the range.
            var lastKnitRow = State.Rows.Last();
            //find last knit row (before Tec Row)
            foreach (var row in State.Rows.Reverse().Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex && entry.IsKnitRow))
            {
                lastKnitRow = row;
                break;
            }

            // Reset per call so the missing-1x1 message is only raised for variants missing in
            // this run.
            oneXoneRegionMissingForRegular = false;
            oneXoneRegionMissingForVNeck = false; 
            shapeRanges = sharedMethods.GetShapeRangesInsideOutside(lastKnitRow).ToList();
            kickingToRightList = new List<Tuple<Key16, uint>>();
            kickingToLeftList = new List<Tuple<Key16, uint>>();
            insertRowsRegular = new Dictionary<PhxSpan<int>, IRowData>();
            //if first range is outside oder if last range is outside -> these parts don't have to be knitted out.
            if (shapeRanges.First().outside)
            {
                // Example: ranges outside 0-9, inside 10-49, outside 50-59, inside 60-99 become
                // inside 10-49, outside 50-59, inside 60-99. The middle gap stays and later makes
                // passes over both spans V-neck passes.
                shapeRanges.Remove(shapeRanges.First());
            }
            if (shapeRanges.Last().outside)
            {
                shapeRanges.Remove(shapeRanges.Last());
            }
            //no shape ranges left->finished
            if (shapeRanges.Count(a => !a.outside) < 1)
            {
                return; 
            }

            // Taken over all rows, not only the requested range. A null here means the state has
            // no knit row, and nothing is done.
            insertRowLast = State.Rows.Reverse().FirstOrDefault(entry => entry.IsKnitRow);
            if (insertRowLast == null)
            {
                return;
            }


            //Rows with range and Search- und Repeat Row
            ComputeInsertRows();
            // ComputeInsertRows must come first, because ComputeYcForKnitOut and KnitToBorder look
            // up insertRowsRegular for inside spans.
            if (ComputeYcForKnitOut() == false)
            {
                return;   //no yarn carrier found.
            }
            // The return value is not used. Problems reach the caller only through the messages
            // added on the way.
            KnitToBorder();
        }

        /// <summary>
        /// Works in two passes. The first collects the carriers that still knit wholly inside an
        /// inside span after that span's anchor row. The second walks rows from the bottom up,
        /// creates one YcInfo per carrier on first sight, and then fills in colours and base
        /// positions. Returns false when no carrier was found in any knit row.
        /// </summary>
        private bool ComputeYcForKnitOut()
        {
            //compute list for ycs at knit out.
            var YcTable = Order.TableYc;
            var platingYcTable = Order.TablePlatingYarnCarrier;
            var multiSystemYcTableRef = Order.TableMultiSystemYarnCarrier;
            // Colour keys of carriers still knitting inside a range after its anchor row. These
            // carriers, and the carriers outside them on the same track, become non-regular.
            HashSet<Key16> hashColorKeys = new();
            foreach (var shapeRangeInfo in shapeRanges)
            {
                if (shapeRangeInfo.outside)
                {
                    continue;
                }

                // Only knit rows after the span's anchor row count. The lookup needs an anchor for
                // every inside span, which ComputeInsertRows provides.
                foreach (var rowDataBase in State.Rows.Where(entry => entry.RowIndex > insertRowsRegular[shapeRangeInfo.span].RowIndex && entry.IsKnitRow))
                {
                    var controlDataYcs = rowDataBase.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    foreach (var yarnCarrier in controlDataYcs)
                    {
                        // The carrier's whole colour range must lie inside the span. Example: span
                        // start 20, count 30 covers needles 20 to 49, so a carrier from 25 to 49
                        // counts and one from 15 to 40 does not.
                        if (yarnCarrier.ColorPosLeftNeedle >= shapeRangeInfo.span.Start &&
                            yarnCarrier.ColorPosRightNeedle <= shapeRangeInfo.span.Start + shapeRangeInfo.span.Count - 1)
                        {
                            hashColorKeys.Add(yarnCarrier.YcColorKey);
                        }
                    }
                }
            }

            // Walking from the last row upwards makes the first sighting of a carrier key its last
            // knitted row; the check below ignores every earlier use.
            for (int index = State.NrOfRows - 1; index >= 0; index--)
            {
                var row = State.GetRowByIndex(index);
                if (row.IsKnitRow)
                {
                    var controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    var controlDataYcPreset = row.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                    foreach (var yarnCarrier in controlDataYcs)
                    {
                        // Matching is by raw key, so a carrier already recorded, from this or an
                        // earlier pass, is not recorded again.
                        if (ycList.Any(a => a.ycData.YcColorKey.Key == yarnCarrier.YcColorKey.Key))
                        {
                            continue;
                        }
                        bool regular = !hashColorKeys.Contains(yarnCarrier.YcColorKey);
                        var curYc = YcTable[yarnCarrier.YcColorKey];
                        var track = curYc.Track;
                        // A carrier on the same track that lies farther out than a listed one is
                        // also non-regular. On the left side that means a greater base position
                        // value, on the right side a smaller one. Carriers on different sides
                        // never affect each other here.
                        foreach (Key16 key in hashColorKeys)
                        {
                            var curHashYc = YcTable[key];
                            if (curHashYc.Track != track)
                            {
                                continue;
                            }

                            if (IsYcLeft(curYc.BasePosition) && IsYcLeft(curHashYc.BasePosition) &&
                                curYc.BasePosition > curHashYc.BasePosition)
                            {
                                regular = false;
                            }
                            if (!IsYcLeft(curYc.BasePosition) && !IsYcLeft(curHashYc.BasePosition) &&
                                curYc.BasePosition < curHashYc.BasePosition)
                            {
                                regular = false;
                            }
                        }

                        // Without a carriage direction instruction the direction becomes 0, which
                        // is neither of the two direction values tested below.
                        CarriageDirection carriageDirectionForCklAndOperation = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction ?? 0;
                        YcInfo ycInfo = new YcInfo
                        {
                            orgRow = row,
                            ycData = yarnCarrier,
                            regular = regular,
                            endsAtBorder = false,
                            alternativePlatingColors = new HashSet<Key16>(),
                            direction = carriageDirectionForCklAndOperation,
                            clampImmediately = IsClampingImmediatelyFromFPM(yarnCarrier.YcColorKey,
                                yarnCarrier.UsedDesignColorKey, carriageDirectionForCklAndOperation,
                                IsYcLeft(curYc.BasePosition))
                        };

                        // The outer edges of the row's inside spans decide whether the carrier's
                        // last pass already reached the border in its travel direction.
                        var insideShapeSpans = row.GetInsideShapeSpans().ToList();
                        // Example: last inside span start 40, count 20 ends at needle 59. A
                        // left-to-right carrier whose right needle is 59 therefore ends at the
                        // border.
                        if (ycInfo.direction == CarriageDirection.LeftToRight)
                        {
                            if (insideShapeSpans.Last().Start + insideShapeSpans.Last().Count - 1 ==
                                yarnCarrier.ColorPosRightNeedle)
                            {
                                ycInfo.endsAtBorder = true;
                            }

                            // By C# precedence this reads as (right-based carrier and preset
                            // RightOutside) or preset LeftInside. The else branch below uses the
                            // same grouping with a left-based carrier.
                            if (!IsYcLeft(YcTable[ycInfo.ycData.YcColorKey].BasePosition) && controlDataYcPreset.YcBorderPos == IControlDataEnums.YCBorderPos.RightOutside ||
                                controlDataYcPreset.YcBorderPos == IControlDataEnums.YCBorderPos.LeftInside)
                            {
                                ycInfo.endsAtBorder = true;
                            }
                        }
                        else
                        {
                            // Mirror case for a right-to-left pass: ending on the first needle of
                            // the first inside span means the border was reached.
                            if (insideShapeSpans.First().Start == yarnCarrier.ColorPosLeftNeedle)
                            {
                                ycInfo.endsAtBorder = true;
                            }

                            if (IsYcLeft(YcTable[ycInfo.ycData.YcColorKey].BasePosition) && controlDataYcPreset.YcBorderPos == IControlDataEnums.YCBorderPos.RightOutside ||
                                controlDataYcPreset.YcBorderPos == IControlDataEnums.YCBorderPos.LeftInside)
                            {
                                ycInfo.endsAtBorder = true;
                            }
                        }

                        // The entry is added before the plating lookups, so the FirstOrDefault
                        // searches below find this same entry.
                        ycList.Add(ycInfo);

                        // When the carrier's plating entry has any position whose second key is 1,
                        // the carrier's design colour becomes an alternative plating colour.
                        // isWeftYarn keeps the result of the last matching position.
                        if (platingYcTable.ContainsKey(yarnCarrier.UsedYcPlatingColorKey))
                        {
                            if (platingYcTable[yarnCarrier.UsedYcPlatingColorKey].ColorAndYpiKeys.Any(itm => itm.Item2.Key == 1))
                            {
                                var plYcTableItem = platingYcTable[yarnCarrier.UsedYcPlatingColorKey];
                                var platingColorYcInfoObj = ycList.FirstOrDefault(yci => yci.ycData.YcColorKey.Key == yarnCarrier.YcColorKey.Key);
                                if (platingColorYcInfoObj != null)
                                {
                                    for (int i = 0; i < plYcTableItem.NonZeroYcColorKeys.Count(); i++)
                                    {
                                        if (plYcTableItem.GetColorAndYpiKey(i).Item2.Key == 1)
                                        {
                                            platingColorYcInfoObj.alternativePlatingColors.Add(yarnCarrier.UsedDesignColorKey);

                                            platingColorYcInfoObj.isWeftYarn = plYcTableItem.GetYcColorKey(i).Key == yarnCarrier.YcColorKey.Key;
                                        }
                                    }
                                }
                            }
                        }

                        // For a multi-system definition only the first plating member is examined,
                        // because the break leaves the loop after it.
                        if (yarnCarrier.UsedYcDefinitionColorKey.GetTableColorType() ==
                            TableColorTypes.MultiSystemYcColor)
                        {
                            var multiSystemYcTableItem =
                                multiSystemYcTableRef[yarnCarrier.UsedYcDefinitionColorKey];
                            for (int i = 0; i < multiSystemYcTableItem.NonZeroYcOrPlatingYcColorKeys.Count(); i++)
                            {
                                if (multiSystemYcTableItem.GetYcOrPlatingColorKey(i).GetTableColorType() ==
                                    TableColorTypes.PlatingYcColor)
                                {
                                    var plYcTableItem =
                                        platingYcTable[multiSystemYcTableItem.GetYcOrPlatingColorKey(i)];
                                    var platingColorYcInfoObj = ycList.FirstOrDefault(yci => yci.ycData.YcColorKey.Key == yarnCarrier.YcColorKey.Key);
                                    if (platingColorYcInfoObj != null)
                                    {
                                        for (int j = 0; j < plYcTableItem.NonZeroYcColorKeys.Count(); j++)
                                        {
                                            if (plYcTableItem.GetColorAndYpiKey(j).Item2.Key == 1)
                                            {
                                                platingColorYcInfoObj.alternativePlatingColors.Add(yarnCarrier
                                                    .UsedDesignColorKey);
                                                platingColorYcInfoObj.isWeftYarn =
                                                    plYcTableItem.GetYcColorKey(j).Key ==
                                                    yarnCarrier.YcColorKey.Key;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
            }


            // Second pass. color and drawColor default to the carrier key. A plating definition
            // sets platingColor and countPlating. A multi-system definition takes the member
            // matching this carrier, and a plain definition draws with the design colour when that
            // is non-zero.
            foreach (var yc in ycList)
            {
                // Carriers without a table entry keep default base position and colours, since the
                // whole block is skipped.
                var curTableYcItem =
                    YcTable.FirstOrDefault(entry => entry.Key.Key == yc.ycData.YcColorKey.Key);

                if (curTableYcItem != null)
                {
                    yc.basePosition = curTableYcItem.BasePosition;
                    yc.color = yc.ycData.YcColorKey;
                    yc.drawColor = yc.ycData.YcColorKey;
                    if (yc.ycData.UsedYcDefinitionColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                        if (platingYcTable.ContainsKey(yc.ycData.UsedYcDefinitionColorKey))
                        {
                            yc.platingColor = yc.ycData.UsedYcDefinitionColorKey;
                            yc.countPlating = platingYcTable[yc.ycData.UsedYcDefinitionColorKey]
                                .NonZeroYcColorKeys.Count();
                        }
                    }
                    else
                    {
                        if (yc.ycData.UsedYcDefinitionColorKey.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                        {
                            var multiSystemYcTableItem =
                                multiSystemYcTableRef[yc.ycData.UsedYcDefinitionColorKey];
                            for (int i = 0; i < multiSystemYcTableItem.NonZeroYcOrPlatingYcColorKeys.Count(); i++)
                            {
                                if (multiSystemYcTableItem.GetYcOrPlatingColorKey(i).GetTableColorType() ==
                                    TableColorTypes.PlatingYcColor)
                                {
                                    // Only a plating member that contains this carrier sets the
                                    // plating data; a later matching member overwrites an earlier
                                    // one.
                                    if (platingYcTable.ContainsKey(multiSystemYcTableItem.GetYcOrPlatingColorKey(i)) &&
                                        platingYcTable[multiSystemYcTableItem.GetYcOrPlatingColorKey(i)]
                                            .NonZeroYcColorKeys.Contains(yc.ycData.YcColorKey))
                                    {
                                        yc.platingColor = multiSystemYcTableItem.GetYcOrPlatingColorKey(i);
                                        yc.countPlating =
                                            platingYcTable[multiSystemYcTableItem.GetYcOrPlatingColorKey(i)]
                                                .NonZeroYcColorKeys.Count();
                                    }
                                }
                                else
                                {
                                    // A plain member equal to this carrier gives its key as
                                    // carrier colour and its table colour as draw colour.
                                    if (multiSystemYcTableItem.GetYcOrPlatingColorKey(i).Key == yc.ycData.YcColorKey.Key)
                                    {
                                        yc.color = multiSystemYcTableItem.GetYcOrPlatingColorKey(i);
                                        yc.drawColor = multiSystemYcTableItem.GetColor(i);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A zero design colour leaves drawColor at the carrier key.
                            if (yc.ycData.UsedDesignColorKey.Key != 0)
                            {
                                yc.drawColor = yc.ycData.UsedDesignColorKey;
                            }
                        }
                    }
                }
            }

            // False leads Start to stop before any row is inserted.
            return ycList.Any();
        }

        /// <summary>
        /// Builds insertList from ycList, merges plating partners, loads and checks the needed
        /// knitting elements, and finally calls InsertKeRows. Returns false when an element is
        /// unusable. Returns true otherwise, including the case where a needed element is not
        /// configured: a message is then added and no rows are inserted.
        /// </summary>
        private bool KnitToBorder()
        {
            //create insertList for knit to border
            insertList = new List<InsertInfo>();
            foreach (var info in ycList)
            {
                if (info.ycData.ColorPosLeftNeedle == 65535 || info.ycData.ColorPosRightNeedle == 65535) continue;    //no valid position found
                // ClampOnPassOver carriers whose last pass already runs towards their home side
                // are skipped: right-based carriers going left to right, and left-based carriers
                // going right to left.
                var clampInstruction = info.orgRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).ClampInstruction;
                if (clampInstruction == ClampInstruction.ClampOnPassOver &&
                    (!IsYcLeft(info.basePosition) && info.direction == CarriageDirection.LeftToRight || IsYcLeft(info.basePosition) && info.direction == CarriageDirection.RightToLeft))
                {
                    continue;
                }
                // Carriers that clamp immediately get no return pass.
                if (info.clampImmediately == false)
                {
                    // Four cases by home side and last direction. Every created entry travels
                    // towards the home side: right to left for left-based carriers, left to right
                    // for right-based ones.
                    if (IsYcLeft(info.basePosition))
                    {
                        if (info.direction == CarriageDirection.LeftToRight)
                        {
                            //ride to left 
                            //Shape ranges outside of color ranges would be knitted out also -> remove these ranges
                            var knitOutSpans = shapeRanges.Where(a => a.span.Start < info.ycData.ColorPosRightNeedle).ToList();
                            // Keeps the spans starting left of the carrier's right needle.
                            // Example: spans inside 10-49, outside 50-59 and inside 60-99 with
                            // right needle 70 keep all three, so the pass covers two inside spans
                            // and becomes a V-neck pass.
                            if (knitOutSpans.Any())
                            {
                                // A trailing outside span is dropped so the pass ends on an inside
                                // span.
                                if (knitOutSpans.Last().outside) knitOutSpans.Remove(knitOutSpans.Last());

                                var lastSpan = knitOutSpans.Last();
                                // A regular carrier uses the anchor of the span it ends in, the
                                // others use the last knit row. With several inside spans, the
                                // later of this row and the first span's anchor is used.
                                var iRow = info.regular ? insertRowsRegular[lastSpan.span] : insertRowLast;
                                if (knitOutSpans.Count(a => !a.outside) > 1 && iRow.RowIndex < insertRowsRegular[knitOutSpans.First().span].RowIndex)
                                    iRow = insertRowsRegular[knitOutSpans.First().span];
                                // Continuing the example: span 60-99 ends at 99, beyond right
                                // needle 70, so unless the carrier ended at the border the span
                                // becomes start 60, count 11, which is needles 60 to 70.
                                if (!info.endsAtBorder && (lastSpan.span.Start + lastSpan.span.Count - 1 > info.ycData.ColorPosRightNeedle))
                                {
                                    //break range, if yc ends inside shape range
                                    lastSpan = new ShapeRangeInfo
                                    {
                                        outside = lastSpan.outside,
                                        span = new PhxSpan<int>(lastSpan.span.Start, info.ycData.ColorPosRightNeedle - lastSpan.span.Start + 1)
                                    };
                                    knitOutSpans[^1] = lastSpan;
                                }

                                InsertInfo actInsertInfo = new InsertInfo
                                {
                                    ycInfoList = new List<YcInfo> { info },
                                    knitOutSpans = knitOutSpans
                                };
                                // This writes into the shared YcInfo, so from here on the
                                // carrier's direction is that of the return pass.
                                actInsertInfo.ycInfoList.First().direction = CarriageDirection.RightToLeft;
                                actInsertInfo.knit = true;
                                // Outside gaps are counted too, so any pass touching more than one
                                // span uses the V-neck element.
                                actInsertInfo.vNeck = knitOutSpans.Count > 1;
                                actInsertInfo.setFloat = false;
                                actInsertInfo.posFloat = 0;
                                actInsertInfo.insertRow = iRow;
                                insertList.Add(actInsertInfo);
                            }
                        }
                        else
                        {
                            //ride to right 
                            //Shape ranges outside of color ranges would be knitted out also -> remove these ranges
                            var knitOutSpans = info.endsAtBorder ? shapeRanges.Where(a => a.span.Start + a.span.Count - 1 < info.ycData.ColorPosLeftNeedle).ToList() :
                                shapeRanges.Where(a => a.span.Start < info.ycData.ColorPosLeftNeedle).ToList();
                            // Entries are only created when the carrier did not end at the border.
                            // An end at the border means the carrier already stands at its home
                            // edge.
                            if (knitOutSpans.Any() && !info.endsAtBorder)
                            {
                                if (knitOutSpans.Last().outside) knitOutSpans.Remove(knitOutSpans.Last());

                                var lastSpan = knitOutSpans.Last();
                                var iRow = info.regular ? insertRowsRegular[lastSpan.span] : insertRowLast;
                                if (knitOutSpans.Count(a => !a.outside) > 1 && iRow.RowIndex < insertRowsRegular[knitOutSpans.First().span].RowIndex)
                                    iRow = insertRowsRegular[knitOutSpans.First().span];
                                //break range, if yc ends inside shape range
                                var breakRange = false;
                                // Example: last span 10-49 and left needle 30. The span becomes
                                // start 10, count 21 (needles 10 to 30), setFloat is true and
                                // posFloat is 30.
                                if (!info.endsAtBorder && (lastSpan.span.Start + lastSpan.span.Count - 1 > info.ycData.ColorPosLeftNeedle))
                                {
                                    //break range, if yc ends inside shape range
                                    lastSpan = new ShapeRangeInfo
                                    {
                                        outside = lastSpan.outside,
                                        span = new PhxSpan<int>(lastSpan.span.Start, info.ycData.ColorPosLeftNeedle - lastSpan.span.Start + 1)
                                    };
                                    knitOutSpans[^1] = lastSpan;

                                    breakRange = true;
                                }
                                InsertInfo actInsertInfo = new InsertInfo
                                {
                                    ycInfoList = new List<YcInfo> { info },
                                    knitOutSpans = knitOutSpans,
                                };
                                actInsertInfo.ycInfoList.First().direction = CarriageDirection.RightToLeft;
                                actInsertInfo.knit = true;
                                actInsertInfo.vNeck = knitOutSpans.Count > 1;
                                actInsertInfo.setFloat = breakRange;
                                // The float position is only used when the range was cut.
                                actInsertInfo.posFloat = (breakRange ? info.ycData.ColorPosLeftNeedle : 0);
                                actInsertInfo.insertRow = iRow;
                                insertList.Add(actInsertInfo);
                            }
                        }
                    }
                    else
                    {
                        if (info.direction == CarriageDirection.RightToLeft)
                        {
                            //ride to right 
                            //Shape ranges outside of color ranges would be knitted out also -> remove these ranges
                            var knitOutSpans = shapeRanges.Where(a => a.span.Start + a.span.Count - 1 >= info.ycData.ColorPosLeftNeedle).ToList();
                            if (knitOutSpans.Any())
                            {
                                if (knitOutSpans.First().outside) knitOutSpans.Remove(knitOutSpans.First());

                                var firstSpan = knitOutSpans.First();
                                var iRow = info.regular ? insertRowsRegular[firstSpan.span] : insertRowLast;
                                if (knitOutSpans.Count(a => !a.outside) > 1 && iRow.RowIndex < insertRowsRegular[knitOutSpans.Last().span].RowIndex)
                                    iRow = insertRowsRegular[knitOutSpans.Last().span];
                                // Example: span 10-49 (count 40) and left needle 30 give start 30,
                                // count 10+40-30 = 20, so needles 30 to 49 are knitted.
                                if (!info.endsAtBorder && (firstSpan.span.Start < info.ycData.ColorPosLeftNeedle))
                                {
                                    //break range, if yc ends inside shape range
                                    firstSpan = new ShapeRangeInfo
                                    {
                                        outside = firstSpan.outside,
                                        span = new PhxSpan<int>(info.ycData.ColorPosLeftNeedle, firstSpan.span.Start + firstSpan.span.Count - info.ycData.ColorPosLeftNeedle)
                                    };
                                    knitOutSpans[0] = firstSpan;
                                }

                                InsertInfo actInsertInfo = new InsertInfo
                                {
                                    ycInfoList = new List<YcInfo> { info },
                                    knitOutSpans = knitOutSpans
                                };
                                actInsertInfo.ycInfoList.First().direction = CarriageDirection.LeftToRight;
                                actInsertInfo.knit = true;
                                actInsertInfo.vNeck = knitOutSpans.Count > 1;
                                actInsertInfo.setFloat = false;
                                actInsertInfo.posFloat = 0;
                                actInsertInfo.insertRow = iRow;
                                insertList.Add(actInsertInfo);
                            }
                        }
                        else
                        {
                            //ride to 
                            //Shape ranges outside of color ranges would be knitted out also -> remove these ranges
                            var knitOutSpans = info.endsAtBorder ? shapeRanges.Where(a => a.span.Start > info.ycData.ColorPosRightNeedle).ToList() :
                                shapeRanges.Where(a => a.span.Start + a.span.Count - 1 > info.ycData.ColorPosRightNeedle).ToList();
                            // As on the left side, carriers that ended at the border get no entry.
                            if (knitOutSpans.Any() && !info.endsAtBorder)
                            {
                                if (knitOutSpans.First().outside) knitOutSpans.Remove(knitOutSpans.First());

                                var firstSpan = knitOutSpans.First();
                                var iRow = info.regular ? insertRowsRegular[firstSpan.span] : insertRowLast;
                                if (knitOutSpans.Count(a => !a.outside) > 1 && iRow.RowIndex < insertRowsRegular[knitOutSpans.Last().span].RowIndex)
                                    iRow = insertRowsRegular[knitOutSpans.Last().span];
                                var breakRange = false;
                                // Example: span 10-49 and right needle 25 give start 25, count
                                // 10+40-25 = 25 (needles 25 to 49), with setFloat true and
                                // posFloat 25.
                                if (!info.endsAtBorder && (firstSpan.span.Start < info.ycData.ColorPosRightNeedle))
                                {
                                    //break range, if yc ends inside shape range
                                    firstSpan = new ShapeRangeInfo
                                    {
                                        outside = firstSpan.outside,
                                        span = new PhxSpan<int>(info.ycData.ColorPosRightNeedle, firstSpan.span.Start + firstSpan.span.Count - info.ycData.ColorPosRightNeedle)
                                    };
                                    knitOutSpans[0] = firstSpan;

                                    breakRange = true;
                                }
                                InsertInfo actInsertInfo = new InsertInfo
                                {
                                    ycInfoList = new List<YcInfo> { info },
                                    knitOutSpans = knitOutSpans,
                                };
                                actInsertInfo.ycInfoList.First().direction = CarriageDirection.LeftToRight;
                                actInsertInfo.knit = true;
                                actInsertInfo.vNeck = knitOutSpans.Count > 1;
                                actInsertInfo.setFloat = breakRange;
                                actInsertInfo.posFloat = (breakRange ? info.ycData.ColorPosRightNeedle : 0);
                                actInsertInfo.insertRow = iRow;
                                insertList.Add(actInsertInfo);
                            }
                        }
                    }
                }
            }

            // Groups plating partners. When as many knitting entries share this plating colour and
            // direction as the plating entry has carriers, the first one draws with the plating
            // colour and takes the others' carriers, and those entries stop knitting. Example:
            // countPlating 2 and two matching entries means the second carrier joins the first
            // list with drawColor 0.
            foreach (var entry in insertList)
            {
                if (entry.ycInfoList.First().platingColor.Key != 0)
                {
                    Key16 plColor = entry.ycInfoList.First().platingColor;
                    CarriageDirection direction = entry.ycInfoList.First().direction;
                    // Filtering on knit excludes already merged entries, so later entries of a
                    // formed group find fewer matches and do not form the group again.
                    var plColList = insertList.ToList().FindAll(entry => entry.ycInfoList.First().platingColor.Key ==
                                                                          plColor.Key &&
                                                                          entry.ycInfoList.First().direction ==
                                                                          direction && entry.knit);
                    if (plColList.Count == entry.ycInfoList.First().countPlating)
                    {
                        //set drawColor of YC in first row
                        plColList.First().ycInfoList.First().drawColor = plColor;
                        for (int i = 1; i < plColList.Count; i++)
                        {
                            plColList[i].knit = false;
                            plColList[i].ycInfoList.First().drawColor = 0;
                            plColList.First().ycInfoList.Add(plColList[i].ycInfoList.First());
                        }

                        continue;
                    }
                }

                // Reached when the plating colour is 0 or did not form a group. Each alternative
                // colour is tried with the same count rule, and a successful match does not stop
                // the remaining colours from being tried.
                if (entry.ycInfoList.First().alternativePlatingColors.Any())
                {
                    foreach (Key16 altPlColor in entry.ycInfoList.First().alternativePlatingColors)
                    {
                        Key16 altPlatingColorRef = altPlColor;
                        CarriageDirection direction = entry.ycInfoList.First().direction;
                        var plColList = insertList.ToList().FindAll(entry => entry.ycInfoList.First().alternativePlatingColors.Any(pc => pc.Key == altPlatingColorRef.Key) &&
                                                                              entry.ycInfoList.First().direction ==
                                                                              direction && entry.knit);
                        if (plColList.Count == entry.ycInfoList.First().countPlating)
                        {
                            //set drawColor of YC in first row
                            plColList.First().ycInfoList.First().drawColor = altPlColor;
                            for (int i = 1; i < plColList.Count; i++)
                            {
                                plColList[i].knit = false;
                                plColList[i].ycInfoList.First().drawColor = 0;
                                plColList.First().ycInfoList.Add(plColList[i].ycInfoList.First());
                            }
                        }
                    }
                }
            }

            //first get KE data
            if (insertList.Any(a => !a.vNeck))
            {
                //standard -> get ke data
                if (!configurationData.KnitYgHomeKe.IsEmpty)
                {
                    // A key names a module already in the pattern. For 1x1 technology a missing
                    // variant falls back to the standard variant, and a flag is set so the first
                    // inserted row reports it.
                    if (configurationData.KnitYgHomeKe.IsKey)
                    {
                        regionizedKeNormal = State.FindModulesDataPresenter().GetRegionizedModule(configurationData.KnitYgHomeKe.GetKeKey(this.SinglePattern.KnittingTechnology));
                        if (this.regionizedKeNormal == null && this.SinglePattern.KnittingTechnology == KnittingTechnology.Configuration1x1)
                        {
                            this.oneXoneRegionMissingForRegular = true;
                            this.regionizedKeNormal = State.FindModulesDataPresenter().GetRegionizedModule(configurationData.KnitYgHomeKe.GetKeKey(KnittingTechnology.Standard));
                        }
                    }
                    else
                    {
                        //Id != null by condition
                        var getKeData = sharedMethods.GetKeDataFromGuid(configurationData.KnitYgHomeKe.Id,
                            out var ke, null);
                        // Elements from the database are rejected when reported as M1 modules or
                        // when none was returned, with a message naming the configured id.
                        if (getKeData == KeFromDbReturnValue.KeIsFromM1)
                        {
                            AddMessage(new YGH_UnsupportedM1ModuleMessage(configurationData.KnitYgHomeKe.Id));
                            return false;
                        }
                        else if (ke == null)
                        {
                            AddMessage(new YGH_KeNotInDbMessage(configurationData.KnitYgHomeKe.Id));
                            return false;
                        }
                        else
                        {
                            // Region kind: 1x1 patterns default to the second tubular mask and
                            // others to all needles. An explicit technology in the configuration
                            // overrides this, and MemoryMirrored adds the mirrored flag.
                            ModuleRegionKind moduleRegionKindFor1X1 = this.SinglePattern.KnittingTechnology == KnittingTechnology.Configuration1x1 ? ModuleRegionKind.SecondTubularRegionMask : ModuleRegionKind.All;
                            if (configurationData.KnitYgHomeKe.KnittingTechnology.HasValue)
                            {
                                if (configurationData.KnitYgHomeKe.KnittingTechnology.Value == KnittingTechnology.Configuration1x1)
                                {
                                    moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMask;
                                    if (configurationData.KnitYgHomeKe.MirrorKind == MirrorKind.MemoryMirrored) moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMask | ModuleRegionKind.SecondTubularRegionMaskIsMirrored;
                                }
                                else
                                {
                                    moduleRegionKindFor1X1 = ModuleRegionKind.All;
                                    if (configurationData.KnitYgHomeKe.MirrorKind == MirrorKind.MemoryMirrored) moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMaskIsMirrored;
                                }
                            }
                            // Localizes the database element into the pattern's modules. A null
                            // host leaves the element null, which ends in one of the two variant
                            // messages below.
                            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, State.FindModulesDataPresenter(), out IModuleRegionHost localizedModuleRegionHost);

                            regionizedKeNormal = localizedModuleRegionHost?.GetRegionizedModule(moduleRegionKindFor1X1);
                            //this variant should exist -> either 01 or m1 mirrored
                            if (regionizedKeNormal == null)
                            {
                                if (moduleRegionKindFor1X1 == ModuleRegionKind.All)
                                {
                                    AddMessage(new YGH_KeVariantErrorAllNeedlesMessage());
                                } 
                                else
                                {
                                    AddMessage(new YGH_KeVariantError1x1Message());
                                }
                                
                                return false;
                            }

                            // After loading by id the configuration is switched to the module key,
                            // so later runs resolve the element through the key branch.
                            if (configurationData.KnitYgHomeKe.IsId)
                            {
                                var keyForConfig = new UnionKeKeyOrId(regionizedKeNormal.Key.UnFlaggedKey, configurationData.KnitYgHomeKe.KnittingTechnology, configurationData.KnitYgHomeKe.MirrorKind);
                                configurationData.ReplaceKeIdToKey(ConfigurationProperties.KnitYgHomeKe, keyForConfig);
                            }

                        }
                    }


                    // Elements whose ValidOfVersion is negative are rejected before their tiles
                    // are read.
                    if (regionizedKeNormal != null)
                    {
                        //check validofVersion
                        if (regionizedKeNormal.MetaData.ValidOfVersion < 0)
                        {
                            AddMessage(new YGH_IvalidKnittingElementMessage());
                            return false;
                        }

                        // A standard element must consist of exactly one tile. GetTileData then
                        // queues its rows and sets the search/repeat state used by
                        // ComputeKeInsertList.
                        var tilesNormal = regionizedKeNormal.GetTilesOfKe(0, regionizedKeNormal.StateData.NrOfRows - 1);
                        //check for standard KE according to ke-doc-schnittstelle-v10.docx
                        if (tilesNormal.Count() > 1)
                        {
                            AddMessage(new YGH_WrongModuleTypeForStandardMessage());
                            return false;
                        }

                        foreach (var ke in tilesNormal)
                        {
                            GetTileData(ke, false);
                        }
                    }
                }
            }


            // The V-neck element is only loaded when some entry covers more than one span, and it
            // goes through the same key, id, localizing and version steps as the normal element.
            if (insertList.Any(a => a.vNeck))
            {
                if (!configurationData.YgForOpenNeckKe.IsEmpty)
                {
                    //V-Neck -> get ke data
                    if (configurationData.YgForOpenNeckKe.IsKey)
                    {
                        regionizedKeVNeck = State.FindModulesDataPresenter().GetRegionizedModule(configurationData.YgForOpenNeckKe.GetKeKey(this.SinglePattern.KnittingTechnology));
                        if (this.regionizedKeVNeck == null && this.SinglePattern.KnittingTechnology == KnittingTechnology.Configuration1x1)
                        {
                            this.oneXoneRegionMissingForVNeck= true;
                            this.regionizedKeVNeck = State.FindModulesDataPresenter().GetRegionizedModule(configurationData.KnitYgHomeKe.GetKeKey(KnittingTechnology.Standard));
                        }
                    }
                    else
                    {
                        //Id != null by condition
                        var getKeData = sharedMethods.GetKeDataFromGuid(configurationData.YgForOpenNeckKe.Id,
                            out var ke, null);
                        if (getKeData == KeFromDbReturnValue.KeIsFromM1)
                        {
                            AddMessage(new YGH_UnsupportedM1ModuleMessage(configurationData.YgForOpenNeckKe.Id));
                            return false;
                        }
                        else if (ke == null)
                        {
                            AddMessage(new YGH_KeNotInDbMessage(configurationData.YgForOpenNeckKe.Id));
                            return false;
                        }
                        else
                        {
                            ModuleRegionKind moduleRegionKindFor1X1 = this.SinglePattern.KnittingTechnology == KnittingTechnology.Configuration1x1 ? ModuleRegionKind.SecondTubularRegionMask : ModuleRegionKind.All;
                            if (configurationData.YgForOpenNeckKe.KnittingTechnology.HasValue)
                            {
                                if (configurationData.YgForOpenNeckKe.KnittingTechnology.Value == KnittingTechnology.Configuration1x1)
                                {
                                    moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMask;
                                    if (configurationData.YgForOpenNeckKe.MirrorKind == MirrorKind.MemoryMirrored) moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMask | ModuleRegionKind.SecondTubularRegionMaskIsMirrored;
                                }
                                else
                                {
                                    moduleRegionKindFor1X1 = ModuleRegionKind.All;
                                    if (configurationData.YgForOpenNeckKe.MirrorKind == MirrorKind.MemoryMirrored) moduleRegionKindFor1X1 = ModuleRegionKind.SecondTubularRegionMaskIsMirrored;
                                }
                            }
                            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, State.FindModulesDataPresenter(), out IModuleRegionHost localizedModuleRegionHost);

                            regionizedKeVNeck = localizedModuleRegionHost?.GetRegionizedModule(moduleRegionKindFor1X1);

                            //this variant should exist -> either 01 or m1 mirrored
                            if (regionizedKeVNeck == null)
                            {
                                
                                if(moduleRegionKindFor1X1 == ModuleRegionKind.All)
                                {
                                    AddMessage(new YGH_KeVariantErrorAllNeedlesMessage());
                                }
                                else
                                {
                                    AddMessage(new YGH_KeVariantError1x1Message());
                                }
                                return false;
                            }

                            if (configurationData.YgForOpenNeckKe.IsId)
                            {
                                var keyForConfig = new UnionKeKeyOrId(regionizedKeVNeck.Key.UnFlaggedKey, configurationData.YgForOpenNeckKe.KnittingTechnology, configurationData.YgForOpenNeckKe.MirrorKind);
                                configurationData.ReplaceKeIdToKey(ConfigurationProperties.YgForOpenNeckKe, keyForConfig);
                            }

                        }
                    }
                    if (regionizedKeVNeck != null)
                    {
                        //check validofVersion
                        if (regionizedKeVNeck.MetaData.ValidOfVersion < 0)
                        {
                            AddMessage(new YGH_IvalidKnittingElementMessage());
                            return false;
                        }

                        // A V-neck element needs at least two tiles; GetTileData assigns them to
                        // the left and right directions by their attributes.
                        var tilesYgVNeck = regionizedKeVNeck.GetTilesOfKe(0, regionizedKeVNeck.StateData.NrOfRows - 1);
                        //check for standard KE according to ke-doc-schnittstelle-v10.docx
                        if (tilesYgVNeck.Count() < 2)
                        {
                            AddMessage(new YGH_WrongModuleTypeForVNeckMessage());
                            return false;
                        }

                        foreach (var ke in tilesYgVNeck)
                        {
                            GetTileData(ke, true);
                        }
                    }
                }
            }

            // check if all needed ke data is present
            if (insertList.Any(il => il.vNeck))
            {
                // Also reached when loading was skipped because the entry is empty. A message is
                // added and true is returned without inserting any rows.
                if (configurationData.YgForOpenNeckKe.IsEmpty)
                {
                    AddMessage(new YGH_KeNotInDbMessage(configurationData.YgForOpenNeckKe.Id));
                    return true;
                }
            }

            if (insertList.Any(il => !il.vNeck))
            {
                if (configurationData.KnitYgHomeKe.IsEmpty)
                {
                    AddMessage(new YGH_KeNotInDbMessage(configurationData.KnitYgHomeKe.Id));
                    return true;
                }
            }

            // Only reached when every needed element is configured and passed its checks.
            InsertKeRows();
            return true;
        }

        /// <summary>
        /// Computes copy ranges for every entry and sorts the entries. It then inserts four groups
        /// in this order: V-neck passes of non-regular carriers, single-span non-regular passes,
        /// V-neck regular passes, and single-span regular passes.
        /// </summary>
        private void InsertKeRows()
        {
            if (!insertList.Any()) return;

            foreach (var entry in insertList)
            {
                // The tile, and so the copy ranges, depend on the leading carrier's return
                // direction.
                ComputeKeInsertList(entry.ycInfoList.First().direction == CarriageDirection.LeftToRight, entry);
            }
            //sort insert entries
            SortInsertInfoList();
            //insert rows regular- vneck
            InsertKeRowsRegularOrLastVNeck(false);
            //insert rows regular - normal
            foreach (var insertInfoEntry in insertList.Where(entry =>
                         !entry.ycInfoList.First().regular && entry.knit && (entry.vNeck == false)))
            {
                InsertKeRowsRegularOrLastNormal(insertInfoEntry);
            }
            //insert rows last - v-neck
            InsertKeRowsRegularOrLastVNeck(true);
            //insert rows last - normal
            foreach (var insertInfoEntry in insertList.Where(entry =>
                         entry.ycInfoList.First().regular && entry.knit && (entry.vNeck == false)))
            {
                InsertKeRowsRegularOrLastNormal(insertInfoEntry);
            }
        }

        /// <summary>
        /// Handles all V-neck passes of one direction and regular flag together. They share one
        /// running insert index and the copy ranges of the first such entry. Each queued V-neck row
        /// of the matching direction attribute is inserted once without carriers, or once per
        /// matching entry.
        /// </summary>
        private void InsertKeRowsRegularOrLastVNeck(bool regular)
        {
            //insert rows to the left part of rows
            List<InsertInfo> vNeckKnitsLeft = insertList.Where(a =>
                a.vNeck && a.ycInfoList.First().regular == regular &&
                a.ycInfoList.First().direction == CarriageDirection.LeftToRight).ToList();
            if (vNeckKnitsLeft.Any())
            {
                // InsertKeRow returns the next index, so the rows for the whole group stack one
                // after another after the first entry's anchor row.
                int insertRowIndex = vNeckKnitsLeft.First().insertRow.RowIndex;
                var keInsertList = vNeckKnitsLeft.First().keInsertList;
                foreach (var rowRangeInfo in keRowRangeListVNeck.Where(entry =>
                             entry.attributeDirection == AttributeDir.dirToRight ||
                             entry.attributeDirection == AttributeDir.dirUndef))
                {
                    // int.MaxValue rows carry no carriers and so no carrier colours; only the
                    // knitting-element needle data is copied.
                    if (rowRangeInfo.rangeIndex == int.MaxValue)
                    {
                        insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, null, keInsertList, true, insertRowIndex,
                            true, false);
                    }
                    else
                    {
                        foreach (var entry in insertList.Where(entry =>
                                     entry.knit && entry.vNeck && entry.ycInfoList.First().direction ==
                                     CarriageDirection.LeftToRight))
                        {
                            if (entry.ycInfoList.First().regular == regular)
                            {
                                insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, entry.ycInfoList, keInsertList,
                                    true, insertRowIndex, true, false);
                            }

                            // Checked for every knitting V-neck entry of this direction, whatever
                            // its regular flag. The message points at the row now found at
                            // insertRowIndex.
                            if (entry.ycInfoList.First().isWeftYarn && entry.ycInfoList.First().drawColor.GetTableColorType() != TableColorTypes.PlatingColor)
                            {
                                List<string> oldFormatCriteria = new List<string>();
                                var plycPosition = string.Empty;
                                if (Order.TableYc.ContainsKey(entry.ycInfoList.First().ycData.YcColorKey))
                                {
                                    var tableYcItem = Order.TableYc[entry.ycInfoList.First().ycData.YcColorKey];
                                    // The position text is the carrier's track followed by its
                                    // base position, both taken through ToString.
                                    plycPosition = tableYcItem.Track.ToString() + tableYcItem.BasePosition.ToString();
                                }

                                var rowId = State.GetRowByIndex(insertRowIndex).RowId;
                                oldFormatCriteria.Add(DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowById(rowId));
                                AddMessage(new YGH_NoPlatingColorForWeftYarnFoundMessage(Position: plycPosition, Owner: State, OldFormat: oldFormatCriteria));
                            }
                        }
                    }
                }
            }

            //insert rows to right part of rows
            var vNeckKnitsRight = insertList.Where(a =>
                a.vNeck && a.ycInfoList.First().regular == regular &&
                a.ycInfoList.First().direction == CarriageDirection.RightToLeft).ToList();
            if (vNeckKnitsRight.Any())
            {
                // Same procedure for right-to-left passes, using the rows marked dirToLeft or
                // dirUndef.
                int insertRowIndex = vNeckKnitsRight.First().insertRow.RowIndex;
                var keInsertList = vNeckKnitsRight.First().keInsertList;
                foreach (var rowRangeInfo in keRowRangeListVNeck.Where(entry =>
                             entry.attributeDirection == AttributeDir.dirToLeft ||
                             entry.attributeDirection == AttributeDir.dirUndef))
                {
                    if (rowRangeInfo.rangeIndex == int.MaxValue)
                    {
                        insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, null, keInsertList, false, insertRowIndex,
                            true, false);
                    }
                    else
                    {
                        foreach (var entry in insertList.Where(entry =>
                                     entry.knit && entry.vNeck && entry.ycInfoList.First().direction ==
                                     CarriageDirection.RightToLeft))
                        {
                            if (entry.ycInfoList.First().regular == regular)
                            {
                                insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, entry.ycInfoList, keInsertList,
                                    false, insertRowIndex, true, false);
                            }

                            if (entry.ycInfoList.First().isWeftYarn && entry.ycInfoList.First().drawColor.GetTableColorType() != TableColorTypes.PlatingColor)
                            {
                                List<string> oldFormatCriteria = new List<string>();
                                var plycPosition = string.Empty;
                                if (Order.TableYc.ContainsKey(entry.ycInfoList.First().ycData.YcColorKey))
                                {
                                    var tableYcItem = Order.TableYc[entry.ycInfoList.First().ycData.YcColorKey];
                                    plycPosition = tableYcItem.Track.ToString() + tableYcItem.BasePosition.ToString();
                                }

                                var rowId = State.GetRowByIndex(insertRowIndex).RowId;
                                oldFormatCriteria.Add(DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowById(rowId));
                                AddMessage(new YGH_NoPlatingColorForWeftYarnFoundMessage(Position: plycPosition, Owner: State, OldFormat: oldFormatCriteria));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the queued normal rows for one entry, starting after its anchor row and leaving
        /// out rows whose attribute direction does not match the pass.
        /// </summary>
        private void InsertKeRowsRegularOrLastNormal(InsertInfo insertInfo)
        {
            //insert rows
            int insertRowIndex = insertInfo.insertRow.RowIndex;
            // An anchor index of int.MaxValue is treated as nothing to insert.
            if (insertRowIndex == int.MaxValue) return;
            // InsertKeRow reads posFloat from this field when setFloat is true.
            actInsertInfo = insertInfo;
            if (insertInfo.ycInfoList.First().direction == CarriageDirection.LeftToRight)
            {
                foreach (var rowRangeInfo in keRowRangeListNormal.Where(entry =>
                             entry.attributeDirection == AttributeDir.dirToRight ||
                             entry.attributeDirection == AttributeDir.dirUndef))
                {
                    if (rowRangeInfo.rangeIndex == int.MaxValue)
                    {
                        insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, null, insertInfo.keInsertList, true,
                            insertRowIndex, false, insertInfo.setFloat);
                    }
                    else
                    {
                        // When the draw colour is a plating carrier colour, one row is inserted
                        // for the whole group. Otherwise one row is inserted per carrier in
                        // ycInfoList, each receiving the full list.
                        if (insertInfo.ycInfoList.First().drawColor.GetTableColorType() ==
                            TableColorTypes.PlatingYcColor)
                        {
                            insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, insertInfo.ycInfoList,
                                insertInfo.keInsertList, true, insertRowIndex, false, insertInfo.setFloat);
                        }
                        else
                        {
                            for (int i = 0; i < insertInfo.ycInfoList.Count; i++)
                            {
                                insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, insertInfo.ycInfoList,
                                    insertInfo.keInsertList, true, insertRowIndex, false, insertInfo.setFloat);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var rowRangeInfo in keRowRangeListNormal.Where(entry =>
                             entry.attributeDirection == AttributeDir.dirToLeft ||
                             entry.attributeDirection == AttributeDir.dirUndef))
                {
                    if (rowRangeInfo.rangeIndex == int.MaxValue)
                    {
                        insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, null, insertInfo.keInsertList, true,
                            insertRowIndex, false, insertInfo.setFloat);
                    }
                    else
                    {
                        if (insertInfo.ycInfoList.First().drawColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                        {
                            insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, insertInfo.ycInfoList,
                                insertInfo.keInsertList, false, insertRowIndex, false, insertInfo.setFloat);
                        }
                        else
                        {
                            for (int i = 0; i < insertInfo.ycInfoList.Count; i++)
                            {
                                insertRowIndex = InsertKeRow(rowRangeInfo.rowIndexKe, insertInfo.ycInfoList,
                                    insertInfo.keInsertList, false, insertRowIndex, false, insertInfo.setFloat);
                            }
                        }
                    }
                }
            }

            // Checked once after all rows of the entry. The message refers to the row at the final
            // insert index.
            if (insertInfo.ycInfoList.First().isWeftYarn &&
                insertInfo.ycInfoList.First().drawColor.GetTableColorType() != TableColorTypes.PlatingYcColor)
            {
                List<string> oldFormatCriteria = new List<string>();
                var plycPosition = string.Empty;
                if (Order.TableYc.ContainsKey(insertInfo.ycInfoList.First().ycData.YcColorKey))
                {
                    var tableYcItem = Order.TableYc[insertInfo.ycInfoList.First().ycData.YcColorKey];
                    plycPosition = tableYcItem.Track.ToString() + tableYcItem.BasePosition.ToString();
                }

                var rowId = State.GetRowByIndex(insertRowIndex).RowId;
                oldFormatCriteria.Add(DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowById(rowId));
                AddMessage(new YGH_NoPlatingColorForWeftYarnFoundMessage(Position: plycPosition, Owner: State, OldFormat: oldFormatCriteria));

            }
        }

        /// <summary>
        /// Inserts one row after rowIndexForInsert, or before an earlier border row of an outer
        /// carrier, and fills it from knitting-element row rowIndexKe according to keInsertList. It
        /// then recolours the row, sets its direction and control data, adds carrier records, and
        /// carries over not-moved carriers from the row above. Returns rowIndexForInsert + 1 so
        /// callers can stack the next row.
        /// </summary>
        private int InsertKeRow(int rowIndexKe, List<YcInfo> ycInfoList, List<KeInsertData> keInsertList, bool fromLeft, int rowIndexForInsert, bool isVNeck, bool setFloat)
        {
            var moduleData = regionizedKeNormal;
            if (isVNeck)
            {
                moduleData = regionizedKeVNeck;
            }


            // Reused for every copy range. After the loop they hold the knitting-element row and
            // new row of the last range, which the control-data import uses.
            Position<int> from = new(0, 0);
            Position<int> to = new(0, 0);
            var mask = GetMaskForNeedleData();
            var ccControlDataList = GetMaskForControlData();
            int rowKeIndex = rowIndexForInsert;

            //special handling for rows which change their carriage direction (541_InsertAdjKeRowsChangesDirection.pms) -> if possible insert them at the correct position.
            bool colStartsAtBorder = false;
            // Direction of the knitting-element row itself. When it runs against the insert
            // direction, the row may have to go before an earlier such row.
            CarriageDirection? actDir =  moduleData.StateData.GetRowByIndex(rowIndexKe).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
            
            bool after = true;
            Key16 color = 0;
            
            // When inserting from the left a right-to-left element row, the first listed border
            // row of a carrier on the same track with a greater base position value becomes the
            // place to insert before.
            if (fromLeft && actDir == CarriageDirection.RightToLeft && ycInfoList != null)
            {
                //use ledt insert
                YcInfo ycInfoForInsert = ycInfoList[0];
                color = ycInfoList[0].color;

                var yc = Order.TableYc;
                var basePos = ycInfoForInsert.basePosition;
                var track = yc[ycInfoForInsert.color].Track;
                colStartsAtBorder = true;
                foreach (var kickingToLeft in kickingToLeftList)
                {
                    if (yc.Contains(yc[kickingToLeft.Item1]))
                    {
                        var curYc = yc[kickingToLeft.Item1];
                        if (curYc.Track == track && curYc.BasePosition > basePos)
                        {
                            rowKeIndex = State.GetRowByUid(kickingToLeft.Item2).RowIndex;
                            after = false;
                            break;
                        }
                    }
                }
            }
            else if (!fromLeft && actDir == CarriageDirection.LeftToRight && ycInfoList != null)
            {
                //use right insert
                YcInfo ycInfoForInsert = ycInfoList[0];
                color = ycInfoList[0].color;

                var yc = Order.TableYc;
                var basePos = ycInfoForInsert.basePosition;
                var track = yc[ycInfoForInsert.color].Track;
                colStartsAtBorder = true;
                foreach (var kickingToRight in kickingToRightList)
                {
                    if (yc.Contains(yc[kickingToRight.Item1]))
                    {
                        var curYc = yc[kickingToRight.Item1];
                        if (curYc.Track == track && curYc.BasePosition < basePos)
                        {
                            rowKeIndex = State.GetRowByUid(kickingToRight.Item2).RowIndex;
                            after = false;
                            break;
                        }
                    }
                }
            }

            
            // One row is inserted, after rowKeIndex unless a border row was found. The new row
            // then takes clones of SourceRow, SourceNeedle and NdRowSeparation from the row found
            // at rowKeIndex after the insertion.
            var newRow = State.InsertRows(rowKeIndex, 1, after, false, false)[0]; //knit
            var sourceRow = State.GetRowByIndex(rowKeIndex);
           
            sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var flags);
            //copy piecenumber for old patures.
            newRow.Set(NeedleDataKind.SourceRow, sourceRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
            newRow.Set(NeedleDataKind.SourceNeedle, sourceRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
            newRow.Set(NeedleDataKind.NdRowSeparation, sourceRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.NdRowSeparation).PhxClone());


            // Records the new row so that later carriers on the same track and side can be placed
            // relative to it.
            if (colStartsAtBorder)
            {
                if (fromLeft) kickingToLeftList.Add(new Tuple<Key16, uint>(color, newRow.RowId));
                else kickingToRightList.Add(new Tuple<Key16, uint>(color, newRow.RowId));
            }


            rowIndexForInsert++;

            // Reported on the first inserted row of the matching kind only, since the flag is
            // cleared right after.
            if (oneXoneRegionMissingForRegular && isVNeck == false)
            {
                var rowQueryById = searchSyntaxGenerator.SearchRowById(newRow.RowId);
                this.AddMessage(new YGH_KeVariantAllNeedlsInstead1x1Message(owner: State, rowQueryById));
                oneXoneRegionMissingForRegular= false;
            }
            if (oneXoneRegionMissingForVNeck && isVNeck == true)
            {
                var rowQueryById = searchSyntaxGenerator.SearchRowById(newRow.RowId);
                this.AddMessage(new YGH_KeVariantAllNeedlsInstead1x1Message(owner: State, rowQueryById));
                oneXoneRegionMissingForVNeck = false;
            }
            
            //Bug 516 -> fill all non knitted (Kl) areas with K.
            var actNeedleActionList = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                .GetWriteable();
            var actNeedleActionListRear = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                .GetWriteable();
            // The whole row becomes stitch-level knitting, then each inside shape span is reset to
            // non-knitting area. Only the knitting-element copy, and a float if any, fills the
            // inside spans.
            actNeedleActionList.Fill(0, State.NrOfNeedles, NeedleActionId.KnittingOnStitchLevel);
            actNeedleActionListRear.Fill(0, State.NrOfNeedles, NeedleActionId.KnittingOnStitchLevel);
            foreach (var range in shapeRanges.Where(entry => !entry.outside))
            {
                actNeedleActionList.Fill(range.span.Start, range.span.Count, NeedleActionId.NonKnittingArea);
                actNeedleActionListRear.Fill(range.span.Start, range.span.Count, NeedleActionId.NonKnittingArea);
            }
            //insert float if the last knitted row of y -carrier has a setfloat
            if (setFloat)
            {
                // Float colour: a plating carrier draw colour is replaced by its plating colour,
                // and a multi-system definition by the member colour matching this carrier.
                Key16 colorKey = ycInfoList.First().drawColor;
                Key16 ycColorKey = ycInfoList.First().color;
                Key16 ycDefColorKey = ycInfoList.First().ycData.UsedYcDefinitionColorKey;
                if (colorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                {
                    colorKey = Order.TablePlatingYarnCarrier[colorKey].PlatingColorKey;
                }
                else if (ycDefColorKey.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                {
                    var mycTableItem = Order.TableMultiSystemYarnCarrier[ycDefColorKey];
                    for (int i = 0; i < mycTableItem.NonZeroYcOrPlatingYcColorKeys.Count(); i++)
                    {
                        if (mycTableItem.GetYcOrPlatingColorKey(i).Key == ycColorKey.Key)
                        {
                            colorKey = mycTableItem.GetColor(i);
                            break;
                        }
                    }
                }

                //getting writeable needle datas
                var colorIndexListFront = newRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var colorIndexListRear = newRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var ycDefinitionColorKeyListFront = newRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                var ycDefinitionColorKeyListRear = newRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                actNeedleActionList.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    NeedleActionId.Float);
                actNeedleActionListRear.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    NeedleActionId.Float);
                colorIndexListFront.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    colorKey);
                colorIndexListRear.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    colorKey);
                ycDefinitionColorKeyListFront.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    ycColorKey);
                ycDefinitionColorKeyListRear.Fill(actInsertInfo.posFloat, actInsertInfo.posFloat - actInsertInfo.posFloat,
                    ycColorKey);

                //setting data
                newRow.Set(NeedleDataKind.ColorIndexFront, colorIndexListFront);
                newRow.Set(NeedleDataKind.ColorIndexRear, colorIndexListRear);
                newRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefinitionColorKeyListFront);
                newRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeyListRear);
            }
            newRow.Set(NeedleDataKind.NeedleActionFront, actNeedleActionList);
            newRow.Set(NeedleDataKind.NeedleActionRear, actNeedleActionListRear);

            //add restKe to new rows
            foreach (KeInsertData insertEntry in keInsertList)
            {
                // Each range copies from the knitting-element row into the new row. The colour is
                // then applied over the same needles when carriers are present.
                from.X = insertEntry.fromPosKe;
                from.Y = rowIndexKe;
                to.X = insertEntry.toPosState;
                to.Y = newRow.RowIndex;
                keInsert.InsertTo(moduleData.StateData, State, from, to, insertEntry.length, insertEntry.countInsert,
                    mask, false, false);

                if (ycInfoList != null)
                {
                    var drawColorKey = ycInfoList.First().drawColor;
                    var tableColor = ycInfoList.First().color;
                    var tableYcDefColor = ycInfoList.First().ycData.UsedYcDefinitionColorKey;
                    // A plating carrier draw colour yields the plating entry key as carrier colour
                    // and its plating colour as draw colour. A multi-system member replaces the
                    // carrier colour, and replaces the draw colour only when the member itself is
                    // a plating carrier.
                    if (drawColorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                        tableColor = Order.TablePlatingYarnCarrier[drawColorKey].Key;
                        drawColorKey = Order.TablePlatingYarnCarrier[drawColorKey].PlatingColorKey;
                    }
                    else if (tableYcDefColor.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                    {
                        var mycTableItem = Order.TableMultiSystemYarnCarrier[tableYcDefColor];
                        for (int i = 0; i < mycTableItem.NonZeroYcOrPlatingYcColorKeys.Count(); i++)
                        {
                            if (mycTableItem.GetYcOrPlatingColorKey(i).Key == tableColor.Key)
                            {
                                tableColor = mycTableItem.GetYcOrPlatingColorKey(i);
                                if (mycTableItem.GetYcOrPlatingColorKey(i).GetTableColorType() !=
                                    TableColorTypes.PlatingYcColor)
                                    break;
                                drawColorKey = mycTableItem.GetColor(i);
                                break;
                            }
                        }
                    }

                    SetColorToRowRange(from, to, insertEntry.length, insertEntry.countInsert, drawColorKey, tableColor, isVNeck);
                }
            }

            // The row direction follows fromLeft, not the direction of the knitting-element row.
            CarriageDirection cardir = fromLeft ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;
            var ctData = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            ctData.SetCarriageDirectionInstruction(cardir);
            newRow.Set(ControlDataKind.CarriageDirection, ctData);
            
            // Imports every control data kind, using the knitting-element row and new row of the
            // last copy range as start and end indices, limited to knit rows.
            keInsert.InsertControlDataTo(moduleData: moduleData.StateData, stateData: State,
                importStartRowIndex: from.Y,
                importEndRowIndex: to.Y, maskControlData: ccControlDataList,
                useBaseRowIndex: true, knitRowsOnly: true, interpolate: false);
            if (ycInfoList != null)
            {
                var NdData = newRow
                    .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                // The carriers' new range runs from the first to the last needle with a non-zero
                // front colour. It is -1 when there is none, which the ushort cast in SetYcData
                // turns into 65535.
                var potstartCKL = NdData.ToList().FindIndex(entry => entry.Key != 0);
                var potendCKL = NdData.ToList().FindLastIndex(entry => entry.Key != 0);
                var ccYCs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                // Each carrier gets a copy of its last-row data with the new range. Every carrier
                // of its original row is set to clamp immediately.
                foreach (var ycInfo in ycInfoList)
                {
                    var newYc = ccYCs.CreateYc();
                    SetYcData(ycInfo.ycData, newYc, potstartCKL, potendCKL);
                    ccYCs.Add(newYc);
                    var prevYCs = ycInfo.orgRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    foreach (var yc in prevYCs)
                    {
                        yc.Clamp = ClampInstruction.ClampImmediate;
                    }
                    ycInfo.orgRow.Set(ControlDataKind.Ycs, prevYCs);
                }
                newRow.Set(ControlDataKind.Ycs, ccYCs);
            }

            var yCs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();


            // Carriers of the row above that this row does not move are marked not moved. Existing
            // not-moved entries keep their row id, and the others point at the row above.
            var rowbefor = State.GetRowByIndex(newRow.RowIndex - 1);
            var ycFind = rowbefor.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            foreach (var notMovedYc in ycFind.NotMovedYCs)
            {
                if (ycInfoList != null)
                {
                    if (ycInfoList.Any(yc => yc.ycData.YcColorKey.Key == notMovedYc.Key.Key))
                    {
                        continue;
                    }
                }
                yCs.SetNotMovedYC(notMovedYc.Key, notMovedYc.Value);
            }
            foreach (var previousYc in ycFind)
            {
                if (ycInfoList != null)
                {
                    if (ycInfoList.Any(yc => yc.ycData.YcColorKey.Key == previousYc.YcColorKey.Key))
                    {
                        continue;
                    }
                }


                if (ycFind.NotMovedYCs.Any(yc => yc.Key.Key == previousYc.YcColorKey.Key))
                {
                    continue;
                }
                yCs.SetNotMovedYC(previousYc.YcColorKey, rowbefor.RowId);
            }

            newRow.Set(ControlDataKind.Ycs, yCs);


            // Colour ranges are recomputed only for the new row.
            sharedMethods.ComputeColorRangesOfRows(newRow.RowIndex, newRow.RowIndex);
            return rowIndexForInsert;
        }

        /// <summary>
        /// Records the tile for its direction and queues its rows. Tiles with search and repeat
        /// ranges queue their V-neck shaping rows in keRowRangeListVNeck. Tiles without them queue
        /// every technical row of the normal element in keRowRangeListNormal with rangeIndex 1 and
        /// dirUndef.
        /// </summary>
        private void GetTileData(KeTile tile, bool isVNeck)
        {
            // actTileLeft takes every tile, including one marked right to left, until a later tile
            // replaces it. actTileRight only changes for tiles marked right to left.
            actTileLeft = tile;
            AttributeDir attribDir = AttributeDir.dirUndef;
            if (tile.AttribValues != null && tile.AttribValues.Directions.Any())
            {
                if (tile.AttribValues.Directions.Contains(CarriageDirection.RightToLeft))
                {
                    actTileRight = tile;
                    attribDir = AttributeDir.dirToLeft;
                }
                else if (tile.AttribValues.Directions.Contains(CarriageDirection.LeftToRight))
                {
                    actTileLeft = tile;
                    attribDir = AttributeDir.dirToRight;
                }
            }

            var modData = regionizedKeNormal;
            if (isVNeck)
            {
                modData = regionizedKeVNeck;
            }


            // This branch is chosen by the tile's data, not by isVNeck; it fills srListVNeck and
            // sets keWithSearchAndRepeatRow.
            if (tile.SearchRowRanges != null && tile.RepeatRowRanges != null)
            {
                //RowRanges are available
                srListVNeck = GetSearchAndRepeatRowRanges(tile);
                keWithSearchAndRepeatRow = true;

                var curColor = new Key16(0);
                int rangeIndex = 0;

                foreach (var entry in tile.RowList.Where(myEntry => myEntry.SymbolId == SymbolId.SymbolVNeckShapingInitial))
                {
                    KeRowRangeInfo rangeInfo = new KeRowRangeInfo();
                    var rowData = modData.StateData.GetRowByIndex(entry.RowIndex);
                    //it must be a knit row for default marks
                    var nadaSymbolListRow = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    // The round-element marker one needle right of the tile numbers rows by colour
                    // changes at that needle, starting at 1. Example: colours A, A, B give
                    // rangeIndex 1, 1, 2. Rows without the marker get int.MaxValue.
                    if (nadaSymbolListRow[tile.ToNeedle + 1] == SymbolId.SymbolRoundKeRange)
                    {
                        //special range for round ke
                        var colList = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                        var curCol = colList[tile.ToNeedle + 1];
                        if (curCol.Key != curColor.Key)
                        {
                            curColor = curCol;
                            rangeIndex++;
                        }

                        rangeInfo.rangeIndex = rangeIndex;
                    }
                    else
                    {
                        //compute row just for the first range
                        rangeInfo.rangeIndex = int.MaxValue;
                    }

                    rangeInfo.rowIndexKe = entry.RowIndex;
                    rangeInfo.attributeDirection = attribDir;
                    this.keRowRangeListVNeck.Add(rangeInfo);
                }
            }
            else
            {
                //no RowRanges available-> assume old standard or round ke with old marks
                srListNormal = GetSearchAndRepeatRowRanges(tile);
                keWithSearchAndRepeatRow = false;

                // The normal element's technical rows are read here, and each will be inserted
                // with carriers in both directions.
                foreach (var entry in regionizedKeNormal.StateData.Rows.Where(entry => entry.IsTechnicalRow))
                {
                    KeRowRangeInfo rangeInfo = new KeRowRangeInfo();
                    //compute row just for the first range
                    rangeInfo.rowIndexKe = entry.RowIndex;
                    rangeInfo.rangeIndex = 1;
                    rangeInfo.attributeDirection = AttributeDir.dirUndef;
                    this.keRowRangeListNormal.Add(rangeInfo);
                }
            }
        }

        /// <summary>
        /// Multi-span entries take their ranges per span from the V-neck runs. Repeat runs are
        /// stretched over the span, and fixed runs are placed at the span's left edge when they
        /// start a search range and at its right edge when they end one. Single-span entries repeat
        /// the first normal run across the span, plus one partial copy for the remainder.
        /// </summary>
        private void ComputeKeInsertList(bool fromLeft, InsertInfo insertInfo)
        {
            var tile = actTileLeft;
            List<KeInsertData> insertRangeList = new List<KeInsertData>();
            if (!fromLeft)
            {
                tile = actTileRight;
            }

            if (insertInfo.knitOutSpans.Count > 1)
            {
                int rangeIndex = 0;
                //tile has KE which is not round -> insert search and repeat rows according to ke

                foreach (var shapeSpan in insertInfo.knitOutSpans)
                {
                    // rangeIndex advances only inside this block, so every knitted span, outside
                    // gaps included, takes the runs with the matching shapeRangeIndex.
                    if (keWithSearchAndRepeatRow)
                    {
                        foreach (var rang in srListVNeck.ToList().FindAll(entry =>
                                     entry.shapeRangeIndex == rangeIndex))
                        {
                            if (rang.symbol != 0) ComputeInsertInfoForRange(rang, shapeSpan.span, true, insertRangeList);
                        }

                        //compute the first range ... if the first tile is not on the border
                        foreach (var rangeInfo in srListVNeck.ToList().FindAll(entry =>
                                     entry.shapeRangeIndex == rangeIndex))
                        {
                            // A fixed run can match both tests and is then placed at both edges of
                            // the span.
                            if (rangeInfo.symbol == 0)
                            {
                                if (tile.SearchRowRanges.FirstOrDefault(entry =>
                                        entry.Span.Start == rangeInfo.fromPosKe) != null)
                                {
                                    ComputeInsertInfoForRange(rangeInfo, shapeSpan.span, true, insertRangeList);
                                }

                                if (tile.SearchRowRanges.FirstOrDefault(entry =>
                                        entry.Span.Start + entry.Span.Count == rangeInfo.fromPosKe + rangeInfo.length) != null)
                                {
                                    ComputeInsertInfoForRange(rangeInfo, shapeSpan.span, false, insertRangeList);
                                }
                            }
                        }

                        rangeIndex++;
                    }
                }
            }
            else
            {
                //Tile is round or has no search or repeat rows
                int range = insertInfo.knitOutSpans.First().span.Count;
                // Example: span 10-49 (count 40) with a run of length 12 gives countInsert 3,
                // covering needles 10 to 45. posLast is 4, so one 4-needle copy is added at needle
                // 46.
                SearchAndRepeatRowInfo srInfo = srListNormal.First();
                KeInsertData newInfo = new KeInsertData
                {
                    fromPosKe = srInfo.fromPosKe,
                    length = srInfo.length,
                    countInsert = range / srInfo.length
                };
                int posLast = range % srInfo.length;
                newInfo.toPosState = insertInfo.knitOutSpans.First().span.Start;
                insertRangeList.Add(newInfo);

                int difStart = insertInfo.knitOutSpans.First().span.Start + newInfo.countInsert * newInfo.length;
                if (posLast > 0)
                {
                    newInfo = new KeInsertData
                    {
                        fromPosKe = srInfo.fromPosKe,
                        length = posLast,
                        countInsert = 1,
                        toPosState = difStart
                    };

                    insertRangeList.Add(newInfo);
                }
            }

            insertInfo.keInsertList = insertRangeList;
        }

        /// <summary>
        /// Scans reference row 1 (colours and symbols) and reference row 2 (repeat symbols) of the
        /// V-neck element across the tile, cutting a run whenever colour or either symbol changes.
        /// It stops at the first change where a repeat-row end symbol begins. Without search and
        /// repeat ranges it returns one run over all needles of the normal element.
        /// </summary>
        private IEnumerable<SearchAndRepeatRowInfo> GetSearchAndRepeatRowRanges(KeTile tile)
        {
            List<SearchAndRepeatRowInfo> searchRepeatList = new List<SearchAndRepeatRowInfo>();
            if (tile.SearchRowRanges != null && tile.RepeatRowRanges != null)
            {
                SearchAndRepeatRowInfo rangeInfo;
                var srRow = regionizedKeVNeck.StateData.GetRowByIndex(tile.RowList
                    .First(entry => entry.SymbolId == SymbolId .SymbolReference1).RowIndex);
                var repRow = regionizedKeVNeck.StateData.GetRowByIndex(tile.RowList
                    .First(entry => entry.SymbolId == SymbolId.SymbolReference2).RowIndex);
                var searchRange = tile.SearchRowRanges;
                var searchSpan = new PhxSpan<int>
                {
                    Start = tile.FromNeedle - 1, // take one needle left and right -> capture empty needles
                    Count = tile.ToNeedle - tile.FromNeedle + 3
                };


                var srList = srRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                var srListSymbol = srRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                var repListSymbol = repRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

                // Scanning starts at FromNeedle, because searchSpan starts one needle further
                // left. Example: FromNeedle 10, ToNeedle 19 gives start 10, Count 12, and i runs
                // from 11 to 21.
                int start = searchSpan.Start + 1;
                SymbolId curRepSymbol = repListSymbol[start];
                SymbolId curSypSymbol = srListSymbol[start];
                Key16 curColorKey = srList[start];
                for (int i = start + 1; i < start + searchSpan.Count; i++)
                {
                    if (srList[i].Key != curColorKey.Key || (repListSymbol[i] != curRepSymbol) || (srListSymbol[i] != curSypSymbol))
                    {
                        // Example: colour A on needles 10-13 and B from 14 gives, at i = 14, a run
                        // fromPosKe 10, length 4, whose symbol is the repeat symbol at needle 13.
                        rangeInfo = new SearchAndRepeatRowInfo { fromPosKe = start, length = i - start };
                        for (int j = 0;
                             j < searchRange.Count();
                             j++)
                        {
                            // The end test includes the needle just past a search range. A run
                            // matching no range keeps shapeRangeIndex 0.
                            if (i >= searchRange.ElementAt(j).Span.Start &&
                                i <= searchRange.ElementAt(j).Span.Start + searchRange.ElementAt(j).Span.Count)
                            {
                                rangeInfo.shapeRangeIndex = j;
                                break;
                            }
                        }

                        rangeInfo.symbol = repListSymbol[i - 1];
                        searchRepeatList.Add(rangeInfo);
                        // Runs after the repeat-row end symbol are never recorded.
                        if (repListSymbol[i] == SymbolId.SymbolRepeatRowEnd)
                        {
                            break;
                        }

                        start = i;
                        curColorKey = srList[i];
                        curRepSymbol = repListSymbol[i];
                        curSypSymbol = srListSymbol[i];
                    }
                }
            }
            else
            {
                // One run spanning the whole element, used by single-span entries.
                var rangeInfo = new SearchAndRepeatRowInfo
                {
                    fromPosKe = 0, length = regionizedKeNormal.StateData.NrOfNeedles,
                    symbol = 0,
                    shapeRangeIndex = 0
                };
                searchRepeatList.Add(rangeInfo);
            }

            return searchRepeatList;
        }

        /// <summary>
        /// Turns one run into copy ranges within shapeSpan and appends them to insertRangeList.
        /// </summary>
        private void ComputeInsertInfoForRange(SearchAndRepeatRowInfo srInfo, PhxSpan<int> shapeSpan, bool toLeft,
            List<KeInsertData> insertRangeList)
        {
            KeInsertData keInsertData;

            if (srInfo.symbol == 0)
            {
                // A fixed run is placed once, flush left or flush right. Example: span 20-59
                // (count 40) and run length 6 put it at 20 when toLeft, otherwise at 20+40-6 = 54.
                if (toLeft)
                {
                    keInsertData = new KeInsertData
                    {
                        fromPosKe = srInfo.fromPosKe,
                        length = srInfo.length,
                        countInsert = 1,
                        toPosState = shapeSpan.Start
                    };

                    insertRangeList.Add(keInsertData);
                }
                else
                {
                    keInsertData = new KeInsertData
                    {
                        fromPosKe = srInfo.fromPosKe,
                        length = srInfo.length,
                        countInsert = 1,
                        toPosState = shapeSpan.Start + shapeSpan.Count - srInfo.length
                    };
                    insertRangeList.Add(keInsertData);
                }
            }
            else
            {
                //insert left aligned the search and repeat range
                if (srInfo.symbol == SymbolId.SymbolReference3D || srInfo.symbol == SymbolId.SymbolReference3C)
                {
                    //Bug 561 -> lsit in draw count
                    keInsertData = new KeInsertData
                    {
                        fromPosKe = srInfo.fromPosKe, length = srInfo.length,
                        countInsert = shapeSpan.Count / srInfo.length
                    };
                    // Example for left alignment: span count 40 and run length 12 give three
                    // copies from the span start covering 36 needles. The first 4 needles of the
                    // run then fill the last 4.
                    int posLast = shapeSpan.Count % srInfo.length;

                    keInsertData.toPosState = shapeSpan.Start;
                    insertRangeList.Add(keInsertData);

                    //insert the rest
                    int firstLeft = shapeSpan.Start + keInsertData.countInsert * keInsertData.length;
                    if (posLast > 0)
                    {
                        keInsertData = new KeInsertData
                        {
                            fromPosKe = srInfo.fromPosKe,
                            length = posLast,
                            countInsert = 1,
                            toPosState = firstLeft
                        };
                        insertRangeList.Add(keInsertData);
                    }
                }
                //insert right aligned the search and repeat range
                else if (srInfo.symbol == SymbolId.SymbolReference3B || srInfo.symbol == SymbolId.SymbolReference3A)
                {
                    //Bug 561 -> right draw count
                    int posLast = shapeSpan.Count % srInfo.length;
                    //first check the count rest
                    int firstLeft = shapeSpan.Start;
                    // Right alignment puts the remainder first, taken from the end of the run.
                    // Example: count 40, length 12 copies run needles fromPosKe+8 to +11 at the
                    // span start, then three full copies start 4 needles later.
                    if (posLast > 0)
                    {
                        keInsertData = new KeInsertData
                        {
                            fromPosKe = srInfo.fromPosKe + srInfo.length - posLast,
                            length = posLast,
                            countInsert = 1,
                            toPosState = shapeSpan.Start
                        };
                        insertRangeList.Add(keInsertData);
                        firstLeft = shapeSpan.Start + posLast;
                    }

                    // With no remainder this is the only range, starting at the span start.
                    keInsertData = new KeInsertData
                    {
                        fromPosKe = srInfo.fromPosKe, length = srInfo.length,
                        countInsert = (shapeSpan.Count - posLast) / srInfo.length,
                        toPosState = firstLeft
                    };
                    insertRangeList.Add(keInsertData);
                }
            }
        }

        /// <summary>
        /// Picks the anchor row for each inside span. It is the last knit row when protection rows
        /// are off or no protection module is found. Otherwise it is the second row, scanning from
        /// the top, whose knitting-element key data holds the protection module key within the
        /// span; with fewer than two such rows the last knit row stays.
        /// </summary>
        private void ComputeInsertRows()
        {
            // With a take-down band and possible clamping the UseClamp setting decides which
            // protection module applies, otherwise comb usage decides.
            var modelProtectionRow = (MachineData.Attrib.BandTakeDown.IsAvailable && MachineData.Attrib.Clamp.IsClampPossible
                                         ? this.configurationData.UseClamp
                                         : this.configurationData.CombUsage == CombUsage.Comb)
                ? configurationData.ProtectionRowWithCombKe
                : configurationData.ProtectionRowWithoutCombKe;
            IModuleData moduleRegionKind;
            if (modelProtectionRow.IsKey)
            {
                moduleRegionKind = this.State.FindModulesDataPresenter().GetModuleRegionHost(modelProtectionRow.Key)?.Module;
            }
            else
            {
                this.sharedMethods.GetKeDataFromGuid(modelProtectionRow.Id, out moduleRegionKind, null);
            }

            foreach (var shapeRange in shapeRanges)
            {
                if (!shapeRange.outside)
                {
                    var range = shapeRange.span;
                    if (!this.configurationData.UseProtectionRow || moduleRegionKind == null ||
                        modelProtectionRow.IsEmpty)
                    {
                        insertRowsRegular.Add(range, insertRowLast);
                        continue;
                    }

                    // maxIndex is exclusive. Example: span start 20, count 10 checks needles 20 to
                    // 29.
                    int maxIndex = range.Start + range.Count;
                    // The module key is compared as its 16-bit key value against the unflagged key
                    // data of each row.
                    ushort id = (ushort)moduleRegionKind.Key.Key;
                    var exceeded = false;
                    var row = insertRowLast;
                    // The first matching row only sets exceeded; the second match becomes the
                    // anchor and ends the scan.
                    for (var i = 0; i < State.NrOfRows; i++)
                    {
                        var curRow = State.GetRowByIndex(i);
                        if (curRow.IsDefault(NeedleDataKind.KeKey))
                        {
                            continue;
                        }
                        var listKey = curRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                            .GetUnflaggedData();
                        var matchKey = false;
                        for (var j = range.Start; j < maxIndex; j++)
                        {
                            if (listKey[j].Key == 0 || listKey[j].Key != id)
                            {
                                continue;
                            }

                            matchKey = true;

                            break;
                        }

                        if (!matchKey)
                        {
                            continue;
                        }

                        if (!exceeded)
                        {
                            exceeded = true;
                        }
                        else
                        {
                            row = curRow;
                            break;
                        }
                    }
                    insertRowsRegular.Add(range, row);
                }
            }
        }

        /// <summary>
        /// Colours the row at to.Y over length × countInsert needles from to.X, walking the
        /// knitting-element row cyclically from from.X with period length. Example: from.X 10,
        /// length 4, countInsert 2, to.X 100 pairs needles 100 to 107 with element needles 10, 11,
        /// 12, 13, 10, 11, 12, 13.
        /// </summary>
        private void SetColorToRowRange(Position<int> from, Position<int> to, int length, int countInsert, Key16 colorIndex, Key16 targetColor, bool isVNeck)
        {
            // A zero draw colour leaves the row as copied.
            if (colorIndex.Key == 0) return;

            var mod = regionizedKeNormal;
            if (isVNeck)
            {
                mod = regionizedKeVNeck;
            }

            int rangeSpan = length * countInsert;
            IRowData rowRange = mod.StateData.GetRowByIndex(from.Y); //range in ke
            IRowData rowKeInsert = State.GetRowByIndex(to.Y); //ke insert in state row
            // Only knit rows are coloured; other rows keep the copied colours.
            if (rowKeInsert.IsKnitRow)
            {
                //it must be a knit row for default marks
                var keNeedleActionListFront = rowRange.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var keNeedleActionListRear = rowRange.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                var needleActionListFront = rowKeInsert.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var needleActionListRear = rowKeInsert.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                var colorIndexListFront = rowKeInsert.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var colorIndexListRear = rowKeInsert.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var ycDefinitionColorKeyListFront = rowKeInsert.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                var ycDefinitionColorKeyListRear = rowKeInsert.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();


                int posColor = from.X;
                for (int i = to.X; i < to.X + rangeSpan; i++)
                {
                    //restart at beginning of KE-Color-Range if end is reached
                    if (posColor >= from.X + length) posColor = from.X;
                    //if there is no yarn on this needle then nothing to do
                    if ((needleActionListFront[i] != NeedleActionId.NonKnittingArea ||
                         needleActionListRear[i] != NeedleActionId.NonKnittingArea) &&
                        needleActionListFront[i] != 0 &&
                        needleActionListFront[i] != NeedleActionId.KnittingOnStitchLevel)
                    {
                        //no set color
                        if ((keNeedleActionListFront[posColor] != NeedleActionId.NonKnittingArea ||
                             keNeedleActionListRear[posColor] != NeedleActionId.NonKnittingArea) &&
                            keNeedleActionListFront[posColor] != 0 &&
                            keNeedleActionListFront[posColor] != NeedleActionId.KnittingOnStitchLevel &&
                            keNeedleActionListFront[posColor] != NeedleActionId.KnittingOn) //On Aufwerfen-Needle must not be colored -> bug 322
                        {
                            // A needle gets colour and carrier key only where both the new row and
                            // the element row knit. That means not non-knitting area on both beds,
                            // not 0 and not stitch-level knitting, and in the element row also not
                            // KnittingOn.
                            colorIndexListFront[i] = colorIndex;
                            colorIndexListRear[i] = colorIndex;
                            ycDefinitionColorKeyListFront[i] = targetColor;
                            ycDefinitionColorKeyListRear[i] = targetColor;
                        }
                    }
                    posColor++;
                }
                rowKeInsert.Set(NeedleDataKind.ColorIndexFront, colorIndexListFront);
                rowKeInsert.Set(NeedleDataKind.ColorIndexRear, colorIndexListRear);
                rowKeInsert.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefinitionColorKeyListFront);
                rowKeInsert.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeyListRear);
            }
        }

        /// <summary>
        /// The five left-side base positions count as left. Every other value counts as right, here
        /// and wherever the home side is decided.
        /// </summary>
        private bool IsYcLeft(Phx.Components.Data.PatternData.Tables.BasePosition pos)
        {
            return pos == Phx.Components.Data.PatternData.Tables.BasePosition.L || pos == Phx.Components.Data.PatternData.Tables.BasePosition.Left || pos == Phx.Components.Data.PatternData.Tables.BasePosition.LL ||
                   pos == Phx.Components.Data.PatternData.Tables.BasePosition.LLL || pos == Phx.Components.Data.PatternData.Tables.BasePosition.LLLL;
        }

        //sets IControlDataRwYc-data from ycSrc to ycDest and restart positions fromPos toPos.
        private void SetYcData(IControlDataYc ycSrc, IControlDataYcRw ycDest, int fromPos, int toPos)
        {
            ycDest.YcColorKey = ycDest.YcColorKey;
            ycDest.AbsoluteYcPosNic32 = ycSrc.AbsoluteYcPosNic32;
            ycDest.BorderPos = ycSrc.BorderPos;
            ycDest.BorderPosOffsetNeedle = ycSrc.BorderPosOffsetNeedle;
            ycDest.Clamp = ycSrc.Clamp;
            ycDest.ClampOffsetRow = ycSrc.ClampOffsetRow;
            ycDest.CorrectionLeftDeziNic = ycSrc.CorrectionLeftDeziNic;
            ycDest.CorrectionRightDeziNic = ycSrc.CorrectionRightDeziNic;
            ycDest.HomePosLeft = ycSrc.HomePosLeft;
            ycDest.IsHomePosLeftSetByProcessUnit = ycSrc.IsHomePosLeftSetByProcessUnit;
            ycDest.HomePosRight = ycSrc.HomePosRight;
            ycDest.IsHomePosRightSetByProcessUnit = ycSrc.IsHomePosRightSetByProcessUnit;

            ycDest.IsSwing = ycSrc.IsSwing;
            ycDest.MaxAbsoluteYcPosNic32 = ycSrc.MaxAbsoluteYcPosNic32;
            ycDest.MaxOffsetPosLeftDeziNic = ycSrc.MaxOffsetPosLeftDeziNic;
            ycDest.MaxOffsetPosRightDeziNic = ycSrc.MaxOffsetPosRightDeziNic;
            ycDest.OffsetPosLeftDeziNic = ycSrc.OffsetPosLeftDeziNic;
            ycDest.OffsetPosRightDeziNic = ycSrc.OffsetPosRightDeziNic;
            ycDest.IsOutside = ycSrc.IsOutside;
            ycDest.ReplacingColorId = ycSrc.ReplacingColorId;
            ycDest.IsReverseRun = ycSrc.IsReverseRun;
            ycDest.UsedDesignColorKey = ycSrc.UsedDesignColorKey;
            ycDest.YcColorKey = ycSrc.YcColorKey;

            //for multicolor yd colors-> no new colour -> get first color in multicolor color
            if (ycSrc.UsedDesignColorKey.GetTableColorType() == TableColorTypes.MultiSystemColor)
            {
                // Takes the first non-empty member of the multi-system colour. A plating member
                // contributes its first non-empty colour key, but the outer loop goes on after it,
                // so a later plain member replaces it.
                var modMultiSystemColor =
                    this.PatternProject.TableMultiSystemColor[ycSrc.UsedDesignColorKey];
                //search until color is found
                foreach (var key in modMultiSystemColor.ColorKeys)
                {
                    if (key.Key != Key16.Empty.Key)
                    {
                        if (key.GetTableColorType() == TableColorTypes.PlatingColor)
                        {
                            //it is a plating color - grab first valid color key in plating color
                            var modPlatingColor = this.PatternProject.TablePlatingColor[key];
                            foreach (var plKey in modPlatingColor.ColorKeys)
                            {
                                if (plKey.Key != Key16.Empty.Key)
                                {
                                    ycDest.UsedDesignColorKey = plKey;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            ycDest.UsedDesignColorKey = key;
                            break;
                        }
                    }
                }
            }
            else
            {
                ycDest.UsedDesignColorKey = ycSrc.UsedDesignColorKey;
            }

            ycDest.UsedYcPlatingColorKey = ycSrc.UsedYcPlatingColorKey;
            ycDest.UsedYcDefinitionColorKey = ycSrc.UsedYcDefinitionColorKey;
            ycDest.YdOptimizeLeftDeziNic = ycSrc.YdOptimizeLeftDeziNic;
            ycDest.YdOptimizeRightDeziNic = ycSrc.YdOptimizeRightDeziNic;

            //reset positions ...
            ycDest.Clamp = ClampInstruction.ClampImmediate;
            ycDest.ColorPosLeftNeedle = (ushort)fromPos;
            ycDest.ColorPosRightNeedle = (ushort)toPos;
        }

        /// <summary>
        /// Needle data kinds copied from the knitting element by keInsert.InsertTo; other kinds of
        /// the new row stay as set here.
        /// </summary>
        private NeedleDataKind GetMaskForNeedleData()
        {
            return NeedleDataKind.SymbolId | NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear | NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear |
                   NeedleDataKind.KeKey |
                   NeedleDataKind.ColorDitheringOverWaterfallRuleFront | NeedleDataKind.ColorDitheringOverWaterfallRuleRear |
                   NeedleDataKind.ColorDitheringRepetitionFront | NeedleDataKind.ColorDitheringRepetitionRear |
                   NeedleDataKind.NdMachineCarriageNo | NeedleDataKind.YcIndexV0Front | NeedleDataKind.YcIndexV0Rear | NeedleDataKind.KeuStitchLength |
                   NeedleDataKind.WaterFallEdgeOffset;
        }

        /// <summary>
        /// Every ControlDataKind value, so all control data of the element row can be imported.
        /// </summary>
        private ControlDataKind[] GetMaskForControlData()
        {
            ControlDataKind[] ccApplyControlData = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
            return ccApplyControlData;
        }

        /// <summary>
        /// Groups entries by anchor row, highest row number first. Within a group, right-based
        /// carriers come in ascending base position order, then left-based ones in descending
        /// order. Example: anchors at row numbers 80 and 95 put the 95 group first.
        /// </summary>
        private void SortInsertInfoList()
        {
            if (insertList.Count < 2) return;
            List<InsertInfo> tempList = new List<InsertInfo>();
            // Distinct keeps the first occurrence of each row id, so the descending row-number
            // order of the groups is preserved.
            foreach (var rowId in insertList.OrderByDescending(a => a.insertRow.RowNumber).Select(a => a.insertRow.RowId).Distinct())
            {
                var list = insertList.Where(a => a.insertRow.RowId == rowId).ToList();
                if (list.Count == 1)
                {
                    tempList.Add(list.First());
                }
                else
                {
                    foreach (var entry in list.Where(a => !IsYcLeft(a.ycInfoList.First().basePosition)).OrderBy(a => a.ycInfoList.First().basePosition))
                    {
                        tempList.Add(entry);
                    }
                    foreach (var entry in list.Where(a => IsYcLeft(a.ycInfoList.First().basePosition)).OrderByDescending(a => a.ycInfoList.First().basePosition))
                    {
                        tempList.Add(entry);
                    }
                }
            }
            insertList = tempList;
        }

        /// <summary>
        /// A carrier still moving away from its home side never clamps immediately here. Otherwise
        /// the colour parameter table decides.
        /// </summary>
        private bool IsClampingImmediatelyFromFPM(Key16 ycColor, Key16 usedDesignColorKey, CarriageDirection carriageDirection, bool isBasePosLeft)
        {
            if (isBasePosLeft && carriageDirection == CarriageDirection.LeftToRight ||
                !isBasePosLeft && carriageDirection == CarriageDirection.RightToLeft)
            {
                return false;
            }
            
            var colorParameterTable = this.SinglePattern.Order.PatternProject.TableColorParameter;
            var defaultColorParamtersTableItem = colorParameterTable.FirstOrDefault(a => a.Key.Key == 65535);
            // The entry whose key is 65535 supplies the fallback used when a matching entry has no
            // clamp kind.
            bool defaultClampImmediately = defaultColorParamtersTableItem?.Clamp.Kind ==
                                           ClampKind.ClampImmediately;
            var ycClampImmediately = false;
            // Plain colour types look up the design colour itself; other types are handled below,
            // and unknown types give false.
            switch (usedDesignColorKey.GetTableColorType())
            {
                case TableColorTypes.YarnColor:
                case TableColorTypes.YarnCarrierColor:
                case TableColorTypes.MagazinColor:
                case TableColorTypes.TechnicColor:
                {
                    //table item exists, determine back with default color parameter, if color parameter is empty.
                    var workingColorTableItem = colorParameterTable.FirstOrDefault(a => a.Key.Key == usedDesignColorKey.Key);
                    if (workingColorTableItem != null)
                    {
                        if (workingColorTableItem.Clamp.Kind == null)
                        {
                            ycClampImmediately = defaultClampImmediately;
                        }
                        else
                        {
                            if (workingColorTableItem.Clamp.Kind == ClampKind.ClampImmediately)
                            {
                                ycClampImmediately = true;
                            }
                        }
                    }
                    
                    break;
                }
                case TableColorTypes.PlatingColor:
                    //check if yc is defined
                    var plColTableItem = this.SinglePattern.Order.PatternProject.TablePlatingColor.FirstOrDefault(a =>
                        a.Key.Key == usedDesignColorKey.Key);
                    if (plColTableItem != null)
                    {
                        // When the carrier is part of the plating colour its own colour parameters
                        // decide, otherwise the yarn colour assigned to the carrier in the carrier
                        // table decides.
                        if (plColTableItem.ColorKeys.Contains(ycColor))
                        {
                            //plating color found

                            //table item exists, determine back with default color parameter, if color parameter is empty.
                            var workingColorTableItem = colorParameterTable.FirstOrDefault(a => a.Key.Key == ycColor.Key);
                            if (workingColorTableItem != null)
                            {
                                if (workingColorTableItem.Clamp.Kind == null)
                                {
                                    ycClampImmediately = defaultClampImmediately;
                                }
                                else
                                {
                                    if (workingColorTableItem.Clamp.Kind == ClampKind.ClampImmediately)
                                    {
                                        ycClampImmediately = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An assigned yarn colour of Key16.Empty means there is nothing to
                            // look up, and the result stays false.
                            var ycTable = this.SinglePattern.Order.TableYc;
                            var ycTableItem = ycTable.FirstOrDefault(a => a.Key.Key == ycColor.Key);

                            //for Bug JTLAM-4202 -> if the ycTableItem.AssignedYarnColor.Key==0X00 then no alternative was found.
                            if (ycTableItem != null && ycTableItem.AssignedYarnColor.Key != Key16.Empty.Key)
                            {
                                //search by the ycTableItem.AssignedYarnColor.Key
                                //table item exists, determine back with default color parameter, if color parameter is empty.
                                var workingColorTableItem = colorParameterTable.FirstOrDefault(a => a.Key.Key == ycTableItem.AssignedYarnColor.Key);
                                if (workingColorTableItem != null)
                                {
                                    if (workingColorTableItem.Clamp.Kind == null)
                                    {
                                        ycClampImmediately = defaultClampImmediately;
                                    }
                                    else
                                    {
                                        if (workingColorTableItem.Clamp.Kind == ClampKind.ClampImmediately)
                                        {
                                            ycClampImmediately = true;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    break;
                // Multi-system colours look up the carrier colour, not the design colour.
                case TableColorTypes.MultiSystemColor:
                    //table item exists, determine back with default color parameter, if color parameter is empty.
                    var multiSystemColorTableItem =
                        colorParameterTable.FirstOrDefault(a => a.Key.Key == ycColor.Key);
                    if (multiSystemColorTableItem != null)
                    {
                        // Here the fallback applies when the clamp entry itself is null, not when
                        // only its kind is null.
                        if (multiSystemColorTableItem.Clamp == null)
                        {
                            ycClampImmediately = defaultClampImmediately;
                        }
                        else
                        {
                            if (multiSystemColorTableItem.Clamp.Kind == ClampKind.ClampImmediately)
                            {
                                ycClampImmediately = true;
                            }
                        }
                    }

                    break;
            }
            // False whenever no matching parameter entry exists.
            return ycClampImmediately;

        }
    }
}
