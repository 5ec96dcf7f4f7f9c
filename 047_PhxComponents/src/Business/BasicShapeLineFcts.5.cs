/*
 * Edits the shape line table of a shape element: it moves stepping from a main line into sub
 * lines, expands hand-knitting sub lines into plain repeats, writes GKS stepping arrays into sub
 * lines, recalculates a line's coordinates and curve, and mirrors lines and their marks to the
 * other half. Every method works on a table keyed by Key16 together with the element's ordered
 * ShapeLineKeys, so a new line needs both a table row and a place in that key order. Sub line keys
 * are drawn from the main line's key via GetFreeSubKey, and an empty key there means none are
 * left. Mirrored lines are linked in both directions through ShapeLineMirroredKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;
internal static partial class BasicShapeLineFcts
{

	/// <summary>
	/// Converts a steppings from the main line into an own sub line.
	/// </summary>
	/// <param name="shapeElement">The specified shape element.</param>
	/// <param name="shapeLineTable">The specified table shape line.</param>
	/// <param name="mainLineKey">The specified key of main line.</param>
	/// <param name="insertAfter">Add new line after. <= 4 V.2.8.2</param>
	/// <param name="insertPosKey">Insert sub line pos after or before. >= 4 V.2.8.2</param>
	/// <returns>Key Of new line</returns>
	internal static Key16 ConvertMainLineSteppingToSubLine(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLineKey, bool insertAfter, Key16 insertPosKey)
	{
		// The sub key is taken from the main line's key range, and an empty result means no free
		// sub key remains, so the method throws before changing the element or the table.
		var subLineKey = shapeLineTable.GetFreeSubKey(mainLineKey);
		if (subLineKey.Key == Key16.Empty.Key)
		{
			throw new Exception("Too many sublines required!");
		}
		// The key enters the element's line order next to insertPosKey, either after or before it
		// depending on insertAfter.
		shapeElement.InsertShapeLineKey(subLineKey, insertPosKey, insertAfter);

		// The sub line is a full clone of the main line, so it inherits all of the main line's
		// stepping values; only its key and its grading point key (reset to 0) differ.
		var subLine = shapeLineTable[mainLineKey]?.PhxClone();
		if (subLine is not null)
		{
			subLine.Key = subLineKey;
			subLine.GradingPointKey = new Key16(0);
			shapeLineTable.Add(subLine);
		}

		// Once the stepping has been copied to the sub line, the main line's stepping factor and
		// X/Y stepping are set to zero so that the stepping lives only on the sub line.
		var mainLine = shapeLineTable[mainLineKey];
		if (mainLine is not null)
		{
			mainLine.SteppingFactor = 0;
			mainLine.LineSteppingXInStitches = 0;
			mainLine.LineSteppingYInStitches = 0;
		}

		return subLineKey;
	}

	/// <summary>
	/// Converts all sub lines of the main line to an not hand knitting gks.
	/// </summary>
	/// <param name="singleShape">The single shape of the parent element.</param>
	/// <param name="shapeElement">The specified shape element.</param>
	/// <param name="shapeLineTable">The shape line table of the shape element.</param>
	/// <param name="mainLineKey">The key of the main line of the shape element.</param>
	internal static void ShapeLineToNotHandKnittingGks(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLineKey)
	{
		// The keys are materialized with ToList because the loop below inserts sub lines into the
		// element and the table and also removes them.
		var subLineCollection = GetSubLines(shapeLineTable, shapeElement, mainLineKey).ToList();
		if (!subLineCollection.Any())
		{
			return;
		}

		// Expand sub lines with value IsHandKnittingSuppressFirstYForSubLine / Convert to automatik repeat (defaultvalue)
		var lastRowKey = Key16.Empty;
		// The first sub line serves only as the reference, lastRowKey. Each later sub line that
		// has IsHandKnittingSuppressFirstYForSubLine set is converted by comparing it with the sub
		// line before it.
		foreach (var subLineKey in subLineCollection)
		{
			if (lastRowKey.Key == Key16.Empty.Key)
			{
				lastRowKey = subLineKey;
				continue;
			}

			if (!shapeLineTable[subLineKey].IsHandKnittingSuppressFirstYForSubLine)
			{
				lastRowKey = subLineKey;
				continue;
			}

			var subLine = shapeLineTable[subLineKey];
			var lastSubLine = shapeLineTable[lastRowKey];
			// If the previous sub line is exactly one Y step high and has no X stepping, the
			// suppressed first Y step is folded back in: the flag is cleared and the Y size grows
			// by one step, e.g. step Y 2 and size Y 4 become size Y 6.
			if ((lastSubLine.LineSizeYInStitches == subLine.LineSteppingYInStitches) && (lastSubLine.LineSteppingXInStitches == 0))
			{
				subLine.IsHandKnittingSuppressFirstYForSubLine = false;
				subLine.LineSizeYInStitches += subLine.LineSteppingYInStitches;
			}
			else
			{
				// Otherwise one repeat is taken off the line without going below 0, and the X size
				// is recomputed from what remains, e.g. step X 3 and factor 4 become factor 3 and
				// size X 9. The repeat that was removed becomes a new single-step sub line.
				if (subLine.SteppingFactor >= 1)
				{
					subLine.SteppingFactor--;
				}

				subLine.LineSizeXInStitches = subLine.LineSteppingXInStitches * subLine.SteppingFactor;
				subLine.IsHandKnittingSuppressFirstYForSubLine = false;

				var newSubLineKey = shapeLineTable.GetFreeSubKey(mainLineKey);
				if (newSubLineKey.Key == Key16.Empty.Key)
					throw new Exception("Too many sublines required!");
				shapeElement.InsertShapeLineKey(newSubLineKey, subLineKey, false);
				// The clone is made from the sub line after it was updated above and is then
				// reduced to a single X-only step: Y sizes, Y step and remainders are set to zero,
				// and the hand-knitting X equals the step X with a factor of 1.
				var clonedSubLine = shapeLineTable[subLineKey].PhxClone();

				clonedSubLine.Key = newSubLineKey;
				clonedSubLine.LineHandKnittingXInStitches = subLine.LineSteppingXInStitches;
				clonedSubLine.SteppingFactorHandKnitting = 1;

				clonedSubLine.LineSizeYInCm = 0;
				clonedSubLine.SteppingFactor = 1;
				clonedSubLine.LineSteppingXInStitches = subLine.LineSteppingXInStitches;
				clonedSubLine.LineSteppingYInStitches = 0;

				clonedSubLine.LineSizeXInStitches = clonedSubLine.LineSteppingXInStitches; // recalculate MultiStepNarrowingParameter
				clonedSubLine.LineSizeYInStitches = 0;
				clonedSubLine.LineSteppingRemainingYInStitches = 0;
				clonedSubLine.LineSteppingRemainingXInStitches = 0;
				clonedSubLine.GradingPointKey = new Key16(0);

				// Converts stitches to cm with StitchDensityTo / StitchDensityX, rounded to 2
				// decimals away from zero, e.g. 3 stitches with To 10 and X 25 give 1.2 cm. A zero
				// density yields 0 instead of a division.
				if (singleShape.StitchDensityX > 0)
					clonedSubLine.LineSizeXInCm = Math.Round(clonedSubLine.LineSizeXInStitches * (singleShape.StitchDensityTo / singleShape.StitchDensityX), 2, MidpointRounding.AwayFromZero);
				else
					clonedSubLine.LineSizeXInCm = 0;

				_ = shapeLineTable.Add(clonedSubLine);
				// The line function is set with a narrowing step of 3, the same value
				// AddPresetSteppingSubLinesGks uses when it receives no parameter.
				SetLineFunctionCom(shapeElement, shapeLineTable, clonedSubLine, 3);

				// If the decrement used up the sub line (factor 0) and it is not a PresetStepping
				// curve, the original sub line is removed, and the new line becomes the reference
				// for the next sub line.
				if ((subLine.SteppingFactor == 0) && (subLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping))
				{
					_ = BasicShapeLineFcts.RemoveLineCom(singleShape, shapeElement, shapeLineTable, subLineKey, true);
					lastRowKey = newSubLineKey;
					continue;
				}
			}

			lastRowKey = subLineKey;
		}
		// The sub line keys are read again because the first pass added and removed lines.
		subLineCollection = GetSubLines(shapeLineTable, shapeElement, mainLineKey).ToList();
		if (!subLineCollection.Any())
		{
			return;
		}

		// Clear IsHandKnittingSubstitutionRowForSubLine (for Repaire)
		foreach (var subLineKey in subLineCollection)
		{
			// Sub lines flagged as hand-knitting substitution rows are removed. The list is a
			// snapshot, so removing lines does not disturb the enumeration.
			if (shapeLineTable[subLineKey].IsHandKnittingSubstitutionRowForSubLine)
			{
				_ = BasicShapeLineFcts.RemoveLineCom(singleShape, shapeElement, shapeLineTable, subLineKey, true);
			}
		}
	}

	/// <summary>
	/// Adds the preset sub lines of an GKS steppings array to the specified line object in a single shape.
	/// </summary>
	/// <param name="singleShape">The specified single shape.</param>
	/// <param name="shapeElement">The specified shape element.</param>
	/// <param name="shapeLineTable">The specified table  Shape Line.</param>
	/// <param name="mainLine">The specified main shape line.</param>
	/// <param name="lineObjects">The GKS steppings to add.</param>
	/// <param name="mirroredLine">The mirrored line.</param>
	/// <param name="isClockwiseTurning">If set to <c>true</c> the direction of the GKS shape counter clock wise; if set to false then the direction of the GKS shape is clock wise.</param>
	/// <param name="shapeLineParameter">The shape line parameter values of the main line.</param>
	internal static void AddPresetSteppingSubLinesGks(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLine, IEnumerable<ILineObject> lineObjects, Key16 mirroredLine, bool isClockwiseTurning, IShapeLineParameter? shapeLineParameter = null)
	{
		// lastSubLine is the anchor for insertion. It starts at the main line, and each new sub
		// line is inserted after the one added before it, so the table keeps the order of
		// lineObjects.
		var lastSubLine = mainLine;
		foreach (var lineObject in lineObjects)
		{
			// A line object with no shape line key, or one that is a substitution row, becomes a
			// new sub line. previousSubLine is captured first because AddNewSubLineToTable
			// receives lastSubLine and mirroredLine by ref and may change them.
			if (lineObject.ShapeLineKey.Key == Key16.Empty.Key || lineObject.IsHandKnittingSubstitutionRow)
			{
				var previousSubLine = lastSubLine;
				var subLineKey = AddNewSubLineToTable(singleShape, shapeElement, shapeLineTable, ref lastSubLine, ref mirroredLine, lineObject, isClockwiseTurning, (IShapeLineParameter)lineObject.Parameter, 0, 1);
				shapeElement.InsertShapeLineKey(subLineKey, previousSubLine, true);
				lastSubLine = subLineKey;
			}
			else
			{
				// An existing line takes its values from the stepping. X size is StepX ×
				// StepRepeat, and Y size uses one repeat fewer when the first Y is suppressed,
				// e.g. StepX 2, StepY 4, repeat 3 with suppression give X 6 and Y 8.
				var subLine = shapeLineTable[lineObject.ShapeLineKey];
				lastSubLine = subLine.Key;
				subLine.LineSteppingXInStitches = lineObject.StepX;
				subLine.LineSteppingYInStitches = lineObject.StepY;
				subLine.LineSizeXInStitches = lineObject.StepX * lineObject.StepRepeat;
				subLine.LineSizeYInStitches = lineObject.StepY * (int)(lineObject.IsHandKnittingSuppressFirstY ? lineObject.StepRepeat - 1 : lineObject.StepRepeat);
				subLine.SteppingFactor = lineObject.StepRepeat;
				subLine.LineSizeXInCm = lineObject.LineX;
				subLine.LineSizeYInCm = lineObject.LineY;

				// Without a parameter the narrowing step defaults to 3; otherwise the main line's
				// MaxNarrowingStep is used.
				if (shapeLineParameter is null)
					SetLineFunctionCom(shapeElement, shapeLineTable, subLine, 3);
				else
					SetLineFunctionCom(shapeElement, shapeLineTable, subLine, shapeLineParameter.MaxNarrowingStep);
			}
		}
	}

	/// <summary>
	/// Builds a parameter object for this shape and element from dependency injection. It copies
	/// the preset stepping only when one is set, and it derives the line function from the function
	/// type, the jag type and the multi-step flag.
	/// </summary>
	private static IShapeLineParameter GetShapeLineParameter(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableItemRefShapeLine shapeLine)
	{
		var parameter = DependencyInjectionFactory.GetInstance<IShapeLineParameter>(singleShape, shapeElement);

		if (shapeLine.SteppingPreset != null)
			parameter.Stepping = shapeLine.SteppingPreset;
		parameter.CurveType = shapeLine.ShapeCurveTypeForMainLine;
		parameter.LineFunction = GetShapeLineFunctionCom(shapeLine.ShapeLineFunctionType, shapeLine.MultiStepNarrowing.JagType, shapeLine.IsMultiStep);

		return parameter;
	}

	/// <summary>
	/// Copies the stepping into the hand-knitting fields. Y courses are half the Y stepping
	/// stitches, computed as a double, so odd values give halves, e.g. 5 gives 2.5.
	/// </summary>
	private static void GenerateHandKnittingValues(ITableRefShapeLine shapeLineTable, Key16 currentLineKey)
	{
		var currentLine = shapeLineTable[currentLineKey];
		currentLine.LineHandKnittingXInStitches = currentLine.LineSteppingXInStitches;
		currentLine.LineHandKnittingYInCourses = (double)currentLine.LineSteppingYInStitches / 2.0;
		currentLine.SteppingFactorHandKnitting = currentLine.SteppingFactor;
	}

	/// <summary>
	/// Returns false when the shape or element is null or when the coordinate calculation fails,
	/// and throws for grading-shape projects. isCalculateCoordinatesRecursively stops the
	/// hand-knitting follow-up calculation from chaining further than one line.
	/// </summary>
	internal static bool CalculateCoordinatesLiS(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 line, CoordinateType coordinateType, ref bool isCalculateCoordinatesRecursively, IShapeLineParameter parameter = null)
	{
		if (singleShape is null || shapeElement is null)
		{
			return false;
		}

		// This parameter is used only for the curve and the recursive call; the line objects below
		// get their own parameter.
		if (parameter is null)
		{
			parameter = GetShapeLineParameterCom(singleShape, shapeElement, shapeLineTable[line]);
		}

		if (singleShape.ShapeCollection != null && singleShape.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
		{
			throw new Exception("Methode not allowed for GKS shapes!");
		}

		var shapeLine = shapeLineTable[line];

		#region Do not calculate sub lines!!!

		// For first reworked line there are no sub lines! => will be calculated => update line
		if (!shapeLine.IsSubItem && GetSubLines(shapeLineTable, shapeElement, line).Any() && singleShape.ShapeInputType != ShapeInputType.Stitches)
		{
			// A main line that has sub lines is not calculated directly unless the input is in
			// stitches. Its totals are rebuilt from the sub lines, for its mirror as well, and the
			// method returns before any curve or mirror copying.
			UpdateMainLine(singleShape, shapeElement, shapeLineTable, line);

			if (shapeLineTable[line].ShapeLineMirroredKey.Key != Key16.Empty.Key)
			{
				var mirroredLine = shapeLineTable[line].ShapeLineMirroredKey;
				UpdateMainLine(singleShape, shapeElement, shapeLineTable, mirroredLine);
			}
			return true;
		}

		#endregion

		var lineObject = DependencyInjectionFactory.GetInstance<ILineObject>();
		lineObject.Parameter = GetShapeLineParameterCom(singleShape, shapeElement, shapeLine);
		lineObject.CoordinatesFromShapeLine(shapeLine);

		var previousLineKey = GetPreviousLineCom(shapeLineTable, shapeElement, line, false);
		// A previous line object is created only when a previous line exists, and it shares the
		// current line's parameter.
		ILineObject? previousLineObject = previousLineKey.Key != Key16.Empty.Key ? DependencyInjectionFactory.GetInstance<ILineObject>() : null;

		var previousLineExistsOutsideShapehole = false;
		if (previousLineObject != null)
		{
			previousLineObject.Parameter = lineObject.Parameter;
			previousLineObject.CoordinatesFromShapeLine(shapeLineTable[previousLineKey]);

			// The flag is set only when the previous line is the first line of the same line
			// location, as GetFirstLineCom reports it.
			if (previousLineKey.Key == GetFirstLineCom(shapeElement, shapeLineTable, shapeLine.LineLocationForMainLine, true).Key.Key)
			{
				previousLineExistsOutsideShapehole = true;
			}
		}

		// The sign test runs before CalculateCoordinates, so it reflects the coordinates as they
		// were read from the shape line.
		var isSignOfXDifferent = lineObject.AreSignsOfXDifferent(coordinateType);

		if (!lineObject.CalculateCoordinates(coordinateType, previousLineObject, null, previousLineExistsOutsideShapehole, 0))
		{
			return false;
		}

		if (isSignOfXDifferent)
		{
			// When the X signs differ, a dynamic line function is reset to WithoutFunction.
			if (shapeLine.IsDynamicLineFunction)
			{
				shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			}
		}

		lineObject.CoordinatesToShapeLine(shapeLine, coordinateType);

		#region Update sub lines

		// A change to a sub line is carried into its main line's totals.
		if (shapeLineTable[line].IsSubItem)
		{
			UpdateMainLine(singleShape, shapeElement, shapeLineTable, line, coordinateType);
		}

		#endregion

		var result = true;

		// The curve is recalculated only for main lines whose curve type is not UserDefined, and
		// not for hand-knitting input; in all other cases the result stays true.
		if (!shapeLineTable[line].IsSubItem && shapeLineTable[line].ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined
			&& singleShape.ShapeInputType != ShapeInputType.HandKnitting)
		{
			result = CalculateCurveLiS(singleShape, shapeElement, shapeLineTable, line, shapeLineTable[line].ShapeCurveTypeForMainLine, false, parameter, coordinateType);
		}

		// The mirror receives the sizes, stepping, remainders and hand-knitting values of this
		// line. Its line function is reset under the same sign rule, based on this line's dynamic
		// flag, and if the mirror is a sub line its main line is updated too.
		if (shapeLineTable[line].ShapeLineMirroredKey.Key != Key16.Empty.Key)
		{
			var mirroredKey = shapeLineTable[line].ShapeLineMirroredKey;
			var mirrorLine = shapeLineTable[mirroredKey];
			mirrorLine.LineSizeXInCm = shapeLine.LineSizeXInCm;
			mirrorLine.LineSizeYInCm = shapeLine.LineSizeYInCm;
			mirrorLine.LineSizeXInStitches = shapeLine.LineSizeXInStitches;
			mirrorLine.LineSizeYInStitches = shapeLine.LineSizeYInStitches;
			mirrorLine.LineSteppingXInStitches = shapeLine.LineSteppingXInStitches;
			mirrorLine.LineSteppingYInStitches = shapeLine.LineSteppingYInStitches;
			mirrorLine.SteppingFactor = shapeLine.SteppingFactor;
			mirrorLine.LineSteppingRemainingXInStitches = shapeLine.LineSteppingRemainingXInStitches;
			mirrorLine.LineSteppingRemainingYInStitches = shapeLine.LineSteppingRemainingYInStitches;
			mirrorLine.LineHandKnittingXInStitches = shapeLine.LineHandKnittingXInStitches;
			mirrorLine.LineHandKnittingYInCourses = shapeLine.LineHandKnittingYInCourses;
			mirrorLine.SteppingFactorHandKnitting = shapeLine.SteppingFactorHandKnitting;
			mirrorLine.IsHandKnittingSuppressFirstYForSubLine = shapeLine.IsHandKnittingSuppressFirstYForSubLine;

			if (isSignOfXDifferent)
			{
				if (shapeLine.IsDynamicLineFunction)
				{
					mirrorLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
				}
			}

			if (shapeLineTable[mirroredKey].IsSubItem)
				UpdateMainLine(singleShape, shapeElement, shapeLineTable, mirroredKey);
		}

		#region HK Special

		// For hand-knitting input, the next line in element order is recalculated as well when it
		// lies in the same location. The flag is held true around the call so that this goes only
		// one line deep, and that call's result is not merged into the return value.
		if (singleShape.ShapeInputType == ShapeInputType.HandKnitting && !isCalculateCoordinatesRecursively)
		{
			var keys = shapeElement.ShapeLineKeys.ToList();
			var keyIndex = keys.IndexOf(line);
			var nextKey = keyIndex + 1;
			if ((nextKey < keys.Count) && (shapeLineTable[keys[nextKey]].LineLocationForMainLine == shapeLineTable[line].LineLocationForMainLine))
			{
				isCalculateCoordinatesRecursively = true;
				CalculateCoordinatesLiS(singleShape, shapeElement, shapeLineTable, keys[nextKey], coordinateType, ref isCalculateCoordinatesRecursively, parameter);
				isCalculateCoordinatesRecursively = false;
			}
		}

		#endregion

		return result;
	}

	internal static bool MirrorLinesLiS(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.IShapeElementDataViewModel shapeElementDataViewModel, bool preserveLeft)
	{
		// Grading-shape projects are rejected with an exception.
		if (shapeElementDataViewModel.SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
		{
			throw new Exception("Methode not allowed for GKS shapes!");
		}

		if (shapeElementDataViewModel.TableItemShapeLineCollection == null)
		{
			return false;
		}

		if (false /* shapeElementDataViewModel.GeometryMirrorType == MirrorKind.MirrorPattern (other version) */)
		{
			foreach (var item in shapeElementDataViewModel.TableItemShapeLineCollection)
			{
				item.ShapeLineMirroredKey = Key16.Empty;
				if (item.CurveParameterForMainLineViewModel.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows)
				{
					if (item.LineLocationForMainLine == LineLocation.LeftHalf)
					{
						item.CurveParameterForMainLineViewModel.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
					}
					else
					{
						item.CurveParameterForMainLineViewModel.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
					}
				}
				if (item.CurveParameterForMainLineViewModel.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows)
				{
					if (item.LineLocationForMainLine == LineLocation.LeftHalf)
					{
						item.CurveParameterForMainLineViewModel.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
					}
					else
					{
						item.CurveParameterForMainLineViewModel.SteppingHeightOption = SteppingHeight.OnEvenNumberedRows;
					}
				}
			}
		}
		else
		{
			// Remove all mirrored lines and sub-lines
			RemoveAllMirroredLines(shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable,
				shapeElementDataViewModel.ShapeElementData, preserveLeft);

			// Duplicate lines
			var tableShapeLineModel = shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
			// Existing mirrored lines are removed first. Each line is then cloned in element
			// order: a main line gets a new main key, and a sub line gets a sub key under the most
			// recently created main key, so each sub line must follow its main line in the order.
			// Every clone is placed on the opposite half.
			Key16 previousMainKey = Key16.Empty;
			var shapeLineKeys = shapeElementDataViewModel.ShapeLineKeys.ToList();
			var keys = new List<Key16>();
			ushort previousGroupFactorId = 0;
			ushort groupFactorId = 0;
			foreach (var key in shapeLineKeys)
			{
				var tableItemModelMirroredLine = tableShapeLineModel[key].PhxClone();
				if (!tableShapeLineModel[key].IsSubItem)
				{
					previousMainKey = tableShapeLineModel.GetFreeMainKey();
					tableItemModelMirroredLine.Key = previousMainKey;
				}
				else
				{
					tableItemModelMirroredLine.Key = tableShapeLineModel.GetFreeSubKey(previousMainKey);
				}

				tableItemModelMirroredLine.LineLocationForMainLine = preserveLeft ? LineLocation.RightHalf : LineLocation.LeftHalf;

				// Group ids are remapped in runs. When the source id changes, the new id is the
				// clone's key value, or 0 if the source id is 0, so source ids 5, 5, 0 give the
				// first clone's key, the same key again, then 0.
				if (previousGroupFactorId != tableItemModelMirroredLine.GroupFactorId)
				{
					previousGroupFactorId = tableItemModelMirroredLine.GroupFactorId;
					groupFactorId = (ushort)(tableItemModelMirroredLine.GroupFactorId != 0 ? tableItemModelMirroredLine.Key.Key : 0);
				}

				tableItemModelMirroredLine.GroupFactorId = groupFactorId;

				// The source and the clone are linked both ways: the clone points to its source
				// here, and the source points to its clone further down.
				tableItemModelMirroredLine.ShapeLineMirroredKey = key;
				tableShapeLineModel.Add(tableItemModelMirroredLine);
				keys.Add(tableItemModelMirroredLine.Key);

				var keyOfLineObject = tableShapeLineModel[key];

				// Each mark of the source is cloned under the next free mark key, with its X
				// offset negated and its left/right anchors swapped; other alignments stay as they
				// are. The clone's mark list then has the source mark key replaced by the new key.
				foreach (var shapeMarkKey in tableShapeLineModel[key].ShapeMarkKeys)
				{
					var markTable = shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeMarkViewModel.DataTable;
					var markTableLine = markTable[shapeMarkKey];
					var mirroredMarkTableLine = markTableLine.PhxClone();
					mirroredMarkTableLine.Key = ShapeMarkTableExtension.GetNextFreeKey(markTable);
					mirroredMarkTableLine.OffsetInStitchesAtShapeLine = new Position<int>(markTableLine.OffsetInStitchesAtShapeLine.X * -1, markTableLine.OffsetInStitchesAtShapeLine.Y);
					switch (markTableLine.Alignment)
					{
						case ShapeSideAnchor.LeftBottom:
							mirroredMarkTableLine.Alignment = ShapeSideAnchor.RightBottom;
							break;

						case ShapeSideAnchor.RightBottom:
							mirroredMarkTableLine.Alignment = ShapeSideAnchor.LeftBottom;
							break;

						case ShapeSideAnchor.LeftTop:
							mirroredMarkTableLine.Alignment = ShapeSideAnchor.RightTop;
							break;

						case ShapeSideAnchor.RightTop:
							mirroredMarkTableLine.Alignment = ShapeSideAnchor.LeftTop;
							break;
					}

					markTable.Add(mirroredMarkTableLine);

					var markList = tableItemModelMirroredLine.ShapeMarkKeys.ToList();
					markList.Remove(shapeMarkKey);
					markList.Add(mirroredMarkTableLine.Key);
					tableItemModelMirroredLine.ShapeMarkKeys = markList.ToArray();
				}

				keyOfLineObject.ShapeLineMirroredKey = tableItemModelMirroredLine.Key;
			}

			// When preserveLeft is set, the new keys are appended to the element; otherwise they
			// are inserted relative to the first original key with insertAfter set to false.
			if (preserveLeft)
			{
				shapeElementDataViewModel.ShapeElementData.AddShapeLineKeys(keys);
			}
			else
			{
				shapeElementDataViewModel.ShapeElementData.InsertShapeLineKeys(keys, shapeLineKeys[0], false);
			}
		}

		return true;
	}

	/// <summary>
	/// Returns false for null arguments, an unknown source key or a line without a mirror;
	/// otherwise it returns the result of CopyAttributesOfToLine for the source and its mirror.
	/// </summary>
	internal static bool CopyAttributesToMirroredLineLiS(Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement,
		Phx.Components.Data.PatternData.Tables.ITableRefShapeLine shapeLineTable, Key16 srcKey)
	{
		if (shapeLineTable is null || shapeElement is null)
		{
			return false;
		}

		if (!shapeLineTable.TryGetValue(srcKey, out var content))
		{
			return false;
		}

		if (content.ShapeLineMirroredKey.Key == Key16.Empty.Key)
		{
			return false;
		}

		var destKey = content.ShapeLineMirroredKey;
		var tmp = CopyAttributesOfToLine(shapeElement, shapeLineTable, srcKey, destKey);

		return tmp;
	}

	/// <summary>
	/// Returns the key of the mirror that was written, or Key16.Empty when an argument is null, the
	/// source key is empty or no mirror can be found.
	/// </summary>
	internal static Key16 CopyMarksToMirroredShapeLineLiS(Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement, Phx.Components.Data.PatternData.Tables.ITableRefShapeLine shapeLineTable, Key16 keyOfShapeLine, Key16 mirroredShapeLineKey)
	{
		if (shapeLineTable is null || shapeElement is null)
		{
			return Key16.Empty;
		}

		if (keyOfShapeLine.Key == Key16.Empty.Key)
		{
			return Key16.Empty;
		}
		if (mirroredShapeLineKey.Key == Key16.Empty.Key)
		{
			// An empty mirror key passed in is replaced by the source line's own mirror link.
			mirroredShapeLineKey = shapeLineTable[keyOfShapeLine].ShapeLineMirroredKey;
		}

		if (mirroredShapeLineKey.Key == Key16.Empty.Key)
		{
			return Key16.Empty;
		}

		var keyOfShapeLineObject = shapeLineTable[keyOfShapeLine];
		var mirroredShapeLineObject = shapeLineTable[mirroredShapeLineKey];

		var shapeMarkTable = shapeElement.SingleShape.TableShapeMark;

		// The mirror's marks are removed first so that the copy replaces them instead of adding to
		// them. A snapshot is iterated because each removal changes ShapeMarkKeys.
		foreach (var shapeMarkKey in mirroredShapeLineObject.ShapeMarkKeys.ToList())
		{
			_ = mirroredShapeLineObject.RemoveShapeMark(shapeMarkKey);
		}

		foreach (var shapeMarkKey in keyOfShapeLineObject.ShapeMarkKeys)
		{
			// Each source mark is copied into a new mark on the mirror. If CreateShapeMark returns
			// null, that mark is skipped.
			var tmp = mirroredShapeLineObject.CreateShapeMark();

			if (tmp != null)
			{
				shapeMarkTable[shapeMarkKey].CopyTo(tmp, false);
				// Both the unit offset and the stitch offset have X negated and Y kept, and
				// left/right anchors are swapped below.
				tmp.OffsetInUnitAtShapeLine = new Position<double>(-shapeMarkTable[shapeMarkKey].OffsetInUnitAtShapeLine.X, shapeMarkTable[shapeMarkKey].OffsetInUnitAtShapeLine.Y);
				tmp.OffsetInStitchesAtShapeLine = new Position<int>(-shapeMarkTable[shapeMarkKey].OffsetInStitchesAtShapeLine.X, shapeMarkTable[shapeMarkKey].OffsetInStitchesAtShapeLine.Y);

				switch (shapeMarkTable[shapeMarkKey].Alignment)
				{
					case ShapeSideAnchor.LeftBottom:
						tmp.Alignment = ShapeSideAnchor.RightBottom;
						break;

					case ShapeSideAnchor.LeftTop:
						tmp.Alignment = ShapeSideAnchor.RightTop;
						break;

					case ShapeSideAnchor.RightBottom:
						tmp.Alignment = ShapeSideAnchor.LeftBottom;
						break;

					case ShapeSideAnchor.RightTop:
						tmp.Alignment = ShapeSideAnchor.LeftTop;
						break;
				}
			}
		}

		return mirroredShapeLineKey;
	}
}
