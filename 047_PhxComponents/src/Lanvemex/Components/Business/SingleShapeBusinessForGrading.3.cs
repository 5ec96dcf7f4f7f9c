using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
// using IWin32Window = Phx.Components.Desktop.Common.IWin32Window; (other version: no such type here; nothing in this file uses the alias)
using SkiaSharp;
using Dalranix.Cps.DataBasics;
// using CI = Phx.Components.Common.CommonIds.CommonIds; (other version: no such type here; nothing in this file uses the alias)
// using T = Phx.Components.Common.Localization.Translation; (other version: no such type here; nothing in this file uses the alias)
using Dalranix.Cps.Version;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Dalranix.Cps.IScripting.LightSpec.Enums;
// using PatternEditor = Phx.Components.ShapeEditor.Controls.PatternEditor.PatternEditor; (other version: no such type here; nothing in this file uses the alias)
// using PatternEditorMode = Phx.Components.ShapeEditor.Controls.PatternEditor.Extensions.PatternEditorMode; (other version: no such type here; nothing in this file uses the alias)
// using ITableItemCenteredGarmentPiece = Phx.Components.ViewModelFactory.CWD.Package.Graded.ITableItemCenteredGarmentPiece; (other version: no such type here; nothing in this file uses the alias)
// using RotatedBoundingBox = InfoSystems.GarmentCad.Desktop.Lanvemex.Controls.PatternEditor.RotatedBoundingBox; (other version: no such type here; nothing in this file uses the alias)
// using SimpleLine = InfoSystems.GarmentCad.Desktop.Lanvemex.Controls.PatternEditor.SimpleLine; (other version: no such type here; nothing in this file uses the alias)
// using PatternEditorViewModel = Phx.Components.ViewModelFactory.PatternProject.PatternProject; (other version: no such type here; nothing in this file uses the alias)
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
// using KnittingTechny = Phx.Components.Data.PatternData.Shape.KnittingTechny; (other version: no such type here; nothing in this file uses the alias)
using Dalranix.Cps.DataBasics.Model;

