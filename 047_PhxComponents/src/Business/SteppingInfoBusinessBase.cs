/*
 * Builds the display text for a shape's knitting steps: one step string per main shape line, text
 * for knitting ranges with their action and yarn, yarn descriptions for a colour, and labels for
 * total width and height. GetSteppingInfoOfShapeElement walks the main lines half by half. It
 * pairs mirrored lines so each pair is reported once and switches to V-neck handling once
 * IsBeginOfVNeck detects it. It formats each line through CreateStepInfoData.
 * GetKnittingRangeYarnAndModuleText relies on GetYarnString for the colour part. The width and
 * height labels look up stitch densities by the fabric piece's keys and divide by 2.54 for inch
 * display when input is not in cm.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Infrastructure.Datastructures;

namespace Phx.Components.Business;

/// <summary>
/// Abstract base; a derived class passes in the ShapingBase, which is then exposed through the
/// Shaping property required by the interfaces.
/// </summary>
internal abstract class SteppingInfoBusinessBase : ISteppingInfoBusinessBase, IShapingBusinessBase
{
    protected SteppingInfoBusinessBase(ShapingBase shaping)
    {
        this.Shaping = shaping;
    }

    /// <summary>
    /// Set only by the constructor and never reassigned afterwards.
    /// </summary>
    public ShapingBase Shaping { get; }

    /// <summary>
    /// Gets the stepping information of the current shape geometry.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element data view model.</param>
    /// <returns></returns>
    public IEnumerable<KeyValuePair<ITableItemShapeLineViewModel, string>> GetSteppingInfoOfShapeElement(
        IShapeElementDataViewModel shapeElementDataViewModel)
    {
        // Resolved from the DI container on every call; its SingleShapeBusiness and
        // GradingPointBusiness answer the mirroring questions used below.
        var shapingGrading = DependencyInjectionFactory.GetInstance<IShapingGrading>();
        var singleShapeDataViewModel = shapeElementDataViewModel.SingleShapeDataViewModel;
        var shapeElement = shapeElementDataViewModel.ShapeElementData;
        var singleShape = shapeElement?.SingleShape;
        // A null ShapeElementData or a missing single shape yields an empty sequence rather than
        // throwing.
        if (singleShape == null)
        {
            yield break;
        }

        // Grading point keys of lines already reported; a mirrored line is skipped when its own
        // key or its mirrored partner's key is in here.
        var shapeLineKeysAlreadyStep = new List<Key16>();
        var refShapeLine = singleShape.TableShapeLine;

        // Each shape line key is mapped to its main line in the view model collection, and keys
        // with no main line become null and are dropped by OfType. The list keeps the order of
        // ShapeLineKeys, and the loop consumes it until it is empty.
        var shapeLinesCollection =
            shapeElementDataViewModel.ShapeLineKeys
                .Select(
                    shapeLineKeys =>
                    shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(
                        it => it.Key.Key == shapeLineKeys.Key && it.IsMainLine))
                .OfType<ITableItemShapeLineViewModel>()
                .ToList();

        // The walk starts on the left half; isVNeck can only switch from false to true.
        var currentLinelocation = LineLocation.LeftHalf;
        var isVNeck = false;
        // Each pass that finds a line removes it, and possibly its mirror. A pass that finds no
        // line in the current half only toggles the half and searches again.
        while (shapeLinesCollection.Any())
        {
            // Before the V-neck, the earliest remaining line of the half is taken. Afterwards the
            // latest one is taken, so the V-neck part is consumed from the end of the key order.
            var shapeLineRight = (!isVNeck)
                ? shapeLinesCollection.FirstOrDefault(g => g.LineLocationForMainLine == currentLinelocation)
                : shapeLinesCollection.LastOrDefault(g => g.LineLocationForMainLine == currentLinelocation);

            // Example: only right-half lines remain while the location is LeftHalf, so the
            // location flips to RightHalf and the next pass picks the first right-half line.
            if (shapeLineRight == null)
            {
                currentLinelocation = (currentLinelocation == LineLocation.LeftHalf) ? LineLocation.RightHalf : LineLocation.LeftHalf;
                continue;
            }

            // The following line in the base table is looked up only to decide whether the half
            // must be switched for the next pass.
            var nextShapeLineKey = BasicShapeLineFcts.GetNextLineCom(refShapeLine, shapeElement, shapeLineRight.Key, true);
            var nextShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(sl => sl.Key.Key == nextShapeLineKey.Key);
            var isShapeLineMirrored = shapingGrading.SingleShapeBusiness.IsShapeLineMirroredOverOrigin(shapeLineRight);
            // Switching here does not affect the current line, which is already chosen; it changes
            // which half the next pass searches.
            if (isShapeLineMirrored == false && nextShapeLine != null)
            {
                // If the next line is also mirrored the current line is part of the left half and therefore was skipped
                if (shapingGrading.SingleShapeBusiness.IsShapeLineMirroredOverOrigin(nextShapeLine))
                {
                    currentLinelocation = (currentLinelocation == LineLocation.LeftHalf) ? LineLocation.RightHalf : LineLocation.LeftHalf;
                }
            }

            // A line is reported unless it is start geometry, or it is mirrored and either its
            // grading point or its mirror over the vertical origin axis was already reported.
            var shapeLineRightGradingPoint = shapeLineRight.TableItemGradingPointViewModel;

            // Stepping for start geometry makes no sense!
            if (!((isShapeLineMirrored && (shapeLineKeysAlreadyStep.Contains(shapeLineRightGradingPoint.Key) || shapeLineKeysAlreadyStep.Contains(shapingGrading.GradingPointBusiness.GetMirroredGradingPointOfVerticalOriginAxis(shapeLineRightGradingPoint).Key))) || shapeLineRight.IsStartGeometry))
            {
                // The key is recorded before yielding so that the mirrored partner handled in a
                // later pass is recognised as already stepped.
                shapeLineKeysAlreadyStep.Add(shapeLineRightGradingPoint.Key);
                yield return
                    new KeyValuePair<ITableItemShapeLineViewModel, string>(
                        shapeLineRight,
                        CreateStepInfoData(shapeLineRight, isShapeLineMirrored, isVNeck));
            }

            // Mirrored -> we need to mirror the deletion
            if (isShapeLineMirrored)
            {
                // Removing the mirror partner over the origin means a symmetric pair produces a
                // single entry.
                var shapeLineLeft = shapingGrading.SingleShapeBusiness.GetMirroredOverOriginShapeLine(shapeLineRight);
                if (shapeLineLeft != null)
                {
                    shapeLinesCollection.Remove(shapeLineLeft);
                }
            }

            shapeLinesCollection.Remove(shapeLineRight);

            // The V-neck test runs on the lines that remain after this pass's removals, and once
            // it returns true it is not evaluated again.
            if (isVNeck == false)
            {
                // Only once!
                isVNeck = this.IsBeginOfVNeck(shapeLinesCollection);
            }
        }
    }

    /// <summary>
    /// Collects step text for free shape marks keyed by grading point, yielding position text plus
    /// knitting action name per mark.
    /// </summary>
    public IEnumerable<string[]> GetFreeShapeMarkPositionsAndNames(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        Dictionary<ITableItemGradingPointViewModel, string> steppings = new Dictionary<ITableItemGradingPointViewModel, string>();

        var fabricpieceVm = singleShapeDataViewModel.FabricPieceViewModel;

        foreach (var freeMarkTableItem in singleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(mti => mti.ShapeMarkKind == ShapeMarkKind.Free))
        {
            // A free mark that points to a grading point the fabric piece does not have is skipped.
            var freeMarkGp = fabricpieceVm.GetGradingPoints().FirstOrDefault(gp => gp.Key.Key == freeMarkTableItem.GradingPointKey.Key);
            if (freeMarkGp != null && false /* freeMarkGp.OriginKind == OriginKind.Normal (other version) */)
            {
                if (freeMarkTableItem.KnittingElement.Id != Guid.Empty)
                {
                    bool isMirrored = false;
                    if (freeMarkGp.IsMirroredOnVerticalOriginAxis)
                    {
                        foreach (var item in freeMarkGp.GradingPointDependenciesCollection)
                        {
                            if (item.IsMirroredOnVerticalOriginAxis)
                            {
                                var mirroredGp = item.KindMirrorGradingPointMirroredViewModel;
                                if (mirroredGp != null)
                                {

                                    var mirroredShapeMark = singleShapeDataViewModel.FreeTableItemShapeMarkCollection.FirstOrDefault(sm => sm.GradingPointKey.Key == mirroredGp.Key.Key);
                                    if (mirroredShapeMark?.KnittingElement.Id == freeMarkTableItem.KnittingElement.Id &&
                                        (mirroredGp == null || !steppings.ContainsKey(mirroredGp)))
                                    {
                                        isMirrored = true;
                                    }
                                }
                            }
                        }
                    }

                    StringBuilder actionConfiguration = new StringBuilder();

                    if (!isMirrored)
                    {
                        actionConfiguration.Append((freeMarkTableItem.AbsolutePositionXInStitches < 0) ? "<" : ">");
                    }

                    var knittingAction = freeMarkTableItem.KnittingActionIdentifierViewModel;

                    actionConfiguration.Append(freeMarkTableItem.AbsolutePositionYInStitches - freeMarkTableItem.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView);
                    actionConfiguration.Append("; ");
                    actionConfiguration.Append(freeMarkTableItem.AbsolutePositionXInStitches);
                    actionConfiguration.Append(":");

                    steppings.Add(freeMarkGp, actionConfiguration.ToString());

                    yield return new string[] { actionConfiguration.ToString(), knittingAction.KnittingActionViewModel.Name };

                }
            }
        }
    }

    /// <summary>
    /// Produces one [range, text] pair per distinct range start row across all range attribute
    /// items of the shape.
    /// </summary>
    public IEnumerable<string[]> GetKnittingRangeYarnAndModuleText(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Keyed by the range's From row; if a later range has the same start row it is ignored, so
        // the first one encountered wins.
        Dictionary<int, string[]> dictItems = new AutoDictionary<int, string[]>();

        var patternProjectDataViewModel = singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel;
        foreach (IRangeAttributeItem rangeAttributeItem in singleShapeDataViewModel.SingleShape.RangeAttributeItems)
        {
            foreach (Data.Range<ushort> ranged in rangeAttributeItem.RowRanges)
            {
                if (dictItems.ContainsKey(ranged.From) == false)
                {
                    // A range with neither a fill element nor a colour produces no entry at all.
                    if (rangeAttributeItem.FillElement.IsEmpty == false ||
                        rangeAttributeItem.ColorKey.Key != Key16.Empty.Key)
                    {
                        StringBuilder description = new StringBuilder();
                        StringBuilder stepText = new StringBuilder();

                        // Description is "From-To " with a trailing space, e.g. rows 10 to 20 give
                        // "10-20 ".
                        description.Append(string.Format($"{ranged.From}-{ranged.To} "));
                        if (rangeAttributeItem.FillElement.IsEmpty == false)
                        {
                            // The fill element is resolved to a knitting action item; when none is
                            // found the action name is simply left out.
                            var actionItem = patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(rangeAttributeItem.FillElement.Id);
                            if (actionItem != null)
                            {
                                stepText.Append(string.Format(actionItem.Name));
                                stepText.Append(" ");
                            }
                        }

                        if (rangeAttributeItem.ColorKey.Key != Key16.Empty.Key)
                        {
                            // Yarn text is built from the base shape element. An empty result
                            // falls back to "#" plus the colour key, e.g. key 5 gives "#5".
                            string yarnText = this.GetYarnString(singleShapeDataViewModel.BaseShapeElementDataViewModel, rangeAttributeItem.ColorKey);
                            if (yarnText == string.Empty)
                            {
                                yarnText = new StringBuilder("#").Append(rangeAttributeItem.ColorKey.Key).ToString();
                            }

                            stepText.Append(yarnText);
                        }

                        dictItems.Add(ranged.From, new string[] { description.ToString(), stepText.ToString() });
                    }
                }
            }
        }

        // Entries are returned by descending start row, so the highest range comes first.
        foreach (var line in dictItems.OrderByDescending(line => line.Key))
        {
            yield return line.Value;
        }
    }

    /// <summary>
    /// Gets the yarn string.
    /// </summary>
    /// <param name="shapeElementDataViewModel">The shape element.</param>
    /// <param name="colorKey">The color key.</param>
    /// <returns></returns>
    /// <remarks>
    ///  rowInfoWithModuleInfo => shapeElementDataViewModel.
    /// </remarks>
    public string GetYarnString(IShapeElementDataViewModel shapeElementDataViewModel, Key16 colorKey, string? rowInfoWithModuleInfo = null)
    {
        // A null prefix is treated as empty so the length-based indentation below works.
        if (rowInfoWithModuleInfo == null)
        {
            rowInfoWithModuleInfo = string.Empty;
        }

        ITableRefYarnToColorAssignment? tableRefYarnToColorAssignmentDataTable = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.DataTable;
        ITableRefYarn? tableRefYarnToColorAssignmentDataTable2 = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel.DataTable;
        // Without both tables or with an empty colour key, the prefix is returned unchanged.
        if (tableRefYarnToColorAssignmentDataTable == null || colorKey.Key == Key16.Empty.Key || tableRefYarnToColorAssignmentDataTable2 == null)
        {
            // There is no yarn assigned to that colour, or there is no own item yet!
            return rowInfoWithModuleInfo;
        }

        // All assignment rows for this colour, matched by MainIndex against the colour key.
        var rowWithYarnAssignment = tableRefYarnToColorAssignmentDataTable.Where(item => item.MainIndex == colorKey.Key).ToList();
        StringBuilder builder = new StringBuilder();
        bool isFirst = true;
        foreach (var itemRef in rowWithYarnAssignment)
        {
            bool isSubElement = itemRef.IsSubItem;
            // A single assignment row is printed directly. When there are several, only the sub
            // items are printed and the main row is skipped.
            if (rowWithYarnAssignment.Count <= 1 || isSubElement)
            {
                ITableItemRefYarn? yarn;
                // Rows with an empty yarn key, or whose yarn is not in the yarn table, contribute
                // nothing.
                if (itemRef.YarnKey.Key != Key16.Empty.Key && tableRefYarnToColorAssignmentDataTable2.TryGetValue(itemRef.YarnKey, out yarn) && yarn != null)
                {
                    // The first printed yarn gets the prefix. Each further yarn starts a new line
                    // indented by as many spaces as the prefix has characters, e.g. a 6-character
                    // prefix gives 6 spaces, so the yarns line up.
                    if (isFirst)
                    {
                        builder.Append(rowInfoWithModuleInfo);
                        isFirst = false;
                    }
                    else
                    {
                        builder.AppendLine();
                        for (int index = 0; index < rowInfoWithModuleInfo.Length; index++)
                        {
                            builder.Append(" ");
                        }
                    }

                    // Produces "ThreadCount x [YarnNumber] QualityUnit Quality/ThreadsInYarn
                    // Description" for each yarn.
                    builder.Append(itemRef.ThreadCount);
                    builder.Append(" x [");
                    builder.Append(yarn.YarnNumber);
                    builder.Append("] ");
                    builder.Append(yarn.QualityUnit);
                    builder.Append(" ");
                    builder.Append(yarn.Quality);
                    builder.Append("/");
                    builder.Append(yarn.ThreadsInYarn);

                    builder.Append(" ");
                    builder.Append(yarn.Description);
                }
            }
        }

        // If no yarn matched, the result is empty and the prefix is dropped too;
        // GetKnittingRangeYarnAndModuleText relies on that empty string for its "#" fallback.
        return builder.ToString();
    }

    /// <summary>
    /// Formats one text line for the main line and for each of its stepping sub lines, separated by
    /// newlines.
    /// </summary>
    private static string CreateStepInfoData(
        ITableItemShapeLineViewModel shapeLine,
        bool shapeLineIsMirrored,
        bool insideVNeck)
    {
        StringBuilder stepInfoBuilder = new StringBuilder();
        var refShapeLine = shapeLine.ShapeElementDataViewModel.ShapeElementData.SingleShape.TableShapeLine;
        var shapeElementData = shapeLine.ShapeElementDataViewModel.ShapeElementData;

        StringBuilder halfName = new StringBuilder();
        // Only base elements get a prefix: the V-neck symbol inside the V-neck, then "< " or "> "
        // by half for unmirrored lines. Mirrored lines carry no side marker.
        if (shapeElementData.ShapeElementType == ShapeElementType.Base)
        {
            if (insideVNeck)
            {
                halfName.Append(SteppingInfoDefinitions.VNeckSymbol);
            }

            if (shapeLineIsMirrored == false)
            {
                if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                {
                    halfName.Append("< ");
                }
                else
                {
                    halfName.Append("> ");
                }
            }
        }

        // Collects the main line and all its sub lines, i.e. every key whose main number equals
        // this line's MainIndex.
        var shapeLineKeysOfStepLine = shapeElementData.ShapeLineKeys.Where(s => s.GetShapeLineMainNumber() == shapeLine.MainIndex).ToList();

        // The loop below walks backwards. Reversing first means V-neck lines print in key order:
        // keys [A,B,C] normally print C,B,A, but inside the V-neck they print A,B,C.
        if (insideVNeck)
        {
            // order like seen in the pattern on the mena device!
            List<Key16> orderedList = new List<Key16>();
            for (int i = shapeLineKeysOfStepLine.Count - 1; i >= 0; i--)
            {
                orderedList.Add(shapeLineKeysOfStepLine[i]);
            }

            shapeLineKeysOfStepLine = orderedList;
        }

        bool isFirst = true;
        for (int i = shapeLineKeysOfStepLine.Count - 1; i >= 0; i--)
        {
            Key16 key = shapeLineKeysOfStepLine[i];
            var sl = refShapeLine[key];
            // With one key that line is printed. With several, only sub items are printed, so the
            // main line does not duplicate them.
            if (shapeLineKeysOfStepLine.Count <= 1 || sl.IsSubItem) // Only display the sub item if there are sub items!
            {
                // Sub lines that only mark a stitch density transition are left out of the text.
                if (sl.IsStitchDensityTransitionForSubLine)
                {
                    continue;
                }

                // Own or subitem
                int x = 0;
                double y;
                int fact;
                StringBuilder sign = new StringBuilder();
                int groupOperation = 0;

                // Hand knitting uses the course and stitch values for hand knitting; otherwise the
                // machine stepping values are used. A zero stepping factor suppresses the line in
                // either mode.
                if (shapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeData.Grading.GradingProperties.IsHandKnittingMethod)
                {
                    if (sl.SteppingFactorHandKnitting == 0)
                    {
                        continue;
                    }

                    // Inside the V-neck the vertical value is negated.
                    y = insideVNeck ? -sl.LineHandKnittingYInCourses : sl.LineHandKnittingYInCourses;
                    fact = sl.SteppingFactorHandKnitting;
                    // A zero or negative x gets '-', and only a strictly positive x gets '+'.
                    if (sl.LineHandKnittingXInStitches > 0)
                    {
                        sign.Append('+');
                    }
                    else
                    {
                        sign.Append('-');
                    }

                    if (!sl.LineHandKnittingXInStitches.Equals(0.0) || sl.SteppingFactorHandKnitting != 1)
                    {
                        // The absolute value is cast to short, which truncates the fraction, e.g.
                        // 2.7 becomes 2.
                        x = (short)Math.Abs(sl.LineHandKnittingXInStitches);
                    }
                }
                else
                {
                    // Machine knitting
                    if (sl.SteppingFactor == 0)
                    {
                        continue;
                    }

                    y = insideVNeck ? -sl.LineSteppingYInStitches : sl.LineSteppingYInStitches;
                    fact = sl.SteppingFactor;
                    if (sl.LineSteppingXInStitches > 0)
                    {
                        sign.Append('+');
                    }
                    else
                    {
                        sign.Append('-');
                    }

                    if (sl.LineSteppingXInStitches != 0 || sl.SteppingFactor != 1)
                    {
                        x = Math.Abs(sl.LineSteppingXInStitches);
                    }

                    // A group operation is only shown for machine knitting and only when a group
                    // factor id is set.
                    if (sl.GroupFactorId > 0)
                    {
                        groupOperation = sl.GroupFactor;
                    }
                }

                // A newline separates entries, and the half prefix is repeated at the start of
                // every entry.
                if (isFirst == false)
                {
                    stepInfoBuilder.AppendLine();
                }

                stepInfoBuilder.Append(halfName);

                // Detects a fractional part of at least one half. For y=3.5, 6 != 7 gives "3.5" in
                // invariant format; for y=4 both sides are 8, so 4 is appended as is. For y=3.25
                // both sides are 6, so the default double text is used.
                if ((int)y * 2 != (int)(y * 2.0))
                {
                    stepInfoBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0:N1}", y));
                }
                else
                {
                    stepInfoBuilder.Append(y);
                }

                // Example: y=4, x=2, fact=3, positive sign and prefix "< " give "< 4+2+3". When x
                // is 0, only "< 4" remains.
                if (x != 0)
                {
                    stepInfoBuilder.Append($"{sign}{x}{sign}{fact}");
                }

                // Appended as " |-n", e.g. group factor 2 gives " |-2".
                if (groupOperation > 0)
                {
                    stepInfoBuilder.Append($" |-{groupOperation}");
                }

                isFirst = false;
            }
        }

        return stepInfoBuilder.ToString();
    }

    /// <summary>
    /// True only when both halves still have lines, the first line of each half has a negative Y
    /// size, and no line in either half has a positive Y size. An empty list gives false.
    /// </summary>
    private bool IsBeginOfVNeck(IList<ITableItemShapeLineViewModel> mainLines)
    {
        if (!mainLines.Any())
        {
            return false;
        }

        var shapeLineDw = mainLines.FirstOrDefault(g => g.LineLocationForMainLine == LineLocation.LeftHalf);
        // The first left line must step strictly downward; a zero Y size there already rules out a
        // V-neck.
        if (shapeLineDw == null || shapeLineDw.LineSizeYInStitches >= 0)
        {
            return false;
        }

        // Other hall part has up steps?
        foreach (var item in mainLines)
        {
            if (item.LineLocationForMainLine == LineLocation.LeftHalf)
            {
                if (item.LineSizeYInStitches > 0)
                {
                    return false;
                }
            }
        }

        // Is there a up step in the right half, if ok, the V-Neck has started!
        shapeLineDw =
            mainLines.FirstOrDefault(
                g => g.LineLocationForMainLine == LineLocation.RightHalf);
        // The same checks are repeated for the right half; any failure there also gives false.
        if (shapeLineDw == null || shapeLineDw.LineSizeYInStitches >= 0)
        {
            return false;
        }

        // Other hall part has up steps?
        foreach (var item in mainLines)
        {
            if (item.LineLocationForMainLine == LineLocation.RightHalf)
            {
                if (item.LineSizeYInStitches > 0)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Non-base elements get no width label.
    /// </summary>
    public string GetTotalWidth(IShapeElementDataViewModel shapeElementDataViewModel)
    {
        if (shapeElementDataViewModel.ShapeElementType != ShapeElementType.Base)
        {
            return string.Empty;
        }

        var pattern = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
        ITableItemFabricPieceViewModel fabricPieceVm = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
        ISingleShapeDataViewModel shape = shapeElementDataViewModel.SingleShapeDataViewModel;

        string stepInfo;
        double patternRows = 1;
        bool vanish = false;

        // The stitch density pattern is found by the fabric piece's pattern key; without one the
        // label is empty.
        var patternStep = pattern.Items.FirstOrDefault(item => item.Key.Key == fabricPieceVm.StitchDensityPatternKey.Key);

        if (patternStep == null)
        {
            return string.Empty;
        }

        // A missing needle check count marks the label as width-only; patternRows then stays 1.
        if (patternStep.NeedlesAfterKnitForChecking == null)
        {
            vanish = true;
        }
        else
        {
            patternRows = (double)patternStep.NeedlesAfterKnitForChecking;
        }

        double distance_vm_left = 0, distance_vm_right = 0;
        // Left and right base lines give distances to the vertical axis with the fabric rotation
        // applied; a missing side counts as 0 and the width is the absolute difference.
        var lineSizeLeft = BasicShapeLineFcts.GetLeftBaseLineCom(shape.SingleShape.BaseShapeElement, shape.TableShapeLineViewModel.DataTable);
        var lineSizeRight = BasicShapeLineFcts.GetRightBaseLineCom(shape.SingleShape.BaseShapeElement, shape.TableShapeLineViewModel.DataTable);

        if (lineSizeLeft != null)
        {
            distance_vm_left = lineSizeLeft.AbsolutePositionInCm.GetAngledDistanceToVerticalAxis(fabricPieceVm.RotationAngle);
        }

        if (lineSizeRight != null)
        {
            distance_vm_right = lineSizeRight.AbsolutePositionInCm.GetAngledDistanceToVerticalAxis(fabricPieceVm.RotationAngle);
        }

        double distance_vm = Math.Abs(distance_vm_right - distance_vm_left);

        // Width is scaled by Needles over the checked needle count, e.g. 40 cm with 50 needles and
        // check value 40 gives 50.
        double convert_vanish_to_pattern = (distance_vm * patternStep.Needles) / patternRows;

        if (!fabricPieceVm.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm)
        {
            distance_vm /= 2.54;
            convert_vanish_to_pattern /= 2.54;
        }

        if (vanish)
        {
            // Without a check value, only the measured width is shown, with one decimal in
            // invariant format.
            stepInfo = string.Format(CultureInfo.InvariantCulture, "[ ↔ {0:N1} :   ]", distance_vm);
        }
        else
        {
            stepInfo = string.Format(CultureInfo.InvariantCulture, "[ ↔ {0:N1} : {1:N1}]", distance_vm, convert_vanish_to_pattern);
        }

        return stepInfo;
    }

    /// <summary>
    /// Non-base elements get no height label.
    /// </summary>
    public string GetTotalHeight(IShapeElementDataViewModel shapeElementDataViewModel)
    {
        if (shapeElementDataViewModel.ShapeElementType != ShapeElementType.Base)
        {
            return string.Empty;
        }

        string stepInfo;
        double patternRows = 1, vanishRows = 1;
        bool vanish = false;

        var pattern = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
        ITableItemFabricPieceViewModel fabricPieceVm = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
        ISingleShapeDataViewModel shape = shapeElementDataViewModel.SingleShapeDataViewModel;

        var patternStep = pattern.Items.FirstOrDefault(item => item.Key.Key == fabricPieceVm.StitchDensityPatternKey.Key);

        if (patternStep == null)
        {
            return string.Empty;
        }

        // A missing row check count switches to the height-only label, as in the width case.
        if (patternStep.RowsAfterKnitForChecking == null)
        {
            vanish = true;
        }
        else
        {
            patternRows = (double)patternStep.RowsAfterKnitForChecking;
        }

        // A start stitch density key is required; if it is empty or not found in the table, the
        // label is empty.
        if (fabricPieceVm.StitchDensityStartKey.Key == Key16.Empty.Key)
        {
            return string.Empty;
        }

        var vanishStep = pattern.Items.FirstOrDefault(item => item.Key.Key == fabricPieceVm.StitchDensityStartKey.Key);

        if (vanishStep == null)
        {
            return string.Empty;
        }

        if (vanishStep.RowsAfterKnitForChecking == null)
        {
            vanish = true;
        }
        else
        {
            vanishRows = (double)vanishStep.RowsAfterKnitForChecking;
        }

        // Offset is the highest Y of non-sub start lines, at least 0 thanks to the appended 0. It
        // is scaled by the start density's Rows over its check rows, e.g. Y 5, Rows 30, check 25
        // gives 6.
        double distance_vm_offset = shape.TableShapeLineViewModel.DataTable
            .Where(sl => sl.IsStartForMainLine && !sl.IsSubItem)
            .Select(line => line.AbsolutePositionInCm.Y)
            .Concat(new double[] { 0 }).Max() * vanishStep.Rows / vanishRows;

        // Get the greatest distance to the vertical origin axis; while calculating the distance we may need to take care of the rotation angle of the fabric piece
        double distance_vm = shape.TableShapeLineViewModel.DataTable
            .Where(sl => !sl.IsSubItem)
            .Select(line => line.AbsolutePositionInCm.GetAngledDistanceToHorizontalAxis(fabricPieceVm.RotationAngle))
            .Concat(new double[] { 0 })
            .Max();

        // Accumulates the converted height, either line by line below or in one step for rotated
        // pieces.
        double convert_vanish_to_pattern = 0;

        // For an unrotated piece, the line at maximum height is found by exact Y equality. Base
        // element lines on its half are then summed in key order, each upward-stepping line
        // converted by its own stitch density.
        if (fabricPieceVm.RotationAngle == 0)
        {
            var lines = shape.TableShapeLineViewModel.DataTable;
            var lineMax = lines.FirstOrDefault(sl =>
                !sl.IsSubItem &&
                sl.AbsolutePositionInCm.Y.Equals(distance_vm));
            if (lineMax == null)
            {
                return null;
            }

            bool doNotUseNextLinePosition = false;
            foreach (var key in shape.SingleShape.BaseShapeElement.ShapeLineKeys)
            {
                if (lines[key].LineLocationForMainLine == lineMax.LineLocationForMainLine)
                {
                    // After the maximum line is reached, its sub items are still summed, but the
                    // next main line stops the walk.
                    if (doNotUseNextLinePosition && lines[key].IsSubItem == false)
                    {
                        break;
                    }

                    var stitchDensitityKey = lines[key].StitchDensityKey;
                    if (lines[key].LineSteppingYInStitches > 0 && stitchDensitityKey.Key != Key16.Empty.Key)
                    {
                        var stitchDensity =
                            pattern.Items.FirstOrDefault(
                                item => item.Key.Key == stitchDensitityKey.Key);
                        if (stitchDensity != null && stitchDensity.RowsAfterKnitForChecking != null)
                        {
                            // Each line's Y size in cm is scaled by its density's Rows over its
                            // checked rows.
                            convert_vanish_to_pattern += lines[key].LineSizeYInCm *
                        (stitchDensity.Rows / (double)
                         stitchDensity.RowsAfterKnitForChecking);
                        }
                        else
                        {
                            // Without a usable density the raw cm size is added and the label
                            // drops to height-only.
                            convert_vanish_to_pattern += lines[key].LineSizeYInCm;
                            vanish = true;
                        }
                    }

                    if (key.Key == lineMax.Key.Key)
                    {
                        doNotUseNextLinePosition = true;
                    }
                }
            }
        }
        else
        {
            // For a rotated piece, the offset is dropped and the whole height is scaled by the
            // fabric piece's pattern density.
            distance_vm_offset = 0;
            convert_vanish_to_pattern = distance_vm * patternStep.Rows / patternRows;
        }

        if (fabricPieceVm.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm == false)
        {
            distance_vm_offset /= 2.54;
            distance_vm /= 2.54;
            convert_vanish_to_pattern /= 2.54;
        }

        if (vanish)
        {
            stepInfo = string.Format(CultureInfo.InvariantCulture, "[ ↕  {0:N1} :   ]", distance_vm);
        }
        else
        {
            // Shows height, then offset plus remainder, which together equal the converted total,
            // e.g. "[ ↕  40.0 : 6.0 + 44.0 = 50.0]".
            stepInfo = string.Format(CultureInfo.InvariantCulture, "[ ↕  {0:N1} : {1:N1} + {2:N1} = {3:N1}]", distance_vm, distance_vm_offset, convert_vanish_to_pattern - distance_vm_offset, convert_vanish_to_pattern);
        }

        return stepInfo;
    }
}
