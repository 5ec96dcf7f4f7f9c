/*
 * Knits yarn carriers across to the other side of a pattern state by inserting rows built from
 * knitting elements. Start first calls KnitToOppositeSide and then, for KW states only,
 * KnitToInterspace. KnitToInterspace runs a fixed chain of steps. It finds where the start ends
 * and where each flagged carrier is first used after it. It turns each such use into a needle span
 * to the left or right of its shape piece, then orders the items and merges plating groups.
 * Finally it inserts tile rows of the configured element at the knit-in rows found through the
 * start element's range marks. The steps share fields, so GetLastRowOfStart must run before
 * GetYcStartSpans, and processList, the knit-in rows and keTiles must be set before DoKnitIn.
 * GetYcToKnitIn, ComputeKnitInColorInformation and ComputeYcItem gather per-carrier track, side
 * and plating data into ycList, and InsertKeRow writes one element row for such an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitToOppositeSide: ProcessUnitTechnicBase, IProcessUnitKnitToOppositeSide
    {
        /// <summary>
        /// Keyed by the carrier's main color number (SingleMainYcColor). Holds, for each
        /// knit-to-interspace carrier, the first row in top-down order where it appears with a
        /// direction after the start. GetKnitInOrder turns each entry into one candidate item.
        /// </summary>
        private readonly Dictionary<ushort, FirstYcUsage> ycStartSpans = new Dictionary<ushort, FirstYcUsage>();
        /// <summary>
        /// Filled by ComputeYcItem with at most one entry per carrier main number and per
        /// track/base-position pair. GetYcToKnitIn then links the entries by track, marks them
        /// inner or outer, and reduces plating groups.
        /// </summary>
        private readonly List<YcInfo> ycList = new List<YcInfo>();
        /// <summary>
        /// Pattern rows that received the start element's left and right range-mark rows, set by
        /// FindKnitInRows. Left-to-right items are first inserted at the left one and right-to-left
        /// items at the right one.
        /// </summary>
        IRowData knitInRowLeft;
        IRowData knitInRowRight;
        /// <summary>
        /// Last pattern row that contains the used start key, or null. GetYcStartSpans treats every
        /// row up to its index as part of the start.
        /// </summary>
        IRowData lastRowOfStart;
        /// <summary>
        /// Position for the next inserted block. DoKnitIn resets it to null when the direction
        /// group changes. KnitInSingleItem moves it to each row it fills, so successive items of
        /// one group insert relative to the previous item's rows.
        /// </summary>
        IRowData insertRow;
        /// <summary>
        /// Built by GetKnitInOrder, shortened by ProcessPlatingColors, and then walked in order by
        /// DoKnitIn.
        /// </summary>
        private List<KnitToInterspaceItem> processList;
        /// <summary>
        /// GetYcStartSpans skips every row in this set, so such rows never count as a carrier's
        /// first usage.
        /// </summary>
        private readonly HashSet<IRowData> rowsInsertedByKnitToOppositeSide = new HashSet<IRowData>();
        /// <summary>
        /// All tiles of the knit-to-interspace element. Each tile must have attribute values;
        /// ProcessingOrder together with Side chooses the tile for an item.
        /// </summary>
        private List<KeTile> keTiles;
        /// <summary>
        /// Highest ProcessingOrder found on any tile, or 0 when no tile sets one. DoKnitIn wraps
        /// currentProcessingOrder back to 1 once it passes this value.
        /// </summary>
        private int maxProcessingOrder;
        private int currentProcessingOrder;
        /// <summary>
        /// Each of these three flags limits its message to a single report. The code here only ever
        /// sets them to true.
        /// </summary>
        private bool noMatchingRowMessageDisplayed;
        private bool noSearchRowMessageDisplayed;
        private bool noRepeatRowMessageDisplayed;
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
        /// <summary>
        /// Inside-shape spans, with piece numbers, of the first row after the start, or of row 0
        /// when there is no start. They are kept in the order that row returns them, and every
        /// item's span is measured against them.
        /// </summary>
        private (PhxSpan<int> Span, byte Piece, byte PartNumber)[] refRowShapeSpans;
        IRegionizedModuleData knitToInterspaceKe;
        IKEMatching matcher;
        INeedleAllocationCalculator allocCalc;
        IConfigurationData configurationData;

        IRegionizedModuleData ke;
        /// <summary>
        /// Shape spans with piece numbers used by GetYcToKnitIn and InsertKeRow. The first and the
        /// last distinct piece number stand for the left and right part.
        /// </summary>
        IEnumerable<(PhxSpan<int> Span, byte Piece, byte PartNumber)> shapeRanges;
        /// <summary>
        /// Created lazily in technic mode and then reused. KnitInSingleItem sets its colors and
        /// offset options once per item before inserting rows.
        /// </summary>
        private IKEInsert keInsert;
        private IProcessUnitSharedMethods sharedMethods;
        private ITableRefYc tableYc;
        private ITableRefPlatingYarnCarrier tablePlatingYc;
        private ITableRefMultiSystemYarnCarrier tableMsYc;
        private ITableRefPlatingColor tablePlating;
        private ITableRefMultiSystemColor tableMs;
        /// <summary>
        /// GetYcToKnitIn takes this row's id as the point from which each piece's first row with
        /// data is looked up.
        /// </summary>
        private int firstStartRowIndex;

        /// <summary>
        /// One carrier to knit in. It holds the range of its first use and the carriage direction
        /// of the rows it inserts. The needle span covered is [startPos, startPos + length).
        /// platingItems holds the items of the other plating carriers that ProcessPlatingColors
        /// removed from processList.
        /// </summary>
        private class KnitToInterspaceItem
        {
            public YcRangeInfo ycRangeInfo;
            public readonly List<KnitToInterspaceItem> platingItems = new List<KnitToInterspaceItem>();
            public bool leftToRight;
            public int startPos;
            public int length;
        }
        /// <summary>
        /// First use of a carrier. spanIndex and insideShapeSpan describe the last inside-shape
        /// span of that row that its range overlaps; when no span overlaps they stay 0 and default.
        /// </summary>
        private class FirstYcUsage
        {
            public IRowData row;
            public YcRangeInfo ycRangeInfo;
            public PhxSpan<int> insideShapeSpan;
            public int spanIndex;
        }
        /// <summary>
        /// One copy instruction: take length columns starting at fromPosKe in the element and place
        /// them countInsert times side by side from state column toPosState. For example, fromPosKe
        /// 2, length 4, countInsert 3 and toPosState 14 fill columns 14 to 25.
        /// </summary>
        private class InsertInfo
        {
            public int fromPosKe;
            public int length;
            public int countInsert;
            public int toPosState;
        }

        /// <summary>
        /// Per-carrier data built by ComputeYcItem. For a single carrier the plating keys stay
        /// empty and countPlating is 0; for a plating member countPlating is the number of carriers
        /// in that plating. left follows IsYcLeft of the base position, and inner starts as true.
        /// </summary>
        private class YcInfo
        {
            public Key16 singleYcColor;
            public Key16 singleDesignColor;
            public Key16 platingYcColor;
            public Key16 platingDesignColor;
            public int track;                                    //Spur
            public Key16 secondYcOnTrack;              //andere Farbzuführung mit Spur  
            public bool left;
            public bool inner;                                    //innen
            public BasePosition basePos;
            public bool isknitInOpposite;
            public int countPlating;
            public bool isFirstRowOfFabricPiece; 
        }

        IRowData insertRowLeft;
        IRowData insertRowRight;
        private bool multiFabricPieceMode;
        private byte leftPartNumber;
        private byte righPartNumber;

        /// <summary>
        /// Returns true when there is nothing to do or after the rows are inserted. Returns false
        /// when the start's range marks are missing or the element cannot be used. The steps depend
        /// on each other: the start's last row limits GetYcStartSpans, the row after it gives the
        /// reference spans, and those spans drive GetKnitInOrder.
        /// </summary>
        public bool KnitToInterspace()
        {
            var keyOrId = configurationData.KwKnitToInterspace;

            if (keyOrId.IsEmpty)
                return true; // No Knit To Interspace in pattern

            // Created once and bound to the current State. Later calls reuse the same instance
            // without binding State again.
            if (sharedMethods == null)
            {
                sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                sharedMethods.State = State;
            }

            tableYc = Order.TableYc;
            tablePlatingYc = Order.TablePlatingYarnCarrier;

            GetLastRowOfStart();
            GetYcStartSpans();

            // The reference row is the first row after the start, or row 0 without a start, so the
            // spans show the shape at the point where carriers begin.
            var firstRow = lastRowOfStart == null ? State.GetRowByIndex(0) : State.GetNextRow(lastRowOfStart);
            refRowShapeSpans =  firstRow.GetInsideShapeSpansWithPieceNumbers().ToArray();

            GetKnitInOrder();
            ProcessPlatingColors();

            // Empty when no carrier is flagged, every flagged carrier is used in the start, none
            // overlaps a reference span, or all were merged. In that case neither the range marks
            // nor the element are needed.
            if (processList.Count == 0)
                return true;

            if (!FindKnitInRows())
                return false;

            // The tuple is (result, message, element). The element is kept in knitToInterspaceKe
            // for the cases that go on to Success.
            var resultValues = GetKnittingElement(keyOrId);
            var result = resultValues.Item1;
            var message = resultValues.Item2;
            knitToInterspaceKe = resultValues.Item3;

            // SuccessAndLocalized first writes the element's key in place of the id into the
            // configuration. WrongFabricType reports a message but still continues. Both reach
            // Success through goto case. NotFound, KeCheckFailed, RegionNotFound and
            // LocalizeFailed report a message and stop, and an unlisted result throws.
            switch(result)
            {
                case GetKnittingElementResult.SuccessAndLocalized:
                    configurationData.ReplaceKeIdToKey(ConfigurationProperties.KwKnitToInterspace, knitToInterspaceKe.Key);
                    goto case GetKnittingElementResult.Success;
                case GetKnittingElementResult.NotFound:
                    AddMessage(new KOS_KnittingElementForKnitToInterspaceNotFoundMessage());
                    return false;
                case GetKnittingElementResult.KeCheckFailed:
                    AddMessage(new KOS_IvalidKnittingElementMessage(message));
                    return false;
                case GetKnittingElementResult.RegionNotFound:
                    AddMessage(new KOS_KnittingElementRegionNotFoundMessage(message));
                    return false;
                case GetKnittingElementResult.WrongFabricType:
                    AddMessage(new KOS_WrongFabricTypeMessage(message));
                    goto case GetKnittingElementResult.Success;
                case GetKnittingElementResult.LocalizeFailed:
                    AddMessage(new KOS_LocalizeFailedMessage(message));
                    return false;
                case GetKnittingElementResult.Success:

                    // Make sure that knitToInterspaceKe is not null at this point if in the switch statement the
                    // result is one of GetKnittingElementResult.Success, GetKnittingElementResult.SuccessAndLocalized or GetKnittingElementResult.WrongFabricType
                    if (knitToInterspaceKe == null)
                    {
                        return false;
                    }

                    //Position tiles need attributes
                    keTiles = knitToInterspaceKe.GetTilesOfKe(0, knitToInterspaceKe.StateData.NrOfRows - 1).ToList();
                    if (keTiles.Any(x => x.AttribValues == null))
                    {
                        AddMessage(new KOS_NoAttributeRowFoundMessage());
                        return false;
                    }
                    // Only tiles that set a ProcessingOrder count. For example, tiles with orders
                    // 1 and 3 and one without an order give maxProcessingOrder 3.
                    foreach (var keTile in keTiles.FindAll(e => e.AttribValues.ProcessingOrder != null))
                    {
                        maxProcessingOrder = Math.Max(maxProcessingOrder, keTile.AttribValues.ProcessingOrder.GetValueOrDefault());
                    }
                    matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();
                    if (keInsert == null)
                    {
                        keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                        keInsert.IsTechnicMode = true;
                    }
                    allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
                    // Allocation is calculated once over all rows before inserting;
                    // KnitInSingleItem then recalculates each inserted row on its own. The second
                    // argument is true when there are more than two needle beds.
                    allocCalc.Calculate(State, Attrib.NeedleBed.Count > 2, Attrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1);
                    DoKnitIn();
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps the start element's two range-marked rows to pattern rows. Returns false without a
        /// message when there is no start key or the element cannot be loaded. Returns false with a
        /// message naming the missing mark when a mark is absent, and true otherwise.
        /// </summary>
        private bool FindKnitInRows()
        {
            var startPiece = State.UsedStartKey;

            if (startPiece.Key == Key16.Empty.Key)
            {
                return false;
            }
            
            var (result, _, knittingElement) = GetKnittingElement(startPiece);

            if (knittingElement == null)
            {
                return false;
            }

            int knitToInterspaceFromLeftRowIndex = -1;
            int knitToInterspaceFromRightRowIndex = -1;

            // The loop does not stop at a match, so when several technical rows carry the same
            // mark the last one wins.
            foreach (IRowData row in knittingElement.StateData.TechnicalRows)
            {
                var range = row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks);

                if (range.Keys.Any(x => x.Key == 30302)) //030302
                {
                    knitToInterspaceFromLeftRowIndex = row.RowIndex;
                }
                if (range.Keys.Any(x => x.Key == 30303)) //030303
                {
                    knitToInterspaceFromRightRowIndex = row.RowIndex;
                }
            }

            //Rangemark 
            if (knitToInterspaceFromLeftRowIndex < 0 && knitToInterspaceFromRightRowIndex < 0)
            {
                AddMessage(new KOS_NoRangeMarkFoundMessage());
                return false;
            }

            if (knitToInterspaceFromLeftRowIndex < 0)
            {
                AddMessage(new KOS_NoRangeMarkLeftFoundMessage());
                return false;
            }
            if (knitToInterspaceFromRightRowIndex < 0)
            {
                AddMessage(new KOS_NoRangeMarkRightFoundMessage());
                return false;
            }

            // A pattern row belongs to the start when its KeKey data contains the start key. Its
            // KeOffsetY buffer gives, for each needle, the element row placed there, and any
            // needle equal to a mark row selects that pattern row. Both fields keep the latest
            // matching row until both are set; then the scan stops.
            foreach (IRowData row in State.Rows)
            {
                if (row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(startPiece))
                {
                    row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] rowIndicesInKe);

                    if (rowIndicesInKe.Any(x => x == knitToInterspaceFromLeftRowIndex))
                    {
                        knitInRowLeft = row;
                    }

                    if (rowIndicesInKe.Any(x => x == knitToInterspaceFromRightRowIndex))
                    {
                        knitInRowRight = row;
                    }
                }

                if (knitInRowLeft != null && knitInRowRight != null)
                {
                    break;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Walks the rows bottom-up, so the first hit is the last row containing the start key. For
        /// example, start key on rows 0 to 7 gives row 7. The field is reset first, so a state
        /// without a start leaves null and no earlier row.
        /// </summary>
        private void GetLastRowOfStart()
        {
            lastRowOfStart = null;
            var startPiece = State.UsedStartKey;
            if (startPiece.Key == Key16.Empty.Key)
            {
                return;
            }
            foreach (IRowData row in State.Rows.Reverse())
            {
                if (row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(startPiece))
                {
                    lastRowOfStart = row;
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the rows top-down and reads each row's YcColorRanges metadata, which is absent or
        /// a List&lt;YcRangeInfo&gt;. Ranges without a direction are ignored. A flagged carrier
        /// seen in a start row goes into usedYc, so it is not recorded for that row or any later
        /// one. Every other flagged carrier is recorded at its first row only, because of the
        /// ContainsKey check.
        /// </summary>
        private void GetYcStartSpans()
        {
            HashSet<ushort> usedYc = new HashSet<ushort>();
            foreach (IRowData st in State.Rows)
            {
                if (!rowsInsertedByKnitToOppositeSide.Contains(st))
                {
                    var insideShapeSpans = st.GetInsideShapeSpansWithPieceNumbers().ToArray();
                    var list = (List<YcRangeInfo>)st.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
                    if (list != null)
                    {
                        foreach (var ycRangeInfo in list)
                        {
                            if (ycRangeInfo.Direction != null)
                            {
                                var key = (Key16)ycRangeInfo.SingleMainYcColor;
                                if (tableYc[key].IsKnitToInterspace && !ycStartSpans.ContainsKey(ycRangeInfo.SingleMainYcColor))
                                {
                                    if (lastRowOfStart != null && st.RowIndex <= lastRowOfStart.RowIndex)
                                    {
                                        usedYc.Add(ycRangeInfo.SingleMainYcColor);
                                    }
                                    if (!usedYc.Contains(ycRangeInfo.SingleMainYcColor))
                                    {
                                        var firstYcUsage = new FirstYcUsage
                                        {
                                            ycRangeInfo = ycRangeInfo,
                                            row = st,
                                        };
                                        // The loop has no break, so the last overlapping span is
                                        // kept.
                                        for (int i = 0; i < insideShapeSpans.Length; ++i)
                                        {
                                            if (SpansOverlap(ycRangeInfo.Span, insideShapeSpans[i].Span))
                                            {
                                                firstYcUsage.spanIndex = i;
                                                firstYcUsage.insideShapeSpan = insideShapeSpans[i].Span;
                                            }
                                        }
                                        ycStartSpans[ycRangeInfo.SingleMainYcColor] = firstYcUsage;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// leftToRight holds when the carrier sits on the left and does not knit to the opposite
        /// side, or sits on the right and does.
        /// </summary>
        private void GetKnitInOrder()
        {
            List<KnitToInterspaceItem> list = new List<KnitToInterspaceItem>();

            foreach (var key in ycStartSpans.Keys)
            {
                var toAdd = new KnitToInterspaceItem();
                toAdd.ycRangeInfo = ycStartSpans[key].ycRangeInfo;

                var tableYcKey = (Key16)toAdd.ycRangeInfo.SingleMainYcColor;
                toAdd.leftToRight = (IsYcLeft(tableYc[tableYcKey]) && !tableYc[tableYcKey].IsKnitInOppositeSide) || (!IsYcLeft(tableYc[tableYcKey]) && tableYc[tableYcKey].IsKnitInOppositeSide);

                // The first reference span j that overlaps the carrier's range sets the width.
                // With spans 10-29, 40-59 and 70-89 and j = 1, a left-to-right direction covers
                // 10-29 (startPos 10, length 20), and any other direction covers 10-59 (length
                // 50). With j = 0 and a left-to-right direction the item is dropped. A range that
                // overlaps no span adds no item.
                for (int j = 0; j < refRowShapeSpans.Length; ++j)
                {
                    var refRowShapeSpan = refRowShapeSpans[j];
                    if (SpansOverlap(toAdd.ycRangeInfo.Span, refRowShapeSpan.Span))
                    {
                        if (toAdd.leftToRight)
                        {
                            if (j == 0 && sharedMethods.IsDirectionLeftToRight(toAdd.ycRangeInfo.Direction))
                            {
                                break;
                            }
                            if (sharedMethods.IsDirectionLeftToRight(toAdd.ycRangeInfo.Direction))
                            {
                                var lastPosition = refRowShapeSpans[j - 1].Span.Start + refRowShapeSpans[j - 1].Span.Count - 1;
                                toAdd.startPos = refRowShapeSpans[0].Span.Start;
                                toAdd.length = lastPosition - toAdd.startPos + 1;
                            }
                            else
                            {
                                var lastPosition = refRowShapeSpans[j].Span.Start + refRowShapeSpans[j].Span.Count - 1;
                                toAdd.startPos = refRowShapeSpans[0].Span.Start;
                                toAdd.length = lastPosition - toAdd.startPos + 1;
                            }
                        }
                        else
                        {
                            // Right-to-left items always end at the last span's end. With the same
                            // spans and j = 1, a right-to-left direction covers 70-89 (startPos
                            // 70, length 20), and any other direction covers 40-89 (length 50).
                            // When j is the last span and the direction is right-to-left, the item
                            // is dropped.
                            if (j == refRowShapeSpans.Length - 1 && sharedMethods.IsDirectionRightToLeft(toAdd.ycRangeInfo.Direction))
                            {
                                break;
                            }
                            if (sharedMethods.IsDirectionRightToLeft(toAdd.ycRangeInfo.Direction))
                            {
                                var lastPosition = refRowShapeSpans.Last().Span.Start + refRowShapeSpans.Last().Span.Count - 1;
                                toAdd.startPos = refRowShapeSpans[j + 1].Span.Start;
                                toAdd.length = lastPosition - toAdd.startPos + 1;
                            }
                            else
                            {
                                var lastPosition = refRowShapeSpans.Last().Span.Start + refRowShapeSpans.Last().Span.Count - 1;
                                toAdd.startPos = refRowShapeSpans[j].Span.Start;
                                toAdd.length = lastPosition - toAdd.startPos + 1;
                            }
                        }

                        list.Add(toAdd);
                        break;
                    }
                }
            }

            //largest first, left to right
            processList = list.OrderByDescending(x => x.leftToRight).ThenByDescending(y => y.length).ToList();

            // smaple   -> first t01l, first t51l
            //          -> first t01L, then t51l
            for (int i = 0; i < processList.Count; ++i)
            {
                for (int j = i + 1; j < processList.Count; ++j)
                {
                    var keyItem = (Key16)processList[i].ycRangeInfo.SingleMainYcColor;
                    var keyOtherItem = (Key16)processList[j].ycRangeInfo.SingleMainYcColor;

                    if (tableYc[keyItem].Track == tableYc[keyOtherItem].Track)
                    {
                        var itemLeftOrRight = (IsYcLeft(tableYc[keyItem]) && !tableYc[keyItem].IsKnitInOppositeSide) || (!IsYcLeft(tableYc[keyItem]) && tableYc[keyItem].IsKnitInOppositeSide);
                        var otherItemLeftOrRight = (IsYcLeft(tableYc[keyOtherItem]) && !tableYc[keyOtherItem].IsKnitInOppositeSide) || (!IsYcLeft(tableYc[keyOtherItem]) && tableYc[keyOtherItem].IsKnitInOppositeSide);

                        if (itemLeftOrRight && otherItemLeftOrRight)
                        {
                            if (!tableYc[keyItem].IsKnitInOppositeSide && !tableYc[keyOtherItem].IsKnitInOppositeSide)
                            {
                                if (tableYc[keyItem].BasePosition < tableYc[keyOtherItem].BasePosition)
                                {
                                    var temp = processList[i];
                                    processList[i] = processList[j];
                                    processList[j] = temp;
                                }
                            }
                            else if (tableYc[keyOtherItem].IsKnitInOppositeSide)
                            {
                                var temp = processList[i];
                                processList[i] = processList[j];
                                processList[j] = temp;
                            }
                        }
                        else if (!itemLeftOrRight && !otherItemLeftOrRight)
                        {
                            if (!tableYc[keyItem].IsKnitInOppositeSide && !tableYc[keyOtherItem].IsKnitInOppositeSide)
                            {
                                if (tableYc[keyItem].BasePosition > tableYc[keyOtherItem].BasePosition)
                                {
                                    var temp = processList[i];
                                    processList[i] = processList[j];
                                    processList[j] = temp;
                                }
                            }
                            else if (tableYc[keyOtherItem].IsKnitInOppositeSide)
                            {
                                var temp = processList[i];
                                processList[i] = processList[j];
                                processList[j] = temp;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Suppose a plating has carriers A, B and C, and A's item carries a plating design color.
        /// If later items for B and C have the same direction and length, 2 equals 3 - 1, so they
        /// leave processList and knit together through A's item. If only B is found, the partial
        /// list is cleared and B stays a separate item. Only items after i are removed, so index i
        /// stays valid.
        /// </summary>
        private void ProcessPlatingColors()
        {
            for (int i = 0; i < processList.Count; ++i)
            {
                if (processList[i].ycRangeInfo.UsedColors.Any(c => c.DesignColor.GetTableColorType() == TableColorTypes.PlatingColor))
                {
                    // Only the first used color's YC definition key is looked up in the plating
                    // table.
                    Key16 ycPlatingKey = processList[i].ycRangeInfo.UsedColors.First().YcDefinitionColor;

                    if (tablePlatingYc.ContainsKey(ycPlatingKey))
                    {
                        Key16[] platingList = tablePlatingYc[ycPlatingKey].NonZeroYcColorKeys.ToArray();

                        foreach (var plating in platingList)
                        {
                            if (plating.Key != processList[i].ycRangeInfo.SingleMainYcColor)
                            {
                                for (int j = i + 1; j < processList.Count; ++j)
                                {
                                    if (plating.Key == processList[j].ycRangeInfo.SingleMainYcColor && processList[i].leftToRight == processList[j].leftToRight && processList[i].length == processList[j].length)
                                    {
                                        processList[i].platingItems.Add(processList[j]);
                                    }
                                }
                            }
                        }
                        if (processList[i].platingItems.Count == platingList.Length - 1)
                        {
                            foreach (var item in processList[i].platingItems)
                            {
                                processList.Remove(item);
                            }
                        }
                        else
                        {
                            processList[i].platingItems.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// processList is non-empty here because the caller returns earlier otherwise. Orders count
        /// 1, 2, ... up to maxProcessingOrder and wrap within one direction group. For example,
        /// with a maximum of 2, three left-to-right items get 1, 2 and 1, and the first
        /// right-to-left item then gets 1 again. With a maximum of 0 every item gets 1.
        /// </summary>
        private void DoKnitIn()
        {
            var firstLeftToRight = processList.First().leftToRight;

            foreach (var item in processList)
            {
                if (item.leftToRight == firstLeftToRight)
                {
                    ++currentProcessingOrder;
                    //Processing order max reached start again
                    if (currentProcessingOrder > maxProcessingOrder)
                    {
                        currentProcessingOrder = 1;
                    }
                }
                else
                {
                    currentProcessingOrder = 1;
                    firstLeftToRight = item.leftToRight;
                    // Clearing insertRow makes the new group start again at its own knit-in row
                    // instead of after the other group's rows.
                    insertRow = null;
                }

                // An item that absorbed plating items is knitted with the plating colors rather
                // than its single colors.
                KnitInSingleItem(item, item.platingItems.Count > 0);
            }
        }

        /// <summary>
        /// Picks the tile for the item's order and side and splits the item span into a leading
        /// fixed part, a repeated middle and a trailing fixed part. It converts these into
        /// InsertInfo entries, lets the matcher build the rows, and inserts and fills them at the
        /// current insert row. Any missing tile, search range, repeat range or RapportShape row
        /// skips the item.
        /// </summary>
        private void KnitInSingleItem(KnitToInterspaceItem item, bool usePlatingColor)
        {
            // Left-to-right items use LeftSide tiles and the others use RightSide tiles. When no
            // tile has the current order, the item is skipped without a message.
            var tile = item.leftToRight ? keTiles.FirstOrDefault(x => x.AttribValues.ProcessingOrder == currentProcessingOrder && x.AttribValues.Side == AttribSide.LeftSide) :
                                          keTiles.FirstOrDefault(x => x.AttribValues.ProcessingOrder == currentProcessingOrder && x.AttribValues.Side == AttribSide.RightSide);

            if (tile == null)
            {
                return;
            }

            var keInsertRangeInfos = new List<InsertInfo>();
            if (tile.SearchRowRanges == null)
            {
                if (!noSearchRowMessageDisplayed)
                {
                    AddMessage(new KOS_NoSearchRowFoundMessage());
                    noSearchRowMessageDisplayed = true;
                }                
                return;
            }

            //same as search range in attribute row
            var searchRowRange = new PhxSpan<int> { Start = tile.SearchRowRanges.First().Span.Start };
            tile.SearchRowRanges.ForEach(e => searchRowRange.Count += e.Span.Count);

            if (tile.RepeatRowRanges == null)
            {
                if (!noRepeatRowMessageDisplayed)
                {
                    AddMessage(new KOS_NoRepeatRowFoundMessage());
                    noRepeatRowMessageDisplayed = true;
                }
                return;
            }
            
            // The first repeat range that carries a symbol is the repeating part. Without one, the
            // item is skipped without a message.
            var repeatRowRangeKe = tile.RepeatRowRanges.Where(e => (ushort)e.Symbol != (ushort)SymbolType.None).ToList().FirstOrDefault();

            if (repeatRowRangeKe == null)
            {
                return;
            }

            RepeatRowRange repeatRowRangeBeforeSearchRow = null;
            RepeatRowRange repeatRowRangeAfterSearchRow = null;

            // Among the ranges without a symbol, the last one starting before the repeat range is
            // the leading part, and the last one starting after its end is the trailing part.
            foreach (var rowRange in tile.RepeatRowRanges.Where(e => e.Symbol == SymbolId.None))
            {
                if (rowRange.Span.Start < repeatRowRangeKe.Span.Start)
                {
                    repeatRowRangeBeforeSearchRow = rowRange;
                }
                if (rowRange.Span.Start > repeatRowRangeKe.Span.Start + repeatRowRangeKe.Span.Count - 1)
                {
                    repeatRowRangeAfterSearchRow = rowRange;
                }
            }

            // Example: startPos 10, length 50, leading width 4 and trailing width 3. The leading
            // part goes to 10-13 and the trailing part to 57-59, and the repeat gets start 14,
            // count 43. spanInPatternAfterRepeat stays the whole item span unless there is a
            // trailing part, and that span is what MatchRange receives.
            PhxSpan<int> spanInPattern = new PhxSpan<int>();
            PhxSpan<int> spanInPatternAfterRepeat = new PhxSpan<int>();
            spanInPattern.Start = spanInPatternAfterRepeat.Start = item.startPos;
            spanInPattern.Count = spanInPatternAfterRepeat.Count = item.length;

            if (repeatRowRangeBeforeSearchRow != null)
            {
                PhxSpan<int> spanInPatternBeforeRepeat = new PhxSpan<int>();
                spanInPatternBeforeRepeat.Start = item.startPos;
                spanInPatternBeforeRepeat.Count = repeatRowRangeBeforeSearchRow.Span.Count;
                ComputeInsertInfoForRange(repeatRowRangeBeforeSearchRow, spanInPatternBeforeRepeat, searchRowRange, keInsertRangeInfos);

                spanInPattern.Start = spanInPattern.Start + repeatRowRangeBeforeSearchRow.Span.Count;
                spanInPattern.Count = spanInPattern.Count - repeatRowRangeBeforeSearchRow.Span.Count;
            }

            // The trailing part is placed only while the middle still has width. For example,
            // length 4 with a leading width of 4 leaves 0, so neither the trailing part nor the
            // repeat is placed.
            if (spanInPattern.Count > 0 && repeatRowRangeAfterSearchRow != null)
            {
                spanInPatternAfterRepeat.Start = item.startPos + item.length - repeatRowRangeAfterSearchRow.Span.Count;
                spanInPatternAfterRepeat.Count = repeatRowRangeAfterSearchRow.Span.Count;
                ComputeInsertInfoForRange(repeatRowRangeAfterSearchRow, spanInPatternAfterRepeat, searchRowRange, keInsertRangeInfos);

                spanInPattern.Count = spanInPattern.Count - repeatRowRangeAfterSearchRow.Span.Count;
            }

            if (spanInPattern.Count > 0)
            {
                ComputeInsertInfoForRange(repeatRowRangeKe, spanInPattern, searchRowRange, keInsertRangeInfos);
            }

            // Both keys come from the first used color of the range, in plating form or single
            // form depending on usePlatingColor.
            var keyValue = usePlatingColor ? item.ycRangeInfo.UsedColors.First().DesignColor : item.ycRangeInfo.UsedColors.First().SingleDesignColor;
            var keyValueYc = usePlatingColor ? item.ycRangeInfo.UsedColors.First().YcDefinitionColor : item.ycRangeInfo.UsedColors.First().SingleYcDefinitionColor;

            // A RapportShape row in the tile is required. Without it the item inserts nothing, and
            // the message is shown only once.
            if (tile.RowList.Find(entry => entry.SymbolId == SymbolId.RapportShape) != null)
            {
                matcher.InsertInfo = new List<MatchingInsertInfo>();

                List<MatchingInsertInfo> list = new List<MatchingInsertInfo>();
                foreach (var insertInfo in keInsertRangeInfos)
                {
                    var toAdd = new MatchingInsertInfo
                    {
                        countInsert = insertInfo.countInsert,
                        fromPosKe = insertInfo.fromPosKe,
                        length = insertInfo.length,
                        toPosState = insertInfo.toPosState
                    };
                    list.Add(toAdd);
                }
                matcher.InsertInfo = list;

                // The first item of a group inserts at its direction's knit-in row, and later
                // items insert at the row the previous item filled last.
                var toInsertRowPos = item.leftToRight ? knitInRowLeft : knitInRowRight;

                if (insertRow == null)
                {
                    insertRow = toInsertRowPos;
                }

                // The insert instructions reach the matcher through InsertInfo. The rows of the
                // result's StateData are what gets inserted.
                var matchingResult = matcher.MatchRange(insertRow, spanInPatternAfterRepeat, tile, knitToInterspaceKe, out bool[] matchingSuccess, false);

                //Add Rows for insert
                var toInsertRows = State.InsertRows(insertRow.RowIndex, matchingResult.StateData.NrOfRows, true);

                var maskForNeedleData = GetMaskForNeedleData();

                // Every control data kind except AbsoluteRackOverride. GetMaskForControlData, used
                // by InsertKeRow, keeps all kinds.
                ControlDataKind[] maskForControlData = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).
                                                       ToList().FindAll(entry => entry != ControlDataKind.AbsoluteRackOverride).ToArray();

                // These settings apply to every row of this item.
                keInsert.HasWriteXYSrcOffsetData = true;
                keInsert.Color = keyValue;
                keInsert.YCColor = keyValueYc;
                keInsert.IsRelativeRacking = true;

                int verticalOffsetInNewRows = 0;

                // Fill data
                foreach (var rowFilled in toInsertRows)
                {
                    // Copy all control fields from toInsertRowPos expect the carriage direction
                    CopyControlDataFromBaseRowToInsertedRow(toInsertRowPos, rowFilled);

                    sharedMethods.CopyOutsideFormInformation(toInsertRowPos, rowFilled, false);

                    Position<int> fromPoint = new Position<int>(0, verticalOffsetInNewRows++);
                    Position<int> toPoint = new Position<int>(item.startPos, rowFilled.RowIndex);
                    keInsert.InsertTo(matchingResult.StateData, State, fromPoint, toPoint, matchingResult.StateData.NrOfNeedles, 1, maskForNeedleData, false, false);
                    keInsert.InsertControlDataTo(matchingResult.StateData, State, fromPoint.Y, toPoint.Y, maskForControlData, true, true, false);

                    // Set after InsertControlDataTo, so the item's direction is what the row ends
                    // up with: L2R for left-to-right items.
                    IControlDataCarriageDirectionRw rw17 = rowFilled.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                    rw17.SetCarriageDirectionInstruction(item.leftToRight ? CarriageDirection.L2R : CarriageDirection.R2L);
                    rowFilled.Set(ControlDataKind.CarriageDirection, rw17);

                    // Moving insertRow here makes the next item insert at the index of this item's
                    // last row.
                    insertRow = rowFilled;

                    // Only this row is recalculated, since the earlier full-range Calculate ran
                    // before the row existed.
                    allocCalc.Calculate(State, Attrib.NeedleBed.Count > 2, Attrib.NeedleBed.IsAdditionalBedDivisible, false, rowFilled.RowIndex, rowFilled.RowIndex);
                }
            }
            else
            {
                if (!noMatchingRowMessageDisplayed)
                {
                    AddMessage(new KOS_NoMatchingRowFoundMessage());
                    noMatchingRowMessageDisplayed = true;
                }
                return;
            }
        }

        /// <summary>
        /// Knit rows and non-knit rows use different copy groups from ProcessUnitBase. Both calls
        /// pass the same two needle data kinds as the overwrite list.
        /// </summary>
        private static void CopyControlDataFromBaseRowToInsertedRow(IRowData rowBase, IRowData rowInserted)
        {
            var copyOverwriteDestinationControlDataKinds = new[] {
                                                                        (NeedleDataKind)32768L,
                                                                        NeedleDataKind.KeOffsetX
                                                                  };

            if (rowInserted.IsKnitRow)
            {
                Phx.Components.Data.PatternData.State.RowDataExtensions.CopyRowData(rowInserted, rowBase, ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertKnitRow, true), copyOverwriteDestinationControlDataKinds, true, false, false);
            }
            else
            {
                Phx.Components.Data.PatternData.State.RowDataExtensions.CopyRowData(rowInserted, rowBase, ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, true), copyOverwriteDestinationControlDataKinds, true, false, false);
            }
            
            // Copy of short rows on inserted rows is not supported according to ticket #144096
            rowInserted.Set(ControlDataKind.ShortRowData, null);

            // SourceData and SourceNeedle of the inserted row are set from the base row's values
            // through PhxClone.
            rowInserted.Set(NeedleDataKind.SourceData, rowBase.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceData).PhxClone());
            rowInserted.Set(NeedleDataKind.SourceNeedle, rowBase.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
        }

        /// <summary>
        /// Appends to insertRangesOfKe the instructions that fill spanInPattern from one element
        /// range. The range's symbol chooses how: fixed, repeated from the left, aligned to needle
        /// positions, repeated from the right, or aligned to the needle count.
        /// </summary>
        private void ComputeInsertInfoForRange(RepeatRowRange rangeFromKe, PhxSpan<int> spanInPattern, PhxSpan<int> searchRowRange, List<InsertInfo> insertRangesOfKe)
        {
            int countInsert;

            // A range without a symbol is placed once. If it starts where the search span starts,
            // it is left-aligned; if it ends where the search span ends, it is right-aligned, and
            // its leading columns are dropped when the span is narrower. For example, range 20-24
            // (count 5) on span 57 count 3 gives posCorrection 2, fromPosKe 22, length 3 and
            // toPosState 57. A range touching neither edge adds nothing.
            if ((ushort) rangeFromKe.Symbol == (ushort) SymbolType.None)
            {
                var ri = new InsertInfo();
                ri.countInsert = 1;
                
                if (rangeFromKe.Span.Start == searchRowRange.Start)
                {
                    ri.length = Math.Min(rangeFromKe.Span.Count, spanInPattern.Count);
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    ri.toPosState = spanInPattern.Start;
                    insertRangesOfKe.Add(ri);
                }
                else if (rangeFromKe.Span.Start + rangeFromKe.Span.Count == searchRowRange.Start + searchRowRange.Count)
                {
                    int posCorrection = 0;

                    if (spanInPattern.Count < rangeFromKe.Span.Count)
                    {
                        posCorrection = rangeFromKe.Span.Count - spanInPattern.Count;
                    }

                    ri.length = Math.Min(rangeFromKe.Span.Count, spanInPattern.Count);
                    ri.fromPosKe = rangeFromKe.Span.Start + posCorrection;
                    ri.toPosState = spanInPattern.Start + (spanInPattern.Count - ri.length);

                    insertRangesOfKe.Add(ri);
                }
            }

            // Repeats from the span's left edge and fills the remainder with the range's first
            // columns. Example: range width 4, span start 14, count 43 gives 10 copies at 14 and
            // then a 3-column rest at 54 taken from the range start.
            if (rangeFromKe.Symbol == SymbolId.RepeatENeu)
            {
                countInsert = spanInPattern.Count / rangeFromKe.Span.Count;
                var rest = spanInPattern.Count % rangeFromKe.Span.Count;

                if (countInsert > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = countInsert;
                    ri.length = rangeFromKe.Span.Count;
                    ri.toPosState = spanInPattern.Start;
                    ri.fromPosKe = rangeFromKe.Span.Start;

                    insertRangesOfKe.Add(ri);
                }

                if (rest > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = rest;
                    ri.toPosState = spanInPattern.Start + countInsert * rangeFromKe.Span.Count;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }
            }

            // Aligns copies to absolute multiples of the range width. The leading part is the
            // distance to the next multiple, or 0 when already aligned, and comes from the range's
            // last columns. Example: width 4, start 14: ((3 + 1) * 4 - 14) % 4 = 2 columns at
            // 14-15. Then 41 remain, giving 10 copies from 16 and a 1-column rest at 56.
            if (rangeFromKe.Symbol == SymbolId.RepeatE_)
            {
                //first d into c
                var actualPos = spanInPattern.Start;
                var countToAdabpt = spanInPattern.Count;

                var e_RestFromFirstPos = ((actualPos / rangeFromKe.Span.Count + 1) * rangeFromKe.Span.Count - actualPos) % rangeFromKe.Span.Count;

                e_RestFromFirstPos = Math.Min(e_RestFromFirstPos, spanInPattern.Count);

                if (e_RestFromFirstPos > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = e_RestFromFirstPos;
                    ri.toPosState = actualPos;
                    ri.fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - e_RestFromFirstPos;
                    insertRangesOfKe.Add(ri);

                    actualPos = actualPos + e_RestFromFirstPos;
                    countToAdabpt = countToAdabpt - e_RestFromFirstPos;
                }

                countInsert = countToAdabpt / rangeFromKe.Span.Count;
                var rest = countToAdabpt % rangeFromKe.Span.Count;

                if (countInsert > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = countInsert;
                    ri.length = rangeFromKe.Span.Count;
                    ri.toPosState = actualPos;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }

                if (rest > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = rest;
                    ri.toPosState = actualPos + countInsert * rangeFromKe.Span.Count;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }
            }

            // Right-aligned repeat: the rest comes first from the range's last columns, followed
            // by the whole copies. Example: width 4, span start 14, count 43: 3 columns from range
            // start + 1 go to 14, then 10 copies start at 17.
            if (rangeFromKe.Symbol == SymbolId.RepeatEBack)
            {
                countInsert = spanInPattern.Count / rangeFromKe.Span.Count;
                var rest = spanInPattern.Count % rangeFromKe.Span.Count;

                //first rest
                if (rest > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = rest;
                    ri.toPosState = spanInPattern.Start;
                    ri.fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rest;
                    insertRangesOfKe.Add(ri);
                }
                if (countInsert > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = countInsert;
                    ri.length = rangeFromKe.Span.Count;
                    ri.toPosState = spanInPattern.Start + rest;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }
            }

            // Example: NrOfNeedles 100, start 14, width 4. There are 86 needles to the right; 21
            // whole widths use 84, so a 2-column leading part comes from the range's last two
            // columns. Then 41 remain, giving 10 copies from 16 and a 1-column rest at 56.
            if (rangeFromKe.Symbol == SymbolId.RepeatRu_)
            {
                var actualPos = spanInPattern.Start;
                var countToAdabpt = spanInPattern.Count;
                
                // Measured from the needle count of the state. rest_3_4_RestFromFirstPos is what
                // remains of the needles to its right after whole range widths, never more than
                // the span, and it is used as the leading partial width.
                var e_RestFromFirstPos = (State.NrOfNeedles - actualPos) / rangeFromKe.Span.Count;
                var rest_3_4_RestFromFirstPos = Math.Min((State.NrOfNeedles - actualPos) - e_RestFromFirstPos * rangeFromKe.Span.Count, spanInPattern.Count);

                if (rest_3_4_RestFromFirstPos > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = rest_3_4_RestFromFirstPos;
                    ri.toPosState = spanInPattern.Start;
                    ri.fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rest_3_4_RestFromFirstPos;
                    insertRangesOfKe.Add(ri);

                    actualPos = actualPos + rest_3_4_RestFromFirstPos;
                    countToAdabpt = countToAdabpt - rest_3_4_RestFromFirstPos;
                }

                countInsert = countToAdabpt / rangeFromKe.Span.Count;
                var rest = countToAdabpt % rangeFromKe.Span.Count;

                if (countInsert > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = countInsert;
                    ri.length = rangeFromKe.Span.Count;
                    ri.toPosState = actualPos;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }

                if (rest > 0)
                {
                    var ri = new InsertInfo();
                    ri.countInsert = 1;
                    ri.length = rest;
                    ri.toPosState = actualPos + countInsert * rangeFromKe.Span.Count;
                    ri.fromPosKe = rangeFromKe.Span.Start;
                    insertRangesOfKe.Add(ri);
                }
            }
        }

        /// <summary>
        /// Ends are inclusive, and the spans must share at least two needles. For example, 10-14
        /// and 14-16 give s = e = 14, which counts as no overlap.
        /// </summary>
        private static bool SpansOverlap(PhxSpan<int> span1, PhxSpan<int> span2)
        {
            var end1 = span1.Start + span1.Count - 1;
            var end2 = span2.Start + span2.Count - 1;

            var s = Math.Max(span1.Start, span2.Start);
            var e = Math.Min(end1, end2);

            return s < e;
        }


        /// <summary>
        /// The text of the KOS member of EvidenceMessageKind.
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.KOS.ToString();
        

        public override void Start()
        {
           // Runs over the whole state, from row 0 to the last row.
           Start(0, State.NrOfRows - 1);
        }

        
        /// <summary>
        /// Runs the opposite-side pass first, then the interspace pass, but only when the state is
        /// a KW state.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            KnitToOppositeSide();

            if (State.IsStateKw)
            {
                KnitToInterspace(); 
            }
        }

        /// <summary>
        /// Builds ycList from the first row of every carrier color, links carriers that share a
        /// track and side, and marks them inner or outer. It also keeps one opposite-knitting
        /// member per complete plating group. Returns false when an outer opposite-knitting carrier
        /// is blocked by an inner one on its track. shapeRanges, firstStartRowIndex and the part
        /// numbers must be set before this runs.
        /// </summary>
        private bool GetYcToKnitIn()
        {
            bool result = true;

            //First usage of color every fabric piece
            IEnumerable<Key16> ycKeys = sharedMethods.GetAllYcColorsFromState(0, State.NrOfRows - 1);
            Dictionary<Key16, (Key16, int)> firstRepeatOfYcList = sharedMethods.GetFirstRowsOfYcColors(0, State.NrOfRows - 1, ycKeys);

            List<int> firstStartRow = new List<int>();
            // Finds, for each distinct piece, its first row with data, looked up from the row at
            // firstStartRowIndex. A color whose first row is one of these is flagged
            // isFirstRowOfFabricPiece.
            foreach (byte item in shapeRanges.Select(a => a.Piece).Distinct())
            {
                firstStartRow.Add(State.GetRowByUid(sharedMethods.FirstRowUidOfFabricPieceWithData(State.GetRowByIndex(firstStartRowIndex).RowId, item, null)).RowIndex);
            }

            //for every color ask do knit in or not
            foreach (KeyValuePair<Key16, (Key16, int)> item in firstRepeatOfYcList)
            {
                ComputeKnitInColorInformation(item.Key, item.Value.Item1, item.Value.Item2, firstStartRow.Contains(item.Value.Item2));
            }

            // YcInfo does not override Equals, so this is a reference check. Each entry links the
            // first other entry on the same track and side.
            for (int i = 0; i < ycList.Count; i++)
            {
                for (int j = 0; j < ycList.Count; j++)
                {
                    if (!ycList[i].Equals(ycList[j]))
                    {
                        if (ycList[i].track == ycList[j].track && ycList[i].left == ycList[j].left)
                        {
                            ycList[i].secondYcOnTrack = ycList[j].singleYcColor;
                            break;
                        }
                    }
                }
            }

            // On the left, L is inner and LL is outer; on the right, R is inner and RR is outer.
            // Any other pairing leaves both entries at the default inner = true.
            for (int i = 0; i < ycList.Count; i++)
            {
                if (ycList[i].secondYcOnTrack.Key != 0)
                {
                    for (int j = 0; j < ycList.Count; j++)
                    {
                        if (ycList[j].singleYcColor.Key == ycList[i].secondYcOnTrack.Key)
                        {
                            if (ycList[i].left && ycList[j].left)
                            {
                                if (ycList[i].basePos == BasePosition.L && ycList[j].basePos == BasePosition.LL)
                                {
                                    ycList[i].inner = true;
                                    ycList[j].inner = false;
                                }
                                else if (ycList[i].basePos == BasePosition.LL && ycList[j].basePos == BasePosition.L)
                                {
                                    ycList[i].inner = false;
                                    ycList[j].inner = true;
                                }
                            }
                            else if (!ycList[i].left && !ycList[j].left)
                            {
                                if (ycList[i].basePos == BasePosition.R && ycList[j].basePos == BasePosition.RR)
                                {
                                    ycList[i].inner = true;
                                    ycList[j].inner = false;
                                }
                                else if (ycList[i].basePos == BasePosition.RR && ycList[j].basePos == BasePosition.R)
                                {
                                    ycList[i].inner = false;
                                    ycList[j].inner = true;
                                }
                            }
                        }
                    }
                }
            }

            //Plating color
            for (int i = 0; i < ycList.Count; i++)
            {
                if (ycList[i].isknitInOpposite && ycList[i].platingYcColor.Key != 0)
                {
                    Key16 plColor = ycList[i].platingYcColor;
                    bool left = ycList[i].left;

                    List<YcInfo> sameList = ycList.FindAll(entry => entry.platingYcColor.Key == plColor.Key && entry.left == left && entry.isknitInOpposite);

                    if (sameList.Count == ycList[i].countPlating)
                    {
                        for (int j = 1; j < sameList.Count; j++)
                        {
                            sameList[j].isknitInOpposite = false;
                        }
                    }
                    else
                    {
                        ycList[i].platingYcColor.Key = 0;
                        ycList[i].platingDesignColor.Key = 0;
                    }
                }
            }

            //shown message for error comb variable 
            for (int i = 0; i < ycList.Count; i++)
            {
                if (ycList[i].isknitInOpposite && ycList[i].secondYcOnTrack.Key != 0)
                {
                    for (int j = 0; j < ycList.Count; j++)
                    {
                        if (ycList[j].track == ycList[i].track && ycList[j].left == ycList[i].left)
                        {
                            // An outer carrier that also knits to the opposite side is blocked by
                            // the inner one on the same track.
                            if (!ycList[j].inner && ycList[j].isknitInOpposite && ycList[i].inner)
                            {
                                string outer = ycList[j].track.ToString() + ycList[j].basePos.ToString();
                                string inner = ycList[i].track.ToString() + ycList[i].basePos.ToString();
                                AddMessage(new KOS_YcBlockedMessage(outer, inner));
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes element row rowIndexInKe for one carrier across its own part, which is the first
        /// distinct piece for left carriers and the last for right carriers. The row's existing
        /// needle actions are replaced, and colors are written only when that element row is a knit
        /// row.
        /// </summary>
        private void InsertKeRow(YcInfo ycInfo, IRowData rowInPattern, int rowIndexInKe)
        {
            var shapeRangePieces = shapeRanges.Select(a => a.Piece).Distinct();
            // Select the correct fabric part
            byte currentPartNumber = ycInfo.left ? shapeRangePieces.First() : shapeRangePieces.Last();

            // Every needle first gets Float on both beds. The other pieces' spans then get Stitch
            // on both beds, and the current piece's spans are overwritten by the element below.
            INeedleDataNeedleActionFrontRw rw9 = rowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            INeedleDataNeedleActionRearRw rw10 = rowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            rw9.Fill(0, State.NrOfNeedles, NeedleActionId.Float);
            rw10.Fill(0, State.NrOfNeedles, NeedleActionId.Float);

            foreach (var range in shapeRanges.Where(a => a.Piece != currentPartNumber).Select(a => a.Span))
            {
                rw9.Fill(range.Start, range.Count, NeedleActionId.Stitch);
                rw10.Fill(range.Start, range.Count, NeedleActionId.Stitch);
            }

            rowInPattern.Set(NeedleDataKind.NeedleActionFront, rw9);
            rowInPattern.Set(NeedleDataKind.NeedleActionRear, rw10);

            Position<int> fromPos = new Position<int>(0, 0);
            Position<int> toPos = new Position<int>(0, 0);
            var maskForNeedleData = GetMaskForNeedleData();
            var maskForControlData = GetMaskForControlData();

            // Applies only to plating members whose carrier type is one of the five inlay-thread
            // types. The message points at the row and at the first shape range's start column.
            if (ycInfo.singleYcColor.Key != 0 && ycInfo.countPlating > 0)   //Q and QW Qt1 to Qt3 knitting protection
            {
                var ycTableEntry = Order.TableYc[ycInfo.singleYcColor];
                if (ycTableEntry.YarnCarrierType == YcType.InlayThread || ycTableEntry.YarnCarrierType == YcType.InlayThreadQw || ycTableEntry.YarnCarrierType == YcType.InlayThreadQt1 || ycTableEntry.YarnCarrierType == YcType.InlayThreadQt2 || ycTableEntry.YarnCarrierType == YcType.InlayThreadQt3)
                {
                    var pos = shapeRanges.First().Span.Start;
                    var posId = State.GetPositionIdsAtIndex(pos, rowInPattern.RowIndex);

                    List<string> searchPatternList = new List<string> { searchSyntaxGenerator.SearchRowById(rowInPattern.RowId) };
                    var ycInfoStr = ycTableEntry.Track.ToString() + ycTableEntry.BasePosition.ToString();
                    AddMessage(new KOS_Q_QW_IsKnittingMessage(ycInfoStr, State, searchPatternList, posId));
                }
            }

            // Tiles the element's full width across each span and then fills the remainder.
            // Example: span count 50 with an element 12 needles wide gives 4 copies covering 48
            // needles, then the first 2 element needles at start + 48.
            foreach (var range in shapeRanges.Where(a => a.Piece == currentPartNumber).Select(a => a.Span))
            {
                var countFullInsert = range.Count / ke.StateData.NrOfNeedles;
                var rest = range.Count % ke.StateData.NrOfNeedles;

                fromPos.X = 0;
                fromPos.Y = rowIndexInKe;

                toPos.X = range.Start;
                toPos.Y = rowInPattern.RowIndex;

                keInsert.InsertTo(ke.StateData, State, fromPos, toPos, ke.StateData.NrOfNeedles, countFullInsert, maskForNeedleData, false, false);

                if (rest > 0)
                {
                    toPos.X = toPos.X + ke.StateData.NrOfNeedles * countFullInsert;
                    keInsert.InsertTo(ke.StateData, State, fromPos, toPos, rest, 1, maskForNeedleData, false, false);
                }

                // Plating keys win over single keys when set. Both beds of the span get the same
                // design color and carrier key.
                if (ke.StateData.GetRowByIndex(rowIndexInKe).IsKnitRow)
                {
                    var keyYcUsed = ycInfo.singleYcColor;
                    var keyValueYcUsed = ycInfo.singleDesignColor;

                    if (ycInfo.platingYcColor.Key != 0)
                    {
                        keyYcUsed = ycInfo.platingYcColor;
                        keyValueYcUsed = ycInfo.platingDesignColor;
                    }

                    INeedleDataColorIndexFrontRw rw14 = rowInPattern.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    INeedleDataColorIndexRearRw rw15 = rowInPattern.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    INeedleDataYcDefinitionColorKeyFrontRw rw16 = rowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    INeedleDataYcDefinitionColorKeyRearRw rw17 = rowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                    rw14.Fill(range.Start, range.Count, keyValueYcUsed);
                    rw15.Fill(range.Start, range.Count, keyValueYcUsed);
                    rw16.Fill(range.Start, range.Count, keyYcUsed);
                    rw17.Fill(range.Start, range.Count, keyYcUsed);
                    rowInPattern.Set(NeedleDataKind.ColorIndexFront, rw14);
                    rowInPattern.Set(NeedleDataKind.ColorIndexRear, rw15);
                    rowInPattern.Set(NeedleDataKind.YcDefinitionColorKeyFront, rw16);
                    rowInPattern.Set(NeedleDataKind.YcDefinitionColorKeyRear, rw17);
                }

                // Runs once for each span of the current part. The carriage direction is L2R for
                // left carriers and R2L otherwise.
                keInsert.InsertControlDataTo(ke.StateData, State, fromPos.Y, toPos.Y, maskForControlData, true, true, false);
                IControlDataCarriageDirectionRw rwDirection = rowInPattern.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                rwDirection.SetCarriageDirectionInstruction(ycInfo.left ? CarriageDirection.L2R : CarriageDirection.R2L);
                rowInPattern.Set(ControlDataKind.CarriageDirection, rwDirection);
            }
        }

        /// <summary>
        /// Compute Yc informations
        /// </summary>
        private void ComputeKnitInColorInformation(Key16 ycDefinitionColor, Key16 designColor, int rowIndex, bool isFirstRowOfFabricPiece)
        {
            //Plating Yc or Yc or Multi system Yc color
            if (ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
            {
                // Each carrier of the plating becomes its own entry with the design color at the
                // same index in the plating color table. countPlating is the number of non-zero
                // carriers, so a plating of 2 carriers gives two entries with countPlating 2.
                if (tablePlatingYc.ContainsKey(ycDefinitionColor))
                {
                    var ycKeyList = tablePlatingYc[ycDefinitionColor].NonZeroYcColorKeys.ToList();

                    for (int i = 0; i < ycKeyList.Count; i++)
                    {
                        ComputeYcItem(ycKeyList[i], tablePlating[designColor].GetColorKey(i), rowIndex, ycDefinitionColor, designColor, ycKeyList.Count, isFirstRowOfFabricPiece);
                    }
                }
            }
            else if (ycDefinitionColor.GetTableColorType() == TableColorTypes.MultiSystemYcColor)
            {
                // Multi-system members that are platings recurse with the member's design color;
                // the other members become single entries with no plating data.
                if (tableMsYc.ContainsKey(ycDefinitionColor))
                {
                    var ycKeyList = tableMsYc[ycDefinitionColor].NonZeroYcOrPlatingYcColorKeys.ToList();
                    for (int i = 0; i < ycKeyList.Count; i++)
                    {
                        if (ycKeyList[i].GetTableColorType() == TableColorTypes.PlatingYcColor)
                        {
                            ComputeKnitInColorInformation(ycKeyList[i], tableMs[designColor].GetColorKey(i), rowIndex, isFirstRowOfFabricPiece);
                        }
                        else
                        {
                            ComputeYcItem(ycKeyList[i], tableMs[designColor].GetColorKey(i), rowIndex, new Key16(), new Key16(), 0, isFirstRowOfFabricPiece);
                        }
                    }
                }
            }
            else
            {
                ComputeYcItem(ycDefinitionColor, designColor, rowIndex, new Key16(), new Key16(), 0, isFirstRowOfFabricPiece);
            }
        }

        private void ComputeYcItem(Key16 singleYcColor, Key16 singleDesignColor, int rowIndex, Key16 platingYcColor, Key16 platingDesignColor, int countPlating, bool isFirstRowOfFabricPiece)
        {
            // Deduplicates by main color number, so the first color seen for a carrier decides its
            // entry and later variants are ignored.
            ushort singleYcMainColor = singleYcColor.GetColorKeyMainNumber();

            if (ycList.Any(yc => yc.singleYcColor.GetColorKeyMainNumber() == singleYcMainColor)) //Yc already in list.
            {
                return;
            }

            ITableItemRefYc ycItem = null;
            //Technic color yc ?
            if (singleYcColor.GetTableColorType() == TableColorTypes.TechnicColor)
            {
                // A technic color maps to the carrier assigned in the technic color table. Both
                // lookups consider only carriers the state actually uses, and no match means no
                // entry.
                var keyTechnic = new Key16().CreateColorKey(singleYcMainColor);
                var yarnCarrierKey = tableYc.TableTechnicColor[keyTechnic].AssignedYarnCarrierKey;
                ycItem = tableYc.FirstOrDefault(a => State.UsedYarnCarriers.Contains(a.Key) && a.Key.Key == yarnCarrierKey.Key);
            }
            else
            {
                ycItem = tableYc.FirstOrDefault(a => State.UsedYarnCarriers.Contains(a.Key) && a.Key.GetColorKeyMainNumber() == singleYcMainColor);
            }

            if (ycItem == null)
            {
                return;
            }

            // One entry per physical carrier position: a second carrier on the same track and base
            // position is skipped.
            if (ycList.Any(yc => yc.track == ycItem.Track && yc.basePos == ycItem.BasePosition))
            {
                return;
            }
            
            bool knitInOpposite = ycItem.IsKnitInOppositeSide;

            bool left = IsYcLeft(ycItem);

            // With several fabric pieces and comb usage, it checks whether the carrier appears
            // anywhere in its own side's piece in its first row. The check covers direct use and
            // use as a member of a plating or multi-system color on the front bed.
            if (multiFabricPieceMode && Configuration.CombUsage != CombUsageType.None)
            {
                var row = State.GetRowByIndex(rowIndex);
                row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] colors);

                var pieceSpans = row.GetInsideShapeSpansWithPieceNumbers();
                
                if (left)
                {
                    var match = false;

                    foreach ((PhxSpan<int> Span, byte Piece, byte PartNumber) pieceSpan in pieceSpans.Where(a => a.Piece == leftPartNumber))
                    {
                        for (int i = pieceSpan.Span.Start; i < pieceSpan.Span.Start + pieceSpan.Span.Count; i++)
                        {
                            if (colors[i].Key != Key16.Empty.Key)
                            {
                                if (colors[i].GetTableColorType() == TableColorTypes.PlatingYcColor)
                                {
                                    if (tablePlatingYc[colors[i]].YcColorKeys.Contains((Key16)singleYcMainColor))
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                                else if (colors[i].GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                                {
                                    if (tableMsYc[colors[i]].NonZeroYcOrPlatingYcColorKeys.Contains((Key16)singleYcMainColor))
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                                else if (colors[i].Key == singleYcMainColor)
                                {
                                    match = true;
                                    break;
                                }
                            }
                        }
                        if (match)
                        {
                            break;
                        }
                    }

                    // If the carrier is absent from its own piece, a carrier that does not knit to
                    // the opposite side is switched to knit across. One that already does gets a
                    // message pointing at where it appears in the row instead.
                    if (!match)
                    {
                        if (!ycItem.IsKnitInOppositeSide)
                        {
                            knitInOpposite = true; //Knit in no problem left side. 
                        }
                        else //full length from left patrtnumber
                        {
                            // Marks the carrier's first and last position within a piece span. A
                            // later span in which the forward scan finds the color replaces an
                            // earlier one.
                            int firstIndex = -1;
                            int secondIndex = -1;

                            foreach ((PhxSpan<int> Span, byte Piece, byte PartNumber) pieceSpan in pieceSpans)
                            {
                                for (int i = pieceSpan.Span.Start; i < pieceSpan.Span.Start + pieceSpan.Span.Count - 1; i++)
                                {
                                    if (colors[i].Key == singleYcMainColor)
                                    {
                                        firstIndex = i;
                                        break;
                                    }
                                }

                                if (firstIndex >= 0)
                                {
                                    for (int i = (pieceSpan.Span.Start + pieceSpan.Span.Count - 1); i >= pieceSpan.Span.Start; i--)
                                    {
                                        if (colors[i].Key == singleYcMainColor)
                                        {
                                            secondIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }

                            var strings = new List<string>();
                            Position<uint> hittedPosition;

                            // When the color is not found, the message searches the whole row and
                            // points at the first piece span's start. Otherwise it searches the
                            // rectangle from firstIndex to secondIndex in that row.
                            if (firstIndex == -1)
                            {
                                strings.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                                hittedPosition = State.GetPositionIdsAtIndex(pieceSpans[0].Span.Start, row.RowIndex);
                            }
                            else
                            {
                                strings.Add(searchSyntaxGenerator.SearchRectangleById(State.GetColumnByIndex(firstIndex).ColumnId,
                                                                                      row.RowId,
                                                                                      State.GetColumnByIndex(secondIndex).ColumnId,
                                                                                      row.RowId));
                                hittedPosition = State.GetPositionIdsAtIndex(firstIndex, row.RowIndex);
                            }
                            var ycInfoStr = ycItem.Track.ToString() + ycItem.BasePosition.ToString();

                            AddMessage(new KOS_CanNotKnitToOppositeSideOverFabricPieceMessage(ycInfoStr, State, strings, hittedPosition));
                        }
                    }
                }
                else
                {
                    var match = false;

                    // Mirror of the left-side check, using the right part number.
                    foreach ((PhxSpan<int> Span, byte Piece, byte PartNumber) pieceSpan in pieceSpans.Where(a => a.Piece == righPartNumber))
                    {
                        for (int i = pieceSpan.Span.Start; i < pieceSpan.Span.Start + pieceSpan.Span.Count; i++)
                        {
                            if (colors[i].Key != Key16.Empty.Key)
                            {
                                if (colors[i].GetTableColorType() == TableColorTypes.PlatingYcColor)
                                {
                                    if (tablePlatingYc[colors[i]].YcColorKeys.Contains((Key16)singleYcMainColor))
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                                else if (colors[i].GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                                {
                                    if (tableMsYc[colors[i]].NonZeroYcOrPlatingYcColorKeys.Contains((Key16)singleYcMainColor))
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                                else if (colors[i].Key == singleYcMainColor)
                                {
                                    match = true;
                                    break;
                                }
                            }
                        }
                        if (match)
                        {
                            break;
                        }
                    }

                    if (!match)
                    {
                        if (!ycItem.IsKnitInOppositeSide)
                        {
                            knitInOpposite = true;
                        }
                        else
                        {
                            int firstIndex = -1;
                            int secondIndex = -1;

                            foreach ((PhxSpan<int> Span, byte Piece, byte PartNumber) pieceSpan in pieceSpans)
                            {
                                for (int i = pieceSpan.Span.Start; i < pieceSpan.Span.Start + pieceSpan.Span.Count - 1; i++)
                                {
                                    if (colors[i].Key == singleYcMainColor)
                                    {
                                        firstIndex = i;
                                        break;
                                    }
                                }
                                if (firstIndex >= 0)
                                {
                                    for (int i = (pieceSpan.Span.Start + pieceSpan.Span.Count - 1); i >= pieceSpan.Span.Start; i--)
                                    {
                                        if (colors[i].Key == singleYcMainColor)
                                        {
                                            secondIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }

                            var strings = new List<string>();
                            Position<uint> hittedPosition;
                            if (firstIndex == -1)
                            {
                                strings.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                                hittedPosition = State.GetPositionIdsAtIndex(pieceSpans[0].Span.Start, row.RowIndex);
                            }
                            else
                            {
                                strings.Add(searchSyntaxGenerator.SearchRectangleById(State.GetColumnByIndex(firstIndex).ColumnId,
                                                                                      row.RowId,
                                                                                      State.GetColumnByIndex(secondIndex).ColumnId,
                                                                                      row.RowId));
                                hittedPosition = State.GetPositionIdsAtIndex(firstIndex, row.RowIndex);
                            }
                            var ycInfoStr = ycItem.Track.ToString() + ycItem.BasePosition.ToString();
                            AddMessage(new KOS_CanNotKnitToOppositeSideOverFabricPieceMessage(ycInfoStr, State, strings, hittedPosition));
                        }
                    }
                }
            }

            // A new entry starts as inner with no second carrier on its track; GetYcToKnitIn
            // adjusts both later.
            YcInfo ycInfo = new YcInfo
                          {
                              singleYcColor = singleYcColor,
                              singleDesignColor = singleDesignColor,
                              platingYcColor = platingYcColor,
                              platingDesignColor = platingDesignColor,
                              track = ycItem.Track,
                              left = left,
                              inner = true,
                              basePos = ycItem.BasePosition,
                              secondYcOnTrack = new Key16(),
                              isknitInOpposite = knitInOpposite,
                              countPlating = countPlating,
                              isFirstRowOfFabricPiece = isFirstRowOfFabricPiece
                          };

            ycList.Add(ycInfo);
        }

        /// <summary>
        /// Only the five left base positions count as left; every other base position counts as
        /// right.
        /// </summary>
        private static bool IsYcLeft(ITableItemRefYc item)
        {
            return item.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.L ||
                   item.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.Left ||
                   item.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LL ||
                   item.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLL ||
                   item.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLLL;
        }

        private static NeedleDataKind GetMaskForNeedleData()
        {
            // The listed flags combined with further bits given as a raw value. Only needle data
            // kinds in this mask are copied by KnitInSingleItem and InsertKeRow.
            return NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear | NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear |
                   NeedleDataKind.KeKey | NeedleDataKind.KeOffsetY | (NeedleDataKind)0x180000000007C1L;
        }

        private static ControlDataKind[] GetMaskForControlData()
        {
            // Every ControlDataKind value, so InsertKeRow copies all control data from the element
            // row.
            return ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind)));
        }

        /// <summary>
        /// Get first row in States which is definitely not used by any fabric piece.
        /// </summary>
        private int GetFirstStartRowIndex()
        {
            // Collects the non-zero start element keys of all pending fabric pieces. When none has
            // one, it falls back to the pattern's own start element.
            var usedStartElements = new HashSet<ushort>();
            foreach (var piece in State.SinglePattern.PendingForms)
            {
                if (piece.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsKey)
                {
                    if (piece.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key != 0)
                    {
                        usedStartElements.Add(piece.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key); 
                    }
                }
            }

            if (!usedStartElements.Any())
            {
                if (State.SinglePattern.StartData.StartElementKeyOrId.IsKey)
                { 
                    if (State.SinglePattern.StartData.StartElementKeyOrId.Key.Key != 0)
                    {
                        usedStartElements.Add(State.SinglePattern.StartData.StartElementKeyOrId.Key.Key);
                    }
                }
            }

            // Without any start element, row 0 is returned.
            if (!usedStartElements.Any())
            {
                return 0;
            }

            var max = State.PatternProject.ModuleCollection.ModuleKeys.Max().Key;
            // Flags, by key number, which element keys are start elements. It is filled for keys 0
            // to the largest module key, and higher entries stay false.
            var lookup = new bool[ushort.MaxValue];

            for (ushort i = 0; i <= max; ++i)
            {
                lookup[i] = usedStartElements.Contains(i);
            }

            // Returns the first row, top-down, where any needle holds a start element key after
            // removing its flags. When no row matches it returns 0, the same value as a hit on row
            // 0.
            for (int rowIndex = 0; rowIndex < State.NrOfRows; ++rowIndex)
            {
                var keys = State.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                keys.TryGetInternalBuffer(out KeKey16[] keysData);

                for (int needleIndex = 0; needleIndex < State.NrOfNeedles; ++needleIndex)
                {
                    if (lookup[keysData[needleIndex].UnFlaggedKey.Key])
                    {
                        return rowIndex;
                    }
                }
            }

            return 0;
        }
    }
}