namespace Phx.Components.Business
{
	internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
	{
		#region Methods

		/// <summary>
		/// Copies steppings, attributes and gore data from one shape line and its sublines to
		/// another line, possibly in another shape, as selected by copyKind.
		/// </summary>
		internal void CopyShapeLineDataToOtherShapeLine(ITableItemShapeLineViewModel sourceShapeLineVm, ITableItemShapeLineViewModel targetShapeLineVm, InternalCopyKind copyKind)
		{
			// Copying is skipped entirely when either line is missing, so no partial copy happens.
			if (sourceShapeLineVm == null || targetShapeLineVm == null)
				return;

			ISingleShapeDataViewModel shapeVm = targetShapeLineVm.SingleShapeDataViewModel;
			ISingleShapeData shape = shapeVm.SingleShape;
			ITableRefShapeLine shapeLineTable = shapeVm.TableShapeLineViewModel.DataTable;
			IShapeElementData shapeElement = targetShapeLineVm.ShapeElementDataViewModel.ShapeElementData;

			// Main line steppings are copied for All and for geometry plus attributes;
			// CopyAttributes alone leaves the geometry untouched.
			if (copyKind == InternalCopyKind.All || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
				sourceShapeLineVm.DataItem.CopySteppingsTo(targetShapeLineVm.DataItem);

			if (copyKind == InternalCopyKind.CopyAttributes || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
			{
				sourceShapeLineVm.DataItem.CopyAttributesTo(targetShapeLineVm.DataItem);
				// The error state travels with the attributes, so the target shows the same error
				// as the source after an attribute copy.
				targetShapeLineVm.ErrorState = sourceShapeLineVm.ErrorState;
			}

			// for user defined lines we need to create/delete sublines
			if (copyKind == InternalCopyKind.All || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
			{
				if (targetShapeLineVm.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined
					 || targetShapeLineVm.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
				{
					List<ITableItemShapeLineViewModel> srcSubLines = sourceShapeLineVm.SubTableItemShapeLineCollection.OrderBy((ITableItemShapeLineViewModel sl) => sl.SortIndex).ToList();
					List<ITableItemShapeLineViewModel> trgtSubLines = targetShapeLineVm.SubTableItemShapeLineCollection.OrderBy((ITableItemShapeLineViewModel sl) => sl.SortIndex).ToList();

					// Sublines are only rebuilt when the counts differ; with equal counts the
					// existing target sublines are kept and overwritten pairwise below.
					if (srcSubLines.Count != trgtSubLines.Count)
					{
						// remove subline from target shape
						BasicShapeLineFcts.RemoveSubLinesCom(shape, shapeElement, shapeLineTable, targetShapeLineVm.Key, false);
						// add sublines to target line (copy)
						Key16 mainKey = targetShapeLineVm.Key;
						// Each new subline key is inserted after the previous one (mainKey
						// advances), so the sublines keep the source order; inserting every key
						// after the main line would reverse them.
						foreach (ITableItemShapeLineViewModel pi in srcSubLines)
						{
							// The subline key combines the target's main index with the source
							// subline's sub index, so target sublines mirror the source numbering.
							Key16 subLineKey = mainKey.CreateShapeLineKey(targetShapeLineVm.MainIndex, pi.SubIndex);
							shapeElement.InsertShapeLineKey(subLineKey, mainKey, true);
							ITableItemRefShapeLine trgtSubLine = shapeLineTable.CreateItem();
							trgtSubLine.Key = subLineKey;
							trgtSubLine.LineLocationForMainLine = targetShapeLineVm.LineLocationForMainLine;
							shapeLineTable.Add(trgtSubLine);

							mainKey = subLineKey;
						}
					}
				}
			}

			// copy data of sublines
			List<ITableItemShapeLineViewModel> sources = sourceShapeLineVm.SubTableItemShapeLineCollection.OrderBy((ITableItemShapeLineViewModel sl) => sl.SortIndex).ToList();
			// The lists are re-read after the rebuild above, so for user-defined or
			// preset-stepping lines the counts now normally match and the pairwise copy runs.
			List<ITableItemShapeLineViewModel> targets = targetShapeLineVm.SubTableItemShapeLineCollection.OrderBy((ITableItemShapeLineViewModel sl) => sl.SortIndex).ToList();
			if (sources.Count == targets.Count)
			{
				// Sublines are paired by position after sorting by SortIndex, not by key, so both
				// lists must be sorted the same way for the pairing to hold.
				for (UInt16 sMarki = 0; sMarki < sources.Count; sMarki++)
				{
					ITableItemRefShapeLine trgtSubLine = targets[sMarki].DataItem;
					if (copyKind == InternalCopyKind.All || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
					{
						// Subline steppings are copied only for user-defined or preset-stepping
						// targets; for other curve types only the attributes reach the sublines.
						if (targetShapeLineVm.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined ||
							targetShapeLineVm.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
						{
							sources[sMarki].DataItem.CopySteppingsTo(trgtSubLine);
						}
					}

					if (copyKind == InternalCopyKind.CopyAttributes || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
					{
						sources[sMarki].DataItem.CopyAttributesTo(trgtSubLine);
					}
				}
			}
			else
			{
				// take only first inserted subline, works only if second offset is 0
				var subSrc = sourceShapeLineVm.SubTableItemShapeLineCollection.FirstOrDefault(a => a.IsInsertedByBindOffForSubLine);
				// When counts still differ, only the first bind-off subline on each side is
				// paired; nothing is copied if either side has none.
				var subTrg = targetShapeLineVm.SubTableItemShapeLineCollection.FirstOrDefault(a => a.IsInsertedByBindOffForSubLine);
				if (subSrc != null && subTrg != null)
				{
					if (copyKind == InternalCopyKind.All || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
					{
						subSrc.DataItem.CopySteppingsTo(subTrg.DataItem);
					}

					if (copyKind == InternalCopyKind.CopyAttributes || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
						subSrc.DataItem.CopyAttributesTo(subTrg.DataItem);
				}
			}

			if (copyKind == InternalCopyKind.CopyAttributes || copyKind == InternalCopyKind.CopyGeometrieAndAttributes)
			{
				ITableItemShapeLineViewModel sourceMirroredLineVm = GetMirroredOverOriginShapeLine(sourceShapeLineVm);
				ITableItemShapeLineViewModel targetMirroredLineVm = GetMirroredOverOriginShapeLine(targetShapeLineVm);

				// copy GoreDataForMainLine
				if (targetShapeLineVm.GoreDataForMainLineViewModel != null && sourceShapeLineVm.GoreDataForMainLineViewModel != null)
				{
					// The bind-off flag is copied whenever both gore view models exist, even when
					// source and target are the same line.
					targetShapeLineVm.GoreDataForMainLineViewModel.IsBindOff = sourceShapeLineVm.GoreDataForMainLineViewModel.IsBindOff;
				}

				// between shapes or different kind of side
				if (sourceShapeLineVm.SingleShapeDataViewModel != targetShapeLineVm.SingleShapeDataViewModel ||
					targetShapeLineVm.Key.Key != sourceShapeLineVm.Key.Key)
				{
					// copies the complete gore data when both lines are on the same side,
					// otherwise only the align flag
					if (sourceShapeLineVm.LineLocationForMainLine == targetShapeLineVm.LineLocationForMainLine)
					{
						// Full gore data is only safe to copy between lines on the same side; for
						// opposite sides it would carry side-specific values across, so only the
						// align flag goes over.
						sourceShapeLineVm.DataItem.GoreDataForMainLine.CopyTo(targetShapeLineVm.DataItem.GoreDataForMainLine);
					}
					else
					{
						if (targetShapeLineVm.GoreDataForMainLineViewModel != null && sourceShapeLineVm.GoreDataForMainLineViewModel != null)
						{
							// only align copied
							targetShapeLineVm.GoreDataForMainLineViewModel.IsAlignNumberOfRows = sourceShapeLineVm.GoreDataForMainLineViewModel.IsAlignNumberOfRows;
						}
					}

					// The mirrored counterparts get the gore data too, unless the target's mirror
					// is the source itself, which would copy a line onto its own mirror.
					if (sourceMirroredLineVm != null && targetMirroredLineVm != null && sourceShapeLineVm != targetMirroredLineVm)
						sourceMirroredLineVm.DataItem.GoreDataForMainLine.CopyTo(targetMirroredLineVm.DataItem.GoreDataForMainLine);
				}
			}
		}

		/// <summary>
		/// Rotates the target points of all main lines and free marks by the difference between the
		/// piece's current angle and oldAngle, so oldAngle must be the angle before the change; a
		/// delta of 0 leaves the points where they are.
		/// </summary>
		internal void RotateShapePoints(ISingleShapeDataViewModel singleShapeDataViewModelPara, int oldAngle)
		{
			// For example, going from 90 to 0 gives a delta of -90, turning the points back by 90
			// degrees.
			int deltaAngle = singleShapeDataViewModelPara.FabricPieceViewModel.RotationAngle - oldAngle;
			bool hasChangedRotationToZero = oldAngle != 0 && singleShapeDataViewModelPara.FabricPieceViewModel.RotationAngle == 0;
			//lines
			var shapeLines = singleShapeDataViewModelPara.TableShapeLineViewModel.Items.Where((ITableItemShapeLineViewModel itm) => itm.IsMainLine);
			foreach (ITableItemShapeLineViewModel shapeLine in shapeLines)
			{
				// If line has user defined or preset stepping shape, change it to angular inside form
				// Rotate target point which is relative to origin of garment
				if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined ||
					shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
				{
					// Stepping-based curves are tied to the unrotated grid, so they are replaced
					// by an angular inside form before the target point is turned.
					shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
				}
				Position<double> turnedTargetPoint = shapeLine.DataItem.TargetPositionInCm.RotateShapePointAroundOrigin(deltaAngle);
				// Only main lines are moved here; sublines are not visited by this loop.
				shapeLine.DataItem.SetAndMoveTargetPoint(turnedTargetPoint, false, false);

				// Set IsStartForMainLine to false if the angle != 0 and the line is started
				if (singleShapeDataViewModelPara.FabricPieceViewModel.RotationAngle != 0 && shapeLine.IsStartForMainLine)
					shapeLine.IsStartForMainLine = false;

				//spiegelt das verschobene auf spiegelseite (pro Bahn hintereinander machen!)
				if (hasChangedRotationToZero &&
					Shaping.SingleShapeBusiness.IsShapeLineMirroredOverOrigin(shapeLine) &&
					false /* shapeLine.LineLocationForMainLine == LineLocation.Middle (other version) */)
				{
					// Returning to angle 0 restores symmetry, so each middle line mirrored over
					// the origin pushes its data to its counterpart; this has to happen line by
					// line, after that line has been moved.
					var otherLine = GetShapeLineVmForMirroredGp(shapeLine);
					this.CopyShapeLineDataToOtherShapeLine(shapeLine, otherLine, InternalCopyKind.CopyGeometrieAndAttributes);
				}
			}

			// free shape marks
			var freeMarks = singleShapeDataViewModelPara.TableShapeMarkViewModel.Items
				.Where((ITableItemShapeMarkViewModel sm) => sm.ShapeMarkKind == ShapeMarkKind.Free);
			foreach (ITableItemShapeMarkViewModel shapeMark in freeMarks)
			{
				Position<double> turnedTargetPoint = shapeMark.DataItem.TargetPositionInCm.RotateShapePointAroundOrigin(deltaAngle);
				shapeMark.DataItem.SetAndMoveTargetPoint(turnedTargetPoint, false, false);
			}
		}

		/// <summary>
		/// Mirrors the shape horizontally around the vertical axis of the rotated piece; it does
		/// nothing when the shape has no fabric piece.
		/// </summary>
		internal void MirrorSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel)
		{
			ITableItemFabricPieceViewModel fabricPiece = singleShapeDataViewModel.FabricPieceViewModel;
			if (fabricPiece == null)
				return;

			#region Shape Iteration

			foreach (var shapeElement in singleShapeDataViewModel.ShapeElementCollection)
			{
				// Lines are processed in SortIndex order because re-adding keys below changes the
				// order in the element.
				foreach (var shapeLine in shapeElement.TableItemShapeLineCollection.OrderBy(itm => itm.SortIndex))
				{
					if (false /* shapeElement.ShapeElementType == ShapeElementType.Peri (other version) */)
					{
						// handle mirrored lines
						// handle only first kind of line, because the corresponding one will be handled in this pattern anyway, so no logic needed
						if (false /* shapeLine.LineLocationForMainLine == LineLocation.Middle (other version) */)
						{
							// A middle line becomes the right half; its key is removed and added
							// again so its position in the element changes to match the new side.
							shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
							shapeElement.ShapeElementData.RemoveShapeLineKey(shapeLine.Key);
							shapeElement.ShapeElementData.AddShapeLineKey(shapeLine.Key);
						}
						else if (shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
						{
							// A right-half line becomes the left half; set directly on the data
							// item, while the middle case above goes through the view model.
							shapeLine.DataItem.LineLocationForMainLine = LineLocation.LeftHalf;
						}
					}
					else
					{
						// for user defined lines: invert the x-steppings
						if (shapeLine.IsMainLine &&
							shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
						{
							// no subline -> main line
							if (!shapeLine.SubTableItemShapeLineCollection.Any())
								shapeLine.LineSteppingXInStitches *= -1;
							else
							{
								var subLines = shapeLine.SubTableItemShapeLineCollection;
								foreach (var item in subLines)
									item.LineSteppingXInStitches *= -1;
							}
						}
					}

					foreach (var shapeMark in shapeLine.TableItemShapeMarkCollection)
					{
						// Mark offsets along the line are flipped in X in both units and stitches
						// so they stay in step; Y is unchanged.
						shapeMark.DataItem.OffsetInUnitAtShapeLine = new Position<double>(-shapeMark.OffsetInUnitAtShapeLine.X, shapeMark.OffsetInUnitAtShapeLine.Y);
						shapeMark.DataItem.OffsetInStitchesAtShapeLine = new Position<int>(-shapeMark.DataItem.OffsetInStitchesAtShapeLine.X, shapeMark.DataItem.OffsetInStitchesAtShapeLine.Y);
					}

					// The X distance is measured against the piece's rotated vertical axis and
					// written back negated, so mirroring follows the rotation; at angle 0 this
					// simply negates X.
					double targetPosXAngled =
						shapeLine.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(fabricPiece.RotationAngle);

					shapeLine.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(
						 -targetPosXAngled,
						 fabricPiece.RotationAngle);
				}
			}

			#endregion

			#region Mark Iteration

			foreach (ITableItemShapeMarkViewModel freeShapeMark in singleShapeDataViewModel.FreeTableItemShapeMarkCollection)
			{
				// swap 'Left' and 'Right' ShapeSideAnchors
				switch (freeShapeMark.Alignment)
				{
					case ShapeSideAnchor.LeftTop:
						freeShapeMark.Alignment = ShapeSideAnchor.RightTop;
						break;

					case ShapeSideAnchor.RightTop:
						freeShapeMark.Alignment = ShapeSideAnchor.LeftTop;
						break;

					case ShapeSideAnchor.LeftBottom:
						freeShapeMark.Alignment = ShapeSideAnchor.RightBottom;
						break;

					case ShapeSideAnchor.RightBottom:
						freeShapeMark.Alignment = ShapeSideAnchor.LeftBottom;
						break;
				}

				freeShapeMark.OffsetXInStitchesAtShapeLine *= -1;

				double targetPosXAngled =
					freeShapeMark.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(fabricPiece.RotationAngle);

				freeShapeMark.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(
					-targetPosXAngled,
					fabricPiece.RotationAngle);
			}

			#endregion

			// The graded data is rebuilt after the raw values have changed, so derived sizes
			// reflect the mirrored shape.
			UpdateSingleShapeForGrading(singleShapeDataViewModel, true);
		}


		#endregion
	}
}
