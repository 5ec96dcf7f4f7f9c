using Phx.Components.Business.Extensions;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Returns the number of design rows written, or -1 when the element is invalid or cannot
        /// be placed. The state rows, the start data keys and the evidence messages are changed in
        /// place.
        /// </summary>
        public int InsertStart(
            IPatternElementData patternElement,
            ISingleShapeData singleShape,
            IStartData startDataToInsert,
            StartDataSource startDataSource,
            int heightOfStartDefinedByGrading)
        {
            var patternElementStateData = patternElement.StateData;
            var kePatternStartKeyOrId = startDataToInsert.StartElementKeyOrId;
            bool isKSProject = false /* other version: ((IKnittingElementBaseData)patternElement).PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.ProjectKS */;

            var psm = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            psm.State = patternElementStateData;

            IModuleData modulePattern;
            if (kePatternStartKeyOrId.IsId)
            {
                var resultModuleDataPattern = psm.GetKeDataFromGuid(kePatternStartKeyOrId.Id, out modulePattern);
                switch (resultModuleDataPattern)
                {
                    case KeFromDbReturnValue.KeFoundButInvalid:
                    case KeFromDbReturnValue.KeNotFound:
                    // other version: case KeFromDbReturnValue.CoverAllModuleNotExisting:
                        {
                            AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                            return -1;
                        }
                }

                if (modulePattern.MetaData.ValidOfVersion < 0)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                    return -1;
                }

                // In a KS project, the design's default row range marks are used instead of the
                // start's own marks. Null falls back to an empty array.
                var patternRowRangeMarkKeys = startDataToInsert.StartRowRangeMarkKeys ?? Array.Empty<Key16>();
                if (isKSProject)
                {
                    patternRowRangeMarkKeys = startDataToInsert.DefaultRowRangeMarkKeysForDesign ?? Array.Empty<Key16>();
                }

                // WE NEED A COPY OF THE MODULE TO MINIMIZE IT. THE ORIGINAL MUST STAY UNMINIMIZED, BECAUSE IT IS ALSO USED IN A LOT OF OTHER PLACES.
                ((IKnittingElementBaseData)patternElement).PatternProject.ModuleCollectionForLargeBackup.AddModule(modulePattern);
                // The original module is backed up before minimizing, because only the minimized
                // copy is used from here on. A failed minimize ends the insert with -1.
                if (!DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(((IKnittingElementBaseData)patternElement).PatternProject, modulePattern, patternRowRangeMarkKeys, out var minimizedModulePattern))
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                    return -1;
                }
                modulePattern = minimizedModulePattern;
                // The start data now refers to the minimized module by key instead of by id, so
                // later steps look up the copy.
                startDataToInsert.StartElementKeyOrId = new UnionKeKeyOrId(modulePattern.Key.UnFlaggedKey, kePatternStartKeyOrId.KnittingTechnology, kePatternStartKeyOrId.MirrorKind);
            }
            else if (kePatternStartKeyOrId.IsKey)
            {
                modulePattern = patternElement.Collection.PatternProject.ModuleCollection.GetModuleRegionHost(kePatternStartKeyOrId.Key)?.Module;

                if (modulePattern != null)
                {
                    // WE NEED A COPY OF THE MODULE TO MINIMIZE IT. THE ORIGINAL MUST STAY UNMINIMIZED, BECAUSE IT IS ALSO USED IN A LOT OF OTHER PLACES.
                    var minimizedPatternRowRangeMarkKeys = startDataToInsert.StartRowRangeMarkKeys;
                    // A key-based module is minimized only when row range marks exist. Otherwise
                    // the module from the collection is used as it is.
                    if (minimizedPatternRowRangeMarkKeys != null && minimizedPatternRowRangeMarkKeys.Length > 0)
                    {
                        ((IKnittingElementBaseData)patternElement).PatternProject.ModuleCollectionForLargeBackup.AddModule(modulePattern);
                        if (!DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(((IKnittingElementBaseData)patternElement).PatternProject, modulePattern, startDataToInsert.StartRowRangeMarkKeys, out var minimizedModulePattern))
                        {
                            AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                            return -1;
                        }

                        modulePattern = minimizedModulePattern;
                    }
                }
            }
            else
            {
                return -1;
            }

            if (modulePattern == null)
            {
                return -1;
            }
            // This check runs after both the id and the key paths. A version of 0 is also rejected
            // here, while the id path above only rejects negative versions.
            if (modulePattern.MetaData.ValidOfVersion <= 0)
            {
                AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                return -1;
            }

            if (startDataToInsert != null && startDataToInsert.UseDoubling)
            {
                var kePatternDoublingIdOrKey = startDataToInsert.DoublingElementKeyOrId;
                // A doubling element given by id is loaded and localized into the project, and the
                // start data then refers to it by key. KS projects skip this.
                if (kePatternDoublingIdOrKey.IsId && !isKSProject)
                {
                    IModuleData moduleDoubling;
                    var resultModuleDataDoubling = psm.GetKeDataFromGuid(startDataToInsert.DoublingElementKeyOrId.Id, out moduleDoubling);
                    switch (resultModuleDataDoubling)
                    {
                        case KeFromDbReturnValue.KeFoundButInvalid:
                        case KeFromDbReturnValue.KeNotFound:
                        // other version: case KeFromDbReturnValue.CoverAllModuleNotExisting:
                            {
                                AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), patternElementStateData);
                                return -1;
                            }
                    }
                    if (moduleDoubling.MetaData.ValidOfVersion < 0)
                    {
                        AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), patternElementStateData);
                        return -1;
                    }
                    DependencyInjectionFactory.GetInstance<Localizing.ILocalizer>().LocalizeKnittingElement(moduleDoubling, ((IKnittingElementBaseData)patternElement).PatternProject.ModuleCollection, out var doublingModuleRegionHost);
                    startDataToInsert.DoublingElementKeyOrId = new UnionKeKeyOrId(doublingModuleRegionHost.Module.Key.UnFlaggedKey, kePatternDoublingIdOrKey.KnittingTechnology, kePatternDoublingIdOrKey.MirrorKind);
                }
            }
            if (startDataToInsert != null && startDataToInsert.UseInverseDoubling)
            {
                var kePatternInverseDoublingIdOrKey = startDataToInsert.InverseDoublingElementKeyOrId;
                if (kePatternInverseDoublingIdOrKey.IsId && !isKSProject)
                {
                    IModuleData moduleInverseDoubling;
                    var resultModuleDataInverseDoubling = psm.GetKeDataFromGuid(startDataToInsert.InverseDoublingElementKeyOrId.Id, out moduleInverseDoubling);
                    switch (resultModuleDataInverseDoubling)
                    {
                        case KeFromDbReturnValue.KeFoundButInvalid:
                        case KeFromDbReturnValue.KeNotFound:
                        // other version: case KeFromDbReturnValue.CoverAllModuleNotExisting:
                            {
                                AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), patternElementStateData);
                                return -1;
                            }
                    }
                    if (moduleInverseDoubling.MetaData.ValidOfVersion < 0)
                    {
                        AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), patternElementStateData);
                        return -1;
                    }
                    DependencyInjectionFactory.GetInstance<Localizing.ILocalizer>().LocalizeKnittingElement(moduleInverseDoubling, ((IKnittingElementBaseData)patternElement).PatternProject.ModuleCollection, out var inverseDoublingModuleRegionHost);
                    startDataToInsert.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(inverseDoublingModuleRegionHost.Module.Key.UnFlaggedKey, kePatternInverseDoublingIdOrKey.KnittingTechnology, kePatternInverseDoublingIdOrKey.MirrorKind);
                }
            }

            bool useStartRepeatAndEndArea = startDataToInsert.UseStartRepeatAndEndArea;

            var stateRowList = patternElementStateData.GetRowByIndex(0);
            IStartData startData_reference = startDataToInsert;

            // TECHNOLOGY OF KE, USER MUST CHECK, WHETHER 1X1 COUNTING IS OK 
            ModuleRegionKind KeTechnology;
            if (kePatternStartKeyOrId.KnittingTechnology != null)
            {
                KeTechnology = kePatternStartKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
            }
            else
            {
                KeTechnology = patternElement.MetaData.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
            }

            var defaultModuleRegionOfStart = LocalizeKnittingElement(patternElementStateData, modulePattern, KeTechnology, patternElementStateData.FindModulesDataPresenter());

            if (defaultModuleRegionOfStart == null)
            {
                AddError(new RST_KeNotCheckedOrInvalidMessage(null), patternElementStateData);
                return -1;
            }

            if (kePatternStartKeyOrId.IsId)
            {
                // The id is replaced by the key of the localized module with no mirroring, so that
                // GetFirstAndLastRowOfInsertedStart below finds the inserted rows.
                kePatternStartKeyOrId = new UnionKeKeyOrId(modulePattern.Key.UnFlaggedKey, kePatternStartKeyOrId.KnittingTechnology, MirrorKind.None);
                startData_reference.StartElementKeyOrId = kePatternStartKeyOrId;
            }

            // The doubling technology is only compared against this value. A mismatch adds an
            // error, but the insert goes on.
            is1X1Start = KeTechnology == ModuleRegionKind.Region1x1L1Left; // ASSUME THAT KNITTING TECHNOLOGIES OF START AND DOUBLING ARE ALWAYS THE SAME  

            // Calculation of exceeding needles on the left and right at doubling
            if (startDataToInsert.UseDoubling && !isKSProject)
            {
                // Doubling widths are counted in stitches. In a 1x1 start every stitch takes two
                // needles, so the needle margins are doubled below. For example, a width of 3
                // gives 3 stitches but 6 needles.
                this.exceedsStitchesLeft = this.exceedsNeedlesLeft = startDataToInsert.DoublingWidthLeft;
                this.exceedsStitchesRight = this.exceedsNeedlesRight = startDataToInsert.DoublingWidthRight;
                if (is1X1Start)
                {
                    exceedsNeedlesLeft *= 2;
                    exceedsNeedlesRight *= 2;
                }
                if (startDataToInsert.DoublingElementKeyOrId.KnittingTechnology != null)
                {
                    // A mismatch is reported but does not abort the insert.
                    if (is1X1Start != (startDataToInsert.DoublingElementKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne))
                    {
                        AddError(new RST_KeDoublingWrongKnittingTechnologyMessage(null), patternElementStateData);
                    }
                }
            }
            // Calculation of exceeding needles on the left and right at widening
            if (startDataToInsert.UseInverseDoubling && !isKSProject)
            {
                // When doubling and widening are both set, these assignments overwrite the margins
                // computed for doubling. The widening widths then decide the needle and stitch
                // margins used further down.
                this.exceedsStitchesLeft = this.exceedsNeedlesLeft = startDataToInsert.InverseDoublingWidthLeft;
                this.exceedsStitchesRight = this.exceedsNeedlesRight = startDataToInsert.InverseDoublingWidthRight;
                if (is1X1Start)
                {
                    exceedsNeedlesLeft *= 2;
                    exceedsNeedlesRight *= 2;
                }
                if (startDataToInsert.InverseDoublingElementKeyOrId.KnittingTechnology != null)
                {
                    if (is1X1Start != (startDataToInsert.InverseDoublingElementKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne))
                    {
                        AddError(new RST_KeInversDoublingWrongKnittingTechnologyMessage(null), patternElementStateData);
                    }
                }
            }

            // At doubling, the information about doubling with shaping of the state/fabric piece must be written, which needle marks of the start amount are expected.
            // If present, additional stitches must be left and right, since this represents the shaping of the original start.
            if (startDataToInsert.UseDoubling && !isKSProject)
            {
                // The state width must grow by the doubling margins before the spans are read
                // below. Otherwise the expected needle marks would not include the doubling
                // stitches.
                this.SetNewStateWidth(exceedsNeedlesLeft, exceedsNeedlesRight, 0, 0, patternElementStateData);
            }

            // Needle marks occupied by the starts are stored
            var spansBottom = new List<PhxSpan<int>>();
            var expectedNeedleSpans = GetInsideSpan(stateRowList, ref spansBottom);
            // If no inside span is found, the span covers everything but the first and last
            // needle. For example, 200 needles gives Start 1, Count 198.
            PhxSpan<int> parameterInSpan = expectedNeedleSpans.Count > 0 ? expectedNeedleSpans[0] : new PhxSpan<int>(1, patternElementStateData.NrOfNeedles - 2); // Das erste Segment überhaupt wird blind genommen

            if (!stateRowList.IsDefault(NeedleDataKind.ShapeLineKeyBottom))
            {
                // Exactly calculate the space occupied by the start.
                // Sometimes expectedNeedleSpans[0] can be wrong, if the start data is incomplete.
                var needleShapeLinesBottom = stateRowList.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom);
                var startPosition = 0;
                var endPosition = 0;
                for (int i = 0; i < needleShapeLinesBottom.Length; i++)
                {
                    if (needleShapeLinesBottom[i].Key != 0)
                    {
                        if (singleShape.TableShapeLine[needleShapeLinesBottom[i]].IsHandKnittingSuppressFirstYForSubLine == false)
                        {
                            startPosition = i;
                            break;
                        }
                    }
                }
                for (int i = needleShapeLinesBottom.Length - 1; i >= 0; i--)
                {
                    if (needleShapeLinesBottom[i].Key != 0)
                    {
                        if (singleShape.TableShapeLine[needleShapeLinesBottom[i]].IsHandKnittingSuppressFirstYForSubLine == false)
                        {
                            endPosition = i;
                            break;
                        }
                    }
                }
                // The span is replaced only when the shape lines begin further right than the
                // found span. The end comes from the last shape line that is not suppressed. If no
                // line qualifies, both positions stay 0 and the span is kept.
                if (startPosition > parameterInSpan.Start)
                {
                    parameterInSpan.Start = startPosition;
                    parameterInSpan.Count = endPosition - startPosition + 1;
                }
            }
            else if (parameterInSpan.Count == 0)
            {
                // If no data represented on the shape, then the whole machine width is reserved.
                // However, the needles occupied by the doubling compensations on the machine must first be subtracted from the left and right.
                parameterInSpan.Start = exceedsNeedlesLeft;
                parameterInSpan.Count = patternElementStateData.NrOfNeedles - exceedsNeedlesLeft - exceedsNeedlesRight;
            }

            // For doubling starts, extend needle marks at the margins
            if (startDataToInsert.UseDoubling && !isKSProject)
            {
                if (exceedsNeedlesLeft > 0 || exceedsNeedlesRight > 0)
                {
                    // The span moves left by the left doubling margin and grows by both margins,
                    // so the start also covers the doubling needles. For example, Start 10 with
                    // margins 6/6 gives Start 4 and Count + 12. If the span begins inside the
                    // margin, Start is clamped to 0 so it never becomes negative.
                    if (parameterInSpan.Start > exceedsNeedlesLeft) // Der Start kommt dann passend hinter der Einstellung der Doublingstarts zu stehen
                    {
                        parameterInSpan.Start -= exceedsNeedlesLeft;
                    }
                    else
                    {
                        parameterInSpan.Start = 0;
                    }
                    parameterInSpan.Count += exceedsNeedlesLeft;
                    parameterInSpan.Count += exceedsNeedlesRight;
                }
            }

            var segmentWithRepeatHandling = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            segmentWithRepeatHandling.Init(defaultModuleRegionOfStart.StateData.Module, defaultModuleRegionOfStart.Key.ModuleRegionKind);

            // If alternative endings are possible at the start,
            // and there are repeated segments at the start area in addition.
            // Then check, whether needle span is wide enough to accomplish the start without crossing needles.
            if (segmentWithRepeatHandling.CanSelectAlternativEndSegmentsAtStart)
            {
                if (useStartRepeatAndEndArea && segmentWithRepeatHandling.Segments.Count > 0)
                {
                    var shapeSpans = stateRowList.GetInsideShapeSpans();
                    var numberOfShapePartsInSegmentsHandling = segmentWithRepeatHandling.Segments.GroupBy(segment => segment.InsideShapeIndex).Count();
                    // The start can only fill as many shape parts as its segments cover. When the
                    // row has more inside shape parts than segment groups, the insert fails.
                    if (shapeSpans.Count > numberOfShapePartsInSegmentsHandling)
                    {
                        AddError(new RST_KeWithRepeatSegmentsHasNotEnoughShapePartsMessage(null), patternElement.StateData);
                        return -1;
                    }
                }
            }
            else
            {
                // If the element has no alternate ending possibilities, but the option to use a repeatable start area, then at least this option must be used.
                if (segmentWithRepeatHandling.Segments.Count > 0)
                {
                    // Without alternative endings, repeat segments can only be handled through the
                    // repeat area, so that area is switched on.
                    useStartRepeatAndEndArea = true;
                }
            }

            var kePatternRowRangeMarkContentControlDataRanges = GetRowRangeMarksOfStart(null, defaultModuleRegionOfStart, is1X1Start).ToArray();

            int totalRowsDesign;

            // if the start already has a start that already can be multiplied (step 2 of the workaround)
            if (segmentWithRepeatHandling.Segments.Any())
            {
                totalRowsDesign = GetDesignRowsFromStart(defaultModuleRegionOfStart, kePatternRowRangeMarkContentControlDataRanges,isKSProject).Count;

                var rowIndex = stateRowList.RowIndex;
                var rowIndexForOffsetCorrectionOfStart = rowIndex;

                // A height of 0 means no graded height is given. The design rows are then inserted
                // in full at the start row and marked as outside, so that writing the start fills
                // them.
                if (heightOfStartDefinedByGrading == 0)
                {
                    var stateRows = ((IStateDataBase)patternElementStateData).InsertRows(rowIndex, totalRowsDesign, true, false, false);
                    SetToOutside(stateRows);
                    if (isKSProject) 
                    {
                        SetToDefaultColor(stateRows);
                    }
                }
                else
                {
                    stateRowList = patternElementStateData.GetRowByIndex(heightOfStartDefinedByGrading);

                    // The graded height already owns rows from row 0. When the design is taller,
                    // the extra rows are inserted as copies of the last row. For example, 10
                    // design rows with a graded height of 6 inserts 4 rows. The row list then
                    // points at the last design row.
                    if (totalRowsDesign > heightOfStartDefinedByGrading)
                    {
                        ClearRows(patternElementStateData, 0, heightOfStartDefinedByGrading);
                        var deltaRows = totalRowsDesign - heightOfStartDefinedByGrading;
                        var stateRows = ((IStateDataBase)patternElementStateData).InsertRows(rowIndex, deltaRows, true, true, true);
                        SetToOutside(stateRows);

                        stateRowList = patternElementStateData.GetRowByIndex(totalRowsDesign - 1);
                    }
                    else if (totalRowsDesign < heightOfStartDefinedByGrading)
                    {
                        // When the design is shorter than the graded height, the surplus rows
                        // after the start row are removed. For example, 4 design rows with a
                        // graded height of 6 removes 2 rows.
                        ClearRows(patternElementStateData, 0, heightOfStartDefinedByGrading);
                        ((IStateDataBase)patternElementStateData).RemoveRows(rowIndexForOffsetCorrectionOfStart + 1, heightOfStartDefinedByGrading - totalRowsDesign);

                        stateRowList = patternElementStateData.GetRowByIndex(totalRowsDesign - 1);
                    }
                }

                if (startData_reference.UseInverseDoubling && !isKSProject)
                {
                    // For widening, the margins are taken off again, so the start sits only on the
                    // inner needles. For example, Start 4, Count 50 and margins 6/6 become Start
                    // 10, Count 38.
                    parameterInSpan.Start += exceedsNeedlesLeft;
                    parameterInSpan.Count -= exceedsNeedlesLeft;
                    parameterInSpan.Count -= exceedsNeedlesRight;
                }

                if (is1X1Start && singleShape.TableItemFabricPiece.IsUnevenFor1x1)
                {
                    // With 'uneven stitch counter' in the 1x1 start, one stitch counter is deducted. The knitter can choose whether the start is even or odd,
                    //This is comparable to 1x2 starts.
                    parameterInSpan.Count -= 1;
                }

                WriteKeWithAlternativeEndSegmentsToState(patternElementStateData, rowIndex, stateRowList, defaultModuleRegionOfStart, startData_reference, kePatternRowRangeMarkContentControlDataRanges, segmentWithRepeatHandling.Segments, useStartRepeatAndEndArea);
            }
            else
            {
                // Start has no repetitions of segments or no end areas. Therefore the simple methods can be used to write the data

                // PROBLEM: Currently it is not defined how a start has to look if the start does not have any own rows and uses only model rows.
                // For simple starts no spans are visible but there is also nothing to declare otherwise at the moment.
                // This means that such a start will be loaded without further checks and definitions.

                var designRows = new List<IRowData>();
                foreach (var contentControlDataRange in kePatternRowRangeMarkContentControlDataRanges)
                {
                    for (int rowIndex = contentControlDataRange.FromRow; rowIndex <= contentControlDataRange.ToRow; rowIndex++)
                    {
                        var rowData = defaultModuleRegionOfStart.StateData.GetRowByIndex(rowIndex);
                        if (rowData.IsDesignRow)
                        {
                            designRows.Add(rowData);
                        }
                    }
                }

                // Remove all design rows up to the last visible border for KS-project; (only the first...)
                if (isKSProject)
                {
                    // In a KS project, every row up to and including the last row that holds
                    // BlackKs or GrayKs on the front is dropped. If that row is the first one,
                    // position is 0 and nothing is removed.
                    var lastRowOfBorder = designRows.LastOrDefault(rowData => rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(k => false /* other version: k.Key == (ushort)ColorCode.BlackKs || k.Key == (ushort)ColorCode.GrayKs */));
                    if (lastRowOfBorder != null)
                    {
                        var position = designRows.IndexOf(lastRowOfBorder);
                        if (position > 0)
                        {
                            designRows.RemoveRange(0, position + 1);
                        }
                    }

                    // For KS-Project: We have to calculate a number of start- repertitons, so that a minimum of 'DesignHeightInRows' is reached. For this we copy the part of the start with design-cycles and
                    // repeat it for enough times in order to reach the amount of 'DesignHeightInRows'
                    // First we collect all rows with design cycles
                    if (startDataToInsert.DesignHeightInRows > 0)
                    {

                        var tableCycle = ((IKnittingElementBaseData)patternElement).PatternProject.TableCycle;


                        var blockDesignCycleRowList = new List<IRowData>();
                        var blockDesignCycleRowListLastIndex = -1;

                        for (var rowIndex = 0; rowIndex < designRows.Count; rowIndex++)
                        {
                            var cycleKeys = designRows[rowIndex].GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
                            foreach (var cycleKey in cycleKeys)
                            {
                                // Check of the type of the cycle (RSIndex or RSSIndex)
                                if (tableCycle[cycleKey].RSIndex != 1 && tableCycle[cycleKey].RSIndex != 14) continue;
                                if (blockDesignCycleRowList.Count > 0)
                                {
                                    designRows[rowIndex].MetaData.SetCustomMetaData("CDCYCLE", new BlockInsertCycleMetaData());
                                }
                                blockDesignCycleRowList.Add(designRows[rowIndex]);
                                // This records the position of the last block row. The repeated
                                // blocks are inserted right after it.
                                blockDesignCycleRowListLastIndex = rowIndex; // We need that later to insert a new range of the design rows
                            }
                        }
                        if (blockDesignCycleRowList.Count > 0)
                        {

                            // The repetition count is the target height minus the current design
                            // row count, divided by the block size, and integer division rounds
                            // down. For example, DesignHeightInRows 40, 12 design rows and a 4-row
                            // cycle block give (40 - 8 - 4) / 4 = 7.
                            var numberOfRepetitionOfCycleBlocks = (startDataToInsert.DesignHeightInRows - (designRows.Count - blockDesignCycleRowList.Count) - blockDesignCycleRowList.Count) / blockDesignCycleRowList.Count;
                            var index = blockDesignCycleRowListLastIndex;
                            for (int i = 0; i < numberOfRepetitionOfCycleBlocks; i++)
                            {
                                designRows.InsertRange(index + 1, blockDesignCycleRowList);
                            }
                        }
                    }

                }

                var rowIndex_reference = stateRowList.RowIndex;

                if (heightOfStartDefinedByGrading == 0)
                {
                    var stateRows = ((IStateDataBase)patternElementStateData).InsertRows(rowIndex_reference, designRows.Count, true, false, false);
                    SetToOutside(stateRows);
                }
                else
                {
                    // Update of my temporary data management
                    var rowIndexForOffsetCorrectionOfStart = rowIndex_reference;

                    //Copy of row on the last fabric row
                    stateRowList = patternElementStateData.GetRowByIndex(heightOfStartDefinedByGrading);

                    // This fits the graded height to the design row count, in the same way as the
                    // repeat-segment branch above. The rows are cleared before any row is inserted
                    // or removed.
                    if (designRows.Count > heightOfStartDefinedByGrading)
                    {
                        ClearRows(patternElementStateData, 0, heightOfStartDefinedByGrading);
                        var deltaRows = designRows.Count - heightOfStartDefinedByGrading;
                        var stateRows = ((IStateDataBase)patternElementStateData).InsertRows(rowIndex_reference, deltaRows, true, true, true);
                        SetToOutside(stateRows);
                        stateRowList = patternElementStateData.GetRowByIndex(designRows.Count - 1);
                    }
                    else if (designRows.Count < heightOfStartDefinedByGrading)
                    {
                        ClearRows(patternElementStateData, 0, heightOfStartDefinedByGrading);
                        ((IStateDataBase)patternElementStateData).RemoveRows(rowIndexForOffsetCorrectionOfStart + 1, heightOfStartDefinedByGrading - designRows.Count);
                        stateRowList = patternElementStateData.GetRowByIndex(designRows.Count - 1);
                    }
                }

                if (startData_reference.UseInverseDoubling && !isKSProject)
                {
                    // This is the same narrowing of the span for widening as in the repeat-segment
                    // branch. Both branches must stay in step, because the span is written to the
                    // state right after.
                    parameterInSpan.Start += exceedsNeedlesLeft;
                    parameterInSpan.Count -= exceedsNeedlesLeft;
                    parameterInSpan.Count -= exceedsNeedlesRight;
                }
                if (is1X1Start && singleShape.TableItemFabricPiece.IsUnevenFor1x1)
                {
                    // Bei ungerader Maschenzahl bei 1x1Anfang wird eine Masche abgezogen. Der Stricker kann also entscheiden ob der Anfang gerade oder ungerade ist, das ist
                    // zu 1x2 Anfängen vergleichbar
                    parameterInSpan.Count -= 1;
                }
                var modelRowAheadOffsetRowCountOrFault = startDataToInsert.MoveInsertPositionStartElementOffset;


                if (patternElement.MetaData.KnittingTechnology == KnittingTechnology.OneXOne)
                {
                    // The offset is given in rows of the start. A 1x1 element needs twice the
                    // rows, so 3 becomes 6. The value is cast back to short, which can wrap if the
                    // product goes past short.MaxValue.
                    modelRowAheadOffsetRowCountOrFault = (short)(modelRowAheadOffsetRowCountOrFault * 2);
                }

                WriteKeToState(patternElementStateData, rowIndex_reference, defaultModuleRegionOfStart, new List<PhxSpan<int>>{parameterInSpan}, modelRowAheadOffsetRowCountOrFault, designRows.ToArray());

                totalRowsDesign = designRows.Count;
            }

            // At this point, the data was already copied/referred to the state. Now we have to define, where the doubling stitches
            // must be placed and eventually how wide/narrow the rows with doubling have to be. This data must also be written in the state.
            GetFirstAndLastRowOfInsertedStart(startDataToInsert.StartElementKeyOrId, patternElement, out var startRowPatternStartet, out var startRowPatternEnded);

            if (startDataToInsert.UseDoubling)
            {
                if (startDataToInsert.DoublingWidthLeft > 0 || startDataToInsert.DoublingWidthRight > 0)
                {
                    if (!isKSProject)
                    {
                        // Narrowing is written only after the rows exist, because it needs the
                        // last row of the inserted start. The flag is true when the start data
                        // does not come from the fabric piece.
                        SetMultiNarrowing(startRowPatternEnded, startDataToInsert, startDataSource != StartDataSource.FabricPiece, defaultModuleRegionOfStart);
                    }
                }
            }

            if (startDataToInsert.UseInverseDoubling)
            {
                if (startDataToInsert.InverseDoublingWidthLeft > 0 || startDataToInsert.InverseDoublingWidthRight > 0)
                {
                    if (!isKSProject)
                    {
                        SetMultiWidening(startRowPatternEnded, startDataToInsert, startDataSource != StartDataSource.FabricPiece);
                    }
                }
            }

            SetDataForCardigan(stateRowList, spansBottom);

            if (startDataToInsert.UseInverseDoubling && !isKSProject)
            {
                SetDataForWidening(singleShape, stateRowList, patternElement.MetaData.KnittingTechnology, spansBottom);
            }

            // Backreference Pins auf neue Positionen verschieben
            foreach (var evidenceMessage in EvidenceMessages)
            {
                // Each pin is looked up again by row and column uid, because the inserted and
                // removed rows have shifted the indices. Pins whose row no longer exists are
                // dropped. Messages without pins have their offsets cleared.
                if (evidenceMessage.BackReferencePins.PinPositions.Any())
                {
                    foreach (var pinPosition in evidenceMessage.BackReferencePins.PinPositions)
                    {
                        var pinPositionRef = pinPosition;
                        var newRowData = patternElementStateData.GetRowByUid(pinPositionRef.Item2);
                        var newColumnData = pinPositionRef.Item1 is not null ? patternElementStateData.GetColumnByUid(pinPositionRef.Item1.Value): null;
                        if (newRowData is not null)
                        {
                            var newPinPosition = (newColumnData?.ColumnIndex, newRowData.RowIndex, pinPositionRef.Item3);
                            evidenceMessage.BackReferencePins.PinOffsets.Add(newPinPosition);
                        }
                    }
                }
                else
                {
                    evidenceMessage.BackReferencePins.PinOffsets.Clear();
                }
            }
            // The messages are stored back on the state as an array after their pin offsets have
            // been updated.
            patternElementStateData.EvidenceMessages = EvidenceMessages.ToArray();

            // In the repeat-segment branch, this is the design row count of the start before it is
            // fitted to the grading.
            return totalRowsDesign;
        }
    }
}
