/*
 * Writes jacquard data into the diamond row of a colour arrangement, keeps per-row and per-needle
 * diamond buffers sized to the pattern element, and maps a row and needle to the diamond repeat
 * that contains them. WriteJacDataToCa takes colour pairs from dictKeColorList and looks for
 * needles whose colours in the rows below the diamond row contain both colours of a pair. It then
 * writes a jacquard symbol, key and colour at each such needle. Where a pair finds only needles
 * that are already taken, it duplicates needles and writes next to them. IdentifyDiamondData reads
 * diamondArray, so UpdateDiamondArraySize must have sized that array for the same state data
 * first.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal partial class Diamond : IDiamond
    {
        /// <summary>
        /// Holds one colour pair entry from dictKeColorList: WriteJacDataToCa treats a needle as a
        /// match when its collected colours contain both color1 and color2, then writes jacKey and
        /// jacColor there.
        /// </summary>
        public class ColorStruct
        {
            public Key16 color1;
            public Key16 color2;
            public Key16 colorPlus;
            public JKey16 jacKey;
            public Key16 jacColor;
        }

        public class FancyModule
        {
            public int firstDesignRowIndex;
            public KeTile keTile;
            public IRegionizedModuleData regionizedModule;
            public int secondDesignRowIndex;
            public UnionKeKeyOrId keKeyOrId;
        }

        /// <summary>
        /// Does nothing when either argument or the element's DiamondData is null, or when no row
        /// is marked as the diamond row.
        /// </summary>
        public void WriteJacDataToCa(IPatternElementData diamondPatternElement, IColorArrangementData colorArrangement)
        {
            if (diamondPatternElement?.DiamondData == null || colorArrangement == null)
                return;

            // List to store color data for each needle
            var arColorData = new List<Key16>[colorArrangement.StateData.NrOfNeedles];

            // Define variables for data containing the diamond row and its writable components
            IRowData rowData = null;
            // These stay null until the diamond row is found, and they then stay bound to that
            // first diamond row.
            INeedleDataSymbolIdRw needleDataSymbolIdRw = null;
            INeedleDataColorIndexFrontRw needleDataColorIndexFrontRw = null;
            INeedleDataColorIndexRearRw needleDataColorIndexRearRw = null;
            INeedleDataJacquardKeyRw needleDataJacquardKeyRw = null;

            // Iterate through all the rows in the color arrangement state data
            foreach (var row in colorArrangement.StateData.Rows)
            {
                // Check if the row is a diamond row and initialize components if necessary
                if (row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable()[0] == SymbolId.DiamondRow && rowData == null)
                {
                    rowData = row;
                    needleDataSymbolIdRw = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    needleDataColorIndexFrontRw = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    needleDataColorIndexRearRw = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    needleDataJacquardKeyRw = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                }
                else if(rowData != null)
                {
                    // Collect color data for each needle in the row
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] referenceArray);

                    for (var needleIdx = 0; needleIdx < colorArrangement.StateData.NrOfNeedles; needleIdx++)
                    {
                        // Empty front colours are left out, so a needle's list holds only the real
                        // colours seen on it, one entry per row, and may repeat a colour.
                        if (Key16.Empty.Key != referenceArray[needleIdx].Key)
                        {
                            arColorData[needleIdx] ??= [];
                            arColorData[needleIdx].Add(referenceArray[needleIdx]);
                        }
                    }
                }
            }

            // This also catches a pattern whose rows never contain a diamond row, because every
            // writable buffer is still null then.
            if (rowData == null || needleDataSymbolIdRw == null ||
                needleDataColorIndexFrontRw == null || needleDataColorIndexRearRw == null ||
                needleDataJacquardKeyRw == null)
            {
                return;
            }

            // Track used needles
            var arNeedleUsed = new bool[colorArrangement.StateData.NrOfNeedles];
            // Each entry pairs a colour with the last matching needle that another colour had
            // already taken, or -1 when no needle matched at all.
            var listUnusedColor = new List<(ColorStruct colorStruct, int needleIndex)>();

            // Process colors in the dictionary
            foreach (var keyColors in dictKeColorList)
            {
                foreach (var color in keyColors.Value)
                {
                    var bColorUsed = false;
                    var usedNeedleIndex = -1;

                    for (var lCounter = 0; lCounter < colorArrangement.StateData.NrOfNeedles; lCounter++)
                    {
                        // A needle qualifies only if it saw at least two colours and both colours
                        // of the pair occur among them. For example, a list [A, B, C] matches the
                        // pair (A, C) but not the pair (A, D).
                        if (arColorData[lCounter] == null || arColorData[lCounter].Count < 2 ||
                            !arColorData[lCounter].Contains(color.color1) || !arColorData[lCounter].Contains(color.color2))
                                continue;
                        // A needle that an earlier pair already took is not overwritten. It is
                        // remembered so that a needle can be added next to it later.
                        if (arNeedleUsed[lCounter])
                            usedNeedleIndex = lCounter;
                        else
                        {
                            // The loop does not stop after the first hit, so one pair claims every
                            // free needle that matches it.
                            needleDataSymbolIdRw[lCounter] = SymbolId.BuntRowPlatin4Fi1;
                            needleDataJacquardKeyRw[lCounter] = color.jacKey;
                            needleDataColorIndexFrontRw[lCounter] = color.jacColor;
                            needleDataColorIndexRearRw[lCounter] = color.jacColor;
                            arNeedleUsed[lCounter] = true;
                            bColorUsed = true;
                        }
                    }

                    if (!bColorUsed)
                        listUnusedColor.Add((color, usedNeedleIndex));
                }
            }

            // Update the row data with the writeable components
            rowData.Set(NeedleDataKind.SymbolId, needleDataSymbolIdRw);
            rowData.Set(NeedleDataKind.ColorIndexFront, needleDataColorIndexFrontRw);
            rowData.Set(NeedleDataKind.ColorIndexRear, needleDataColorIndexRearRw);
            rowData.Set(NeedleDataKind.JacquardKey, needleDataJacquardKeyRw);

            // Handle unused colors
            if (listUnusedColor.Count > 0)
            {
                // The index is advanced by hand so that each entry is visited once while later
                // entries still have their needle positions updated.
                for (int i = 0; i < listUnusedColor.Count;)
                {
                    ValueTuple<ColorStruct, int> tuple = listUnusedColor.ElementAt(i);

                    // Colours that matched no needle at all have no place to insert next to, so
                    // they get no jacquard needle.
                    if (tuple.Item2 < 0)
                    {
                        i++;
                        continue;
                    }

                    // The needle layout changes here, so the writable buffers are read again from
                    // rowData before anything is written. Writing into the buffers fetched before
                    // the change would not reach the row's current needle data.
                    colorArrangement.StateData.DuplicateNeedles(tuple.Item2 - 1, 2, tuple.Item2 + 1, 1, true, false);
                    needleDataSymbolIdRw = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    needleDataColorIndexFrontRw = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    needleDataColorIndexRearRw = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    needleDataJacquardKeyRw = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

                    // Assign the symbol ID for a row
                    needleDataSymbolIdRw[tuple.Item2 + 2] = SymbolId.BuntRowPlatin4Fi1;
                    needleDataJacquardKeyRw[tuple.Item2 + 2] = tuple.Item1.jacKey;
                    needleDataColorIndexFrontRw[tuple.Item2 + 2] = tuple.Item1.jacColor;
                    needleDataColorIndexRearRw[tuple.Item2 + 2] = tuple.Item1.jacColor;

                    rowData.Set(NeedleDataKind.SymbolId, needleDataSymbolIdRw);
                    rowData.Set(NeedleDataKind.ColorIndexFront, needleDataColorIndexFrontRw);
                    rowData.Set(NeedleDataKind.ColorIndexRear, needleDataColorIndexRearRw);
                    rowData.Set(NeedleDataKind.JacquardKey, needleDataJacquardKeyRw);

                    // Modify the item and update it
                    for (int j = 0; j < listUnusedColor.Count; j++)
                    {
                        ValueTuple<ColorStruct, int> keyValuePair = listUnusedColor[j];

                        if (tuple.Item2 < keyValuePair.Item2)
                        {
                            listUnusedColor[j] = new(keyValuePair.Item1, keyValuePair.Item2 + 2);
                        }
                    }

                    i++;
                }
            }

            // Update the state data
            colorArrangement.StateData.UpdateUsedInformation();
        }

        /// <summary>
        /// Rebuilds diamondArray and diamondColorArray as rows by needles only when diamondArray
        /// does not match the state data's size. Rebuilding drops all earlier contents, so callers
        /// must refill the arrays afterwards.
        /// </summary>
        private void UpdateDiamondArraySize(IPatternElementData diamondPatternElement)
        {
            if (diamondPatternElement?.StateData == null)
            {
                return;
            }

            var actualStateData = diamondPatternElement.StateData;

            // The needle width is checked on the first row only, and a zero-row array counts as
            // matching whatever the needle count is. diamondColorArray is not checked on its own
            // and is only rebuilt together with diamondArray.
            if (diamondArray != null &&
                diamondArray.Length == actualStateData.NrOfRows &&
                (diamondArray.Length == 0 || diamondArray[0].Length == actualStateData.NrOfNeedles))
            {
                return;
            }

            diamondArray = new DiamondDataArray[actualStateData.NrOfRows][];

            for (var i = 0; i < actualStateData.NrOfRows; i++)
            {
                diamondArray[i] = new DiamondDataArray[actualStateData.NrOfNeedles];
            }

            diamondColorArray = new Key16[actualStateData.NrOfRows][];

            for (var i = 0; i < actualStateData.NrOfRows; i++)
            {
                diamondColorArray[i] = new Key16[actualStateData.NrOfNeedles];
            }
        }

        /// <summary>
        /// Grows ChangedColorSingleDiamondDataList until it is at least as tall and as wide as
        /// SingleDiamondDataList. It never shrinks the list, and each newly created item is
        /// initialised.
        /// </summary>
        private void CheckChangedColorDiamondDataListSize()
        {
            if (DiamondPatternElement.DiamondData == null)
                return;

            var size = DiamondPatternElement.DiamondData.SingleDiamondDataList.GetSize();
            var nrOfRows = size.Height;
            var nrOfColumns = size.Width;

            size = DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList.GetSize();
            var nrOfRowsChangedColor = size.Height;
            var nrOfColumnsChangedColor = size.Width;

            // For example, a 3×4 single list and a 2×4 changed list lead to one added row and no
            // added columns.
            if (nrOfRowsChangedColor < nrOfRows)
            {
                var nrOfCreate = nrOfRows - nrOfRowsChangedColor;

                for (var j = 0; j < nrOfCreate; j++)
                {
                    foreach (var item in DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList.CreateAndAddRow())
                        item.Init();
                }
            }

            // The width comparison uses the changed list's width read before rows were added, so
            // adding rows does not affect how many columns are created.
            if (nrOfColumnsChangedColor >= nrOfColumns) return;

            {
                var nrOfCreate = nrOfColumns - nrOfColumnsChangedColor;

                for (var j = 0; j < nrOfCreate; j++)
                {
                    foreach (var item in DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList.CreateAndAddColumn())
                        item.Init();
                }
            }
        }

        /// <summary>
        /// Works out the vertical repeat (heightIndex) and horizontal repeat (widthIndex) that
        /// contain a given row and needle, and returns false with both set to -1 for bad input or a
        /// position before the first repeat. eDiamondData is filled from diamondArray.
        /// </summary>
        private bool IdentifyDiamondData(IPatternElementData patternElement, IRowData row, int needleIndex,
            out int heightIndex, out int widthIndex, out DiamondDataArray eDiamondData)
        {
            heightIndex = -1;
            widthIndex = -1;
            eDiamondData = DiamondDataArray.Undefined;

            if (patternElement?.DiamondData == null || row == null ||
                row.RowIndex >= patternElement.StateData.NrOfRows ||
                needleIndex < 0 || needleIndex >= patternElement.StateData.NrOfNeedles)
            {
                return false;
            }

            var repeatWidthInStitches = patternElement.DiamondData.RepeatWidthInStitches;
            var distanceHorizontal = patternElement.DiamondData.DistanceHorizontal;
            int distanceVertical = patternElement.DiamondData.DistanceVertical;

            short horizontalOffset;
            int positiveHorizontalOffset;

            // Only a negative horizontal fancy-stitch offset moves the horizontal repeat start. It
            // moves it right by the offset's magnitude, and a zero or positive offset leaves it at
            // needle 0.
            if (patternElement.DiamondData.OffsetFancyStitchHorizontal >= 0)
            {
                horizontalOffset = 0;
            }
            else
            {
                horizontalOffset = Math.Abs(patternElement.DiamondData.OffsetFancyStitchHorizontal);
            }

            positiveHorizontalOffset = horizontalOffset;
            eDiamondData = diamondArray[row.RowIndex][needleIndex];

            var bDataValid = false; /* other version: eDiamondData == DiamondDataArray.RegionMarker ||
                eDiamondData == DiamondDataArray.ModuleWaiting ||
                eDiamondData == DiamondDataArray.ColorInFirstModuleAndWaitingForRegion ||
                eDiamondData == DiamondDataArray.KeXInFirstModuleAndWaitingForRegion ||
                eDiamondData == DiamondDataArray.ColorInFirstModuleAndWaitingForColor ||
                eDiamondData == DiamondDataArray.KeXInFirstModuleAndWaitingForColor ||
                eDiamondData == DiamondDataArray.ColorInFirstModuleAndKeXInSecondModuleAndKeX ||
                eDiamondData == DiamondDataArray.KeXInFirstModuleAndColorInSecondModuleAndColor ||
                eDiamondData == DiamondDataArray.ColorInFirstModuleAndFinishedInNextRepeat ||
                eDiamondData == DiamondDataArray.KeXInSecondModuleAndFinishedInNextRepeat ||
                eDiamondData == DiamondDataArray.ColorInSecondModuleAndWaitingForColor ||
                eDiamondData == DiamondDataArray.KeXInFirstModuleAndColorInSecondModuleAndKeX ||
                eDiamondData == DiamondDataArray.ColorInFirstModuleAndKeXInSecondModuleAndColor; */

            if (!GetNeededWidthAndHeight(patternElement.DiamondData, out ushort horizontalOffsetAbs,
                out var repeatPosHorizontal, out var repeatPosVertical))
            {
                return false;
            }

            if (!bDataValid)
            {
                var nrOfRepeatsVertical = -1;
                var verticalMultiplicator = 0;

                // Repeat starts are counted from the first row. The first step is
                // horizontalOffsetAbs, and each later step also adds distanceVertical; a negative
                // distanceVertical is added from the first step on. With start 0, step 10 and
                // distance 2, starts fall at 0, 10, 22 and 34, so row 15 gives repeat 1.
                for (var verticalIterIdx = patternElement.StateData.FirstRow.RowIndex; verticalIterIdx < patternElement.StateData.NrOfRows; verticalIterIdx += horizontalOffsetAbs + (distanceVertical >= 0 && 1 >= verticalMultiplicator ? 0 : distanceVertical))
                {
                    if (verticalIterIdx > row.RowIndex)
                        break;

                    ++nrOfRepeatsVertical;
                    ++verticalMultiplicator;
                }

                var nrOfRepeatsHorizontal = -1;

                // Horizontal repeats start every RepeatWidthInStitches + DistanceHorizontal
                // needles from the offset. With offset 0, width 8 and distance 2, starts are 0, 10
                // and 20, so needle 12 gives repeat 1.
                for (var horizontalIterIdx = positiveHorizontalOffset; horizontalIterIdx < patternElement.StateData.NrOfNeedles; horizontalIterIdx += (int)repeatWidthInStitches + distanceHorizontal)
                {
                    if (horizontalIterIdx > needleIndex)
                        break;

                    ++nrOfRepeatsHorizontal;
                }

                // A count that reaches the repeat total is pulled back by one, so a position just
                // past the last start maps to the last repeat. The value is lowered by one only
                // once.
                if (nrOfRepeatsHorizontal >= patternElement.DiamondData.RepeatCountHorizontal)
                    --nrOfRepeatsHorizontal;

                if (nrOfRepeatsVertical >= patternElement.DiamondData.RepeatCountVertical)
                    --nrOfRepeatsVertical;

                // A count of -1 means the row or needle lies before the first repeat start, for
                // example a needle to the left of a negative-offset start.
                if (-1 == nrOfRepeatsVertical || -1 == nrOfRepeatsHorizontal)
                    return false;

                heightIndex = nrOfRepeatsVertical;
                widthIndex = nrOfRepeatsHorizontal;
                return true;
            }

            var firstModuleOrNoMirrorRepeatCount = -1;
            var inversionDivisor = 0;
            var offsetVertical = patternElement.DiamondData.OffsetFancyStitchVertical;
            var offsetHorizontal = patternElement.DiamondData.OffsetFancyStitchHorizontal;

            for (int i = patternElement.StateData.FirstRow.RowIndex + offsetVertical; i < patternElement.StateData.NrOfRows; i += horizontalOffsetAbs + (distanceVertical >= 0 && 1 >= inversionDivisor ? 0 : distanceVertical))
            {
                if (i > row.RowIndex)
                    break;

                ++firstModuleOrNoMirrorRepeatCount;
                ++inversionDivisor;
            }

            var lastModuleRepeatCount = -1;

            for (var j = positiveHorizontalOffset + offsetHorizontal; j < patternElement.StateData.NrOfNeedles; j += (int)repeatWidthInStitches + distanceHorizontal)
            {
                if (j > needleIndex)
                    break;

                ++lastModuleRepeatCount;
            }

            var finishedInNextRepeat = false;

            if (lastModuleRepeatCount >= patternElement.DiamondData.RepeatCountHorizontal)
            {
                --lastModuleRepeatCount;
                finishedInNextRepeat = true;
            }

            if (firstModuleOrNoMirrorRepeatCount >= patternElement.DiamondData.RepeatCountVertical)
                --firstModuleOrNoMirrorRepeatCount;

            // other version: switch (eDiamondData)
            // other version: {
                // A first-module cell waiting for a colour belongs to the repeat before the one
                // counted, unless it was already moved back at the right edge.
                // other version: case DiamondDataArray.ColorInFirstModuleAndWaitingForColor or
                // other version: DiamondDataArray.KeXInFirstModuleAndWaitingForColor when !finishedInNextRepeat:
                    // other version: --lastModuleRepeatCount;
                    // other version: break;
            // other version: }

            if (-1 == firstModuleOrNoMirrorRepeatCount || -1 == lastModuleRepeatCount)
                return false;
            heightIndex = firstModuleOrNoMirrorRepeatCount;
            widthIndex = lastModuleRepeatCount;
            return true;
        }
    }
}
