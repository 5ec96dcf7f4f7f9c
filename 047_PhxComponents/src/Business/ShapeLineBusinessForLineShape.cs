/*
 * Edits the line-based outline of a knitted shape element: removing, inserting and mirroring main
 * lines and their sub lines, switching curve types, spreading group factors and line functions,
 * and recalculating geometry. Most operations work on table item view models and write through
 * BasicShapeLineFcts into the shape line data table, then call UpdateSingeShapeForLineShape on the
 * owning single shape. A main line and its ShapeLineMirroredViewModel are kept in step: they share
 * curve type and curve parameters, and MirrorSubLines gives them matching sub lines with
 * cross-linked ShapeLineMirroredKey values. Bulk operations save Shaping.IgnoreUpdate, set it to
 * CalculationAndRasterize and restore the saved value when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    /// <summary>
    /// Line shape variant of the shape line business logic; it reaches grading point, single shape
    /// and fabric piece services through the Shaping context it gets from the base class.
    /// </summary>
    internal class ShapeLineBusinessForLineShape : ShapeLineBusinessBase, Business.LineShape.IShapeLineBusinessForLineShape
    {
        #region Constructor

        /// <summary>
        /// Hands the shaping context to the base class; the Shaping property below reads it back
        /// with the line shape type.
        /// </summary>
        internal ShapeLineBusinessForLineShape(ShapingLineShape shaping)
            : base(shaping)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with the line shape type; the as cast returns null if
        /// base.Shaping is not a ShapingLineShape.
        /// </summary>
        public new ShapingLineShape Shaping
        {
            get { return base.Shaping as ShapingLineShape; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes the given lines from one shape element, taken from the first item, so all items
        /// are expected to belong to that element. Sub lines whose main line is not selected are
        /// deleted directly and their main lines queued for update; selected main lines go through
        /// RemoveMainShapeLineInternal in SortIndex order. Null or empty input returns without
        /// changes, before the update flag is touched.
        /// </summary>
        public void Remove(IList<ITableItemShapeLineViewModel> shapeLinesToRemove)
        {
            if (shapeLinesToRemove == null || shapeLinesToRemove.Count == 0)
            {
                return;
            }
            // Calculation and rasterizing stay suppressed while lines are removed one by one; the
            // saved state is restored near the end, before the single closing update of the shape.
            var originalIgnoreUpdateState = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            var shapeElementDataViewModel = shapeLinesToRemove.First().ShapeElementDataViewModel;
            HashSet<ITableItemShapeLineViewModel> linesToUpdate = new HashSet<ITableItemShapeLineViewModel>();
            List<ITableItemShapeLineViewModel> subLinesToRemove = new List<ITableItemShapeLineViewModel>();
            // Collects the selected sub lines. A selected sub line whose main line is also
            // selected is not queued here; it is left to the main line removal further down.
            var mainLinesToRemove = shapeLinesToRemove.Where(sl => sl.IsSubLine).ToList();
            foreach (var subLine in mainLinesToRemove)
            {
                // GetMainLine gives the owning main line of a sub line; only when that owner is
                // not selected is the sub line removed on its own and the owner queued in
                // linesToUpdate.
                if (!shapeLinesToRemove.Contains(subLine.GetMainLine()))
                {
                    subLinesToRemove.Add(subLine);
                    linesToUpdate.Add(subLine.GetMainLine());
                }
            }
            // An owner that loses sub lines, has a mirror and is on a computed curve type (not
            // Undefined, UserDefined or PresetStepping) is switched to UserDefined on both sides,
            // and MirrorSubLines rebuilds the mirror's sub lines from its own.
            foreach (var mainLine in linesToUpdate)
            {
                if (mainLine.ShapeLineMirroredViewModel != null &&
                    mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.Undefined &&
                    mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined && mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                {
                    mainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                    mainLine.ShapeLineMirroredViewModel.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                    MirrorSubLines(mainLine);
                }
            }
            if (subLinesToRemove.Any())
            {
                // Deletes all queued sub lines from the element and the shape line table in a
                // single call, by key.
                BasicShapeLineFcts.RemoveLinesCom(shapeElementDataViewModel.SingleShapeDataViewModel.SingleShape,
                shapeElementDataViewModel.ShapeElementData,
                shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                subLinesToRemove.Select(itm => itm.Key).ToList());
            }

            // Selected main lines in SortIndex order; the list is used both to find neighbours for
            // hand knitting and as the removal list below.
            var shapeLinesToUpdateForHandKnittingOnly = shapeLinesToRemove.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex).ToList();
            // For hand knitting, each main line that directly follows a removed main line on the
            // same side and is not removed itself is queued for update. Example: lines A, B, C on
            // one side in sort order with only B selected; when C is visited, last is B, so C
            // joins linesToUpdate.
            if (shapeElementDataViewModel.SingleShapeDataViewModel.SingleShape.ShapeInputType == ShapeInputType.HandKnitting)
            {
                // Enum.GetValues walks every LineLocation value, so each side is scanned on its
                // own and last starts again from null for it.
                foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
                {
                    ITableItemShapeLineViewModel? last = null;
                    foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex))
                    {
                        if (last == null)
                        {
                            last = mainLine;
                        }
                        else
                        {
                            if (shapeLinesToUpdateForHandKnittingOnly.Contains(last) && !shapeLinesToUpdateForHandKnittingOnly.Contains(mainLine))
                            {
                                linesToUpdate.Add(mainLine);
                            }

                            last = mainLine;
                        }
                    }
                }
            }

            // None of the lines queued in linesToUpdate are in this list: owners of sub lines were
            // queued only when not selected, and hand knitting followers only when not removed.
            foreach (var shapeLine in shapeLinesToUpdateForHandKnittingOnly)
            {
                RemoveMainShapeLineInternal(shapeLine, false);
            }
            

            foreach (var mainLine in linesToUpdate)
            {
                // In Steps input, a main line left with no sub lines has its remaining stepping
                // set to 0 on itself and on its mirror before its geometry is recomputed.
                if (mainLine.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Steps && mainLine.IsMainLine && !mainLine.SubTableItemShapeLineCollection.Any())
                {
                    mainLine.LineSteppingRemainingXInStitches = 0;
                    mainLine.LineSteppingRemainingYInStitches = 0;
                    if (mainLine.ShapeLineMirroredViewModel != null)
                    {
                        mainLine.ShapeLineMirroredViewModel.LineSteppingRemainingXInStitches = 0;
                        mainLine.ShapeLineMirroredViewModel.LineSteppingRemainingYInStitches = 0;
                    }
                    UpdateShapeLineGeometry(mainLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
                }

                //we need to update rows for hand knitting single shapes
                if (mainLine.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnitting && shapeElementDataViewModel.ShapeLineKeys.Contains(mainLine.Key))
                {
                    // Only lines still listed in the element's ShapeLineKeys are recalculated
                    // here.
                    UpdateShapeLineGeometry(mainLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
                }
            }
            // Restored first, so the closing update runs under the caller's own setting.
            Shaping.IgnoreUpdate = originalIgnoreUpdateState;
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);

        }

        /// <summary>
        /// Switches a main line to a new curve type, keeps its mirror in step and ends with an
        /// update of the single shape; a sub line passed in returns at once. Moving into
        /// UserDefined or PresetStepping on a main line with no sub lines inserts one sub line
        /// after the type is set.
        /// </summary>
        public void CalculateCurve(ITableItemShapeLineViewModel mainLine, ShapeCurveType curveType)
        {
            if (mainLine.IsSubLine)
            {
                return;
            }

            // Worked out before the type is overwritten: true only for a real change into
            // UserDefined or PresetStepping while the line has no sub lines. Example: a computed
            // line with no sub lines switched to UserDefined gets one sub line; the same switch on
            // a line that has sub lines inserts none.
            bool insertSubLine = mainLine.ShapeCurveTypeForMainLine != curveType &&
                                 (curveType == ShapeCurveType.UserDefined || curveType == ShapeCurveType.PresetStepping) &&
                                 !mainLine.SubTableItemShapeLineCollection.Any();
            bool steppingChanged = false;
            // Entering PresetStepping seeds the stepping extents from the current line size; a
            // line already in PresetStepping keeps its stepping values and its base points.
            if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping &&
                curveType == ShapeCurveType.PresetStepping)
            {
                mainLine.LineSteppingXInStitches = mainLine.LineSizeXInStitches;
                mainLine.LineSteppingYInStitches = mainLine.LineSizeYInStitches;
                steppingChanged = true;
            }

            if (steppingChanged)
            {
                // Runs before the curve parameters are copied to the mirror below, so the new base
                // points reach the mirror as well.
                SetPredefinedStepsBasePoints(mainLine);
            }
            mainLine.ShapeCurveTypeForMainLine = curveType;
            if (mainLine.ShapeLineMirroredViewModel != null)
            {
                if (steppingChanged)
                {
                    // The mirror takes its own size as stepping values, not those of the main
                    // line.
                    mainLine.ShapeLineMirroredViewModel.LineSteppingXInStitches = mainLine.ShapeLineMirroredViewModel.LineSizeXInStitches;
                    mainLine.ShapeLineMirroredViewModel.LineSteppingYInStitches = mainLine.ShapeLineMirroredViewModel.LineSizeYInStitches;
                }

                mainLine.ShapeLineMirroredViewModel.ShapeCurveTypeForMainLine = mainLine.ShapeCurveTypeForMainLine;
                // The curve parameters and the multi-step narrowing curve parameters go to the
                // mirror after the type; the null-conditional skips the narrowing copy when the
                // main line has no data item there.
                mainLine.CurveParameterForMainLine.CopyTo(mainLine.ShapeLineMirroredViewModel.CurveParameterForMainLine);
                mainLine.MultiStepNarrowingViewModel.DataItem?.CopyCurveParameterTo(mainLine.ShapeLineMirroredViewModel.MultiStepNarrowingViewModel.DataItem);
                // A sub line with an empty ShapeLineMirroredKey on either side means the two sub
                // lists are not paired; they are rebuilt only for UserDefined and PresetStepping.
                if (mainLine.SubTableItemShapeLineCollection.Any(sl => sl.ShapeLineMirroredKey.Key == Key16.Empty.Key) ||
                    mainLine.ShapeLineMirroredViewModel.SubTableItemShapeLineCollection.Any(sl => sl.ShapeLineMirroredKey.Key == Key16.Empty.Key))
                {
                    if (mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined || mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                    {
                        MirrorSubLines(mainLine);
                    }
                } 
            }

            if (insertSubLine)
            {
                // Arguments follow the order of the call in the six-argument InsertSubLine below:
                // after the current line, and mirrored when the element is mirrored on the
                // vertical axis.
                InsertSubLine(mainLine, true, mainLine.ShapeElementDataViewModel.GeometryMirrorType == MirrorKind.OnVerticalAxis);
            }
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(mainLine.ShapeElementDataViewModel.SingleShapeDataViewModel);
        }

        /// <summary>
        /// Copies the modified line's GroupFactor to every line on its side that shares its
        /// GroupFactorId, and to the mirror's group, then recalculates each owning main line with
        /// UpdateMainLine in the given coordinate type. Null input or GroupFactorId 0 returns at
        /// once with nothing changed.
        /// </summary>
        public void UpdateGroupFactorLis(ITableItemShapeLineViewModel? modifiedShapeLine, CoordinateType coordinateType)
        {
            if (modifiedShapeLine == null)
            {
                return;
            }

            if (modifiedShapeLine.GroupFactorId == 0)
            {
                return;
            }

            // a group factor refers to two different shape lines, the lines have different geometries, but shall geometrically behave as one line for grading
            // for calculation purposes the grouped lines are treated independent lines
            HashSet<ITableItemShapeLineViewModel> mainLinesToUpdate = new HashSet<ITableItemShapeLineViewModel>();
            // Only the modified line's side is matched here; lines of the mirror's group are
            // collected further down.
            foreach (var shapeLine in modifiedShapeLine.ShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.GroupFactorId == modifiedShapeLine.GroupFactorId && sl.LineLocationForMainLine == modifiedShapeLine.LineLocationForMainLine))
            {
                shapeLine.GroupFactor = modifiedShapeLine.GroupFactor;
                var mainLine = shapeLine.GetMainLine();
                if (mainLine != null)
                {
                    mainLinesToUpdate.Add(mainLine);
                }
            }

            // Main lines still on another curve type are switched to UserDefined through
            // CalculateCurve, which also syncs the mirror, may insert a sub line and updates the
            // single shape each time.
            foreach (var mainLine in mainLinesToUpdate)
            {
                if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
                {
                    //subordinate shapes must be recalculated
                    CalculateCurve(mainLine, ShapeCurveType.UserDefined);
                }
            }

            var mirroredLine = modifiedShapeLine.ShapeLineMirroredViewModel;
            if (mirroredLine != null)
            {
                //update mirrorred lines as well
                mirroredLine.GroupFactor = modifiedShapeLine.GroupFactor;
                // This match has no side filter. Main lines found here join the same set, so a
                // main line reached from both sides is updated once; these mirror-side main lines
                // are not run through CalculateCurve.
                foreach (var shapeLine in mirroredLine.ShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.GroupFactorId == mirroredLine.GroupFactorId))
                {
                    shapeLine.GroupFactor = modifiedShapeLine.GroupFactor;
                    var mainLine = shapeLine.GetMainLine();
                    if (mainLine != null)
                    {
                        mainLinesToUpdate.Add(mainLine);
                    }
                }
            }

            // The shape, element and line table are taken from the modified line for every key in
            // the set.
            foreach (var mainLine in mainLinesToUpdate)
            {
                BasicShapeLineFcts.UpdateMainLine(modifiedShapeLine.SingleShapeDataViewModel.SingleShape,
                    modifiedShapeLine.ShapeElementDataViewModel.ShapeElementData,
                    modifiedShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    mainLine.Key, coordinateType);
            }
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(modifiedShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel);
        }

        /// <summary>
        /// Applies the modified line's line function to it and to its mirror, then to the sub lines
        /// of a main line that is not UserDefined; editing a sub line moves its main line off its
        /// computed curve type. An InconsistentLineFunction error on the main line and its mirror
        /// is cleared first; other error states stay.
        /// </summary>
        public void UpdateLineFunction(ITableItemShapeLineViewModel modifiedShapeLine)
        {
            var mainLineViewModel = modifiedShapeLine.GetMainLine();
            if (mainLineViewModel != null)
            {
                if (mainLineViewModel.ErrorState == ShapeLineErrorState.InconsistentLineFunction)
                {
                    mainLineViewModel.ErrorState = ShapeLineErrorState.None;
                }
                ITableItemShapeLineViewModel? mainLineMirroredViewModel = mainLineViewModel.ShapeLineMirroredViewModel;
                if (mainLineMirroredViewModel != null && mainLineMirroredViewModel.ErrorState == ShapeLineErrorState.InconsistentLineFunction)
                {
                    mainLineMirroredViewModel.ErrorState = ShapeLineErrorState.None;
                }
            }
            var singleShape = modifiedShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            var shapeElement = modifiedShapeLine.ShapeElementDataViewModel.ShapeElementData;
            var shapeLineTable = singleShape.TableShapeLine;
            var key = modifiedShapeLine.Key;
            // Left-half lines take the element's left turning flag and every other location the
            // right one; the mirror below is recalculated with the inverted value.
            var turningRightSide = modifiedShapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                ? shapeElement.IsClockwiseTurningForLeftLines
                : shapeElement.IsClockwiseTurningForRightLines;
            // One parameter object built from the modified line's data item serves the line, its
            // mirror and the sub lines, so all get the same values, MaxNarrowingStep included.
            var parameterObject = BasicShapeLineFcts.GetShapeLineParameterCom(singleShape, shapeElement,
                modifiedShapeLine.DataItem);

            BasicShapeLineFcts.UpdateLineFunctionCom(singleShape, shapeElement, shapeLineTable,
                key, turningRightSide, parameterObject);

            // mirrored line
            var mirroredViewModel = modifiedShapeLine.ShapeLineMirroredViewModel;
            if (mirroredViewModel != null)
            {
                // Function type and dynamic flag are copied to the mirror before its function is
                // recalculated.
                mirroredViewModel.ShapeLineFunctionType = modifiedShapeLine.ShapeLineFunctionType;
                mirroredViewModel.IsDynamicLineFunction = modifiedShapeLine.IsDynamicLineFunction;
                BasicShapeLineFcts.UpdateLineFunctionCom(singleShape, shapeElement, shapeLineTable,
                    mirroredViewModel.Key, !turningRightSide, parameterObject);
            }

            // for main lines update subordinate sub lines
            if (modifiedShapeLine.IsMainLine && modifiedShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
            {
                // On computed curve types the sub lines of both the line and its mirror follow the
                // main function, limited by MaxNarrowingStep; UserDefined sub lines keep their own
                // functions.
                foreach (var subLine in modifiedShapeLine.SubTableItemShapeLineCollection)
                {
                    BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, subLine.DataItem,
                        parameterObject.MaxNarrowingStep);
                }

                if (mirroredViewModel != null)
                {
                    foreach (var subLine in mirroredViewModel.SubTableItemShapeLineCollection)
                    {
                        BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, subLine.DataItem,
                        parameterObject.MaxNarrowingStep);
                    }
                }
            }

            // any changes effect the main lines (shared curves)
            // if increasing -> narrowing
            // if suppressed -> bind off
            // if dynamic -> calc new :)
            if (modifiedShapeLine.IsSubLine && mainLineViewModel != null)
            {

                // Hand knitting resets the main curve type to Undefined; in other input types any
                // type except PresetStepping becomes UserDefined. The mirror follows the same
                // rule, judged by its own current type.
                if (singleShape.ShapeInputType == ShapeInputType.HandKnitting)
                {
                    mainLineViewModel.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
                }
                else if (mainLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                {
                    mainLineViewModel.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                }

                var mirrorred = mainLineViewModel.ShapeLineMirroredViewModel;
                if (mirrorred != null)
                {
                    if (singleShape.ShapeInputType == ShapeInputType.HandKnitting)
                    {
                        mirrorred.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
                    }
                    else if (mirrorred.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                    {
                        mirrorred.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes one line's coordinates in the given coordinate type and then updates the
        /// single shape; null input does nothing. A mirrored main line on a computed curve type is
        /// handled by copying its coordinates to the mirror instead of calling
        /// CalculateCoordinatesLiS.
        /// </summary>
        public void UpdateShapeLineGeometry(ITableItemShapeLineViewModel? modifiedShapeLine, CoordinateType coordinateType)
        {
            if (modifiedShapeLine != null)
            {
                var singleShape = modifiedShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
                var shapeElement = modifiedShapeLine.ShapeElementDataViewModel.ShapeElementData;
                var shapeLineTable = singleShape.TableShapeLine;
                var key = modifiedShapeLine.Key;
                // Taken only by a main line with a mirror whose curve type is none of
                // PresetStepping, UserDefined and Undefined.
                if (modifiedShapeLine.IsMainLine && modifiedShapeLine.ShapeLineMirroredViewModel != null && modifiedShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping &&
                    modifiedShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined && modifiedShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.Undefined)
                {
                    //do not recalc shared curves for mirrored line!
                    modifiedShapeLine.DataItem.CopyCoordinatesTo(modifiedShapeLine.ShapeLineMirroredViewModel.DataItem);
                }
                else
                {
                    // Before a sub line is recalculated, the sub lists of its mirrored main line
                    // are rebuilt by MirrorSubLines if either side has a sub line with an empty
                    // ShapeLineMirroredKey.
                    if (modifiedShapeLine.IsSubLine)
                    {
                        var mainLineOfModifiedLine = modifiedShapeLine.GetMainLine();

                        if (mainLineOfModifiedLine?.ShapeLineMirroredViewModel != null)
                        {
                            if (mainLineOfModifiedLine.SubTableItemShapeLineCollection.Any(sl => sl.ShapeLineMirroredKey.Key == Key16.Empty.Key) ||
                                mainLineOfModifiedLine.ShapeLineMirroredViewModel.SubTableItemShapeLineCollection.Any(sl => sl.ShapeLineMirroredKey.Key == Key16.Empty.Key))
                            {
                                MirrorSubLines(mainLineOfModifiedLine);
                            }
                        }
                    }
                    // Passed by ref as CalculateCoordinatesLiS needs; its value on return is not
                    // read here.
                    bool isRightSide = false;
                    BasicShapeLineFcts.CalculateCoordinatesLiS(singleShape, shapeElement, shapeLineTable, key, coordinateType, ref isRightSide);
                }

                // In step coordinates a changed sub line also gets its line function refreshed,
                // reached through the Shaping context's ShapeLineBusiness.
                if (coordinateType == CoordinateType.Step)
                {
                    if (modifiedShapeLine.IsSubLine)
                    {
                        Shaping.ShapeLineBusiness.UpdateLineFunction(modifiedShapeLine);
                    }
                }

                Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(modifiedShapeLine.ShapeElementDataViewModel
                    .SingleShapeDataViewModel);
            }
        }

        /// <summary>
        /// Maps input type to coordinate type: Steps to Step, HandKnitting to HandKnitting, and
        /// Stitches or any other value to Stitch.
        /// </summary>
        public void UpdateShapeLineGeometry(ITableItemShapeLineViewModel? modifiedShapeLine, ShapeInputType shapeInputType)
        {
            switch (shapeInputType)
            {
                case ShapeInputType.Stitches:
                default:
                    UpdateShapeLineGeometry(modifiedShapeLine, CoordinateType.Stitch);
                    break;
                case ShapeInputType.Steps:
                    UpdateShapeLineGeometry(modifiedShapeLine, CoordinateType.Step);
                    break;
                case ShapeInputType.HandKnitting:
                    UpdateShapeLineGeometry(modifiedShapeLine, CoordinateType.HandKnitting);
                    break;
            }
        }

        /// <summary>
        /// Inserts a main line next to selectedShapeLine on the given side and returns its key, or
        /// Key16.Empty when InsertMainLineCom creates nothing. The new line gets its own grading
        /// point, default stepping widths and StepWidthNarrowing 2. When the element is mirrored on
        /// the vertical axis and a mirror line was created, that line gets a grading point too, the
        /// two lines and points are linked, and the mirror is recalculated before the new line.
        /// </summary>
        public Key16 InsertMainLine(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel selectedShapeLine,
            bool after, LineLocation side)
        {
            var gradingTable = shapeElementDataViewModel
                .SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            // Read before any grading point is added; the mirrored branch asks again after the
            // first point has been added.
            var nextGradingPointKey = gradingTable.DataTable.GetNextFreeMainKey();
            var singleShape = shapeElementDataViewModel.SingleShapeDataViewModel;
            var table = singleShape.TableShapeLineViewModel;
            // A null selection leaves the pivot empty unless the side has a completion line.
            var pivotKey = selectedShapeLine?.Key ?? Key16.Empty;
            var storedMainLine = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(sl => sl.IsCompletionLine && sl.LineLocationForMainLine == side);
            // With no selection and a completion line on this side, the new line goes before that
            // completion line whatever after was passed in.
            if (selectedShapeLine == null &&  storedMainLine != null)
            {
                pivotKey = storedMainLine.Key;
                after = false;
            }
            var newLineKey = BasicShapeLineFcts.InsertMainLineCom(shapeElementDataViewModel.ShapeElementData, table.DataTable, pivotKey, after, side,
                shapeElementDataViewModel.GeometryMirrorType == MirrorKind.OnVerticalAxis);
            // An empty key means nothing was inserted, and no grading point is created.
            if (newLineKey.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            var newLine = table.DataTable[newLineKey];
            newLine.IsDynamicLineFunction = true;
            var newLineShapeElement = singleShape.GetShapeLineItemViewModel(newLine);

            var fabricPiece = singleShape.FabricPieceViewModel;
            var newGradingPoint = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel
                .CreateItem();
            // If no free key is reported, the key set by CreateItem is kept.
            if (!nextGradingPointKey.Equals(Key16.Empty))
            {
                newGradingPoint.Key = nextGradingPointKey;
            }

            newLineShapeElement.SteppingPresetViewModel.StepWidthNarrowing = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtNarrowing;
            newLineShapeElement.SteppingPresetViewModel.StepWidthWidening = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtWidening;

            newGradingPoint.FabricPieceKey = fabricPiece.Key;
            fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(
                newGradingPoint);

            // The curve parameter StepWidthNarrowing is set to 2 apart from the stepping preset
            // defaults above; it is set to 2 again after the mirror branch.
            newLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newLine.GradingPointKey = newGradingPoint.Key;

            if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.OnVerticalAxis)
            {
                // Entered only when InsertMainLineCom linked a mirror line to the new one.
                if (newLine.ShapeLineMirroredKey.Key != Key16.Empty.Key)
                {
                    var nextGradingPointKeyMirrored = gradingTable.DataTable.GetNextFreeMainKey();
                    var mirroredLine = table.DataTable[newLine.ShapeLineMirroredKey];
                    var mirroredLineShapeElement = singleShape.GetShapeLineItemViewModel(mirroredLine);

                    var mirroredGradingPoint = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.CreateItem();
                    if (!nextGradingPointKeyMirrored.Equals(Key16.Empty))
                    {
                        mirroredGradingPoint.Key = nextGradingPointKeyMirrored;
                    }
                    mirroredLine.SteppingPreset.StepWidthNarrowing = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtNarrowing;
                    mirroredLine.SteppingPreset.StepWidthWidening = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtWidening;

                    mirroredGradingPoint.FabricPieceKey = fabricPiece.Key;
                    fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(
                        mirroredGradingPoint);
                    mirroredLine.GradingPointKey = mirroredGradingPoint.Key;
                    // The two lines' ShapeLineMirroredKey values now point at each other.
                    mirroredLine.ShapeLineMirroredKey = newLine.Key;
                    newLine.ShapeLineMirroredKey = mirroredLine.Key;
                    var gradingPointForLine = fabricPiece.GetGradingPoints()
                        .FirstOrDefault(gp => gp.Key.Key == newGradingPoint.Key.Key);
                    var gradingPointForMirroredLine = fabricPiece.GetGradingPoints()
                        .FirstOrDefault(gp => gp.Key.Key == mirroredGradingPoint.Key.Key);
                    mirroredLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    // Both grading points are looked up again through the fabric piece and linked
                    // as mirrors on the vertical axis, with true as third argument.
                    Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(gradingPointForLine, gradingPointForMirroredLine, true,
                        GradingPointDependencyOrientation.OnVerticalAxis);
                    UpdateShapeLineGeometry(mirroredLineShapeElement, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
                }
            }
            newLine.CurveParameterForMainLine.StepWidthNarrowing = 2;

            UpdateShapeLineGeometry(newLineShapeElement, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);

            return newLineKey;
        }

        /// <summary>
        /// Inserts a main line as above, then writes the extent into the fields of the current
        /// input type and recalculates: Steps sets stepping X and Y and SteppingFactor, Stitches
        /// sets size X and Y, any other type sets hand knitting values. Returns null if nothing was
        /// inserted.
        /// </summary>
        public ITableItemShapeLineViewModel? InsertMainLine(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel selectedShapeLine,
            bool after, LineLocation side, int deltaX, int deltaY, ushort factor = 1)
        {
            var newLineKey = InsertMainLine(shapeElementDataViewModel, selectedShapeLine, after, side);
            // A key value of 0 is taken as a failed insert.
            if (newLineKey.Key == 0)
            {
                return null;
            }
            var newLine = shapeElementDataViewModel.TableItemShapeLineCollection.First(sl => sl.Key.Key == newLineKey.Key);

            if (shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Steps)
            {
                newLine.LineSteppingXInStitches = deltaX;
                newLine.LineSteppingYInStitches = deltaY;
                newLine.SteppingFactor = factor;
                UpdateShapeLineGeometry(newLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
            }
            else if (shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
            {
                newLine.LineSizeXInStitches = deltaX;
                newLine.LineSizeYInStitches = deltaY;
                UpdateShapeLineGeometry(newLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
            }
            else
            {
                newLine.LineHandKnittingXInStitches = deltaX;
                // Hand knitting height is stored in courses, half of deltaY: deltaY 6 gives 3.0
                // courses and deltaY 5 gives 2.5.
                newLine.LineHandKnittingYInCourses = deltaY / 2.0;
                newLine.SteppingFactorHandKnitting = factor;
                UpdateShapeLineGeometry(newLine, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
            }

            return newLine;
        }

        /// <summary>
        /// Inserts a sub line through the three-argument overload, finds it as the next or previous
        /// line from the current key, sets its stepping extent and factor and recalculates it.
        /// Returns null if the insert fails or that neighbour key is not in the table; the stepping
        /// fields are set whatever the input type.
        /// </summary>
        public ITableItemShapeLineViewModel? InsertSubLine(ITableItemShapeLineViewModel currentShapeLine, bool afterCurrent,
            bool insertMirrored, int deltaX, int deltaY, ushort factor)
        {
            if (!InsertSubLine(currentShapeLine, afterCurrent, insertMirrored))
            {
                return null;
            }

            var lineTable = currentShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            var shapeElement = currentShapeLine.ShapeElementDataViewModel.ShapeElementData;
            // The new sub line is found by its position next to the current line, not by a key
            // returned from the insert.
            var newSubLineKey = afterCurrent ? BasicShapeLineFcts.GetNextLineCom(lineTable, shapeElement, currentShapeLine.Key, false) : BasicShapeLineFcts.GetPreviousLineCom(lineTable, shapeElement, currentShapeLine.Key, false);
            if (!lineTable.ContainsKey(newSubLineKey))
            {
                return null;
            }

            var newSubLine = currentShapeLine.SingleShapeDataViewModel.GetShapeLineItemViewModel(lineTable[newSubLineKey]);
            newSubLine.LineSteppingXInStitches = deltaX;
            newSubLine.LineSteppingYInStitches = deltaY;
            newSubLine.SteppingFactor = factor;
            UpdateShapeLineGeometry(newSubLine, currentShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);
            return newSubLine;
        }


        /// <summary>
        /// Switches vertical-axis mirroring of an element's lines on or off and returns the result
        /// of MirrorLinesLiS. Turning it on (from None) first removes the grading points of main
        /// lines on the side not preserved, after moving every anchor that uses them. After
        /// MirrorLinesLiS the kind flips: leaving OnVerticalAxis clears origin axis mirroring on
        /// grading points, while entering it gives each preserved main line's mirror a new grading
        /// point linked to its own.
        /// </summary>
        public bool ToggleMirrorShapeLines(IShapeElementDataViewModel shapeElementDataViewModel, bool preserveLeft)        
        {
            var originalIgnoreUpdateState = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.None)
            {
                //remove mirrored anchors
                var mirroredLines = (from sl in shapeElementDataViewModel.TableItemShapeLineCollection
                                     where sl.IsMainLine && (sl.LineLocationForMainLine == LineLocation.LeftHalf) != preserveLeft
                                     select sl.TableItemGradingPointViewModel).ToList();
                var linesToPreserve = shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                    sl.IsMainLine && (sl.LineLocationForMainLine == LineLocation.LeftHalf) == preserveLeft).ToList();
                
                var singleShape = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel;
                // Every element of the single shape has four anchor references, horizontal and
                // vertical, to its base element and to its own reference; each that points at a
                // point about to be removed is moved.
                foreach (var se in shapeElementDataViewModel.SingleShapeDataViewModel
                             .ShapeElementCollection)
                {
                    if (mirroredLines.Contains(se.ShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement))
                    {
                        var pointToDelete = se.ShapeElementAnchorViewModel.HorizontalGradingPointViewModelOfBaseElement.GetRefPositionInfoBaseVm(singleShape);
                        // A preserved main line at exactly the same absolute stitch position takes
                        // over the reference with no offset change.
                        var matchingLine = linesToPreserve.FirstOrDefault(rl => rl.AbsolutePositionInStitches == pointToDelete.DataItem.AbsolutePositionInStitches);

                        if (matchingLine != null)
                        {
                            se.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = matchingLine.TableItemGradingPointViewModel.Key;
                        }
                        else
                        {
                            // Otherwise the base element reference falls back to the base
                            // element's origin point, and the removed point's absolute X is added
                            // to the offset. Example: offset 5 with the removed point at X 40
                            // gives offset 45.
                            var originPoint = shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                            se.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = originPoint.Key;
                            se.ShapeElementAnchorViewModel.HorizontalOffsetInStitches += pointToDelete.DataItem.AbsolutePositionInStitches.X;
                        }
                    }
                    if (mirroredLines.Contains(se.ShapeElementAnchorViewModel.VerticalGradingPointViewModelOfBaseElement))
                    {
                        // Same handling for the vertical base element reference, using Y.
                        var pointToDelete = se.ShapeElementAnchorViewModel.VerticalGradingPointViewModelOfBaseElement.GetRefPositionInfoBaseVm(singleShape);
                        var matchingLine = linesToPreserve.FirstOrDefault(rl => rl.AbsolutePositionInStitches == pointToDelete.DataItem.AbsolutePositionInStitches);

                        if (matchingLine != null)
                        {
                            se.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = matchingLine.TableItemGradingPointViewModel.Key;
                        }
                        else
                        {
                            var originPoint = shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                            se.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = originPoint.Key;
                            se.ShapeElementAnchorViewModel.VerticalOffsetInStitches += pointToDelete.DataItem.AbsolutePositionInStitches.Y;
                        }
                    }

                    if (mirroredLines.Contains(se.ShapeElementAnchorViewModel.HorizontalGradingPointViewModel))
                    {
                        var pointToDelete = se.ShapeElementAnchorViewModel.HorizontalGradingPointViewModel.GetRefPositionInfoBaseVm(singleShape);
                        var matchingLine = linesToPreserve.FirstOrDefault(rl => rl.AbsolutePositionInStitches == pointToDelete.DataItem.AbsolutePositionInStitches);

                        if (matchingLine != null)
                        {
                            se.ShapeElementAnchorViewModel.HorizontalGradingPointKey = matchingLine.TableItemGradingPointViewModel.Key;
                        }
                        else
                        {
                            // For the element's own reference the fallback is its own origin, and
                            // the offset grows by origin X minus removed X. Example: origin X 10,
                            // removed X 40 and offset 5 give 5 + 10 - 40 = -25.
                            var originPoint = se.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                            se.ShapeElementAnchorViewModel.HorizontalGradingPointKey = originPoint.Key;
                            se.ShapeElementAnchorViewModel.HorizontalOffsetInStitches += originPoint.GetRefPositionInfoBaseVm(singleShape).DataItem
                                .AbsolutePositionInStitches.X - pointToDelete.DataItem.AbsolutePositionInStitches.X;
                        }
                    }
                    if (mirroredLines.Contains(se.ShapeElementAnchorViewModel.VerticalGradingPointViewModel))
                    {
                        // Same handling for the vertical own reference, using Y positions.
                        var pointToDelete = se.ShapeElementAnchorViewModel.VerticalGradingPointViewModel.GetRefPositionInfoBaseVm(singleShape);
                        var matchingLine = linesToPreserve.FirstOrDefault(rl => rl.AbsolutePositionInStitches == pointToDelete.DataItem.AbsolutePositionInStitches);

                        if (matchingLine != null)
                        {
                            se.ShapeElementAnchorViewModel.VerticalGradingPointKey = matchingLine.TableItemGradingPointViewModel.Key;
                        }
                        else
                        {
                            var originPoint = se.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                            se.ShapeElementAnchorViewModel.VerticalGradingPointKey = originPoint.Key;
                            se.ShapeElementAnchorViewModel.VerticalOffsetInStitches += originPoint.GetRefPositionInfoBaseVm(singleShape).DataItem
                                .AbsolutePositionInStitches.Y - pointToDelete.DataItem.AbsolutePositionInStitches.Y;
                        }
                    }
                }

                // Removal runs only after all anchors are moved; null entries from lines without a
                // grading point are skipped.
                foreach (var p in mirroredLines.ToList())
                {
                    if (p != null)
                    {
                        Shaping.GradingPointBusinessInternal.Remove(p, true);
                    }
                }
            }
            // Runs after the anchor cleanup and before GeometryMirrorType changes, so it sees the
            // old mirror kind.
            var result = BasicShapeLineFcts.MirrorLinesLiS(shapeElementDataViewModel, preserveLeft);
            //update mirror properties
            if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.OnVerticalAxis)
            {
                foreach (var sl in shapeElementDataViewModel.TableItemShapeLineCollection)
                {
                    var pivot = sl.TableItemGradingPointViewModel;
                    if (pivot != null)
                    {
                        // Origin axis mirroring is cleared on every line's grading point that has
                        // it, sub lines included.
                        if (pivot.IsMirroredOnVerticalOriginAxis)
                        {
                            Shaping.GradingPointBusinessInternal.RemoveGradingPointMirroringOnVerticalOriginAxis(pivot);
                        }
                    }
                }
                shapeElementDataViewModel.GeometryMirrorType = MirrorKind.None;
            }
            else
            {
                foreach (var shapeLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && (sl.LineLocationForMainLine == LineLocation.LeftHalf) == preserveLeft))
                {
                    var gradingPoint = shapeLine.TableItemGradingPointViewModel;
                    var mirroredLineViewModel = shapeLine.ShapeLineMirroredViewModel;
                    if (mirroredLineViewModel != null)
                    {
                        // The free key comes from the table of the preserved line's grading point,
                        // while the new point is created in the fabric piece's grading table.
                        var nextFreeMainKey = gradingPoint.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
                        var mGradingPoint = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel
                            .ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel
                            .CreateItem();
                        if (!nextFreeMainKey.Equals(Key16.Empty))
                        {
                            mGradingPoint.Key = nextFreeMainKey;
                        }

                        var fabricPiece = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
                        mGradingPoint.FabricPieceKey = fabricPiece.Key;
                        fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel
                            .AddItem(mGradingPoint);
                        mirroredLineViewModel.GradingPointKey = mGradingPoint.Key;
                        // Links the preserved point and the new mirror point on the vertical axis,
                        // with false as third argument where InsertMainLine passes true.
                        Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(shapeLine.TableItemGradingPointViewModel,
                            mirroredLineViewModel.TableItemGradingPointViewModel, false,
                            GradingPointDependencyOrientation.OnVerticalAxis);
                    }
                }

                shapeElementDataViewModel.GeometryMirrorType = MirrorKind.OnVerticalAxis;
            }
            Shaping.IgnoreUpdate = originalIgnoreUpdateState;
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(shapeElementDataViewModel.SingleShapeDataViewModel);
            return result;
        }

        /// <summary>
        /// Adds an unmirrored right-half main line next to the line found by GetFirstLineCom, marks
        /// it as the row for odd numbered width, gives it a grading point and a width of one stitch
        /// with no height, and recalculates it while updates are suppressed. If nothing is
        /// inserted, the update flag is restored and the method returns.
        /// </summary>
        internal void InsertRowForOddNumberedWidth(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            var originalIgnoreUpdateState = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            var table = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel;
            var nextGradingPointKey = table.DataTable.GetNextFreeMainKey();
            var singleShape = shapeElementDataViewModel.SingleShapeDataViewModel;
            var shapeLineTable = singleShape.TableShapeLineViewModel;
            // This line is the pivot of the insert, and its line function decides further down
            // whether its attributes are copied.
            var lastAddedLine = BasicShapeLineFcts.GetFirstLineCom(shapeElementDataViewModel.ShapeElementData, shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, LineLocation.RightHalf, true);
            var newLineKey = BasicShapeLineFcts.InsertMainLineUnmirrored(shapeLineTable.DataTable, shapeElementDataViewModel.ShapeElementData, lastAddedLine.Key, false, LineLocation.RightHalf, false);
            if (newLineKey.Key == Key16.Empty.Key)
            {
                Shaping.IgnoreUpdate = originalIgnoreUpdateState;
                return;
            }

            var newTableItemShapeLine = shapeLineTable.DataTable[newLineKey];
            if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.Flare (other version) */)
            {
                newTableItemShapeLine.IsDynamicLineFunction = false;
                newTableItemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            }
            var newLineShapeElement = singleShape.GetShapeLineItemViewModel(newTableItemShapeLine);

            var fabricPiece = singleShape.FabricPieceViewModel;
            var newGradingPoint = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel
                .CreateItem();
            if (!nextGradingPointKey.Equals(Key16.Empty))
            {
                newGradingPoint.Key = nextGradingPointKey;
            }

            newLineShapeElement.SteppingPresetViewModel.StepWidthNarrowing = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtNarrowing;
            newLineShapeElement.SteppingPresetViewModel.StepWidthWidening = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtWidening;

            newGradingPoint.FabricPieceKey = fabricPiece.Key;
            fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(
                newGradingPoint);
            // The view model of the new row is found by key value in the element's collection so
            // its extents can be set.
            var mainLineViewModel = shapeElementDataViewModel.TableItemShapeLineCollection.First(sl => sl.Key.Key == newTableItemShapeLine.Key.Key);
            newTableItemShapeLine.GradingPointKey = newGradingPoint.Key;
            if (shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Steps)
            {
                // Width sign follows the element's direction: +1 stitch when IsIncreasing, -1
                // otherwise; height 0 and factor 1.
                mainLineViewModel.LineSteppingXInStitches = shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                mainLineViewModel.LineSteppingYInStitches = 0;
                mainLineViewModel.SteppingFactor = 1;
            }
            else if (shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
            {
                mainLineViewModel.LineSizeXInStitches = shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                mainLineViewModel.LineSizeYInStitches = 0;
            }
            else
            {
                mainLineViewModel.LineHandKnittingXInStitches = shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                mainLineViewModel.LineHandKnittingYInCourses = 0;
                mainLineViewModel.SteppingFactorHandKnitting = 1;
            }

            mainLineViewModel.DataItem.IsRowForOddNumberedWidthForMainLine = true;
            // A non-empty start element key on the fabric piece marks the new row as start
            // geometry.
            if (!mainLineViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartData.StartElementKeyOrId
                    .IsEmpty)
            {
                mainLineViewModel.IsStartGeometry = true;
            }
            // When the pivot line is a bind-off, its attributes are copied onto the new row.
            if (lastAddedLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOff)
            {
                lastAddedLine.CopyAttributesTo(mainLineViewModel.DataItem);
            }
            else if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.Flare (other version) */)
            {
                //necessary for Start-Module stuff
                var se = shapeElementDataViewModel.OriginShapeMarkPointViewModel;
                if (Shaping.SingleShapeBusinessBaseInternal.IsDalranix_V_StartModule(se.KnittingElement,
                        shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel))
                {
                    Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(shapeElementDataViewModel.SingleShapeDataViewModel, se, true);
                }
            }
            // Recalculated while updates are still suppressed; no UpdateSingeShapeForLineShape
            // call follows in this method.
            UpdateShapeLineGeometry(newLineShapeElement, shapeElementDataViewModel.SingleShapeDataViewModel.ShapeInputType);

            Shaping.IgnoreUpdate = originalIgnoreUpdateState;
        }

        internal void RemoveRowForOddNumberedWidth(ITableItemShapeLineViewModel lineToRemove,
            IShapeElementDataViewModel shapeElementViewModel)
        {
            // The row is removed by removing its line's grading point through
            // GradingPointBusiness, with true as second argument.
            Shaping.GradingPointBusiness.Remove(lineToRemove.TableItemGradingPointViewModel, true);
            if (false /* shapeElementViewModel.ShapeElementType == ShapeElementType.Flare (other version) */)
            {
                //necessary for Start-Module stuff
                var se = shapeElementViewModel.OriginShapeMarkPointViewModel;
                if (Shaping.SingleShapeBusinessBaseInternal.IsDalranix_V_StartModule(se.KnittingElement,
                        shapeElementViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel))
                {
                    Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(shapeElementViewModel.SingleShapeDataViewModel, se, false);
                }
            }
        }

        /// <summary>
        /// Makes the mirror's sub lines copies of the main line's sub lines in SortIndex order.
        /// Surplus mirror sub lines are deleted, existing ones are overwritten pairwise, and
        /// missing ones are cloned under new sub keys of the mirror main line and inserted into the
        /// element. Each pair is cross-linked and placed on the opposite side; without a mirror
        /// nothing happens.
        /// </summary>
        internal void MirrorSubLines(ITableItemShapeLineViewModel mainLine)
        {
            if (mainLine.ShapeLineMirroredViewModel == null)
            {
                return;
            }

            var shapeElementPivotedLine = mainLine.ShapeElementDataViewModel.ShapeElementData;
            var linesTable = mainLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            var subLines = mainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToList();
            var subLinesMirrored = mainLine.ShapeLineMirroredViewModel.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Select(sl => sl.Key).ToList();
            var linesToRemove = new List<Key16>();
            // Example: 2 sub lines against 4 mirrored ones removes the mirrored entries at
            // positions 2 and 3; with more sub lines than mirrored ones nothing is removed.
            for (int i = subLines.Count; i < subLinesMirrored.Count; i++)
            {
                linesToRemove.Add(subLinesMirrored[i]);
            }
            shapeElementPivotedLine.RemoveShapeLineKeys(linesToRemove);
            foreach (var key in linesToRemove)
            {
                linesTable.Remove(key);
            }
            var toAdd = new List<Key16>();
            ushort lastValue = 0;
            ushort nextGroupFactorValue = 0;
            // Insertion point for new clones: the mirror main line's key, or the key of the last
            // mirrored sub line overwritten below.
            var previousMirroredKey = mainLine.ShapeLineMirroredKey;

            for (int i = 0; i < subLines.Count; i++)
            {
                var twin = subLines[i].DataItem;
                ITableItemRefShapeLine mirroredTwin;
                if (i >= subLinesMirrored.Count)
                {
                    mirroredTwin = twin.PhxClone();
                    mirroredTwin.Key = linesTable.GetFreeSubKey(mainLine.ShapeLineMirroredKey);
                    toAdd.Add(mirroredTwin.Key);
                    linesTable.Add(mirroredTwin);
                }
                else
                {
                    mirroredTwin = linesTable[subLinesMirrored[i]];
                    // The existing mirrored record is overwritten in place and its key becomes the
                    // insertion point for later clones.
                    twin.CopyTo(mirroredTwin, false);
                    previousMirroredKey = mirroredTwin.Key;
                }
                mirroredTwin.LineLocationForMainLine = mainLine.LineLocationForMainLine == LineLocation.LeftHalf
                    ? LineLocation.RightHalf
                    : LineLocation.LeftHalf;

                // Group ids are renumbered on the mirror side: each run of equal copied
                // GroupFactorId values gets the key value of its first mirrored line, cast to
                // ushort, and id 0 stays 0. Example: copied ids 7, 7, 0 on mirrored keys 21, 22,
                // 23 become 21, 21, 0.
                if (lastValue != mirroredTwin.GroupFactorId)
                {
                    lastValue = mirroredTwin.GroupFactorId;
                    if (mirroredTwin.GroupFactorId != 0)
                    {
                        nextGroupFactorValue = (ushort)mirroredTwin.Key.Key;
                    }
                    else
                    {
                        nextGroupFactorValue = 0;
                    }
                }
                mirroredTwin.GroupFactorId = nextGroupFactorValue;

                mirroredTwin.ShapeLineMirroredKey = twin.Key;
                twin.ShapeLineMirroredKey = mirroredTwin.Key;
            }
            // All new clones are registered in the element after previousMirroredKey in one call.
            shapeElementPivotedLine.InsertShapeLineKeys(toAdd, previousMirroredKey, true);
        }

        /// <summary>
        /// Derives percentage base points, 0 to 100 per axis, of a PresetStepping curve from the
        /// main line's sub lines. Absolute sub line sizes are summed and divided by the total
        /// stepping extent; bind-off inserted sub lines are skipped, and the width of the first one
        /// is taken off the X total. The sign of the stepping decides whether percentages count up
        /// or down.
        /// </summary>
        private void SetPredefinedStepsBasePoints(ITableItemShapeLineViewModel mainLine)
        {
            var rowForOddNumbered = mainLine.SubTableItemShapeLineCollection.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine);
            // Only the first sub line flagged IsInsertedByBindOffForSubLine is subtracted; without
            // one nothing is.
            var odd = rowForOddNumbered == null ? 0 : Math.Abs(rowForOddNumbered.LineSizeXInStitches);
            var stepsXInTotal = Math.Abs(mainLine.LineSteppingXInStitches) - odd;
            var stepYInTotal = Math.Abs(mainLine.LineSteppingYInStitches);

            var steps = new List<Position<int>>();
            var soFarX = 0;
            var soFarY = 0;
            // Starting point: X 0 for negative X stepping, else 100; Y 0 for positive Y stepping,
            // else 100.
            steps.Add(new Position<int>(mainLine.LineSteppingXInStitches < 0 ? 0 : 100,
                mainLine.LineSteppingYInStitches > 0 ? 0 : 100));
            foreach (var subLine in mainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
            {
                if (!subLine.IsInsertedByBindOffForSubLine)
                {
                    soFarX += Math.Abs(subLine.LineSizeXInStitches);
                    soFarY += Math.Abs(subLine.LineSizeYInStitches);
                    // Percent of the total run covered so far, rounded half away from zero.
                    // Example: soFarX 3 of stepsXInTotal 8 gives 37.5, stored as 38; with no
                    // travel in a direction the percent for it is taken as 0.
                    var resultingX = stepsXInTotal == 0 ? 0 : (int)Math.Round(100.0 * soFarX / stepsXInTotal, MidpointRounding.AwayFromZero);
                    var resultingY = stepYInTotal == 0 ? 0 : (int)Math.Round(100.0 * soFarY / stepYInTotal, MidpointRounding.AwayFromZero);
                    // Example: X stepping -8 with soFarX 4 gives X 50, while X stepping +8 at 25
                    // percent gives 75. Y counts the other way round: positive Y stepping keeps
                    // the percent, otherwise 100 minus it.
                    var position = new Position<int>(mainLine.LineSteppingXInStitches < 0 ? resultingX : 100 - resultingX,
                        mainLine.LineSteppingYInStitches > 0 ? resultingY : 100 - resultingY);
                    // A point equal to the last one is skipped.
                    if (steps.Count > 0 && steps.Last() == position)
                    {
                        continue;
                    }
                    if (steps.Count > 1)
                    {
                        // If the new point shares X, or shares Y, with the last two points, the
                        // middle one lies on a straight run and is dropped, so a run keeps only
                        // its ends. Example: (0,100), (0,80), then (0,60) drops (0,80).
                        if (position.X == steps.Last().X && position.X == steps[steps.Count-2].X || position.Y == steps.Last().Y && position.Y == steps[steps.Count-2].Y)
                        {
                            steps.Remove(steps.Last());
                        }
                    }
                    steps.Add(position);
                }
            }
            // Drop the anchor point added before the loop and the final point, so only interior
            // base points remain; with fewer than two points no base points remain.
            steps.Remove(steps.First());
            if (steps.Count > 0)
            {
                steps.Remove(steps.Last());
            }

            // Stored in the main line's curve parameters, which CalculateCurve then copies to the
            // mirror.
            mainLine.CurveParameterForMainLine.PredefinedStepsBasePoints = steps.ToArray();
        }

        #endregion
    }
}
