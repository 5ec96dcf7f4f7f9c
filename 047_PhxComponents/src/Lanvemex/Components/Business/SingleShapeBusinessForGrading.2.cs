/*
 * Provides the grading-mode operations of a single shape as part of a class that implements
 * ISingleShapeBusinessForGrading. To create a grading-point mark, the code checks the project kind
 * and stores the passed shape view model in the SingleShapeDataViewModel property. It then creates
 * one grading point, or a linked pair when mirrored, and adds a mark row to each shape view model
 * of the fabric piece before refreshing the marks of every shape. Step setting resizes a main
 * line's sublines to the number of predefined steps, writes each step's values and then recomputes
 * the line geometry. Mirror lookup goes from a line's grading point to its mirrored grading point
 * and back to a line, and checks that the preceding lines match as mirrors as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.Business
{
    /// <summary>
    /// Enthält die interal-Definition für alle öffentlichen Schnittstellen-Elemente für Grading in der Klasse "<see cref="SingleShapeBusinessForGrading"/>".
    /// </summary>
    partial class SingleShapeBusinessForGrading:SingleShapeBusinessBase,ISingleShapeBusinessForGrading
    {

        #region ISingleShapeBusinessForGrading

        /// <summary>
        /// Creates a grading point and a shape mark that references it in every shape of the fabric
        /// piece. With insertMirrored, it also creates a second grading point, linked as a
        /// vertical-axis mirror, and one mirrored mark per shape. It returns only the first grading
        /// point, or null with a message box when the project is not a grading-shapes project.
        /// </summary>
        public ITableItemGradingPointViewModel CreateGradingPointForShapeMarkForGrading(ISingleShapeDataViewModel singleShapeDataViewModel,double offsetLinearX, double offsetLinearY, bool insertMirrored,MarkContentKind markContentKind)
        {

            if (singleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind != PatternProjectKind.GradingShapes )
            {
                PhxMessageBox.Show("Method CreateGradingPointForShapeMarkForLineShape() not valid in this mode!");
                return null;
            }

            // Sets the instance property that the rest of this method reads from, for example the
            // origin grading point and the shape list. It must come before those reads.
            SingleShapeDataViewModel = singleShapeDataViewModel;
            // The z-index is computed once, so every mark created in both loops shares the same
            // front-most layer.
            var zIndex = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeMark(singleShapeDataViewModel.FabricPieceViewModel);
            // Every mark row created below stores this grading point's key, so all shapes refer to
            // one shared grading point.
            var gpp =CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel);
            ITableItemGradingPointViewModel mgpp = null;
            if (insertMirrored)
            {
                mgpp =CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel);
                ITableItemGradingPointViewModel originGradingPointViewModel = SingleShapeDataViewModel.FabricPieceViewModel.OriginGradingPointViewModel;
                // Links the two grading points as mirrors on the vertical axis relative to the
                // fabric piece's origin grading point, so the mirrored point follows the first.
                Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(gpp,mgpp,false,GradingPointDependencyOrientation.OnVerticalAxis,originGradingPointViewModel);
            }
            foreach (var shpath in SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                // The X and Y factors scale the offset for sizes other than the current one. The
                // method is called once for each factor and returns a pair.
                var factoX = true /* gpp.OriginKind != OriginKind.AllsizesMaster (other version) */ ?GetOffsetFactorsForGradingPointMark(SingleShapeDataViewModel, shpath).Item1 : 0;
                var factoY = true /* gpp.OriginKind != OriginKind.AllsizesMaster (other version) */ ?GetOffsetFactorsForGradingPointMark(SingleShapeDataViewModel, shpath).Item2 : 0;

                //neuen Eintrag für RefShapeMark
                var rsd = shpath.TableShapeMarkViewModel.CreateItem();
                rsd.GradingPointKey = gpp.Key;
                rsd.MarkContentKind = markContentKind;
                if (shpath.ShapeSizeDataViewModel.IsCurrent)
                {
                    // The current size takes the offset as given. Other sizes multiply it by the
                    // factors: with offsetLinearX 10 and factoX 1.2, the stored X offset is 12.
                    rsd.OffsetInUnitAtShapeLine = new Position<double>(offsetLinearX, offsetLinearY);
                }
                else
                {
                    rsd.OffsetInUnitAtShapeLine = new Position<double>( offsetLinearX * factoX, offsetLinearY * factoY);
                }
                // Moves the mark's target point to the offset just stored, so that the stitch
                // coordinates calculated afterwards start from this position.
                rsd.SetAndMoveTargetPoint(rsd.OffsetInUnitAtShapeLine,false, false);
                if (false /* gpp.OriginKind == OriginKind.AllsizesMaster (other version) */)
                {
                    // rsd.OriginPointAllSizes = OriginKind.AllsizesMaster; //Master sollte immer Origin haben (other version: OriginKind holds no such value)
                }
                else
                {
                    // Derives the stitch offset of the free mark. The mirrored mark below negates
                    // the X of this stitch offset, so this call has to come first.
                    Shaping.SingleShapeBusinessBaseInternal.SetFreeShapeMarkStitchCoordinates(rsd);
                }
                // A negative X offset anchors the mark on its left side. Zero or positive X
                // anchors it on the right.
                // rsd.Alignment = offsetLinearX < 0 ? ShapeSideAnchor.Left : ShapeSideAnchor.Right; (other version: ShapeSideAnchor holds no plain Left/Right; the new mark keeps its default alignment)
                rsd.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                rsd.ZIndex = zIndex;
                // The row only joins the shape's mark table at this point, after all of its fields
                // are set.
                shpath.TableShapeMarkViewModel.AddItem(rsd);
                if (insertMirrored)
                {
                    var mrsd = shpath.TableShapeMarkViewModel.CreateItem();
                    // mgpp is set whenever insertMirrored is true, so this check only guards
                    // against CreateGpInTable returning null.
                    if (mgpp != null)
                    {
                        mrsd.GradingPointKey = mgpp.Key;
                    }
                    mrsd.MarkContentKind = markContentKind;
                    // Mirrors the stitch offset across the vertical axis: a stitch offset of (7,
                    // 3) on the first mark gives (-7, 3) here.
                    mrsd.OffsetInStitchesAtShapeLine = new Position<int>(-rsd.OffsetInStitchesAtShapeLine.X,rsd.OffsetInStitchesAtShapeLine.Y);
                    if (shpath.ShapeSizeDataViewModel.IsCurrent)
                    {
                        mrsd.OffsetInUnitAtShapeLine = new Position<double>(-offsetLinearX, offsetLinearY);
                    }
                    else
                    {
                        // Uses the same factors as the first mark with X negated. An input of 10
                        // with factoX 1.2 becomes -12.
                        mrsd.OffsetInUnitAtShapeLine = new Position<double>( -offsetLinearX * factoX, offsetLinearY * factoY);
                    }
                    // The mirrored mark's alignment is the opposite of the original's. At an X
                    // offset of exactly 0, both conditions are false, so the original and the
                    // mirrored mark are both anchored Right.
                    // mrsd.Alignment = offsetLinearX > 0 ? ShapeSideAnchor.Left : ShapeSideAnchor.Right; (other version: ShapeSideAnchor holds no plain Left/Right; the new mark keeps its default alignment)
                    mrsd.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                    mrsd.SetAndMoveTargetPoint(mrsd.OffsetInUnitAtShapeLine, false, false);
                    mrsd.ZIndex = zIndex;
                    shpath.TableShapeMarkViewModel.AddItem(mrsd);
                }
            }
            if (true /* gpp.OriginKind != OriginKind.AllsizesMaster (other version) */)
            {
                // Runs after every shape has its new mark rows, so each shape's grading-point
                // marks are refreshed with the complete set.
                foreach (var shpath in SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    Shaping.SingleShapeBusinessBaseInternal.UpdateGradingPointMarks(shpath);
                }
            }

            return gpp;
        }
        /// <summary>
        /// Matches the number of sublines under a main line to the list of predefined steps, writes
        /// each step's values to its subline and stores the base points. It returns false without
        /// changing anything when given a subline or an empty or null step list.
        /// </summary>
        public  bool SetPredefinedStepSublinesAndBasePoints (ITableItemShapeLineViewModel shapeLine, KeyValuePair<IList<ILineObject>, IList<Position<int>>> predefinedSteppings)
        {
            if (shapeLine.IsSubLine)
            {
                return false;
            }
            if (predefinedSteppings.Key == null || predefinedSteppings.Key.Count==0)
            {
                return false;
            }
            if (predefinedSteppings.Value!=null)
            {
                // Stores a copy of the base points, and an empty array when none are given, so the
                // property is never left null.
                shapeLine.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints = predefinedSteppings.Value.ToArray();
            }
            else
            {
                shapeLine.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints = (new List<Position<int>>()).ToArray();
            }
            
            var element = shapeLine.ShapeElementDataViewModel;
            // Subline keys in SortIndex order. Adding or removing sublines at the end keeps this
            // order consistent with the step indices.
            var subLines = shapeLine.SubTableItemShapeLineCollection.OrderBy(itm=>itm.SortIndex).Select(itm=>itm.Key).ToList();
            //eben SubLines anpassen (werden generell nur im Path selberreferenziert
            if (subLines.Count < predefinedSteppings.Key.Count)
            {//Steps hinzugefügen
                // Example: with 2 sublines and 5 steps, 3 sublines are added.
                var addCount = predefinedSteppings.Key.Count - subLines.Count;
                for (int i = 0; i < addCount; i++)
                {
                    // Each new subline is inserted after the last existing subline, or after the
                    // main line when there is none. After the first insertion, the newly added key
                    // is used.
                    var prevSUbKey = subLines.Any() ? subLines.Last() : shapeLine.Key;
                    // Gets a free subkey derived from the main line's key from the shape line
                    // table.
                    var subKey = shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable.GetFreeSubKey(shapeLine.Key);
                    element.ShapeElementData.InsertShapeLineKey(subKey, prevSUbKey);
                    var nsl =  shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.CreateItem();
                    nsl.Key = subKey;
                    nsl.LineLocationForMainLine = shapeLine.LineLocationForMainLine;
                    shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.AddItem(nsl);
                    // Adding the key here makes the next iteration insert after this new subline
                    // and keeps subLines in sync with steps.
                    subLines.Add(subKey);
                }
            }
            else if (subLines.Count > predefinedSteppings.Key.Count)
            {//Steps reduziert
                // Example: with 5 sublines and 2 steps, the last 3 sublines are removed.
                var removeCount = subLines.Count - predefinedSteppings.Key.Count;
                for (int i = 0; i < removeCount; i++)
                {
                    //SubLines künnen nur von Hinten rausgelöscht werden
                    var rubKey = subLines.Last();
                    BasicShapeLineFcts.RemoveLineCom(shapeLine.SingleShapeDataViewModel.SingleShape, element.ShapeElementData, shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, rubKey);
                    // Removing the key from the local list as well keeps Last() pointing at the
                    // next subline to remove.
                    subLines.Remove(rubKey);
                }
            }
            //Jetzt die Steps setzen
            for (ushort j = 0; j < predefinedSteppings.Key.Count; j++)
            {
                // After the resize, subLines has exactly as many entries as there are steps, so
                // index j is valid for each step.
                var slKey = subLines[j];
                var ti = shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable[slKey];
                ti.LineSteppingYInStitches = predefinedSteppings.Key[j].StepY;
                ti.LineSteppingXInStitches = predefinedSteppings.Key[j].StepX;
                
                ti.LineHandKnittingYInCourses = predefinedSteppings.Key[j].HandKnittingY;
                ti.LineHandKnittingXInStitches = predefinedSteppings.Key[j].HandKnittingX;
            }
            // Recomputes the main line's geometry once, after all steps are written. The
            // LineSteppingYInStitches property name is passed with the call.
            UpdateShapeLineGeometryInternal(shapeLine, false,TableItemShapeLineViewModelProperties.LineSteppingYInStitches);
            return true;
         }
        /// <summary>
        /// Looks for the shape line that mirrors the given line across the origin, checking
        /// grading-point mirror links. It returns null for a null line, a rotated fabric piece or
        /// when no consistent mirror is found.
        /// </summary>
        public ITableItemShapeLineViewModel GetMirroredOverOriginShapeLine(ITableItemShapeLineViewModel masterShapeLine)
        {
            if (masterShapeLine == null || masterShapeLine.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle != 0)
            {
                return null;
            }
            if (masterShapeLine.IsSubLine)
            {
                // A subline is replaced by its main line, because grading points and previous-line
                // lookups below use the main line.
                masterShapeLine = masterShapeLine.GetMainLine()!;
            }
            if (masterShapeLine == null)
            {
                return null;
            }
            var originGradingPoint = masterShapeLine.TableItemGradingPointViewModel;
            var shape = masterShapeLine.ShapeElementDataViewModel;
            
            var refTable = masterShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            // The previous line of the master is needed below to confirm that its neighbour is
            // mirrored as well.
            var previousKey = BasicShapeLineFcts.GetPreviousLineCom(refTable, shape.ShapeElementData, masterShapeLine.Key, true);
            if ( shape.ShapeElementType == ShapeElementType.Base) //Shape hinter den Masterlines
            {
                // For Base elements, the master's grading point must be flagged as mirrored on the
                // vertical origin axis.
                if (originGradingPoint == null || !originGradingPoint.IsMirroredOnVerticalOriginAxis)
                {
                    return null;
                }
                var previousGradingPointKey = previousKey;

                var mgp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(originGradingPoint)!;
                if (mgp == null)
                {
                    return null;
                }

                var mirrorLine = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mgp, masterShapeLine.SingleShapeDataViewModel);
                // If the mirrored grading point's calculator info is a shape mark rather than a
                // line, there is no mirrored line to return.
                if (mirrorLine == null || mirrorLine.IsShapeMark)
                {
                    return null;
                }
                var msl = (ITableItemShapeLineViewModel)mirrorLine;


                var previousMirroredKey = BasicShapeLineFcts.GetPreviousLineCom(refTable, shape.ShapeElementData, msl.Key, true);
                // If either line has no predecessor, there is no neighbour to compare, and the
                // mirrored line is accepted.
                if (previousMirroredKey.Key == Key16.Empty.Key || previousKey.Key == Key16.Empty.Key)
                {
                    return msl;
                }
                var mslPrev = shape.TableItemShapeLineCollection.FirstOrDefault(sl => sl.Key.Key == previousMirroredKey.Key);
                var prevMirroredGradingPoint = shape.TableItemShapeLineCollection.FirstOrDefault(sl => sl.Key.Key == previousGradingPointKey.Key)?.TableItemGradingPointViewModel;
                var mslPrevGradingPoint = mslPrev?.TableItemGradingPointViewModel;
                // The neighbour check only applies when both predecessors carry grading points.
                // Otherwise the mirrored line is accepted.
                if (prevMirroredGradingPoint != null && mslPrevGradingPoint != null)
                {
                    var mmgp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(mslPrevGradingPoint);
                    // Rejects the line unless the grading point of the mirrored line's predecessor
                    // is itself mirrored onto the grading point of the master's predecessor.
                    if (!mslPrevGradingPoint.IsMirroredOnVerticalOriginAxis || prevMirroredGradingPoint != mmgp)
                    {
                        return null;
                    }
                }
                return msl;
            }
            else
            {
                if (shape.ShapeLinesRef.All(sl => true /* sl.LineLocationForMainLine != LineLocation.WholeShapeLine (other version) */) || shape.ShapeLinesRef.All(sl => sl.LineLocationForMainLine != LineLocation.RightHalf))
                {//Für gespiegelte oder rechte HalbShapeLines müssen die Linien in der rechten spalte angeordnet sein
                    return null;
                }
                if (originGradingPoint == null)
                {
                    return null;
                }
                // Finds a Mirror dependency whose axis is the element's origin grading point and
                // takes its mirrored grading point.
                var mgp = originGradingPoint.GradingPointDependenciesCollection.FirstOrDefault(dp => dp.Kind == GradingPointDependendyKind.Mirror && (dp.KindMirrorGradingPointAxis?.Key == shape.ShapeElementData.OriginGradingPoint?.Key.Key))?.KindMirrorGradingPointMirroredViewModel;
                if (mgp == null)
                {
                    return null;
                }
                var mirrorLine = (ITableItemShapeLineViewModel)Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mgp, masterShapeLine.SingleShapeDataViewModel);
                if (mirrorLine == null)
                {
                    return null;
                }    

                var previousMirroredKey = BasicShapeLineFcts.GetPreviousLineCom(refTable, shape.ShapeElementData, mirrorLine.Key, true);
                // Here the mirrored line is accepted straight away only when neither line has a
                // predecessor.
                if (previousMirroredKey.Key == Key16.Empty.Key && previousKey.Key==Key16.Empty.Key)
                {
                    return mirrorLine;
                }
                var mslPrev = shape.TableItemShapeLineCollection.FirstOrDefault(sl => sl.Key.Key == previousMirroredKey.Key);
                var prevGradingPoint = shape.TableItemShapeLineCollection.FirstOrDefault(sl => sl.Key.Key == previousKey.Key)?.TableItemGradingPointViewModel;
                var prevMirroredGradingPoint = mslPrev?.TableItemGradingPointViewModel;
                
                // Accepts the line only when the master's predecessor grading point has a Mirror
                // dependency around the same origin axis onto the mirrored line's predecessor
                // grading point.
                if (prevGradingPoint != null && prevMirroredGradingPoint != null
                    && prevGradingPoint.GradingPointDependenciesCollection.Any(dp => dp.Kind == GradingPointDependendyKind.Mirror && dp.KindMirrorGradingPointAxis?.Key == shape.ShapeElementData.OriginGradingPoint?.Key.Key
                                                                                      && dp.KindMirrorGradingPointMirrored?.Key == prevMirroredGradingPoint.Key.Key
                    ))

                {
                    return mirrorLine;
                }
                return null;

            }
        }

        public bool IsShapeLineMirroredOverOrigin(ITableItemShapeLineViewModel masterShapeLine)
        {
            // Passes the check on unchanged to the base-class mirror test.
            return IsShapeLineMirrored(masterShapeLine);
        }
      
        #endregion ISingleShapeBusinessForGrading
    }

}
