/*
 * Finds where a narrowing item of a start lands when the step auto-move mode asks for a loop on
 * the front or rear bed, and applies multi widening to the last two start rows of a tube. A
 * pattern position is mapped through its KE offsets to a technical row of the start module, and
 * that row's needle actions decide whether a loop is present. The search records positions that
 * cannot be moved in a list owned by the caller. SetMultiWideningKw finds the inverse doubling
 * module and hands each of the two rows to SetMultiWideningKwInRow.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable IDE0060 // Nicht verwendete Parameter entfernen

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Returns posPattern unless the mode is not NotMove and a loop is found within the search
        /// distances. It first scans toward directionType, then away from it, and returns the first
        /// position whose offset check position holds a loop. Every probe sits diffToCacheCheck
        /// needles toward directionType from the candidate, in both scans.
        /// </summary>
        private int CalculateNarrowingPositionConsideringStepAutoMoveMode(
            IRegionizedModuleData startRegionizedModule, IStartData startData,
            IRowData rowOfPattern, int posPattern,
            short singleNeedleWidth, MultiStepSide side,
            int searchLoopDistanceToLeft, int searchLoopDistanceToRight,
            SortedDictionary<int, IMultiStepNarrowingItemRef> positionCache,
        List<int> notMovableFormModulePositions)
        {
            int position = posPattern;

            // The layer may be null, and then it is not L1, so the bed choice is not flipped.
            KwLayer? layerOfRow = rowOfPattern.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

            StepAutoMoveMode stepMode = startData.DoublingStepAutoMoveMode;
            // Zero in the start data means an overlap of one needle, so the probe is never taken
            // at the candidate position itself.
            int shapeOverlapWidthInNeedles = 1;
            if (startData.DoublingShapeOverlapWidthNarrowing != 0)
            {
                shapeOverlapWidthInNeedles = (int)startData.DoublingShapeOverlapWidthNarrowing;
            }
            // This row can be null; IsLoopAtPositionOfTechnicRow then reports no loop, so a moving
            // mode ends with posPattern marked as not movable.
            IRowData knittingTechnicRowOfStart = GetKnittingTechnicRowOfStartKnittingElementAtPosition(posPattern, startRegionizedModule, rowOfPattern);
            // A left-side item looks for loops to its right, and a right-side item looks to its
            // left.
            DirectionType directionType = side == MultiStepSide.Left ? DirectionType.Right : DirectionType.Left;
            if (stepMode != StepAutoMoveMode.NotMove)
            {
                bool isFront = stepMode == StepAutoMoveMode.MoveToFrontLoop;
                if (layerOfRow == KwLayer.L1)
                {
                    // On layer L1 the beds swap, so MoveToFrontLoop checks rear actions there.
                    isFront = !isFront;
                }
                position = posPattern;
                // Example: overlap 1 and singleNeedleWidth 2 give 2; with posPattern 100 and
                // directionType Right, the first probe is 102, then 103 for position 101, and so
                // on up to position 100 + searchLoopDistanceToRight.
                int diffToCacheCheck = shapeOverlapWidthInNeedles * singleNeedleWidth;
                int posOfPatternToCheck = position + (directionType == DirectionType.Right ? diffToCacheCheck : -diffToCacheCheck);
                bool isLoop = IsLoopAtPositionOfTechnicRow(posOfPatternToCheck, isFront, knittingTechnicRowOfStart, rowOfPattern);
                if (directionType == DirectionType.Right)
                {
                    while (!isLoop && position < posPattern + searchLoopDistanceToRight)
                    {
                        position++;
                        posOfPatternToCheck = position + diffToCacheCheck;
                        // A probe already in the cache stops the scan with isLoop false, so it
                        // counts as not found and the opposite scan follows.
                        if (positionCache.ContainsKey(position + diffToCacheCheck))
                        {
                            break;
                        }
                        isLoop = IsLoopAtPositionOfTechnicRow(posOfPatternToCheck, isFront, knittingTechnicRowOfStart, rowOfPattern);
                    }
                }
                else
                {
                    while (!isLoop && position > posPattern - searchLoopDistanceToLeft)
                    {
                        position--;
                        posOfPatternToCheck = position - diffToCacheCheck;
                        if (positionCache.ContainsKey(position - diffToCacheCheck))
                        {
                            break;
                        }
                        isLoop = IsLoopAtPositionOfTechnicRow(posOfPatternToCheck, isFront, knittingTechnicRowOfStart, rowOfPattern);
                    }
                }
                // Resets the start so the opposite scan begins at posPattern and not at the end of
                // the first scan.
                if (!isLoop)
                {
                    position = posPattern;
                }
                // The candidate now moves away from directionType, but the probe still keeps its
                // offset toward directionType.
                if (directionType == DirectionType.Right)
                {
                    while (!isLoop && position > posPattern - searchLoopDistanceToLeft)
                    {
                        position--;
                        posOfPatternToCheck = position + diffToCacheCheck;
                        if (positionCache.ContainsKey(posOfPatternToCheck))
                        {
                            break;
                        }
                        isLoop = IsLoopAtPositionOfTechnicRow(posOfPatternToCheck, isFront, knittingTechnicRowOfStart, rowOfPattern);
                    }
                }
                else
                {
                    while (!isLoop && position < posPattern + searchLoopDistanceToRight)
                    {
                        position++;
                        posOfPatternToCheck = position - diffToCacheCheck;
                        if (positionCache.ContainsKey(posOfPatternToCheck))
                        {
                            break;
                        }
                        isLoop = IsLoopAtPositionOfTechnicRow(posOfPatternToCheck, isFront, knittingTechnicRowOfStart, rowOfPattern);
                    }
                }
                // Neither scan found a loop, so posPattern is recorded for the caller and kept as
                // the result.
                if (!isLoop)
                {
                    notMovableFormModulePositions.Add(posPattern);
                    // Pos is not moveable then set to orginal (posPattern)
                    position = posPattern;
                }
            }
            return position;
        }
        /// <summary>
        /// Reports whether the chosen bed stitches at this pattern position in the technical row.
        /// It returns false for a null row.
        /// </summary>
        private bool IsLoopAtPositionOfTechnicRow(int posPattern, bool isFront,
            IRowData knittingTechnicRowOfStart, IRowData rowOfPattern)
        {
            if (knittingTechnicRowOfStart == null)
            {
                return false;
            }
            // KeOffsetX turns the pattern column into the column inside the start's technical row.
            ushort offsetX = rowOfPattern.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)[posPattern];
            NeedleActionId frontAction = knittingTechnicRowOfStart.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront, offsetX, false);
            NeedleActionId backAction = knittingTechnicRowOfStart.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear, offsetX, false);
            return isFront ? frontAction.IsStitch() : backAction.IsStitch();
        }

        /// <summary>
        /// Walks the start's design rows downward from the row named by KeOffsetY at posPattern. In
        /// each design row it takes the technical rows with the same visual row number and layer.
        /// It returns the first of these whose front or rear action at KeOffsetX is knitting, or
        /// null if none is.
        /// </summary>
        private static IRowData? GetKnittingTechnicRowOfStartKnittingElementAtPosition(int posPattern, IRegionizedModuleData startRegionizedModule,
           IRowData lastRowOfStartInPattern)
        {
            IRowData? result = null;
            ushort keOffsetY = lastRowOfStartInPattern.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)[posPattern];
            ushort keOffsetX = lastRowOfStartInPattern.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)[posPattern];
            KwLayer? kwLayer = lastRowOfStartInPattern.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
            IRowData[] allRowOfStart = startRegionizedModule.StateData.DesignRows.ToArray();
            // If keOffsetY is not below the number of design rows, the loop never runs and the
            // result is null.
            for (int rowIndex = keOffsetY; rowIndex < allRowOfStart.Length && rowIndex >= 0; rowIndex--)
            {
                int visualRowNr = allRowOfStart[rowIndex].VisualRowNumber;
                IRowData[] technicRows = startRegionizedModule.StateData.TechnicalRows
                .Where(row => row.VisualRowNumber == visualRowNr && row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer
                == kwLayer).ToArray();
                if (technicRows.Any())
                {
                    NeedleActionId[] frontActions = technicRows.Select(row => row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront, keOffsetX, false)).ToArray();
                    NeedleActionId[] backActions = technicRows.Select(row => row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear, keOffsetX, false)).ToArray();
                    // Technical rows are tried in their stored order, and the first knitting one
                    // ends both loops.
                    for (int techRowIndex = 0; techRowIndex < technicRows.Length; techRowIndex++)
                    {
                        if (frontActions[techRowIndex].IsKnitting() || backActions[techRowIndex].IsKnitting())
                        {
                            result = technicRows[techRowIndex];
                            break;
                        }
                    }
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies multi widening from the inverse doubling module to the last two start rows that
        /// knit inside the tube's range.
        /// </summary>
        public void SetMultiWideningKw(IRowData firstRowAfterStart, IStartData startDataOfTube, bool isAlwaysCalculate,
            IRegionizedModuleData startRegionizedModule, IReplaceStart.TubeInfo tubeInfoOfPattern)
        {
            // A start without an inverse doubling element gets no multi widening.
            if (startDataOfTube.InverseDoublingElementKeyOrId.IsEmpty)
            {
                return;
            }
            var state = firstRowAfterStart.State;
            var moduleListToCalc = this.is1X1Start ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft; // other version: IntarsiaInverseDoubling (the region SetMultiWidening chooses for the same inverse doubling element)
            // A missing region host or region module yields null here, and then nothing is
            // changed.
            IRegionizedModuleData? moduleDataToCalc = state.FindModulesDataPresenter()
                .GetModuleRegionHost(startDataOfTube.InverseDoublingElementKeyOrId.Key)?.GetRegionizedModule(moduleListToCalc);
            if (moduleDataToCalc == null)
            {
                return;
            }
            var keInverse = moduleDataToCalc.Key;

            // The span is inclusive of both ends: From 10 and To 20 give start 10 and length 11.
            PhxSpan<int> searchLoopRange = new (tubeInfoOfPattern.From, tubeInfoOfPattern.To - tubeInfoOfPattern.From + 1);
            (IRowData lastRowOfStart, IRowData secondLastRowOfStartInPattern) = 
                GetLastRowsOfStartInPatternWhichKnittingInRange(firstRowAfterStart, searchLoopRange, startRegionizedModule);
            List<PhxSpan<int>> insideShapeRanges = tubeInfoOfPattern.InsideShapeRanges;
            // Both rows use the same inside-shape ranges and module key; the last row is handled
            // before the second-last one.
            SetMultiWideningKwInRow(insideShapeRanges, lastRowOfStart, startDataOfTube, keInverse, isAlwaysCalculate);
            SetMultiWideningKwInRow(insideShapeRanges, secondLastRowOfStartInPattern, startDataOfTube, keInverse, isAlwaysCalculate);
        }
    }
}
