/*
 * Runs shape-line editing commands (insert and remove sub lines, group, ungroup, decompose groups,
 * mirror attributes and marks, stitch density, anchors, removing a main line's grading point) for
 * a shaping context. Most methods read the single shape, shape element and shape-line table from
 * the given view models, turn the lines into Key16 keys and pass them to a static
 * BasicShapeLineFcts function. The editing methods then refresh the single shape through whichever
 * single-shape business the shared Shaping object holds: the grading one, the line-shape one, both
 * or neither. Methods that take a list read the shape and table from its first item only.
 */
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Phx.Components.Business
{
    /// <summary>
    /// Abstract base for shape-line businesses; all state lives in the injected Shaping object, and
    /// subclasses choose the shaping variant.
    /// </summary>
    internal abstract class ShapeLineBusinessBase : IShapeLineBusinessBase
    {
        /// <summary>
        /// Stores the shaping context as given, without a null check; every method later
        /// dereferences it.
        /// </summary>
        protected ShapeLineBusinessBase(ShapingBase shaping)
        {

            this.Shaping = shaping;
        }
        #region Properties

        /// <summary>
        /// Set only by the constructor; the type tests on this object and on its
        /// SingleShapeBusinessBaseInternal choose which extra steps and refreshes run.
        /// </summary>
        public ShapingBase Shaping
        {
            get;
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns the result of InsertSubLineCom, but the refresh steps after it run whether that
        /// result is true or false.
        /// </summary>
        public bool InsertSubLine(ITableItemShapeLineViewModel currentShapeLine, bool afterCurrent, bool insertMirrored)
        {
            // The main-line adjustment below runs only for stitch input; for other input types the
            // insert goes straight to the table.
            if (currentShapeLine.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
            {
                //set special function for depending lines
                ITableItemShapeLineViewModel mainShapeLineVm = currentShapeLine.GetMainLine();
                // A line without a main line skips the curve-type change and the sub-line
                // mirroring.
                if (mainShapeLineVm != null)
                {
                    // Only curve types other than UserDefined and PresetStepping are switched. For
                    // example, a main line on PresetStepping keeps it, and so does its mirrored
                    // line.
                    if (mainShapeLineVm.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined && mainShapeLineVm.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                {
                        mainShapeLineVm.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                        // The mirrored main line gets the same curve type so both halves stay
                        // alike; with no mirrored view model only the main line changes.
                        if (mainShapeLineVm.ShapeLineMirroredViewModel != null)
                        {
                            mainShapeLineVm.ShapeLineMirroredViewModel.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                        }
                    }
                    // Sub lines are mirrored before the new sub line is inserted, so the line just
                    // added is not part of this mirroring pass.
                    if (this.Shaping.ShapeLineBusiness is ShapeLineBusinessForLineShape sls)
                    {
                        sls.MirrorSubLines(mainShapeLineVm);
                    }
                }
            }
            ISingleShapeData singleShape = currentShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = currentShapeLine.ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            Key16 currentKey = currentShapeLine.Key;
            bool functionOk = BasicShapeLineFcts.InsertSubLineCom(singleShape, shapeElement, tableShapeLine, currentKey, afterCurrent, insertMirrored);
            // The two refresh checks are independent tests on the same object: both run if it
            // matches both types, and none runs if it matches neither.
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(currentShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(currentShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel);
            }
            return functionOk;
        }

        /// <summary>
        /// Mirrors InsertSubLine without the curve-type step; updateMainCoordinates goes unchanged
        /// to RemoveSubLinesCom, and the refresh runs whatever that call returns.
        /// </summary>
        public bool RemoveSubLines(ITableItemShapeLineViewModel currentShapeLine, bool updateMainCoordinates = true)
        {
            ISingleShapeData singleShape = currentShapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = currentShapeLine.ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            Key16 currentKey = currentShapeLine.Key;
            bool functionOk = BasicShapeLineFcts.RemoveSubLinesCom(singleShape, shapeElement, tableShapeLine, currentKey, updateMainCoordinates);
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(currentShapeLine.SingleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(currentShapeLine.SingleShapeDataViewModel);
            }
            return functionOk;
        }

        /// <summary>
        /// Only updates the table data; unlike the editing methods, no single-shape refresh
        /// follows, so the caller must trigger one if needed.
        /// </summary>
        public void SetLineFunctionsForAllLinesInShapeElement(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            ISingleShapeData singleShape = shapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeElementDataViewModel.ShapeElementData;
            BasicShapeLineFcts.SetLineFunctionsForAllLinesInShapeElementLiS(singleShape.TableShapeLine, shapeElement);
        }

        /// <summary>
        /// Returns with nothing copied for a null element, a grading shaping, or an element whose
        /// geometry is not mirrored.
        /// </summary>
        public void MirrorAttributesOfMirroredShapeLines(IShapeElementDataViewModel shapeElementDataViewModel, bool preserveLeft)
        {
            if (shapeElementDataViewModel == null)
            {
                return;
            }
            if (this.Shaping is ShapingGrading)
            {
                return;
            }
            if (shapeElementDataViewModel.GeometryMirrorType == Data.PatternData.MirrorKind.NotMirrored)
            {
                return;
            }

            // The predicate reads as (location == LeftHalf) == preserveLeft. With preserveLeft
            // true, the left-half lines are the sources. With false, every line whose location is
            // not LeftHalf is a source, including any location other than the two halves.
            foreach (ITableItemShapeLineViewModel tableItemShapeLineVm in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf == preserveLeft))
            {
                this.CopyAttributesToMirroredLine(tableItemShapeLineVm);
            }
        }

        /// <summary>
        /// Copies from the given line to its mirror through CopyAttributesToMirroredLineLiS and
        /// returns that call's result; no refresh follows.
        /// </summary>
        public bool CopyAttributesToMirroredLine(ITableItemShapeLineViewModel sourceTableItemShapeLineViewModel)
        {
            ISingleShapeData singleShape = sourceTableItemShapeLineViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = sourceTableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            Key16 currentKey = sourceTableItemShapeLineViewModel.Key;
            return BasicShapeLineFcts.CopyAttributesToMirroredLineLiS(shapeElement, tableShapeLine, currentKey);
        }

        /// <summary>
        /// Returns false for a null or empty list before touching Shaping. All keys are resolved
        /// against the table of the first line's single shape.
        /// </summary>
        public bool Group(IList<ITableItemShapeLineViewModel> shapeLinesVms)
        {
            if (shapeLinesVms == null || shapeLinesVms.Count == 0)
            {
                return false;
            }
            // For a line-shape shaping, the first line's main line is recalculated as UserDefined
            // before grouping, even if it already has that curve type. Main lines of the other
            // lines in the list are not touched.
            if (this.Shaping is IShapingLineShape thisLs)
            {
                ITableItemShapeLineViewModel firstMainLine = shapeLinesVms.First().GetMainLine();
                if (firstMainLine != null)
                {
                    thisLs.ShapeLineBusiness.CalculateCurve(firstMainLine, ShapeCurveType.UserDefined);
                }
            }
            ISingleShapeData singleShape = shapeLinesVms.First().ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeLinesVms.First().ShapeElementDataViewModel.ShapeElementData;

            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            // Keys keep the list order; GroupCom receives them in the order the caller selected
            // the lines.
            IList<Key16> keys = new List<Key16>();
            foreach (ITableItemShapeLineViewModel itemVm in shapeLinesVms)
            {
                keys.Add(itemVm.Key);
            }
            bool functionOk = BasicShapeLineFcts.GroupCom(singleShape, shapeElement, tableShapeLine, keys);
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(shapeLinesVms.First().SingleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(shapeLinesVms.First().SingleShapeDataViewModel);

            }
            return functionOk;
        }

        /// <summary>
        /// Returns false for a null or empty list. Unlike Group, it recalculates every distinct
        /// main line of the selected lines, and only those not yet UserDefined.
        /// </summary>
        public bool Ungroup(IList<ITableItemShapeLineViewModel> shapeLinesVms)
        {
            if (shapeLinesVms == null || shapeLinesVms.Count == 0)
            {
                return false;
            }
            if (this.Shaping is IShapingLineShape thisLs)
            {
                // The HashSet removes duplicates. Two sub lines of the same main line cause a
                // single recalculation.
                HashSet<ITableItemShapeLineViewModel> listMainLines = new();
                foreach (ITableItemShapeLineViewModel itemVm in shapeLinesVms)
                {
                    _ = listMainLines.Add(itemVm.GetMainLine());
                }
                // Lines without a main line add null to the set, which is dropped here. For
                // example, three lines where two share main line M and one has none give {M,
                // null}, then {M}.
                _ = listMainLines.Remove(null);
                // Iterates over a snapshot array, so CalculateCurve cannot change the set while it
                // is being enumerated.
                foreach (ITableItemShapeLineViewModel mainLineVm in listMainLines.ToArray())
                {
                    if (mainLineVm.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
                    {
                        thisLs.ShapeLineBusiness.CalculateCurve(mainLineVm, ShapeCurveType.UserDefined);
                    }
                }
            }
            ISingleShapeData singleShape = shapeLinesVms.First().ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeLinesVms.First().ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            IList<Key16> keys = new List<Key16>();
            foreach (ITableItemShapeLineViewModel itemVm in shapeLinesVms)
            {
                keys.Add(itemVm.Key);
            }
            bool functionOk = BasicShapeLineFcts.UngroupCom(singleShape, shapeElement, tableShapeLine, keys);
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(shapeLinesVms.First().ShapeElementDataViewModel.SingleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(shapeLinesVms.First().SingleShapeDataViewModel);

            }
            return functionOk;
        }

        /// <summary>
        /// Same key gathering and refresh as Ungroup, but with no curve-type recalculation before
        /// DecomposeGroupsCom.
        /// </summary>
        public bool DecomposeGroups(IList<ITableItemShapeLineViewModel> shapeLinesVms)
        {
            if (shapeLinesVms == null || shapeLinesVms.Count == 0)
            {
                return false;
            }

            ISingleShapeData singleShape = shapeLinesVms.First().ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeLinesVms.First().ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            IList<Key16> keys = new List<Key16>();
            foreach (ITableItemShapeLineViewModel itemVm in shapeLinesVms)
            {
                keys.Add(itemVm.Key);
            }
            bool functionOk = BasicShapeLineFcts.DecomposeGroupsCom(singleShape, shapeElement, tableShapeLine, keys);
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(shapeLinesVms.First().SingleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(shapeLinesVms.First().SingleShapeDataViewModel);

            }
            return functionOk;
        }

        /// <summary>
        /// A read-only check. It returns false for a null or empty list, changes nothing and
        /// triggers no refresh, so it can run before DecomposeGroups to enable or disable the
        /// command.
        /// </summary>
        public bool CheckIfDecomposingOfGroupsIsPossible(IList<ITableItemShapeLineViewModel> shapeLinesVms)
        {
            if (shapeLinesVms == null || shapeLinesVms.Count == 0)
            {
                return false;
            }
            ITableRefShapeLine tableShapeLine = shapeLinesVms.First().ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape.TableShapeLine;
            IList<Key16> keys = new List<Key16>();
            foreach (ITableItemShapeLineViewModel itemVm in shapeLinesVms)
            {
                keys.Add(itemVm.Key);
            }

            return BasicShapeLineFcts.CheckIfDecomposingOfGroupsIsPossibleCom(tableShapeLine, keys);
        }


        /// <summary>
        /// The single shape and its table are read on the calling thread, and only the density
        /// update runs in the started task. No refresh follows, and any exception is held in the
        /// returned Task, so callers must await or inspect it.
        /// </summary>
        public Task UpdateStitchDensityAsync(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            ISingleShapeData singleShape = singleShapeDataViewModel.SingleShape;
            ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
            // Task.Factory.StartNew without options uses the current task scheduler, which is
            // normally the thread pool unless called from inside a task with a custom scheduler.
            return Task.Factory.StartNew(() => { BasicShapeLineFcts.UpdateStitchDensityLiS(singleShape, shapeLineTable); });
        }

        /// <summary>
        /// For grading-shape projects it shows a message box and returns Key16.Empty without
        /// touching any data, so callers must treat Key16.Empty as "nothing copied" there as well.
        /// </summary>
        public Key16 CopyMarksToMirroredShapeLine(ITableItemShapeLineViewModel shapeLineViewModel, ITableItemShapeLineViewModel mirroredShapeLineViewModel = null)
        {
            if (shapeLineViewModel.SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
            {
                PhxMessageBox.Show("Method CopyMarksToMirroredShapeLine() not valid for GKS!");
                return Key16.Empty;
            }

            ISingleShapeData singleShape = shapeLineViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeLineViewModel.ShapeElementDataViewModel.ShapeElementData;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            // With no mirrored view model given, Key16.Empty is passed as the target key, and the
            // choice of target is left to CopyMarksToMirroredShapeLineLiS.
            if (mirroredShapeLineViewModel == null)
            {
                return BasicShapeLineFcts.CopyMarksToMirroredShapeLineLiS(shapeElement, tableShapeLine, shapeLineViewModel.Key, Key16.Empty);
            }
            else
            {
                return BasicShapeLineFcts.CopyMarksToMirroredShapeLineLiS(shapeElement, tableShapeLine, shapeLineViewModel.Key, mirroredShapeLineViewModel.Key);
            }
        }

        /// <summary>
        /// Unlike the other methods, it passes the line's DataItem rather than its key, so no table
        /// lookup by key happens here.
        /// </summary>
        public IShapeLineParameter GetShapeLineParameter(ITableItemShapeLineViewModel shapeLineViewModel)
        {
            ISingleShapeData singleShape = shapeLineViewModel.ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            IShapeElementData shapeElement = shapeLineViewModel.ShapeElementDataViewModel.ShapeElementData;
            return BasicShapeLineFcts.GetShapeLineParameterCom(singleShape, shapeElement, shapeLineViewModel.DataItem);
        }

        /// <summary>
        /// First() throws on an empty list. For grading-shape projects it shows a message box and
        /// returns null instead of a set, so callers must check for null.
        /// </summary>
        public HashSet<Key16> GetShapeLinesWithAnchor(List<ITableItemShapeLineViewModel> linesToCheck)
        {
            if (linesToCheck.First().SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
            {
                PhxMessageBox.Show("Method GetShapeLinesWithAnchor() not valid for GKS!");
                return null;
            }

            ISingleShapeData singleShape = linesToCheck.First().ShapeElementDataViewModel.SingleShapeDataViewModel.SingleShape;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;

            // The keys keep the list order; the result is a set, so duplicate keys collapse.
            return BasicShapeLineFcts.GetShapeLinesWithAnchorLiS(singleShape, tableShapeLine, linesToCheck.Select(itm => itm.Key).ToList());
        }

        /// <summary>
        /// Removes the grading point of a shape line, its dependencies and mirrorings, and the
        /// grading points mirrored from it. Updates are suppressed during these steps, and the
        /// caller's IgnoreUpdate value is put back on both normal exits.
        /// </summary>
        internal void RemoveMainShapeLineInternal(ITableItemShapeLineViewModel shapeLine, bool preventUpdate)
        {
            ISingleShapeDataViewModel singleShapeDataViewModel = shapeLine.ShapeElementDataViewModel.SingleShapeDataViewModel;
            Ignore previousIgnoreUpdate = this.Shaping.IgnoreUpdate;
            // CalculationAndRasterize is set for the whole removal sequence, so the four
            // grading-point calls run under that setting.
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            ITableItemGradingPointViewModel gradingPointVm = shapeLine.TableItemGradingPointViewModel;
            // A line without a grading point has nothing to remove; the earlier IgnoreUpdate value
            // must be restored here, or the shaping would stay in CalculationAndRasterize.
            if (gradingPointVm == null)
            {
                this.Shaping.IgnoreUpdate = previousIgnoreUpdate;
                return;
            }
            // The mirrored points are collected before the removal calls below, so the list does
            // not depend on what those calls do to GradingPointDependenciesCollection.
            List<ITableItemGradingPointViewModel> mirroredGradingPointVms = new();
            foreach (IGradingPointDependencyViewModel dependencyVm in gradingPointVm.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror))
            {
                mirroredGradingPointVms.Add(dependencyVm.KindMirrorGradingPointMirroredViewModel);
            }
            // Dependencies and mirrorings are removed before the point itself, and the mirrored
            // points are removed last, one by one.
            this.Shaping.GradingPointBusinessInternal.RemoveAllGradingPositionDependencies(gradingPointVm);
            this.Shaping.GradingPointBusinessInternal.RemoveAllGradingPointMirrorings(gradingPointVm);
            this.Shaping.GradingPointBusinessInternal.RemoveGradingPointOfShapeLine(gradingPointVm, true, true);
            foreach (ITableItemGradingPointViewModel mirroredGradingPointVm in mirroredGradingPointVms)
            {
                this.Shaping.GradingPointBusinessInternal.RemoveGradingPointOfShapeLine(mirroredGradingPointVm, true, true);
            }
            // Restored before the refresh, so the refresh runs under the caller's setting and not
            // under CalculationAndRasterize.
            this.Shaping.IgnoreUpdate = previousIgnoreUpdate;
            // With preventUpdate true, the caller skips the single-shape refresh, for example to
            // refresh once after removing several lines.
            if (preventUpdate)
            {
                return;
            }
            // Uses the single-shape view model captured at entry, before the grading point was
            // removed.
            if (this.Shaping.SingleShapeBusinessBaseInternal is SingleShapeBusinessForGrading singleShapeBusinessForGrading)
            {
                singleShapeBusinessForGrading.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, true);
            }
            if (this.Shaping.SingleShapeBusinessBaseInternal is ISingleShapeBusinessForLineShape lsb)
            {
                lsb.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
            }
        }

        #endregion //Methods
    }
}
