/*
 * Searches and decodes knitting-element attributes for a pattern row. GetKeTiles filters the tiles
 * built from a regionized module by side, below-flags, cover widths and optional attribute values,
 * and a null search value matches any tile. GetModulAttributs reads the symbol, form-flag,
 * fade-out and line-key data at one needle column and unpacks them into the output fields of the
 * search object. It then scans rightwards over the columns that share those attributes to report
 * the search and repeat spans and to move the column forward. WriteMessages merges shape-border
 * messages that share a code into one message before reporting them, and the two presetting
 * methods pass straight through to the row/column cache.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Returns the KeTile of every FormKeTile that matches the search data, or null when the
        /// module data is null, no tiles can be built, or nothing matches; it never returns an
        /// empty list.
        /// </summary>
        public List<KeTile> GetKeTiles(IRegionizedModuleData iKeElemData, IKASearchData kaSearchData, bool? hasAnyRepColorEdge)
        {
            if (iKeElemData == null)
            {
                return null;
            }

            List<FormKeTile> lKeTiles = GetListFKeTile(iKeElemData);
            if (lKeTiles == null || lKeTiles.Count < 1)
            {
                return null;
            }

            // A search without a layer is evaluated against the combined L0L1 layer for the
            // below-flags and cover widths.
            KwLayer layerLocal = kaSearchData.Layer ?? KwLayer.L0L1;

            // Side rule: a BothSides search accepts tiles whose side is Undefined or RightSide,
            // and any other search needs an exact side match. Both below-flags (the true and false
            // variants) must always match, while each nullable criterion and hasAnyRepColorEdge
            // act as wildcards when null. A tile with no KeTile counts as having no repeat colour
            // edge.
            var coincidence = lKeTiles.Where(
                (i) => (((AttribSide.BothSides == kaSearchData.Side && (i.Side == AttribSide.Undefined || AttribSide.RightSide == i.Side))
                        || i.Side == kaSearchData.Side) &&
                       ((i.GetIsBelow(layerLocal, true)) == kaSearchData.IsBelow) && ((i.GetIsBelow(layerLocal, false)) == kaSearchData.IsBelow2) &&
                        ((kaSearchData.CoverWidth == null) || ((int?) i.GetCoverWidth(layerLocal, true)) == kaSearchData.CoverWidth) &&
                        ((kaSearchData.CoverWidth2 == null) || ((int?)i.GetCoverWidth(layerLocal, false)) == kaSearchData.CoverWidth2) &&
                        ((kaSearchData.DistanceAttributeValue == null) || ((int?)i.MinDistanceAttributeValue) == kaSearchData.DistanceAttributeValue) &&
                        ((kaSearchData.Comparison == null) || i.Comparison == kaSearchData.Comparison) &&
                        ((kaSearchData.AttribNeck == null) || ((int?)i.AttributeNeck) == kaSearchData.AttribNeck) &&
                        ((hasAnyRepColorEdge == null) || (i.KeTile?.HasAnyRepColorEdge ?? false) == hasAnyRepColorEdge)));
            if (coincidence.Any())
            {
                // The result can contain null entries for matched tiles whose KeTile is null.
                return coincidence.Select((s) => s?.KeTile).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Delegates to the row/column data cache and returns its result unchanged.
        /// </summary>
        public bool SearchPresettingTransfer(ISearchSettings searchSetting)
        {
            return rowColDataCache.SearchPresettingTransfer(searchSetting);
        }

        /// <summary>
        /// Delegates to the row/column data cache and returns its result unchanged.
        /// </summary>
        public bool SearchPresettingColor(ISearchSettings searchSetting)
        {
            return rowColDataCache.SearchPresettingColor(searchSetting);
        }

        /// <summary>
        /// Reports shape-border messages into KAUtilsErrorList, with one message per distinct
        /// MessageCode; nothing happens when either the error list or the shape border is missing.
        /// </summary>
        public void WriteMessages()
        {
            if (KAUtilsErrorList == null)
            {
                return;
            }

            // GroupBy keeps the groups in the order in which each code first appears, so the
            // reported order follows the first occurrence of each code.
            IEnumerable<IGrouping<int, EvidenceMessage>> uniqueMessages = shapeBorder?.MessageList.GroupBy(m => m.MessageCode);
            if (uniqueMessages != null)
            {
                List<EvidenceMessage> messageList = new List<EvidenceMessage>();
                foreach (IGrouping<int, EvidenceMessage> messageGroup in uniqueMessages)
                {
                    // The first message of each group represents the whole group; the other
                    // messages contribute only their back references and are not reported
                    // themselves.
                    EvidenceMessage firstMessageOfGroup = messageGroup.First();

                    // gather all backReferences within messageGroup
                    List<(uint? slotCol, uint modId, ControlDataKind? controlDataKind)> backReferences = new List<(uint?, uint, ControlDataKind?)>();
                    // Pin positions and state-selection queries are collected into local lists
                    // first, because the first message is also a member of the group and its own
                    // collections are cleared and refilled afterwards.
                    List<string> backReferenceStateSelections = new List<string>();

                    foreach (EvidenceMessage mes in messageGroup)
                    {
                        // References are appended as they are, so a pin or query shared by several
                        // messages appears once for each message.
                        backReferences.AddRange(mes.Data.BackReferencePins.PinPositions);
                        backReferenceStateSelections.AddRange(mes.Data.BackReferenceStateSelections.SelectionQueries);
                    }

                    // clear backReferences in firstMessageOfGroup and add collected of all grouped messages
                    firstMessageOfGroup.BackReferencePins.PinPositions.Clear();
                    backReferences.ForEach(t => firstMessageOfGroup.BackReferencePins.PinPositions.Add(t));

                    firstMessageOfGroup.BackReferenceStateSelections.SelectionQueries.Clear();
                    backReferenceStateSelections.ForEach(s => firstMessageOfGroup.BackReferenceStateSelections.SelectionQueries.Add(s));

                    messageList.Add(firstMessageOfGroup);
                }
                // Messages are appended to the error list only after every group has been merged.
                messageList.ForEach(m => KAUtilsErrorList.Add(m));
            }
        }

        /// <summary>
        /// Reads the attributes at Column and fills the Out fields, then scans right across the run
        /// of columns with identical attributes. It returns false on invalid input, when the
        /// range-mark, symbol-id or colour-index data is missing, or when the scan records no
        /// repeat columns.
        /// </summary>
        public bool GetModulAttributs(KASearchAttributs kaSearchAttributs)
        {
            // Column must lie in [0, NrOfNeedles) of the search row. LineKeyBottomLength is
            // required only when LengthNarrowingWidening is non-zero, because only then is it read
            // during the scan.
            if (kaSearchAttributs.KaSearchRowData == null || kaSearchAttributs.KaRepeatRowData == null || kaSearchAttributs.KaAttributRowData == null ||
                (kaSearchAttributs.Column < 0) || (kaSearchAttributs.Column >= kaSearchAttributs.KaSearchRowData.State.NrOfNeedles) ||
                kaSearchAttributs.KeKey == null || kaSearchAttributs.SrcRow == null || (((kaSearchAttributs.LengthNarrowingWidening != 0) && kaSearchAttributs.LineKeyBottomLength == null) ||
                (kaSearchAttributs.AFrontRw == null) || (kaSearchAttributs.ARearRw == null) || (kaSearchAttributs.AColorFrontRw == null) || (kaSearchAttributs.AColorRearRw == null) || (kaSearchAttributs.ARowLayerRw == null)))
            {
                return false;
            }

            // The symbol ids come from the attribute row, while the form flags, range marks,
            // fade-out key and line key come from the search row; any of these may be null and is
            // then skipped below.
            INeedleDataSymbolIdRw symbolIdRw = kaSearchAttributs.KaAttributRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            INeedleDataFormFlags formFlags = kaSearchAttributs.KaSearchRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlagsL1);
            INeedleDataFormFlagsL1 altFormFlags = kaSearchAttributs.KaSearchRowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
            INeedleDataRangeMarks rangeMarks = kaSearchAttributs.KaSearchRowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            INeedleDataColorIndexFrontRw colorIndexRw = kaSearchAttributs.AColorFrontRw;
            INeedleDataFormFadeoutKey fadeoutKey = kaSearchAttributs.KaSearchRowData.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey);
            INeedleDataShapeLineKeyRightRw lineKeyRw = kaSearchAttributs.KaSearchRowData.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();

            // Every output is reset before decoding, so an output whose source data is absent
            // keeps these defaults, for example -1 for the column outputs and Undefined for the
            // enums.
            kaSearchAttributs.ShapeLyingOut = ShapeNarrowingLook.Underlying;
            kaSearchAttributs.ShapeLyingOut2 = ShapeNarrowingLook.Underlying;
            kaSearchAttributs.SideOut = AttribSide.Undefined;
            kaSearchAttributs.CoverWidthOut = 0;
            kaSearchAttributs.CoverWidthOut2 = 0;
            kaSearchAttributs.ColSearchOut = -1;
            kaSearchAttributs.LenSearchOut = 0;
            kaSearchAttributs.ColRepeatOut = -1;
            kaSearchAttributs.LenRepeatOut = 0;
            kaSearchAttributs.ColRepeatOut2 = -1;
            kaSearchAttributs.LenRepeatOut2 = 0;
            kaSearchAttributs.ComparisonOut = CompareAttribut.Undefined;
            kaSearchAttributs.AttribNeck = 0;
            kaSearchAttributs.DistanceAttributeValueOut = 0;
            kaSearchAttributs.KwMasterDockingOut = KwMasterAndDocking.Undefined;
            kaSearchAttributs.GroupOut = AttribGroup.Undefined;
            kaSearchAttributs.aAllocSymbolIdOut = null;

            // iLayer keeps the requested layer. When the caller asked for L0L1, LayerInOut reports
            // the actual layer stored at the column, and iLayer stays L0L1 so that the scan below
            // does not compare layers.
            KwLayer iLayer = kaSearchAttributs.LayerInOut;
            if (KwLayer.L0L1 == kaSearchAttributs.LayerInOut)
            {
                kaSearchAttributs.LayerInOut = (KwLayer)kaSearchAttributs.ARowLayerRw[kaSearchAttributs.Column];
            }

            SymbolId symbolId = 0;
            if (symbolIdRw != null)
            {
                // Only the two reverse master-needle symbols determine a side; any other symbol
                // gives Undefined.
                symbolId = symbolIdRw[kaSearchAttributs.Column];
                if (SymbolId.MasternadelReversRight == symbolId)
                {
                    kaSearchAttributs.SideOut = AttribSide.RightSide;
                }
                else if (SymbolId.MasternadelReversLeft == symbolId)
                {
                    kaSearchAttributs.SideOut = AttribSide.LeftSide;
                }
                else
                {
                    kaSearchAttributs.SideOut = AttribSide.Undefined;
                }
            }

            // The overlap look and width are decoded only when KnittingElementTypes is not -1;
            // otherwise they keep their reset values. The raw flags are still kept for the run
            // comparison.
            FormFlags formFlagsIn = 0;
            int knElTypeInt = kaSearchAttributs.KnittingElementTypes;
            if (formFlags != null)
            {
                formFlagsIn = formFlags[kaSearchAttributs.Column];
                if (-1 != knElTypeInt)
                {
                    ModuleTypes knElType = (ModuleTypes)(byte)knElTypeInt;
                    if (false /* other version: ModuleTypes.PaspelOuter == knElType */ || false /* other version: ModuleTypes.PaspelOuterEdge == knElType */)
                    {
                        // KA = Kofferecke
                        kaSearchAttributs.CoverWidthOut = (byte) FormFlagsEncoder.GetWideningOverlapWidth(formFlagsIn);
                    }
                    else
                    {
                        kaSearchAttributs.ShapeLyingOut = FormFlagsEncoder.GetNarrowingLook(formFlagsIn);
                        kaSearchAttributs.CoverWidthOut = (byte) FormFlagsEncoder.GetNarrowingOverlapWidth(formFlagsIn);
                    }
                }
            }

            // This second flag set is decoded the same way into ShapeLyingOut2 and CoverWidthOut2.
            FormFlags altFormFlagsIn = 0;
            if (altFormFlags != null)
            {
                altFormFlagsIn = altFormFlags[kaSearchAttributs.Column];
                if (-1 != knElTypeInt)
                {
                    ModuleTypes knElType = (ModuleTypes) (byte) knElTypeInt;
                    if (false /* other version: ModuleTypes.PaspelOuter == knElType */ || false /* other version: ModuleTypes.PaspelOuterEdge == knElType */)
                    {
                        // KA = Kofferecke
                        kaSearchAttributs.CoverWidthOut2 = (byte) FormFlagsEncoder.GetWideningOverlapWidth(altFormFlagsIn);
                    }
                    else
                    {
                        kaSearchAttributs.ShapeLyingOut2 = FormFlagsEncoder.GetNarrowingLook(altFormFlagsIn);
                        kaSearchAttributs.CoverWidthOut2 = (byte) FormFlagsEncoder.GetNarrowingOverlapWidth(altFormFlagsIn);
                    }
                }
            }

            // The 16-bit fade-out key packs three fields: bits 15–13 hold the comparison, bits
            // 12–11 the neck, and bits 10–0 the distance. For example, key 43013 (5<<13 | 1<<11 |
            // 5) gives comparison 5, neck 1 and distance 5.
            ushort fadeOutKeyIn = 0;
            if (fadeoutKey != null)
            {
                fadeOutKeyIn = fadeoutKey[kaSearchAttributs.Column].Key;
                ushort fadeOutKeyBits = fadeOutKeyIn;
                kaSearchAttributs.ComparisonOut = (CompareAttribut) (ushort)(fadeOutKeyBits >> 13);
                fadeOutKeyBits = fadeOutKeyIn;
                fadeOutKeyBits &= 8191;
                fadeOutKeyBits >>= 11;
                kaSearchAttributs.AttribNeck = (byte) fadeOutKeyBits;
                kaSearchAttributs.DistanceAttributeValueOut = (ushort)(fadeOutKeyIn & 2047);
            }

            // The low byte of the line key holds the master/docking value and the high byte holds
            // the group. For example, key 0x0203 gives docking 3 and group 2.
            ushort lineKeyIn = 0;
            if (lineKeyRw != null)
            {
                lineKeyIn = lineKeyRw[kaSearchAttributs.Column].Key;
                ushort lineKeyBits = lineKeyIn;
                lineKeyBits &= 255;
                kaSearchAttributs.KwMasterDockingOut = (KwMasterAndDocking) (byte) lineKeyBits;
                lineKeyBits = lineKeyIn;
                lineKeyBits >>= 8;
                kaSearchAttributs.GroupOut = (AttribGroup) lineKeyBits;
            }

            if (KeKey16.Empty.Key == kaSearchAttributs.ModKey.Key
                && ((false /* other version: NeedleActionId.NoWork == kaSearchAttributs.NaFront */) && (false /* other version: NeedleActionId.NoWork == kaSearchAttributs.NaRear */)))
            {
                kaSearchAttributs.ModKey = kaSearchAttributs.KeKey[kaSearchAttributs.Column];
                if (KeKey16.Empty.Key == kaSearchAttributs.ModKey.Key)
                {
                    kaSearchAttributs.NaFront = kaSearchAttributs.AFrontRw[kaSearchAttributs.Column];
                    kaSearchAttributs.NaRear = kaSearchAttributs.ARearRw[kaSearchAttributs.Column];
                }
            }

            // A VisualRow of -1 means it has not been set yet, so it is taken from the source-row
            // entry at the column.
            if (-1 == kaSearchAttributs.VisualRow)
            {
                kaSearchAttributs.VisualRow = (int)kaSearchAttributs.SrcRow[kaSearchAttributs.Column];
            }

            // The run scan needs range marks, symbol ids and colour indices. Without them the
            // method returns false with reset outputs, and Column is left unchanged.
            if ((rangeMarks != null) && (symbolIdRw != null) && (colorIndexRw != null))
            {
                int repeatStartColumn;
                int repeatEndColumn;
                int colIn = repeatEndColumn = -1;
                int repeat2StartColumn;
                int repeat2EndColumn;
                int colIn2 = repeat2EndColumn = -1;
                bool isMarked = false;

                // columnOut keeps the starting column for the symbol transformation, because
                // Column is overwritten after the scan.
                int columnOut = kaSearchAttributs.Column;
                for (repeatStartColumn = kaSearchAttributs.Column; repeatStartColumn < kaSearchAttributs.KaSearchRowData.State.NrOfNeedles; repeatStartColumn++)
                {
                    // The run ends at the first column whose key, source row, form flags, fade-out
                    // key, line key, length or (when one was requested) layer differs from the
                    // start column. It also ends where a different reverse master-needle symbol
                    // appears. For an empty module key, the run ends only where the front and rear
                    // actions and both colours all differ.
                    if (kaSearchAttributs.KeKey[repeatStartColumn].Key != kaSearchAttributs.ModKey.Key ||
                        kaSearchAttributs.SrcRow[repeatStartColumn] != kaSearchAttributs.VisualRow ||
                        (formFlags != null && formFlagsIn != formFlags[repeatStartColumn]) ||
                        (altFormFlags != null && altFormFlagsIn != altFormFlags[repeatStartColumn]) ||
                        (symbolId != symbolIdRw[repeatStartColumn] &&
                         (SymbolId.MasternadelReversLeft == symbolIdRw[repeatStartColumn] ||
                          SymbolId.MasternadelReversRight == symbolIdRw[repeatStartColumn])) ||
                        (fadeoutKey != null && fadeOutKeyIn != fadeoutKey[repeatStartColumn].Key) ||
                        (lineKeyRw != null && lineKeyIn != lineKeyRw[repeatStartColumn].Key) ||
                        (KwLayer.L0L1 != iLayer && iLayer != kaSearchAttributs.ARowLayerRw[repeatStartColumn]) ||
                        (kaSearchAttributs.LengthNarrowingWidening != 0 &&
                         kaSearchAttributs.LengthNarrowingWidening != kaSearchAttributs.LineKeyBottomLength[repeatStartColumn].Key) ||
                        ((KeKey16.Empty.Key == kaSearchAttributs.ModKey.Key) &&
                         (kaSearchAttributs.AFrontRw[repeatStartColumn] != kaSearchAttributs.NaFront) &&
                         (kaSearchAttributs.ARearRw[repeatStartColumn] != kaSearchAttributs.NaRear) &&
                         (kaSearchAttributs.AColorFrontRw[repeatStartColumn].Key != kaSearchAttributs.ColorFront.Key) &&
                         (kaSearchAttributs.AColorRearRw[repeatStartColumn].Key != kaSearchAttributs.ColorRear.Key))
                    )
                    {
                        break;
                    }
                    // ColSearchOut marks the first column in the run with a non-zero front colour
                    // index, and LenSearchOut reaches to the last such column, counting zero
                    // columns in between. For example, non-zero entries at 11 and 13 give
                    // ColSearchOut 11 and LenSearchOut 3.
                    if (colorIndexRw[repeatStartColumn].Key != 0)
                    {
                        if (-1 == kaSearchAttributs.ColSearchOut)
                        {
                            kaSearchAttributs.ColSearchOut = repeatStartColumn;
                        }

                        kaSearchAttributs.LenSearchOut = repeatStartColumn - kaSearchAttributs.ColSearchOut + 1;
                    }

                    if (repeatStartColumn < kaSearchAttributs.KaSearchRowData.State.NrOfNeedles)
                    {
                        if (false /* other version: NeedleRangeMark.Repeat == rangeMarks[repeatStartColumn] */)
                        {
                            if (!isMarked)
                            {
                                repeatEndColumn = repeatStartColumn;
                                if (-1 == colIn)
                                {
                                    colIn = repeatEndColumn;
                                }
                            }
                            else
                            {
                                repeat2EndColumn = repeatStartColumn;
                                if (-1 == colIn2)
                                {
                                    colIn2 = repeat2EndColumn;
                                }
                            }
                        }
                        else if (-1 != colIn)
                        {
                            isMarked = true;
                        }
                    }
                }

                // Column is moved to the last column of the run so that the caller can continue
                // after it. For example, starting at 10 and stopping at 14 leaves Column at 13.
                kaSearchAttributs.Column = repeatStartColumn - 1;
                // The transformation receives the original start column and the column where the
                // scan stopped, and allocates aAllocSymbolIdOut.
                TransformNaToNaSymbols(kaSearchAttributs.KaSearchRowData, out kaSearchAttributs.aAllocSymbolIdOut, columnOut, repeatStartColumn);

                // Without a recorded first repeat span, both the repeat and search starts are
                // reported as -1, although Column has already been advanced.
                if ((-1 == colIn) || (-1 == repeatEndColumn))
                {
                    kaSearchAttributs.ColRepeatOut = -1;
                    kaSearchAttributs.ColSearchOut = -1;
                    return false;
                }
                kaSearchAttributs.ColRepeatOut = colIn;
                // Repeat lengths are inclusive: a span from column 12 to column 15 gives length 4.
                kaSearchAttributs.LenRepeatOut = repeatEndColumn - colIn + 1;
                if ((-1 != colIn2) && (-1 != repeat2EndColumn))
                {
                    kaSearchAttributs.ColRepeatOut2 = colIn2;
                    kaSearchAttributs.LenRepeatOut2 = repeat2EndColumn - colIn2 + 1;

                    // For a right-side master needle the two repeat spans are swapped, so
                    // ColRepeatOut then describes the span that was found second.
                    if (AttribSide.RightSide == kaSearchAttributs.SideOut)
                    {
                        int hlp = kaSearchAttributs.ColRepeatOut;
                        int lenHlp = kaSearchAttributs.LenRepeatOut;
                        kaSearchAttributs.ColRepeatOut = kaSearchAttributs.ColRepeatOut2;
                        kaSearchAttributs.LenRepeatOut = kaSearchAttributs.LenRepeatOut2;

                        kaSearchAttributs.ColRepeatOut2 = hlp;
                        kaSearchAttributs.LenRepeatOut2 = lenHlp;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
