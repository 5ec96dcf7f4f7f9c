/*
 * Prepares the start area of a pattern: it marks border colours around the needles of a start
 * module in each row, and it splits a design state into tubes, which are needle runs where either
 * knitting layer lies inside the shape. InsertFormDataForStart updates the form piece and border
 * colour tables and then each row's FormBorderColorKey data. CreateTubeInfos builds a per-needle
 * layer mask from two check rows and turns it into TubeInfo objects with inside-shape and opening
 * ranges. AnalyzePattern picks those two rows and calls CreateTubeInfos over the full needle
 * width. ModifyTubeInfosOfPatternWithStartTubeData widens or narrows those tubes in place, pairing
 * them by index with start tube data, while AnalyzeStartKnittingElement returns the repeat
 * segments of a start module's region.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;
using Dalranix.Cps.DataBasics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Makes sure the start form piece and its right and left border colour entries exist.
        /// Then, for every row from the first to the last one containing startModuleKey, it writes
        /// those border colour keys onto the edges of each run of that key inside checkRange. When
        /// no row contains the key it returns before touching any row, but the table entries have
        /// already been created.
        /// </summary>
        public void InsertFormDataForStart(ISinglePatternStateDataBase singlePatternState, Key16 startModuleKey, PhxSpan<int> checkRange)
        {
            var pattern = singlePatternState.SinglePattern;
            var tableFormPiece = ((IFormDataTablePresenter)singlePatternState.SinglePattern).TableFormPiece;
            var tableFormBorderColor = ((IFormDataTablePresenter)singlePatternState.SinglePattern).TableFormBorderColor;
            var formPieceStartKey = new Key16(ushort.MaxValue);
            
            // The start form piece is looked up by the reserved key ushort.MaxValue and is
            // created, with a translated default name, only if it is absent, so repeated calls add
            // no duplicates.
            var formStartItem = ((IFormDataTablePresenter)singlePatternState.SinglePattern).TableFormPiece.FirstOrDefault(formPiece => formPiece.Key.Key == formPieceStartKey.Key);
            if (formStartItem == null)
            {
                formStartItem = ((IFormDataTablePresenter)singlePatternState.SinglePattern).TableFormPiece.CreateItem();
                formStartItem.Key = (Key16)ushort.MaxValue;
                formStartItem.Name = TranslationManager.Translation["FormPieceItem_DefaultName_Start"].ToString();
                tableFormPiece.Add(formStartItem);
            }
            // The start piece keeps one border colour entry per direction; each missing entry gets
            // the table's next free key.
            var borderRightColorStart = tableFormBorderColor.FirstOrDefault(borderColor => borderColor.FormPieceKey.Key == formPieceStartKey.Key && borderColor.Direction == DirectionType.Right);
            var borderLeftColorStart = tableFormBorderColor.FirstOrDefault(borderColor => borderColor.FormPieceKey.Key == formPieceStartKey.Key && borderColor.Direction == DirectionType.Left);
            if (borderRightColorStart == null)
            {
                borderRightColorStart = tableFormBorderColor.CreateItem();
                borderRightColorStart.Key = tableFormBorderColor.GetNextFreeKey();
                borderRightColorStart.Direction = DirectionType.Right;
                borderRightColorStart.FormPieceKey = formPieceStartKey;
                tableFormBorderColor.Add(borderRightColorStart);
            }
            if (borderLeftColorStart == null)
            {
                borderLeftColorStart = tableFormBorderColor.CreateItem();
                borderLeftColorStart.Key = tableFormBorderColor.GetNextFreeKey();
                borderLeftColorStart.Direction = DirectionType.Left;
                borderLeftColorStart.FormPieceKey = formPieceStartKey;
                tableFormBorderColor.Add(borderLeftColorStart);
            }

            // rowStart and rowEnd bound the rows to scan; keys are compared after their flags are
            // removed.
            var rowStart = pattern.DesignState.Rows.FirstOrDefault(
                row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Select(keKey16 => keKey16.UnFlaggedKey).Contains(startModuleKey));

            var rowEnd = pattern.DesignState.Rows.LastOrDefault(
                row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Select(keKey16 => keKey16.UnFlaggedKey).Contains(startModuleKey));

            if (rowStart == null || rowEnd == null)
            {
                return;
            }

            var indicesToFill = new List<(int IndexFrom, int IndexTo)>();

            // Every row between rowStart and rowEnd is visited, including rows that lack the key.
            for (int rowIndex = rowStart.RowIndex; rowIndex <= rowEnd.RowIndex; rowIndex++)
            {
                var row = pattern.DesignState.GetRowByIndex(rowIndex);
                // Only needles inside checkRange are examined, so positions in checkRangeData are
                // relative to checkRange.Start and are shifted back when runs are stored.
                var checkRangeData = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData().Skip(checkRange.Start).Take(checkRange.Count).ToArray();

                var formBorderColors = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                // indicesToFill is cleared only here, so a row whose check range lacks the key
                // reuses the runs of the last row that had it and receives the same border marks.
                if (checkRangeData.Contains(startModuleKey))
                {
                    bool isCounting = false;
                    bool rowProcessed = false;
                    indicesToFill.Clear();
                    int indexStart = -1;
                    // Collects each maximal run of the start key as an absolute (IndexFrom,
                    // IndexTo) pair. Example: with checkRange.Start 5 and data [x,k,k,k,x], the
                    // run covers positions 1 to 3 and is stored as (6, 8).
                    for (int indexInRow = 0; indexInRow < checkRangeData.Length; indexInRow++)
                    {
                        if (checkRangeData[indexInRow].Key == startModuleKey.Key)
                        {
                            if (!isCounting)
                            {
                                indexStart = indexInRow;
                                isCounting = true;
                            }
                            rowProcessed = true;
                        }
                        else if (isCounting)
                        {
                            indicesToFill.Add((indexStart + checkRange.Start, indexInRow - 1 + checkRange.Start));
                            isCounting = false;
                        }
                    }
                    // A run that reaches the end of the range has no following needle to close it,
                    // so it is closed here.
                    if (isCounting)
                    {
                        indicesToFill.Add((indexStart + checkRange.Start, checkRangeData.Length - 1 + checkRange.Start));
                    }
                    // rowProcessed becomes true as soon as any run starts; if it stays false, the
                    // row loop is left early and later rows are not processed.
                    if (!rowProcessed)
                    {
                        break;
                    }
                }

                // Marks the first two needles of each run with the right border key and the last
                // two with the left key, and neither loop reaches the opposite end. Example: run
                // 10..15 gets right at 10 and 11 and left at 15 and 14. Run 10..12 gets right at
                // 10 and 11, then left at 12 and 11, so needle 11 ends up left. A single-needle
                // run 10..10 gets no marks.
                foreach (var entry in indicesToFill)
                {
                    for (int i = entry.IndexFrom; i < entry.IndexFrom + 2 && i < entry.IndexTo; i++)
                    {
                        formBorderColors[i] = borderRightColorStart.Key;
                    }
                    for (int i = entry.IndexTo; i > entry.IndexTo - 2 && i > entry.IndexFrom; i--)
                    {
                        formBorderColors[i] = borderLeftColorStart.Key;
                    }
                }
                // The buffer is stored back on the row for every visited row, even when no run was
                // marked.
                row.Set(NeedleDataKind.FormBorderColorKey, formBorderColors);
            }
        }

        /// <summary>
        /// Builds the tubes of a check range: maximal needle runs where at least one layer is
        /// inside the shape, numbered from 0 left to right. Each tube's inside ranges and opening
        /// ranges are split where one layer stops while the other continues, or at needles flagged
        /// BasicSeparation in the two check rows' form flags.
        /// </summary>
        public IReadOnlyList<IReplaceStart.TubeInfo> CreateTubeInfos(IDesignStateData targetDesignState, IRowData firstCheckRowL1, IRowData firstCheckRowL0, PhxSpan<int> checkRange)
        {
            var insideShapeSpansLayer1 = firstCheckRowL1.GetInsideShapeSpans().ToArray();
            var insideShapeSpansLayer0 = firstCheckRowL0.GetInsideShapeSpans().ToArray();
            // Both form flag buffers are read below by absolute needle number.
            firstCheckRowL1.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formFlagsKe1);
            firstCheckRowL0.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formFlagsKe0);

            var tubeInfos = new List<IReplaceStart.TubeInfo>();
            int nextTubeInfoIndex = 0;
            //2 = InsideShapeLayer0
            //1 = InsideShapeLayer1
            ushort[] tubeData = new ushort[targetDesignState.NrOfNeedles];
            // tubeData holds one mask per needle: spans of firstCheckRowL1 set 1 and spans of
            // firstCheckRowL0 set 2, so a value of 3 means both are inside the shape at that
            // needle.
            foreach (var spanLayer1 in insideShapeSpansLayer1)
            {
                for (int i = 0; i < spanLayer1.Count; i++)
                {
                    tubeData[spanLayer1.Start + i] |= 1;
                }
            }
            foreach (var spanLayer0 in insideShapeSpansLayer0)
            {
                for (int i = 0; i < spanLayer0.Count; i++)
                {
                    tubeData[spanLayer0.Start + i] |= 2;
                }
            }

            PhxSpan<int> currTubeSpan = PhxSpan<int>.Empty;

            if (tubeData[0] != 0)
            {
                currTubeSpan.Start = 0;
                currTubeSpan.Count = 0;
            }

            // The scan is clipped to the needle count, so a checkRange that runs past the last
            // needle stops there.
            int endIndexAnalyzation = Math.Min(tubeData.Length, checkRange.Start + checkRange.Count);
            // Each run of nonzero masks becomes a TubeInfo with inclusive From and To, and a zero
            // mask closes the open run. Example: masks [0,0,3,3,2,2,0] give one tube with From 2
            // and To 5.
            for (int i = checkRange.Start; i < endIndexAnalyzation; i++)
            {
                if (tubeData[i] != 0)
                {
                    if (currTubeSpan == PhxSpan<int>.Empty)
                    {
                        currTubeSpan.Start = i;
                    }
                    currTubeSpan.Count++;
                }
                else
                {
                    if (currTubeSpan != PhxSpan<int>.Empty)
                    {
                        var newTubeInfo = new IReplaceStart.TubeInfo { Index = nextTubeInfoIndex, From = currTubeSpan.Start, To = currTubeSpan.Start + currTubeSpan.Count - 1 };
                        tubeInfos.Add(newTubeInfo);
                        nextTubeInfoIndex++;
                    }
                    currTubeSpan = PhxSpan<int>.Empty;
                }
            }
            // A run still open at the end of the range is closed here and gets the next index.
            if (currTubeSpan != PhxSpan<int>.Empty)
            {
                var newTubeInfo = new IReplaceStart.TubeInfo { Index = nextTubeInfoIndex, From = currTubeSpan.Start, To = currTubeSpan.Start + currTubeSpan.Count - 1 };
                tubeInfos.Add(newTubeInfo);
            }

            // Walks each tube from its second needle; currentOpeningLayer is the start of the
            // inside range that has not yet been stored.
            foreach (var tubeInfo in tubeInfos)
            {
                bool layer1Found = false;
                bool layer0Found = false;
                int currentOpeningLayer = tubeInfo.From;
                for (int i = tubeInfo.From + 1; i <= tubeInfo.To; i++)
                {
                    // A drop from 3 to 2 means the mask-1 layer has ended: the range so far is
                    // stored, and layer0Found records that only the mask-2 layer continues.
                    if (tubeData[i] == 2)
                    {
                        if (tubeData[i - 1] == 3)
                        {
                            tubeInfo.InsideShapeRanges.Add(new PhxSpan<int>(currentOpeningLayer, i - currentOpeningLayer));
                            layer0Found = true;
                            currentOpeningLayer = i;
                        }
                    }
                    else if (formFlagsKe1[i].HasFlag(FormFlags.BasicSeparation))
                    {
                        // A BasicSeparation flag in formFlagsKe1, checked only when the mask is
                        // not 2, adds a zero-width opening on KwLayer.L0 and closes the inside
                        // range including this needle.
                        var formPiece = ((Layer: KwLayer.L0, Span: new PhxSpan<int>(i, 0)));
                        tubeInfo.OpeningRanges.Add(formPiece);

                        tubeInfo.InsideShapeRanges.Add(new PhxSpan<int>(currentOpeningLayer, i - currentOpeningLayer + 1));
                        currentOpeningLayer = i + 1;
                    }
                    // A drop from 3 to 1 is handled the same way and sets layer1Found.
                    if (tubeData[i] == 1)
                    {
                        if (tubeData[i - 1] == 3)
                        {
                            tubeInfo.InsideShapeRanges.Add(new PhxSpan<int>(currentOpeningLayer, i - currentOpeningLayer));
                            layer1Found = true;
                            currentOpeningLayer = i;
                        }
                    }
                    else if (formFlagsKe0[i].HasFlag(FormFlags.BasicSeparation))
                    {
                        // A BasicSeparation flag in formFlagsKe0, checked only when the mask is
                        // not 1, adds a zero-width opening on KwLayer.L1 and closes the inside
                        // range including this needle.
                        var formPiece = ((Layer: KwLayer.L1, Span: new PhxSpan<int>(i, 0)));
                        tubeInfo.OpeningRanges.Add(formPiece);

                        tubeInfo.InsideShapeRanges.Add(new PhxSpan<int>(currentOpeningLayer, i - currentOpeningLayer + 1));
                        currentOpeningLayer = i + 1;
                    }
                    // When both layers are inside again after a one-layer stretch, that stretch
                    // becomes an opening range whose layer is cast from 0 if layer1Found,
                    // otherwise from 1. Both flags are reset afterwards.
                    if (tubeData[i] == 3 && (layer1Found | layer0Found))
                    {
                        if (tubeData[i - 1] == 2 || tubeData[i - 1] == 1)
                        {
                            var formPiece = ((Layer: (KwLayer)(layer1Found ? ((byte)0) : layer0Found ? ((byte)1) : ((byte)255)), Span: new PhxSpan<int>(currentOpeningLayer, i - currentOpeningLayer)));
                            tubeInfo.OpeningRanges.Add(formPiece);
                            currentOpeningLayer = i;
                        }
                        layer1Found = false;
                        layer0Found = false;
                    }
                }
                // If the tube ends in a one-layer stretch, the stretch is added to the last inside
                // range instead of becoming an opening, and it is dropped when that range has
                // count 0. Otherwise the rest up to To becomes the final inside range. Example:
                // masks 3,3,2,2 on needles 2 to 5 store (2,2) at needle 4, which is then extended
                // to (2,4).
                if (layer1Found | layer0Found)
                {
                    var formPiece = (Layer: (KwLayer)(layer1Found ? ((byte)0) : layer0Found ? ((byte)1) : ((byte)255)), Span: new PhxSpan<int>(currentOpeningLayer, tubeInfo.To - currentOpeningLayer + 1));
                    var insideShapeRangeLast = tubeInfo.InsideShapeRanges.LastOrDefault();
                    if (insideShapeRangeLast.Count != 0)
                    {
                        insideShapeRangeLast.Count += formPiece.Span.Count;
                        tubeInfo.InsideShapeRanges[tubeInfo.InsideShapeRanges.Count - 1] = insideShapeRangeLast;
                    }
                }
                else
                {
                    tubeInfo.InsideShapeRanges.Add(new PhxSpan<int>(currentOpeningLayer, tubeInfo.To - currentOpeningLayer + 1));
                }
            }
            return tubeInfos;
        }

        /// <summary>
        /// Adjusts each pattern tube in place using the start tube data and kind at the same index,
        /// so both lists need at least as many entries as there are tubes. Doubling widens a tube
        /// and inverse doubling narrows it, on each side by twice the configured width.
        /// </summary>
        public void ModifyTubeInfosOfPatternWithStartTubeData(IReadOnlyList<IReplaceStart.TubeInfo> tubeInfosOfPattern, IReadOnlyList<KwStartTubeData> kwStartTubeDatas, IReadOnlyList<KwStartTubeKind> startTubeKinds)
        {
            // Moves From and To outward and stretches the first and last inside ranges to match,
            // but leaves OpeningRanges where they are. It needs at least one inside range, and
            // negative widths narrow the tube. Example: From 10 and To 20 with widths 6 and 4 give
            // From 4 and To 24, and a first range (10,5) becomes (4,11).
            void WidenTubeInfoLeftAndRight(IReplaceStart.TubeInfo tubeInfo, int widenLeft, int widenRight)
            {
                //Does not work for wrapping patterns.
                tubeInfo.From -= widenLeft;
                tubeInfo.To += widenRight;

                var insideRange1 = tubeInfo.InsideShapeRanges.First();
                insideRange1.Start -= widenLeft;
                insideRange1.Count += widenLeft;
                tubeInfo.InsideShapeRanges[0] = insideRange1;

                var insideRangeLast = tubeInfo.InsideShapeRanges.Last();
                insideRangeLast.Count += widenRight;
                tubeInfo.InsideShapeRanges[^1] = insideRangeLast;
            }

            for (int i = 0; i < tubeInfosOfPattern.Count; i++)
            {
                IReplaceStart.TubeInfo tubeInfoOfPattern = tubeInfosOfPattern[i];
                var kwStartTubeData = kwStartTubeDatas[i];

                // Widths are doubled here, so a DoublingWidthLeft of 3 moves From by 6 needles.
                int doublingWidthLeft = kwStartTubeData.StartData.DoublingWidthLeft * 2;
                int doublingWidthRight = kwStartTubeData.StartData.DoublingWidthRight * 2;

                int inverseDoublingWidthLeft = kwStartTubeData.StartData.InverseDoublingWidthLeft * 2;
                int inverseDoublingWidthRight = kwStartTubeData.StartData.InverseDoublingWidthRight * 2;

                // A mode counts as active only when it is enabled and at least one of its side
                // widths is above zero.
                bool useDoubling = kwStartTubeData.StartData.UseDoubling && (doublingWidthLeft > 0 || doublingWidthRight > 0);
                bool useInverseDoubling = kwStartTubeData.StartData.UseInverseDoubling && (inverseDoublingWidthLeft > 0 || inverseDoublingWidthRight > 0);

                // When both modes are active the tube is left unchanged, and short tubes are never
                // adjusted.
                if (!(useDoubling && useInverseDoubling))
                {
                    if (useDoubling && startTubeKinds[i] != KwStartTubeKind.ShortTube)
                    {
                        WidenTubeInfoLeftAndRight(tubeInfoOfPattern, doublingWidthLeft, doublingWidthRight);
                    }
                    if (useInverseDoubling && startTubeKinds[i] != KwStartTubeKind.ShortTube)
                    {
                        WidenTubeInfoLeftAndRight(tubeInfoOfPattern, inverseDoublingWidthLeft * -1, inverseDoublingWidthRight * -1);
                    }
                }
            }
        }


        /// <summary>
        /// Finds a check row and computes the tubes over all needles of the design state. Returns
        /// an empty list when neither the argument nor GetCheckRow_KwStart gives a check row.
        /// </summary>
        private IReadOnlyList<IReplaceStart.TubeInfo> AnalyzePattern(IDesignStateData targetDesignState, IReadOnlyList<KwStartTubeData> kwStartTubeDatas = null, IRowData checkRow = null)
        {
            if (checkRow == null)
            {
                checkRow = GetCheckRow_KwStart(targetDesignState);
            }
            if (checkRow == null)
            {
                return new List<IReplaceStart.TubeInfo>(0);
            }
            List<KwStartTubeData> kwStartTubeDataList;
            List<KwStartType> kwStartTypeList;
            // When the caller passes no start tube data, it is fetched from IKwStartDataAnalysis;
            // otherwise the given entries are copied into a new list.
            if (kwStartTubeDatas == null)
            {
                DependencyInjectionFactory.GetInstance<IKwStartDataAnalysis>().GetKwStartData(targetDesignState, out kwStartTubeDataList, out kwStartTypeList);
            }
            else
            {
                kwStartTubeDataList = new List<KwStartTubeData>();
                kwStartTubeDataList.AddRange(kwStartTubeDatas);
            }


            // checkRow is reset to row 0 here, so both layer rows are searched from the first row,
            // whatever row was found above.
            checkRow = targetDesignState.GetRowByIndex(0);
            // firstCheckRowL1 is the first row whose knitting layer is KwLayer.L0, and
            // firstCheckRowL0 is the first with KwLayer.L1; they are passed to CreateTubeInfos in
            // that order.
            var firstCheckRowL1 = targetDesignState.Rows.FirstOrDefault(_row => _row.RowIndex >= checkRow.RowIndex && _row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L0);
            var firstCheckRowL0 = targetDesignState.Rows.FirstOrDefault(_row => _row.RowIndex >= checkRow.RowIndex && _row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1);
            return CreateTubeInfos(targetDesignState, firstCheckRowL1, firstCheckRowL0, new PhxSpan<int>(0, targetDesignState.NrOfNeedles));

        }

        /// <summary>
        /// Returns the repeat segments of a start module's region, or an empty array when there are
        /// none. For Kw fabric, the region kind taken from the module key is replaced by
        /// RegionKwL1Left before a new IRepeatSegments instance from the factory is initialised
        /// with it.
        /// </summary>
        private static IReadOnlyList<IRepeatSegment> AnalyzeStartKnittingElement(IModuleStateData keStateData)
        {
            //SW_Start:AddNewKwElements: if new KnittingElements must be added, then we have to add new mappings of ModuleRegionKinds in GKE resp. keStateData.Module.Key.ModuleRegionKind
            ModuleRegionKind moduleRegionKind = ((IRegionizedModuleData)keStateData.Module).Key.ModuleRegionKind;
            if (keStateData.Module.MetaData.FabricType == FabricType.Kw)
            {
                moduleRegionKind = ModuleRegionKind.RegionKwL1Left; // other version: Kw1 (Kw1 -> L1 as for KwLayer)
            }

            var repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            repeatSegments.Init(keStateData.Module, moduleRegionKind);
            IReadOnlyList<IRepeatSegment> segments = repeatSegments.Segments;
            if (!segments.Any())
            {
                return Array.Empty<IRepeatSegment>();
            }
            return segments;
        }
    }
}
