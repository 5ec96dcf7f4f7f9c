/*
 * Writes a module's attributes into per-needle data channels and hands multi-step narrowing and
 * widening rows to a fair-isle doubling service. SetModulAttributs takes one parameter object and,
 * for a needle span starting at columnMA, fills the symbol, form-flag, fade-out, flag, layer,
 * repeat-range and colour channels, storing each changed channel back into its row with Set.
 * TransformNaToNaSymbols copies allocation symbols out of the ShapeLineKeyTop channel, and
 * TransformNaSymbolsToNa writes them back. InsertFairIsle walks the nested kaFormModulRowList that
 * Init resets, pairs collective-layer rows, aligns their insert rows through GetLastInsertRow and
 * starts the doubling once at the end. Fields such as doublingI, allocSymbolIds and the
 * narrowing-row sets carry state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Helpers;
using Phx.Components.Data.PatternData;


namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        #region Methods

        /// <summary>
        /// Returns without writing when the search row is null or columnMA lies outside
        /// 0..NrOfNeedles; the upper bound itself passes. The symbol channel is read from and
        /// stored into kaAttributRowData, while every other channel belongs to kaSearchRowData.
        /// Each present channel gets the span columnMA..columnMA+length-1 filled with its own
        /// packed value and is then stored back.
        /// </summary>
        public void SetModulAttributs(KASetAttributs kaSetAttribut)
        {
            var kaSearchRowData = kaSetAttribut.kaSearchRowData;
            var kaAttributRowData = kaSetAttribut.kaAttributRowData;
            var columnMA = kaSetAttribut.columnMa;
            var columnKE = kaSetAttribut.columnKe;
            var length = kaSetAttribut.length;
            // The narrowing/widening length is reinterpreted as a Key16 once here, so the colour
            // pass at the end can fill the ShapeLineKeyBottom channel with it.
            var lengthNarrowingWidening = (Key16)kaSetAttribut.lengthNarrowingWidening;
            var shapeLying = kaSetAttribut.shapeLying;
            var shapeLying2 = kaSetAttribut.shapeLying2;
            var side = kaSetAttribut.side;
            var coverWidth = kaSetAttribut.coverWidth;
            var coverWidth2 = kaSetAttribut.coverWidth2;
            var comparison = kaSetAttribut.comparison;
            var attribNeck = kaSetAttribut.attribNeck;
            var distanceAttributeValue = kaSetAttribut.distanceAttributeValue;
            var allocSymbolId = kaSetAttribut.allocSymbolId;
            var knittingElementTypes = kaSetAttribut.knittingElementTypes;
            // Both form-flag words start at zero and only gain bits when knittingElementTypes is
            // not -1.
            var formFlags0 = (FormFlags)0;
            var formFlags1 = (FormFlags)0;
            var layer = kaSetAttribut.layer;
            var kwMasterDocking = kaSetAttribut.kwMasterDocking;
            var group = kaSetAttribut.group;

            if (kaSearchRowData == null || columnMA < 0 || columnMA > kaSearchRowData.State.NrOfNeedles)
            {
                return;
            }

            // Each channel fetched below is changed only inside its own null check, so a channel
            // that comes back null is left alone.
            var symbols = kaAttributRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var shapeLine = kaSearchRowData.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();
            var formFlags = kaSearchRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var formFlagsL1 = kaSearchRowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
            var repeatRowRanges = kaSearchRowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();

            var colorIndexFront = kaSearchRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var colorIndexRear = kaSearchRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var fadeOutKey = kaSearchRowData.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).GetWriteable();

            var ndRowLayer = kaSearchRowData.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).GetWriteable();
            var symbolFlags = kaSearchRowData.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();

            INeedleDataShapeLineKeyTopRw ndAllocLine = null;

            // narrowing with butt seem
            var lenKey = fadeOutKey.Length;

            // restore the allocation symbols if allocSymbols disobey the narrowing/widening-size
            if (null != allocSymbolId)
            {
                // The saved allocation symbols are written back from columnMA on, at most length
                // of them, before any other channel is touched.
                ndAllocLine = kaSearchRowData.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
                    
                TransformNaSymbolsToNa(ref ndAllocLine, columnMA, allocSymbolId, (int)length);
                kaSearchRowData.Set(NeedleDataKind.ShapeLineKeyTop, ndAllocLine);
            }

            if (null != symbols)
            {
                // Clearing the span first leaves only the marker symbols written below in it.
                symbols.Fill(columnMA, (int)length, (SymbolId)0);

                // set RS and LS
                if (AttribSide.RightSide == side)
                {
                    symbols[columnMA] = SymbolId.RightSide;
                }
                else if (AttribSide.LeftSide == side)
                {
                    symbols[columnMA] = SymbolId.LeftSide;
                }

                // Markers after the side symbol go into consecutive columns from columnMA+1 while
                // iIndex stays inside the span. Example: columnMA 20 and length 3 give end column
                // 22, so a master piece lands on 21, a docking symbol on 22, and a group symbol
                // then no longer fits.
                int indexEndColumn = columnMA + (int)length - 1;
                int indexEndColumnOld = indexEndColumn;
                int iIndex = columnMA + 1;
                if (iIndex <= indexEndColumn && kwMasterDocking != KwMasterAndDocking.Undefined)
                {
                    // put bit-Flags M;D=01;T=10 to sequence 0..2
                    byte mDTFlags = (byte)kwMasterDocking;

                    // The master piece comes before docking; iIndex only advances when a marker is
                    // written, so without the master flag the docking symbol takes columnMA+1.
                    if (0 != ((byte)KwMasterAndDocking.KwMasterPiece & mDTFlags) && iIndex <= indexEndColumn)
                    {
                        symbols[iIndex] = SymbolId.KwMasterPiece;
                        ++iIndex;
                    }
                    if (0 != ((byte)(KwMasterAndDocking.KwDockingToLeft | KwMasterAndDocking.KwDockingToRight) & mDTFlags) && iIndex <= indexEndColumn)
                    {
                        // When both docking bits are set, the left-docking symbol wins.
                        symbols[iIndex] = 0 != ((byte)KwMasterAndDocking.KwDockingToLeft & mDTFlags) ? SymbolId.KwDockingToLeft : SymbolId.KwDockingToRight;
                        ++iIndex;
                    }
                    // other version: if (0 != ((byte)KwMasterAndDocking.Technical & mDTFlags) && iIndex <= indexEndColumn)
                    // other version: {
                        // other version: symbols[iIndex] = SymbolIds.KATechnik;
                        // other version: ++iIndex;
                    // other version: }
                }
                // The group marker takes the next free column; iIndex is not advanced because
                // nothing is written after it.
                if (iIndex <= indexEndColumn && AttribGroup.Undefined != group)
                {
                    if (AttribGroup.Group1 == group)
                    {
                        symbols[iIndex] = SymbolId.Group1;
                    }
                    else if (AttribGroup.Group2 == group)
                    {
                        symbols[iIndex] = SymbolId.Group2;
                    }
                }
                kaAttributRowData.Set(NeedleDataKind.SymbolId, symbols);
            }

            if (null != formFlags)
            {
                if (-1 != knittingElementTypes)
                {
                    ModuleTypes tMod = (ModuleTypes)((byte)knittingElementTypes);

                    if (false /* other version: tMod == ModuleTypes.IntarsiaWideningRight */ || false /* other version: tMod == ModuleTypes.IntarsiaWideningLeft */)
                    {
                        formFlags0 = FormFlagsEncoder.SetWideningOverlapWidth(formFlags0, (ShapeOverlapWidthWidening)coverWidth);
                    }
                    else
                    {
                        // With a known element type, FormFlagsEncoder packs the narrowing look
                        // from shapeLying and the overlap width from coverWidth into the zero
                        // word; that one word is then filled across the whole span.
                        formFlags0 = FormFlagsEncoder.SetNarrowingLook(formFlags0, shapeLying);
                        formFlags0 = FormFlagsEncoder.SetNarrowingOverlapWidth(formFlags0, (ShapeOverlapWidthNarrowing)coverWidth);
                    }
                }

                // formFlags => overlap-width/look ; flag == 0 if ModuleType unknown
                formFlags.Fill(columnMA, (int)length, formFlags0);
                kaSearchRowData.Set(NeedleDataKind.FormFlags, formFlags);
            }
            // Same encoding for the second form-flag channel, fed by shapeLying2 and coverWidth2
            // instead.
            if (null != formFlagsL1)
            {
                if (-1 != knittingElementTypes)
                {
                    ModuleTypes tMod = (ModuleTypes)((byte)knittingElementTypes);

                    if (false /* other version: tMod == ModuleTypes.IntarsiaWideningRight */ || false /* other version: tMod == ModuleTypes.IntarsiaWideningLeft */)
                    {
                        formFlags1 = FormFlagsEncoder.SetWideningOverlapWidth(formFlags1, (ShapeOverlapWidthWidening)coverWidth2);
                    }
                    else
                    {
                        formFlags1 = FormFlagsEncoder.SetNarrowingLook(formFlags1, shapeLying2);
                        formFlags1 = FormFlagsEncoder.SetNarrowingOverlapWidth(formFlags1, (ShapeOverlapWidthNarrowing)coverWidth2);
                    }
                }

                // formFlags => overlap-width/look ; flag == 0 if ModuleType unknown
                formFlagsL1.Fill(columnMA, (int)length, formFlags1);
                kaSearchRowData.Set(NeedleDataKind.FormFlagsL1, formFlagsL1);
            }
            // Packs three attributes into one 16-bit key: comparison from bit 13, attribNeck from
            // bit 11 and distanceAttributeValue in the low bits. The values are ORed without
            // masking, so each must fit below the next field's start to leave the others intact.
            // Example: comparison 2, attribNeck 1 and distance 5 give 0x4000 | 0x0800 | 0x0005 =
            // 0x4805.
            if (null != fadeOutKey)
            {
                // compareAttrib
                ushort iTmp16 = (ushort)(((ushort)comparison) << 13);

                // attribNeck
                ushort shiftNeckB = (ushort)(attribNeck << 11);
                iTmp16 = (ushort)(iTmp16 | shiftNeckB);

                // distanceAttributeValue
                iTmp16 = (ushort)(iTmp16 | distanceAttributeValue);

                fadeOutKey.Fill(columnMA, (int)length, (Key16)iTmp16);
                kaSearchRowData.Set(NeedleDataKind.FormFadeoutKey, fadeOutKey);
            }

            if (null != symbolFlags)
            {
                // Example: a group value of 2 and a flag byte of 0x03 give 0x0203. kwMasterDocking
                // is cut to a byte, and the same key is filled across the span.
                ushort iTmp16 = (ushort)(((ushort)group) << 8);  // set group-flag to bit 8..15
                iTmp16 = (ushort)(iTmp16 | (byte)kwMasterDocking);       // set Master, Docking, Technic-flag to bit 0..7
                symbolFlags.Fill(columnMA, (int)length, (Key16)iTmp16);
                kaSearchRowData.Set(NeedleDataKind.ShapeLineKeyRight, symbolFlags);
            }
            // The layer is written only when it names a single layer; L0L1 leaves the existing
            // per-needle layers untouched.
            if (null != ndRowLayer && KwLayer.L0L1 != layer)
            {
                ndRowLayer.Fill(columnMA, (int)length, layer);
                kaSearchRowData.Set(NeedleDataKind.RowLayer, ndRowLayer);
            }

            if (null != repeatRowRanges && null != kaSetAttribut.repeatRowRanges)
            {
                NeedleRangeMark rangeMark = NeedleRangeMark.Empty; // its border/colour marks below are another version's

                bool nocolor = true;
                int currentStartColMa = columnMA;
                // Special repeat symbols and no-colour spans in the window are removed from the
                // parameter object before its ranges are copied, so the loop only sees what
                // remains.
                kaSetAttribut.RemoveSpecialRepeatSymbolsAndNoColorSpans(columnKE, (int)length);
                var iRepColStacksList = kaSetAttribut.repeatRowRanges.ToList();

                // For the right side the ranges are walked in reverse and filled leftward from the
                // last span column, mirroring the left-side order.
                if (AttribSide.RightSide == side)
                {
                    iRepColStacksList.Reverse();
                    currentStartColMa = columnMA + (int)length - 1;
                }
                foreach (var rp in iRepColStacksList)
                {
                    // search koords has to be inside of rp-range
                    if (columnKE <= rp.Span.Start || columnKE < rp.Span.Start + rp.Span.Count)
                    {
                        // Together with the test above, a range is used when it starts before the
                        // window end columnKE+length and either starts at or after columnKE or
                        // ends after it.
                        if (rp.Span.Start < (columnKE + length))
                        {
                            int slen = rp.Span.Count;

                            // An edge symbol keeps its full Count even when it starts left of
                            // columnKE. It also clears nocolor, so no later range is trimmed.
                            if (((SymbolId?)rp.Symbol).IsRepeatColorEdgeSymbol())
                            {
                                //mark
                                // other version: rangeMark = NeedleRangeMark.RightBorder;
                                // A repeat edge symbol counts as the first color too, so later
                                // ranges become Color marks instead of a second LeftBorder.
                                nocolor = false; // border-symbol is 'color' too!
                            }
                            else if (nocolor)
                            {
                                // Only the first non-edge range is trimmed by the part lying left
                                // of columnKE. Example: columnKE 10 with a range starting at 8
                                // with count 5 gives slen 5 - 2 = 3.
                                if (columnKE > rp.Span.Start)
                                {
                                    slen = slen - ((int)columnKE - rp.Span.Start);
                                }

                                nocolor = false;
                                //mark
                                // other version: rangeMark = NeedleRangeMark.LeftBorder;
                            }
                            else
                            {
                                // other version: rangeMark = NeedleRangeMark.Color;
                            }

                            // drawLen caps each range at length on its own. Left-side trace:
                            // columnMA 40, columnKE 10, length 6, ranges (8,5) and (13,3): the
                            // first is trimmed to 3 and fills 40..42, then the second fills
                            // 43..45.
                            int drawLen = Math.Min((int)length, slen);

                            if (AttribSide.RightSide == side)
                            {
                                // On the right side currentStartColMa holds the rightmost free
                                // column, so the start moves back to make the span end there, and
                                // after the fill it steps to the column left of the span. Example:
                                // columnMA 40, length 6, drawLen 3: start 45 - 3 + 1 = 43, fills
                                // 43..45, and the next span ends at 42.
                                currentStartColMa = currentStartColMa - drawLen + 1;
                            }
                            // lenKey is the length of the fade-out key channel; a span that would
                            // run past it is shortened so the fill stays inside the row. Example:
                            // lenKey 100, start 98, drawLen 4 becomes 2.
                            if (currentStartColMa + drawLen > lenKey)
                            {
                                drawLen -= (currentStartColMa + drawLen - lenKey);
                            }
                            repeatRowRanges.Fill(currentStartColMa, (int)drawLen, rangeMark);

                            if (AttribSide.RightSide == side)
                            {
                                currentStartColMa--;
                            }
                            else
                            {
                                currentStartColMa += drawLen;
                            }
                        }
                    }
                }
                kaSearchRowData.Set(NeedleDataKind.NeedleRangeMarks, repeatRowRanges);
            }

            // search Row-Colors
            if (null != colorIndexFront
                && null != colorIndexRear
                && null != shapeLine
                && null != kaSetAttribut.searchRowRanges
                && kaSetAttribut.searchRowRanges.Any())
            {
                // Copies each search range's colour to the front and rear channels, and the
                // narrowing/widening key to ShapeLineKeyBottom, on consecutive needles from
                // columnMA. kaStart advances through the KE columns and maLen counts down; once it
                // reaches 0, further ranges are ignored. Needles are filled back to back even
                // where ranges leave gaps in KE columns.
                int maIndex = columnMA;
                int kaStart = columnKE;
                int maLen = (int)length;

                foreach (var hold in kaSetAttribut.searchRowRanges)
                {
                    // search koords has to be inside of hold-range
                    if (kaStart <= hold.Span.Start || kaStart < hold.Span.Start + hold.Span.Count)
                    {
                        if (kaStart < columnKE + length && 0 < maLen)
                        {
                            // holdLen subtracts the offset of the range start from kaStart.
                            // Example: columnKE 10, length 6, ranges (10,4) and (14,5): the first
                            // gives setLen 4 on MA+0..3, leaving kaStart 14 and maLen 2; the
                            // second gives holdLen 5 and setLen 2 on MA+4..5.
                            var holdLen = hold.Span.Count - (hold.Span.Start - kaStart);
                            int setLen = Math.Min(maLen, holdLen);
                            colorIndexFront.Fill(maIndex, setLen, hold.Color /* other version: (ColorIndex)hold.Color */);
                            colorIndexRear.Fill(maIndex, setLen, hold.Color /* other version: (ColorIndex)hold.Color */);
                            shapeLine.Fill(maIndex, setLen, lengthNarrowingWidening);

                            kaStart += setLen;
                            maIndex += setLen;
                            maLen -= setLen;
                        }
                    }
                }

                kaSearchRowData.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                kaSearchRowData.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                kaSearchRowData.Set(NeedleDataKind.ShapeLineKeyBottom, shapeLine);
            }
        }

        /// <summary>
        /// Starts each run with an empty three-level kaFormModulRowList; InitWorkData is called
        /// only while initWorkDataDone is false, and bInitDone records that this method ran.
        /// </summary>
        private void Init(int fromRowIndex, int toRowIndex)
        {
            kaFormModulRowList = null;
            kaFormModulRowList = new List<List<List<KAFormModAttrib>>>();

            // set uid and number of ref. k.arrangement-row
            if (!initWorkDataDone)
            {
                InitWorkData(fromRowIndex, toRowIndex);
            }

            bInitDone = true;
        }

        /// <summary>
        /// Reads the ShapeLineKeyTop keys of columns nStartCol..nLastCol inclusive as symbols, the
        /// reverse of TransformNaSymbolsToNa. The allocSymbolIds buffer field only grows, and the
        /// result is a new array of its first iCount entries, so later calls do not change an array
        /// already handed out. Example: columns 5..8 give iCount 4. A null row yields null;
        /// nLastCol below nStartCol yields an empty array.
        /// </summary>
        private void TransformNaToNaSymbols(IRowData iRowData, out SymbolId[] aAllocSymbolId,
                                            int nStartCol, int nLastCol)
        {
            aAllocSymbolId = null;
            if (null == iRowData)
            {
                return;
            }

            var allocLine = iRowData.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
            int iCount = nLastCol - nStartCol + 1;
            if (allocSymbolIds.Length < iCount)
            {
                allocSymbolIds = new SymbolId[iCount]; // alloc new memory if we have more then now
            }

            // get allocation symbols from narrowing/widening- alloc-line-symbols
            for (int i = 0; i < iCount; ++i)
            {
				ushort symbol16 = allocLine[nStartCol+i].Key;

                allocSymbolIds[i] = (SymbolId)symbol16;
            }
            aAllocSymbolId = allocSymbolIds.Take(iCount).ToArray();
        }

        /// <summary>
        /// Writes the symbols back as Key16 keys from colMa on; nothing is written when either the
        /// line or the array is null.
        /// </summary>
        private void TransformNaSymbolsToNa(ref INeedleDataShapeLineKeyTopRw allocLine, int colMa, SymbolId[] aAllocSymbolId, int nLength)
        {
            if (null == allocLine || null == aAllocSymbolId)
            {
                return;
            }

            for (int i = 0; i < aAllocSymbolId.Length; ++i)
            {
                // Writing stops at whichever comes first: the array end, nLength symbols, or the
                // end of the line. Example: colMa 98, line length 100, four symbols and nLength 3
                // write columns 98 and 99 only.
                if (colMa + i >= allocLine.Length || i >= nLength)
                {
                    break;  // avoid reading from narrowing-alloc-line beyond the array. Restore allocation symbols.
                }

                ushort iAllocSymbol = (ushort)aAllocSymbolId[i];
                allocLine[colMa + i] = (Key16)iAllocSymbol;
            }
        }

        /// <summary>
        /// Does nothing without work rows or when GetNarrowingWideningAttribs(false, true) reports
        /// failure; otherwise the collected attributes are inserted into kArr.
        /// </summary>
        private void InsertNarrowingAndWideningToArr(IModuleArrangementData kArr)
        {
            if (aListWorkUidRow.Count <= 0)
            {
                return;
            }

            // collect all narrowing and widening attributes
			if (!GetNarrowingWideningAttribs(false, true))
            {
                return;
            }

            InsertKeElementsToArr(kArr, -1);
        }

        /// <summary>
        /// Builds one FairIsleDoublingRowInfo per multi-step narrowing or widening row and runs the
        /// doubling once after the walk. donedMarkRows keeps any mark row from being handled twice,
        /// including a collective-layer partner already consumed with its pair.
        /// </summary>
        private void InsertFairIsle()
        {
            HashSet<IRowData> donedMarkRows = new HashSet<IRowData>();

            foreach (var listListKaFormModLine in kaFormModulRowList)
            {
                if (listListKaFormModLine == null) continue;
                foreach (var listKaFormModLine in listListKaFormModLine)
                {
                    if (listKaFormModLine == null) continue;
                    foreach (var kaFormModLine in listKaFormModLine)
                    {
                        if (kaFormModLine == null || donedMarkRows.Contains(kaFormModLine.IRow)) continue;

                        if (kaFormModLine.IsMultiStepNarrowing() || kaFormModLine.IsMultiStepWidening())
                        {
                            // doublingI is a field created on first need, and its row list is
                            // created only then, so rows from a later call are appended to the
                            // same list.
                            if (doublingI == null)
                            {
                                doublingI = DependencyInjectionFactory.GetInstance<IFairIsleDoubling>();
                                doublingI.State = SrcState;
                                doublingI.FairIsleDoublingRowsInState = new List<FairIsleDoublingRowInfo>();
                            }
                            
                            var layerFairIsleDoublingInfo1 = new FairIsleDoublingLayerRowInfo()
                            {
                                markRow = kaFormModLine.IRow,
                                kwLayer = kaFormModLine.GetLayer(0),
                                borderPosLeft = kaFormModLine.BorderPositionLeft,
                                borderPosRight = kaFormModLine.BorderPositionRight,
                                steppingRow = kaFormModLine.IRowUpperBorder,
                            };

                            // A zero arrangement key falls back to the global arrangement looked
                            // up from the row's visual row.
                            int gArrNr = kaFormModLine.MaArrangementNr.Key;
                            if (gArrNr == 0)
                            {
                                gArrNr = GetGlobalKnitArr(kaFormModLine.VisualRow);
                            }

                            var fairIsleDoublingRowInfo = new FairIsleDoublingRowInfo();

                            layerFairIsleDoublingInfo1.insertAfterRow = GetLastInsertRow(layerFairIsleDoublingInfo1.markRow, gArrNr);
                            donedMarkRows.Add(layerFairIsleDoublingInfo1.markRow);

                            // Outside a Kw state only the L0 slot is filled, whatever layer the
                            // line reports.
                            if (!SrcState.IsStateKw)
                            {
                                fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0 = layerFairIsleDoublingInfo1;
                                doublingI.FairIsleDoublingRowsInState.Add(fairIsleDoublingRowInfo);
                            }
                            else
                            {
                                FairIsleDoublingLayerRowInfo layerFairIsleDoublingInfo3 = null;

                                if (kaFormModLine.HasCollectiveLayer())
                                {
                                    // A collective-layer partner is paired only when it steps the
                                    // same way, both narrowing or both widening.
                                    if (kaFormModLine.IsMultiStepNarrowing() && kaFormModLine.KaFmLayerC.IsMultiStepNarrowing()
                                        || kaFormModLine.IsMultiStepWidening() && kaFormModLine.KaFmLayerC.IsMultiStepWidening())
                                    {
                                        layerFairIsleDoublingInfo3 = new FairIsleDoublingLayerRowInfo()
                                        {
                                            markRow = kaFormModLine.KaFmLayerC.IRow,
                                            kwLayer = kaFormModLine.KaFmLayerC.GetLayer(0),
                                            borderPosLeft = kaFormModLine.KaFmLayerC.BorderPositionLeft,
                                            borderPosRight = kaFormModLine.KaFmLayerC.BorderPositionRight,
                                            steppingRow = kaFormModLine.KaFmLayerC.IRowUpperBorder,
                                        };

                                        gArrNr = kaFormModLine.KaFmLayerC.MaArrangementNr.Key;
                                        if (gArrNr == 0)
                                        {
                                            gArrNr = GetGlobalKnitArr(kaFormModLine.KaFmLayerC.VisualRow);
                                        }
                                        layerFairIsleDoublingInfo3.insertAfterRow = GetLastInsertRow(layerFairIsleDoublingInfo3.markRow, gArrNr);

                                        // Both layers get the later insert row, the one with the
                                        // higher RowIndex; a tie keeps the first line's row.
                                        // Example: RowIndex 12 and 15 both become 15.
                                        if (layerFairIsleDoublingInfo1.insertAfterRow.RowIndex >= layerFairIsleDoublingInfo3.insertAfterRow.RowIndex)
                                        {
                                            layerFairIsleDoublingInfo3.insertAfterRow = layerFairIsleDoublingInfo1.insertAfterRow;
                                        }
                                        else
                                        {
                                            layerFairIsleDoublingInfo1.insertAfterRow = layerFairIsleDoublingInfo3.insertAfterRow;
                                        }
                                        donedMarkRows.Add(layerFairIsleDoublingInfo3.markRow);

                                        // Only for paired rows, the first line's stepping row is
                                        // added to listNarrowingRows once per visual row number,
                                        // with setNarrowingVRows guarding against duplicates.
                                        if (!setNarrowingVRows.Contains(layerFairIsleDoublingInfo1.steppingRow.VisualRowNumber))
                                        {
                                            setNarrowingVRows.Add(layerFairIsleDoublingInfo1.steppingRow.VisualRowNumber);
                                            listNarrowingRows.Add(layerFairIsleDoublingInfo1.steppingRow);
                                        }
                                    }
                                }

                                // Each info lands in the slot matching its own layer; when both
                                // share a layer, the partner, assigned second, overwrites the
                                // first. An info on another layer fills no slot, yet the row info
                                // is still added.
                                if (KwLayer.L0 == layerFairIsleDoublingInfo1.kwLayer)
                                {
                                    fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0 = layerFairIsleDoublingInfo1;
                                }
                                if (layerFairIsleDoublingInfo3 != null && layerFairIsleDoublingInfo3.kwLayer == KwLayer.L0)
                                {
                                    fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL0 = layerFairIsleDoublingInfo3;
                                }
                                if (KwLayer.L1 == layerFairIsleDoublingInfo1.kwLayer)
                                {
                                    fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1 = layerFairIsleDoublingInfo1;
                                }
                                if (layerFairIsleDoublingInfo3 != null && layerFairIsleDoublingInfo3.kwLayer == KwLayer.L1)
                                {
                                    fairIsleDoublingRowInfo.layerFairIsleDoublingInfoL1 = layerFairIsleDoublingInfo3;
                                }
                            
                                doublingI.FairIsleDoublingRowsInState.Add(fairIsleDoublingRowInfo);
                            }
                        }
                    }
                }
            }

            // Start runs only if some row was collected, which also sets
            // isAnyFormtransferInserted; errors from doublingI are copied whether or not Start
            // ran, and ResetEntryDone is called in every case.
            if (doublingI != null)
            {
                if (doublingI.FairIsleDoublingRowsInState.Any())
                {
                    isAnyFormtransferInserted = true;
                    doublingI.Start();
                }

                foreach (var err in doublingI.FairIsleDoublingErrorList)
                {
                    KAUtilsErrorList.Add(err);
                }
            }
            ResetEntryDone(kaFormModulRowList);
        }

        /// <summary>
        /// Supplies insertAfterRow. When uid and nNumber pass CheckMapKeyAndMaKey against
        /// dictWorkUidRow, the last valid uid of that map range is resolved through SrcState. A
        /// failed check, or uint.MaxValue from the range lookup, returns the input row itself.
        /// </summary>
        private IRowData GetLastInsertRow(IRowData iRowDat, int nNumber)
        {
            // maybe the narrowing/widening only one part of a marmod
            int uid = (int)iRowDat.RowId;
            ITAssignRow iTAssignRow;
            if (CheckMapKeyAndMaKey((uint)uid, nNumber, dictWorkUidRow, out iTAssignRow))
            {
                uint uiFirstMap = GetLastValidUidRowOfMapRange((uint)uid, dictWorkUidRow);
                if (uint.MaxValue != uiFirstMap)
                {
                    return SrcState.GetRowByUid(uiFirstMap);
                }
            }

            return iRowDat;
        }


        #endregion
    }
}
