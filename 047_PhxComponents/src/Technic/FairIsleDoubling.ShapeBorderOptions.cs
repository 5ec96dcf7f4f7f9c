/*
 * Collects, for one knitting row, the border options at the left and right edges of each inside
 * shape range, for a fair-isle doubling check. GetShapeBorderOptionsOfRow reads the row's form
 * module keys and form flags for the chosen layer. It first checks each inside range for a single
 * narrowing form module and at most one change of stepping direction, then builds a left-side and
 * a right-side RangeInfoOfPattern from the narrowing and widening modules it finds. Afterwards it
 * fills needle counts and isPositionFalte flags and assigns range marks.
 * GetTheShapeRangesInsideOutside supplies the ranges, joining contiguous pieces. A failed check
 * adds a message to errorList, clears isValid and ends the method, so entries already appended for
 * earlier ranges stay in the list without counts or marks.
 */
using System;
using System.Collections.Generic;
namespace Phx.Components.Technic;
public partial class FairIsleDoubling:IFairIsleDoubling
{
    /// <summary>
    /// Appends border options to rangeInfosOfPattern. Only row supplies key and flag data.
    /// rowStepping contributes just its shape ranges and is stored in every option. isKwLayerL1
    /// selects the L1 needle data kinds and sets kwLayer to 1 instead of 0.
    /// </summary>
    private void GetShapeBorderOptionsOfRow(Phx.Components.Data.PatternData.State.IRowData row, 
                                            Phx.Components.Data.PatternData.State.IRowData rowStepping,
                                            Boolean isKwLayerL1,
                                            ref List<RangeInfoOfPattern> rangeInfosOfPattern)
    {

        // These joined ranges of the mark row are also copied into every option and collection
        // range built below.
        List<ShapeRangeInfo> shapeRangesMarkRow = GetTheShapeRangesInsideOutside(row);

        // Without any range there is nothing to scan, and the stepping row is not read.
        if (!shapeRangesMarkRow.Any())
        {
            return;
        }
        List<ShapeRangeInfo> shapeRangesSteppingRow = GetTheShapeRangesInsideOutside(rowStepping);

        // Both data kinds follow the same layer choice, so keylist and flaglist describe the same
        // needles and are read with the same index i.
        Data.PatternData.State.NeedleDataKind needleDataKind = (isKwLayerL1 ? Data.PatternData.State.NeedleDataKind.FormModuleKeyL1 : Data.PatternData.State.NeedleDataKind.FormModuleKey);
        Data.PatternData.State.NeedleDataKind needleDataKindFormFlags = (isKwLayerL1 ? Data.PatternData.State.NeedleDataKind.FormFlagsL1 : Data.PatternData.State.NeedleDataKind.FormFlags);

        // Both lists are indexed by absolute needle position, taken straight from the span bounds.
        Data.PatternData.State.INeedleDataBase<Data.KeKey16> keylist = row.GetOrDefault<Data.PatternData.State.INeedleDataBase<Data.KeKey16>>(needleDataKind);
        Data.PatternData.State.INeedleDataBase<Data.PatternData.FormFlags> flaglist = row.GetOrDefault<Data.PatternData.State.INeedleDataBase<Data.PatternData.FormFlags>>(needleDataKindFormFlags);

        // The border scans below classify modules through this collection, while the check loop
        // classifies them through keInsert.
        Data.PatternData.KnittingElements.IModuleCollection keList = row.State.FindModulesDataPresenter();
        // Counts only inside ranges, because of the Where filter. The left and right entries built
        // from one range share the same value.
        int shapeIndex = 0;
        foreach (ShapeRangeInfo entry in shapeRangesMarkRow.Where(entry => !entry.outside))
        {

            // The key set, the last direction and the change counter start fresh for every range.
            HashSet<Data.KeKey16> formModuleInFairIsle = new HashSet<Data.KeKey16>();
            Data.PatternData.Shape.ShapeSteppingDirection? oldSteeringDirection = null;
            // Counts how often the stepping direction changes between successive narrowing modules
            // in needle order. For example, ToLeft, ToLeft, ToRight gives 1 and passes, while
            // ToLeft, ToRight, ToLeft gives 2 and fails.
            UInt64 couterOverlapChanges = 0;
            // The upper bound is exclusive, so only needles inside the span are checked. The
            // border scans below use the same bounds.
            for (int i = entry.span.Start; i < entry.span.Start + entry.span.Count; i++)
            {
                // Needles whose key is 0 are skipped here and in both border scans.
                if (keylist[i].Key != 0)
                {
                    if (keInsert.GetKnittingElementType(keList, GetPatternState(), singlePattern, keylist[i]) == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.NarrowingFormModule)
                    {
                        // Because this is a set, one key repeated over many needles counts once.
                        // Only a second, different narrowing key makes the count exceed one.
                        formModuleInFairIsle.Add(keylist[i]);

                        Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection currentSteeringDirection = Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingSteppingDirection(flaglist[i]);

                        // The first narrowing module only seeds the direction and is not counted
                        // as a change.
                        if (!oldSteeringDirection.HasValue)
                        {
                            oldSteeringDirection = currentSteeringDirection;
                        }
                        else if (currentSteeringDirection != oldSteeringDirection)
                        {
                            couterOverlapChanges++;
                            oldSteeringDirection = currentSteeringDirection;
                        }
                        // The check runs right after the add, so the reported position is the
                        // first needle of the second distinct module.
                        if (formModuleInFairIsle.Count() > 1)
                        {

                            // Turns the needle index and row index into position ids, which become
                            // the search string and the location of the message.
                            Data.Position<UInt32> location = GetPatternState().GetPositionIdsAtIndex(i, row.RowIndex);

                            List<string> listOfErrorNumbers = new List<string>();
                            listOfErrorNumbers.Add(searchSyntaxGenerator.SearchPointById(location.X, location.Y));
                            Technic.Messages.FID_WrongModuleAssignedMessage errorItem = new Technic.Messages.FID_WrongModuleAssignedMessage(GetPatternState(), listOfErrorNumbers, location);
                            // A message with the same code and short sign already in errorList is
                            // not added again, but isValid is still cleared.
                            if (!errorList.Any(m => m.MessageCode == errorItem.MessageCode && m.ShortSign == errorItem.ShortSign))
                            {
                                errorList.Add(errorItem);
                            }
                            isValid = false;
                            // Leaves the whole method, not just this range: later ranges and the
                            // passes that set counts and marks are skipped.
                            return;
                        }
                        // Reaching a second change stops at the needle where it happens, with the
                        // same handling as the module check.
                        if (couterOverlapChanges > 1)
                        {

                            Data.Position<UInt32> location = GetPatternState().GetPositionIdsAtIndex(i, row.RowIndex);

                            List<string> listOfErrorNumbers = new List<string>();
                            listOfErrorNumbers.Add(searchSyntaxGenerator.SearchPointById(location.X, location.Y));
                            Technic.Messages.FID_WrongCoverDirectionMessage errorItem = new Technic.Messages.FID_WrongCoverDirectionMessage(GetPatternState(), listOfErrorNumbers, location);
                            if (!errorList.Any(m => m.MessageCode == errorItem.MessageCode && m.ShortSign == errorItem.ShortSign))
                            {
                                errorList.Add(errorItem);
                            }
                            isValid = false;
                            return;
                        }
                    }
                }
            }

            // The left-side entry is filled by scanning the span from its right end towards its
            // start.
            RangeInfoOfPattern shapeInfoDataLeft = new RangeInfoOfPattern
            {
                isLeft = true,
                startPos = entry.span.Start,
                spanCount = entry.span.Count,
                shapeIndex = shapeIndex,
                kwLayer = (Phx.Components.Data.PatternData.State.KwLayer)((Byte)((isKwLayerL1 == true) ? 1 : 0)),
                shapeBorderOptions = new List<SingleRangeInfoOfPattern>(),
            };

            // Reused for every option built in both border scans.
            SingleRangeInfoOfPattern narrowingAridsTemp;
            // Numbers the options in the order they are found, which for the left side is
            // descending needle position.
            int internalIndex = 0;
            // Right to left, so shapeBorderOptions.First() ends up as the rightmost matching
            // needle.
            for (int i = entry.span.Start + entry.span.Count - 1; i >= entry.span.Start; i--)
            {
                if (keylist[i].Key != 0)
                {
                    // isWidening follows every narrowing or widening module met, whatever its
                    // direction, so the last one scanned decides it.
                    if (keList.GetModuleType(keylist[i]) == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.NarrowingFormModule)
                    {
                        shapeInfoDataLeft.isWidening = false;
                        // The left border takes narrowing modules stepping ToRight and widening
                        // modules stepping ToLeft.
                        if (Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingSteppingDirection(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToRight)
                        {

                            var tempKeList = GetPatternState().FindModulesDataPresenter();
                            var kek = keylist[i];
                            // The module is looked up by the unflagged key. If none is found, no
                            // option is added and internalIndex does not advance.
                            var temp = tempKeList.GetModuleRegionHost(kek.UnFlaggedKey).Module;
                            if (temp != null)
                            {
                                // countNeedles stays 0 here and is set by the pass over
                                // rangeInfosOfPattern below. The ToList calls give each option its
                                // own copy of the range lists.
                                narrowingAridsTemp = new()
                                {
                                    position = i,
                                    countNeedles = 0,
                                    direction = Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToRight,
                                    coverWidth = (byte)Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingOverlapWidth(flaglist[i]),
                                    isBelow = Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingLook(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.Underlying,
                                    ke = temp,
                                    formModuleKey = keylist[i],

                                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                                    steppingRow = rowStepping,
                                    markRow = row,
                                    singleRangeInfoIndex = internalIndex
                                };
                                internalIndex++;
                                shapeInfoDataLeft.shapeBorderOptions.Add(narrowingAridsTemp);
                            }
                        }

                    }
                    else if (keList.GetModuleType(keylist[i]) == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.WideningFormModule)
                    {
                        shapeInfoDataLeft.isWidening = true;
                        if (Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetWideningSteppingDirection(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToLeft)
                        {

                            var tempKeList = GetPatternState().FindModulesDataPresenter();
                            var kek = keylist[i];
                            var temp = tempKeList.GetModuleRegionHost(kek.UnFlaggedKey).Module;
                            if (temp != null)
                            {

                                // For widening, isBelow is always true and the cover width comes
                                // from the widening overlap flag.
                                narrowingAridsTemp = new()
                                {
                                    position = i,
                                    countNeedles = 0,
                                    direction = Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToLeft,
                                    coverWidth = (byte)Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetWideningOverlapWidth(flaglist[i]),
                                    isBelow = true,
                                    ke = temp,
                                    formModuleKey = keylist[i],
                                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                                    steppingRow = rowStepping,
                                    markRow = row,
                                    singleRangeInfoIndex = internalIndex
                                };
                                internalIndex++;
                                shapeInfoDataLeft.shapeBorderOptions.Add(narrowingAridsTemp);
                            }
                        }
                    }
                }
            }
            // A side is added only if at least one option was found, so every entry added here has
            // a First and a Last option.
            if (shapeInfoDataLeft.shapeBorderOptions.Any())
            {
                // Covers the needles from the span's last needle down to, but not including, the
                // rightmost option. For example, Start 10, Count 20 and a first option at 25 give
                // position 29 and countNeedles 30 - 25 - 1 = 4, which is needles 26 to 29. The
                // other fields are copied from that option.
                SingleRangeInfoOfPattern collectionRange = new()
                {
                    position = entry.span.Start + entry.span.Count - 1,
                    countNeedles = entry.span.Start + entry.span.Count - shapeInfoDataLeft.shapeBorderOptions.First().position - 1,
                    direction = shapeInfoDataLeft.shapeBorderOptions.First().direction,
                    coverWidth = shapeInfoDataLeft.shapeBorderOptions.First().coverWidth,
                    isBelow = shapeInfoDataLeft.shapeBorderOptions.First().isBelow,
                    ke = shapeInfoDataLeft.shapeBorderOptions.First().ke,
                    formModuleKey = shapeInfoDataLeft.shapeBorderOptions.First().formModuleKey,
                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                    steppingRow = rowStepping,
                    markRow = row,
                };
                shapeInfoDataLeft.collectionRange = collectionRange;
                rangeInfosOfPattern.Add(shapeInfoDataLeft);
            }

            // Mirror of the left side: scanned from the span start upwards, taking narrowing
            // modules stepping ToLeft and widening modules stepping ToRight.
            RangeInfoOfPattern shapeInfoDataRight = new RangeInfoOfPattern
            {
                isLeft = false,
                startPos = entry.span.Start,
                spanCount = entry.span.Count,
                shapeIndex = shapeIndex,
                kwLayer = (Phx.Components.Data.PatternData.State.KwLayer)((Byte)((isKwLayerL1 == true) ? 1 : 0)),
                shapeBorderOptions = new List<SingleRangeInfoOfPattern>(),
            };
            // Restarts the numbering so right-side options count from 0 in ascending position.
            internalIndex = 0;
            for (int i = entry.span.Start; i < entry.span.Start + entry.span.Count; i++)
            {
                if (keylist[i].Key != 0)
                {
                    if (keList.GetModuleType(keylist[i]) == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.NarrowingFormModule)
                    {
                        shapeInfoDataRight.isWidening = false;
                        if (Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingSteppingDirection(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToLeft)
                        {
                            var tempKeList = GetPatternState().FindModulesDataPresenter();
                            var kek = keylist[i];
                            var temp = tempKeList.GetModuleRegionHost(kek.UnFlaggedKey).Module;
                            if (temp != null)
                            {

                                narrowingAridsTemp = new()
                                {
                                    position = i,
                                    countNeedles = 0,
                                    direction = Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToLeft,
                                    coverWidth = (byte)Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingOverlapWidth(flaglist[i]),
                                    isBelow = Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetNarrowingLook(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.Underlying,
                                    ke = temp,
                                    formModuleKey = keylist[i],

                                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                                    steppingRow = rowStepping,
                                    markRow = row,
                                    singleRangeInfoIndex = internalIndex
                                };
                                internalIndex++;
                                shapeInfoDataRight.shapeBorderOptions.Add(narrowingAridsTemp);
                            }
                        }

                    }
                    else if (keList.GetModuleType(keylist[i]) == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.WideningFormModule)
                    {
                        // As on the left, the last narrowing or widening module scanned sets
                        // isWidening, which here is the rightmost one.
                        shapeInfoDataRight.isWidening = true;
                        if (Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetWideningSteppingDirection(flaglist[i]) == Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToRight)
                        {
                            var tempKeList = GetPatternState().FindModulesDataPresenter();
                            var kek = keylist[i];
                            var temp = tempKeList.GetModuleRegionHost(kek.UnFlaggedKey).Module;
                            if (temp != null)
                            {


                                narrowingAridsTemp = new()
                                {
                                    position = i,
                                    countNeedles = 0,
                                    direction = Phx.Components.Data.PatternData.Shape.ShapeSteppingDirection.ToRight,
                                    coverWidth = (byte)Phx.Components.Data.PatternData.State.FormFlagsEncoder.GetWideningOverlapWidth(flaglist[i]),
                                    isBelow = true,
                                    ke = temp,
                                    formModuleKey = keylist[i],

                                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                                    steppingRow = rowStepping,
                                    markRow = row,
                                    singleRangeInfoIndex = internalIndex
                                };
                                internalIndex++;
                                shapeInfoDataRight.shapeBorderOptions.Add(narrowingAridsTemp);
                            }
                        }
                    }
                }
            }
            if (shapeInfoDataRight.shapeBorderOptions.Any())
            {
                // Covers the needles from the span start up to, but not including, the leftmost
                // option. For example, Start 10 and a first option at 14 give countNeedles 4,
                // which is needles 10 to 13.
                SingleRangeInfoOfPattern collectionRange = new()
                {
                    position = entry.span.Start,
                    countNeedles = shapeInfoDataRight.shapeBorderOptions.First().position - entry.span.Start,
                    direction = shapeInfoDataRight.shapeBorderOptions.First().direction,
                    coverWidth = shapeInfoDataRight.shapeBorderOptions.First().coverWidth,
                    isBelow = shapeInfoDataRight.shapeBorderOptions.First().isBelow,
                    ke = shapeInfoDataRight.shapeBorderOptions.First().ke,
                    formModuleKey = shapeInfoDataRight.shapeBorderOptions.First().formModuleKey,
                    shapeRangesMarkRow = shapeRangesMarkRow.ToList(),
                    shapeRangesSteppingRow = shapeRangesSteppingRow.ToList(),
                    steppingRow = rowStepping,
                    markRow = row,
                };
                shapeInfoDataRight.collectionRange = collectionRange;
                rangeInfosOfPattern.Add(shapeInfoDataRight);
            }
            // Incremented once per inside range, after both sides are handled.
            ++shapeIndex;
        }
        // Runs over the whole list, including entries it already held when the method was called,
        // so those are recalculated too.
        foreach (var rangeInfo in rangeInfosOfPattern)
        {
            if (rangeInfo.isLeft)
            {
                // Left options are in descending position, so each count is the gap to the next
                // option. For example, positions 25, 24, 20 with startPos 10 give counts 1 and 4,
                // then 11 for the last, and flags true, true, false.
                for (int i = 0; i < rangeInfo.shapeBorderOptions.Count() - 1; i++)
                {
                    rangeInfo.shapeBorderOptions[i].countNeedles = rangeInfo.shapeBorderOptions[i].position - rangeInfo.shapeBorderOptions[i + 1].position;
                    // A gap of 1 means the next option sits on the neighbouring needle.
                    if (1 == rangeInfo.shapeBorderOptions[i].countNeedles)
                    {
                        rangeInfo.shapeBorderOptions[i].isPositionFalte = true;
                    }
                    else if (0 <= i - 1 &&
                             rangeInfo.shapeBorderOptions[i - 1].isPositionFalte &&
                             1 == Math.Abs(rangeInfo.shapeBorderOptions[i - 1].position - rangeInfo.shapeBorderOptions[i].position))
                    {
                        // An option whose own gap is larger is still flagged when the previous
                        // option was flagged and lies one needle away.
                        rangeInfo.shapeBorderOptions[i].isPositionFalte = true;
                    }
                }
                // The last option counts down to and including startPos, for example 20 - 10 + 1 =
                // 11.
                rangeInfo.shapeBorderOptions.Last().countNeedles = rangeInfo.shapeBorderOptions.Last().position - rangeInfo.startPos + 1;

                // The last option has no next neighbour, so it takes the flag only from a flagged
                // second-to-last option one needle away. With a single option the index is -1 and
                // this is skipped.
                Int32 i64Index = rangeInfo.shapeBorderOptions.Count() - 2;
                if (0 <= i64Index &&
                    rangeInfo.shapeBorderOptions[i64Index].isPositionFalte &&
                    1 == Math.Abs(rangeInfo.shapeBorderOptions[i64Index].position - rangeInfo.shapeBorderOptions.Last().position))
                {
                    rangeInfo.shapeBorderOptions.Last().isPositionFalte = true;
                }
            }
            else
            {
                // Right options are in ascending position. For example, positions 14, 15, 19 in a
                // span starting at 10 with Count 20 give counts 1 and 4, then 30 - 19 = 11 for the
                // last.
                for (int i = 0; i < rangeInfo.shapeBorderOptions.Count() - 1; i++)
                {
                    rangeInfo.shapeBorderOptions[i].countNeedles = rangeInfo.shapeBorderOptions[i + 1].position - rangeInfo.shapeBorderOptions[i].position;
                    if (1 == rangeInfo.shapeBorderOptions[i].countNeedles)
                    {
                        rangeInfo.shapeBorderOptions[i].isPositionFalte = true;
                    }
                    else if (0 <= i - 1
                        && rangeInfo.shapeBorderOptions[i - 1].isPositionFalte
                        && 1 == Math.Abs(rangeInfo.shapeBorderOptions[i - 1].position - rangeInfo.shapeBorderOptions[i].position))
                    {
                        rangeInfo.shapeBorderOptions[i].isPositionFalte = true;
                    }
                }
                // The last option counts up to the exclusive end of the span.
                rangeInfo.shapeBorderOptions.Last().countNeedles = rangeInfo.startPos + rangeInfo.spanCount - rangeInfo.shapeBorderOptions.Last().position;

                // Same neighbour rule as on the left side.
                Int32 i64Index = rangeInfo.shapeBorderOptions.Count() - 2;
                if (0 <= i64Index &&
                    rangeInfo.shapeBorderOptions[i64Index].isPositionFalte &&
                    1 == Math.Abs(rangeInfo.shapeBorderOptions[i64Index].position - rangeInfo.shapeBorderOptions.Last().position))
                {
                    rangeInfo.shapeBorderOptions.Last().isPositionFalte = true;
                }
            }
        }
        // Range marks follow list order: the first option gets StartRange and the last EndRange. With
        // three or more options the second gets SecondBorderMark (MinorStart) and the inner rest
        // InnerBorderMark (MinorEnd). A
        // single option ends up as EndRange, because the second assignment overwrites the first.
        foreach (var rangeInfo in rangeInfosOfPattern)
        {
            rangeInfo.shapeBorderOptions.First().rangeMark = Data.PatternData.State.NeedleRangeMark.StartRange;
            rangeInfo.shapeBorderOptions.Last().rangeMark = Data.PatternData.State.NeedleRangeMark.EndRange;
            if (rangeInfo.shapeBorderOptions.Count() >= 3) rangeInfo.shapeBorderOptions.ElementAt(1).rangeMark = SecondBorderMark;
            // Runs only with four or more options and leaves out the first two and the last.
            for (int i = 2; i < rangeInfo.shapeBorderOptions.Count() - 1; i++)
            {
                rangeInfo.shapeBorderOptions.ElementAt(i).rangeMark = InnerBorderMark;
            }
        }
    }

    /// <summary>
    /// Returns the row's shape ranges, joining neighbours that belong to the same multi piece but
    /// to different kw pieces, touch without a gap and are both inside. For example, [0,10) and
    /// [10,15) become one range with Start 0 and Count 15.
    /// </summary>
    private List<ShapeRangeInfo> GetTheShapeRangesInsideOutside(Phx.Components.Data.PatternData.State.IRowData row)
    {
        // Copied into a list so the ranges can be indexed in order.
        List<ShapeRangeInfo> shapeRanges = sharedMethods.GetShapeRangesInsideOutside(row).ToList();

        List<ShapeRangeInfo> newList = new List<ShapeRangeInfo>();
        // Holds the range being grown until a range arrives that cannot be joined to it.
        ShapeRangeInfo tempRange = new();
        for (int i = 0; i < shapeRanges.Count;)
        {
            if (i == 0)
            {
                tempRange = shapeRanges[i];
                i++;
            }
            else
            {
                // Each new range is compared with the grown range, whose kwPieceNumber stays that
                // of the range it began with. A third range sharing that first kw piece number is
                // therefore not joined, even when contiguous.
                if (
                    (tempRange.multiPieceNumber == shapeRanges[i].multiPieceNumber) &&
                    (tempRange.kwPieceNumber != shapeRanges[i].kwPieceNumber) &&
                    (tempRange.span.Start + tempRange.span.Count == shapeRanges[i].span.Start) &&
                    (!tempRange.outside) &&
                    (!shapeRanges[i].outside))
                {
                    // Only the count grows. The start and the other fields remain those of the
                    // first range in the chain.
                    tempRange.span.Count += shapeRanges[i].span.Count;
                    i++;
                }
                else
                {
                    // Stores the finished range and starts growing from the current one.
                    newList.Add(tempRange);
                    tempRange = shapeRanges[i];
                    i++;
                }
            }
        }
        // The range still being grown when the loop ends is stored here.
        newList.Add(tempRange);
        return newList;
    }
}
