using System;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business {
	/// <summary>
	/// A collection of methods for modifying shape lines and their location in the shaping design space.
	/// </summary>
	internal static partial class BasicShapeLineFcts {
		/// <summary>
		/// This method returns all lines from a ShapeElement, which have one or more gradingponts used as anchorpoint. If <c>linesToCheck</c> is null, all lines will be checked (will be slower);
		/// otherwise only the lines in linesToCheck will be checked, but will also include lines which are mirrored in reference to lines from linesToCheck.
		/// </summary>
		internal static System.Collections.Generic.HashSet<Key16> GetShapeLinesWithAnchorLiS(ISingleShapeData singleShape, ITableRefShapeLine shapeLineTable, System.Collections.Generic.List<Key16>? linesToCheck = null) {
			if (singleShape is null) { throw new ArgumentNullException(nameof(singleShape)); }

			//find lines which should be checked
			//-----------------------------------
			System.Collections.Generic.List<Key16> linesToCheckWithMirrored = new();
			// When no list is given, every main line is checked; sub-lines are skipped because
			// their anchors are not examined here.
			if (linesToCheck is null) linesToCheckWithMirrored = shapeLineTable.Where(a => !a.IsSubItem).Select(item => item.Key).ToList();
			else {
				linesToCheckWithMirrored.AddRange(linesToCheck);
				// Mirrored partners are added so a change on one side also finds anchors that hang
				// on its mirror line.
				linesToCheckWithMirrored.AddRange(BasicShapeLineFcts.GetMissingMirroredLines(shapeLineTable, linesToCheck));
			}

			//now check all linesWithMirrored-anchors to find usage in other lines
			//---------------------------------------------------------------------
			System.Collections.Generic.List<Key16> gradingPointKeysToCheckAsAnchor = shapeLineTable.Where(a => linesToCheckWithMirrored.Contains(a.Key)).Select(a => a.GradingPointKey).ToList();

			// A grading point that matches several anchors is stored once, so the result holds
			// each anchoring line a single time.
			System.Collections.Generic.HashSet<Key16> usedGradingPointsAsAnchor = new();   //this only for performance, avoids multiple checks for the same gradingpoint
			foreach (Key16 gradingPoint in gradingPointKeysToCheckAsAnchor) {
				// Only additional shape elements are searched, so an anchor reference in the main
				// element is never reported.
				foreach (IShapeElementData item in singleShape.AdditionalShapeElements) {   //previous lines can only be used as anchors in additional elements
					// A match on any of the four horizontal or vertical anchor references, of the
					// element or of its base element, counts as usage.
					if (gradingPoint.Key == item.ElementAnchorRef.HorizontalGradingPointKeyOfBaseElement.Key || gradingPoint.Key == item.ElementAnchorRef.HorizontalGradingPointKey.Key ||
						gradingPoint.Key == item.ElementAnchorRef.VerticalGradingPointKeyOfBaseElement.Key || gradingPoint.Key == item.ElementAnchorRef.VerticalGradingPointKey.Key) {
						usedGradingPointsAsAnchor.Add(gradingPoint);
					}
				}
			}

			// The result maps grading points back to line keys, so every line sharing an anchoring
			// grading point is returned, not only the lines that were checked.
			return shapeLineTable.Where(a => usedGradingPointsAsAnchor.Contains(a.GradingPointKey)).Select(a => a.Key).ToHashSet();
		}

		/// <summary>
		/// De-/activates calculation for line depending on its state
		/// </summary>
		internal static void SetLineFunctionsForAllLinesInShapeElementLiS(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement) {
			foreach (ITableItemRefShapeLine line in shapeElement.ShapeLinesRef) {
				// The value 3 is passed the same way in every call in this file that has no shape
				// line parameter.
				BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, line, 3);
			}
		}

		/// <summary>
		/// Will calculate all sub-lines for a main-line and add the resulting lines to the ShapeElement.
		/// </summary>
		/// <param name="shapeElement">shapeElement of the main-line to use</param>
		/// <param name="mainLine">Shape line key of the main line to use</param>
		/// <param name="curveType">Curve type to use for calculating the curve</param>
		/// <param name="parameter">Parameter to use for calculating the curve</param>
		/// <param name="unmirroredSubLinesForMirroredMainLine">Even if the main-line is a mirror line, the generated sub-lines will not get a corresponding mirrored line.</param>
		/// <returns>True when successfull, otherwise False</returns>
		internal static bool CalculateCurveLiS(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLine, ShapeCurveType curveType, bool unmirroredSubLinesForMirroredMainLine, IShapeLineParameter? parameter = null, CoordinateType? baseCoordinates = null) {
			// Null input gives false instead of an exception, unlike the anchor search, which
			// throws.
			if (singleShape is null || shapeElement is null) { return false; }
			// User-defined curves are left as the user drew them; reporting success keeps callers
			// from treating this as a failure.
			if (curveType == ShapeCurveType.UserDefined) { return true; }
			
			//grading packages should not call Shax-methods
			if (singleShape.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes) {
				// Grading projects must never reach the curve calculation, so this throws instead
				// of returning false.
				throw new System.Exception("This Methode not allowed for GKS shapes!");
			}

            //read main- and previous-line and generate LineObjects
            //-----------------------------------------------------
            ITableItemRefShapeLine mainLineCoord = shapeLineTable[mainLine];
			// Only main lines can carry a curve; a sub-line key returns false before anything is
			// changed.
			if (mainLineCoord.IsSubItem) { return false; }
			System.Collections.Generic.IList<ILineObject> lineObjects = new System.Collections.Generic.List<ILineObject>();
			ILineObject lineObjectMainModifiable = DependencyInjectionFactory.GetInstance<ILineObject>();
			// The parameter is cloned so that changes made during the calculation do not write
			// back into the caller's parameter.
			if (parameter is not null) { lineObjectMainModifiable.Parameter = parameter.PhxClone(); }

			lineObjectMainModifiable.CoordinatesFromShapeLine(mainLineCoord);
			lineObjectMainModifiable.CurrentLineIndex = mainLine.Key;
			Key16 previousLine = GetPreviousLineCom(shapeLineTable, shapeElement, mainLine, true);
			int correctionNumber;

			// An empty previous-line key means the main line is the first one, so there is no
			// previous line object.
			ILineObject? lineObjectPrevious = previousLine.Key != Key16.Empty.Key ? DependencyInjectionFactory.GetInstance<ILineObject>() : null;
			if (lineObjectPrevious is null) {
				if (false /* shapeElement.ShapeElementType == ShapeElementType.StitchesBased (other version) */ || false /* shapeElement.StartHeightSteppingCalculation == ShapeElementReferencePosition.BeginOfShapeElement (other version) */) {
					correctionNumber = 0;
				} else {
					// Without a previous line the course count starts from the element's anchor
					// height, so the parent's stepping decides whether the first sub-line steps.
					correctionNumber = shapeElement.ElementAnchorRef.PositionElementAbsolutStitches.Y; //special case for the first main-line of a sub shape element; we need the ordinal number of the course to decide if the first sub-line has to be stepper or not, because we have to consider the stepping of the parent
				}
			} else {
				lineObjectPrevious.Parameter = lineObjectMainModifiable.Parameter.PhxClone();
				lineObjectPrevious.CoordinatesFromShapeLine(shapeLineTable[previousLine]);

				//estimated ordinal number of the current course (the DeltaStitchCurveParameter.OddNumberedVerticalLineToStepr is relevant)
				correctionNumber = shapeLineTable[previousLine].AbsolutePositionInStitches.Y;
				if (true /* shapeElement.ShapeElementType != ShapeElementType.StitchesBased (other version) */ && false /* shapeElement.StartHeightSteppingCalculation == ShapeElementReferencePosition.BeginOfShapeElement (other version) */) {
					// Only the parity of the anchor height is added, which is enough because just
					// odd or even is used below; for example an anchor at Y = 7 adds 1.
					correctionNumber += shapeElement.ElementAnchorRef.PositionElementAbsolutStitches.Y % 2; //special case for the first main-line of a sub shape element: adaption of the ordinal number of the course, because BuildDeltaStitchCurve uses a wrong ordinal number
				}
			}
			// For example, a previous line ending at course 12 with no correction gives an even
			// start, so IsStartingOnOddNumberedLine is false.
			lineObjectMainModifiable.IsStartingOnOddNumberedLine = correctionNumber % 2 != 0; //ordinal number of the first course is 0 - because ordinal number of first course has to be zero to work together with singles calculation

			lineObjectMainModifiable.IsOnLeftSide = mainLineCoord.LineLocationForMainLine == LineLocation.LeftHalf;
			if (lineObjectPrevious is not null)	//set some information depending on known sub-lines
			{
				// This repeats the set-up of the previous line object from above with the same
				// values.
				lineObjectPrevious.Parameter = lineObjectMainModifiable.Parameter.PhxClone();
				lineObjectPrevious.CoordinatesFromShapeLine(shapeLineTable[previousLine]);
			}

			//read user parameters and location for shape from database
			bool isClockwiseTurning = mainLineCoord.LineLocationForMainLine == LineLocation.LeftHalf ? shapeElement.IsClockwiseTurningForLeftLines : shapeElement.IsClockwiseTurningForRightLines; //!Do not mix up the IsClockwiseTurning-Flag of ShapeElement with the IsToRightClockWise-flag of LineObject!
			// The XOR of the three conditions flips the direction once for each one that holds: a
			// clockwise element, a positive X stitch count and a left-half line.
			lineObjectMainModifiable.IsToRightClockWise = isClockwiseTurning ^ lineObjectMainModifiable.StitchX > 0 ^ mainLineCoord.LineLocationForMainLine == LineLocation.LeftHalf;//xor-chain of 3

            // When no narrowing overlap is set, it counts as zero.
            lineObjectMainModifiable.Parameter.OverlapWidthFairIsle = mainLineCoord.MultiStepNarrowing.ShapeOverlapWidthNarrowing ?? 0;

			//calculate lineObject by detecting curve parameters
			//--------------------------------------------------
			ITableItemRefShapeLine? mainLineMirroredBefore = null;
			System.Collections.Generic.IList<IShapePart> resultingParts;
			if (mainLineCoord.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping) {
				//prepare sub lines of the defined type
				System.Collections.Generic.List<ITableItemRefShapeLine> subLineList = new();
				// For preset stepping the existing sub-lines of this main line are collected and
				// their grouping is reset to a factor of 1 and id 0.
				for (int i = 0; i < shapeElement.ShapeLineKeys.Length; i++) {
					ITableItemRefShapeLine subLine = shapeLineTable[shapeElement.ShapeLineKeys[i]];
					if (subLine.IsSubItem && subLine.Key.GetShapeLineMainNumber() == mainLine.GetShapeLineMainNumber()) {
						subLine.GroupFactor = 1;
						subLine.GroupFactorId = 0;
						subLineList.Add(subLine);
						}
					}
				// When the main line has no sub-lines yet, one is inserted, mirrored only for
				// insertion-mirrored elements; subLineList stays empty for this run.
				if (subLineList.Count == 0) { BasicShapeLineFcts.InsertSubLineCom(singleShape, shapeElement, shapeLineTable, mainLine, true, false /* shapeElement.GeometryMirrorType == MirrorKind.Insertion (other version) */); }

				foreach (ITableItemRefShapeLine subLine in subLineList) {
					ILineObject lineObject = DependencyInjectionFactory.GetInstance<ILineObject>();
					lineObject.Parameter = parameter;
					lineObject.CoordinatesFromShapeLine(subLine);
					lineObject.IsRepeatFactorFixed = subLine.IsSteppingFactorFixedForSubLine;
					// A sub-line added by bind-off is kept out of the calculation and is removed
					// after it.
					if (subLine.IsInsertedByBindOffForSubLine) {
						mainLineMirroredBefore = subLine;	//remember bindoff-fixed line for post-processing
					} else {
						lineObjects.Add(lineObject);
					}
				}

				// The main line object takes its X and Y from the line's stepping values, not from
				// its size.
				lineObjectMainModifiable.StitchX = mainLineCoord.LineSteppingXInStitches;
				lineObjectMainModifiable.StitchY = mainLineCoord.LineSteppingYInStitches;
			}
			// If the curve calculation fails, false is returned before any sub-line is removed or
			// added.
			if (!lineObjectMainModifiable.CalculateCurve(singleShape.ShapeInputType, curveType, lineObjectPrevious, singleShape.ShapeInputType == ShapeInputType.HandKnitting, ref lineObjects)) { return false; }

			//loop through intermediate object and merge steps
			//------------------------------------------------
			//we do not have steps during sub-line calculation, do merging depending on the linesteppings
			if (mainLineCoord.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping) { lineObjects = lineObjectMainModifiable.MergeStepsInternal(lineObjects); }

			//loop through lineObjects-list and merge steps from the same Xstepping to combine it to one lineShape
			//-----------------------------------------------------------------------------------------------------
			resultingParts = new System.Collections.Generic.List<IShapePart>();
			// For preset stepping resultingParts stays empty, so the code below always takes the
			// sub-line branch.
			if (mainLineCoord.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping) resultingParts = lineObjectMainModifiable.GroupStepsInternal(lineObjects);

			//clean-up
			if (mainLineMirroredBefore is not null) {
				Key16 mirrorBeforeKey = mainLineMirroredBefore.Key;

				// The key is checked again because the calculation above may already have removed
				// this line.
				if (shapeLineTable.ContainsKey(mirrorBeforeKey)) {
					//remove the old bindoff-fixed mirrored sub-line
					mainLineMirroredBefore.ShapeLineMirroredKey = Key16.Empty;
					BasicShapeLineFcts.RemoveLineCom(singleShape, shapeElement, shapeLineTable, mirrorBeforeKey, false);
				}
			}

			// A single plain line object means no sub-lines are needed: old sub-lines are removed
			// and the main line takes the result directly.
			if (resultingParts.Count == 1 && resultingParts[0] is ILineObject) {
				RemoveSubLinesCom(singleShape, shapeElement, shapeLineTable, mainLine, false);
				BasicShapeLineFcts.SetMainlineFromLineObjectCom(mainLineCoord, (ILineObject)resultingParts[0], true, baseCoordinates);
			} else {
				if (mainLineCoord.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping) {  //the sublines do not know where they should be located within the lines
					// Preset stepping writes the calculated values back into the existing
					// sub-lines and places new ones.
					BasicShapeLineFcts.AddPresetSteppingSubLinesLis(singleShape, shapeElement, shapeLineTable, mainLineCoord.Key, lineObjects, mainLineCoord.ShapeLineMirroredKey, isClockwiseTurning, lineObjectMainModifiable.Parameter);
				}
				else {
					// An empty mirror key stops AddShapePartsCom from creating mirrored sub-lines.
					AddShapePartsCom(singleShape, shapeElement, shapeLineTable, mainLine, resultingParts, unmirroredSubLinesForMirroredMainLine ? Key16.Empty : shapeLineTable[mainLine].ShapeLineMirroredKey);
				}

				//now update main-line
				if (mainLineCoord.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping) {
					UpdateMainLineCoordinatesFromSubLines(singleShape, shapeElement, shapeLineTable, mainLine, baseCoordinates);
					// The remaining stepping is the stepping minus the size after the sub-lines
					// are summed, for example a stepping of 10 and a size of 6 leaves 4.
					mainLineCoord.LineSteppingRemainingXInStitches = mainLineCoord.LineSteppingXInStitches - mainLineCoord.LineSizeXInStitches;
					mainLineCoord.LineSteppingRemainingYInStitches = mainLineCoord.LineSteppingYInStitches - mainLineCoord.LineSizeYInStitches;
				} else {
					// The main line is first set to the start of the curve and then grown from its
					// sub-lines, so the sub-lines must already be in place.
					SetMainlineToCurveStartCom(mainLineCoord, curveType);
					UpdateMainLineCoordinatesFromSubLines(singleShape, shapeElement, shapeLineTable, mainLine, baseCoordinates);
				}
			}
			return true;
		}

		/// <summary>
		/// Will update the stitchdensity for all lines of a shape
		/// </summary>
		internal static void UpdateStitchDensityLiS(ISingleShapeData singleShape, ITableRefShapeLine shapeLineTable) {
			foreach (IShapeElementData shapeElement in singleShape.AllShapeElements) {
				UpdateStitchDensityShapeElement(singleShape, shapeElement, shapeLineTable);
			}
		}
		private static void UpdateStitchDensityShapeElement(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable) {
			// This flag is shared by all lines of the element so that the hand-knitting follow-up
			// update is not started again from within itself.
			bool isRecursiveCallForUpdateStitchDensity = false;

			foreach (Key16 line in shapeElement.ShapeLineKeys) {
				// Hand knitting and stitches input both use stitch coordinates; any other input
				// type updates nothing.
				switch (singleShape.ShapeInputType) {
					case ShapeInputType.HandKnitting:
						BasicShapeLineFcts.UpdateStitchDensityForLine(singleShape, shapeElement, shapeLineTable, line, CoordinateType.Stitch, ref isRecursiveCallForUpdateStitchDensity);
						break;

					case ShapeInputType.Grading:
						BasicShapeLineFcts.UpdateStitchDensityForLine(singleShape, shapeElement, shapeLineTable, line, CoordinateType.Line, ref isRecursiveCallForUpdateStitchDensity);
						break;

					case ShapeInputType.Steps:
						BasicShapeLineFcts.UpdateStitchDensityForLine(singleShape, shapeElement, shapeLineTable, line, CoordinateType.Step, ref isRecursiveCallForUpdateStitchDensity);
						break;

					case ShapeInputType.Stitches:
						BasicShapeLineFcts.UpdateStitchDensityForLine(singleShape, shapeElement, shapeLineTable, line, CoordinateType.Stitch, ref isRecursiveCallForUpdateStitchDensity);
						break;
				}
			}
		}
		private static void UpdateStitchDensityForLine(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 line, CoordinateType coordinateType, ref bool isCalculateCoordinatesRecursively) {
			IShapeLineParameter parameter = GetShapeLineParameter(singleShape, shapeElement, shapeLineTable[line]);

			ITableItemRefShapeLine currentLineCoord = shapeLineTable[line];
			ILineObject currentLine = DependencyInjectionFactory.GetInstance<ILineObject>();
			currentLine.Parameter = parameter;
			currentLine.CoordinatesFromShapeLine(currentLineCoord);
			
			Key16 previousLine = BasicShapeLineFcts.GetPreviousLineCom(shapeLineTable, shapeElement, line, false);
			ILineObject? previousLineObj = null;
			if (previousLine.Key != Key16.Empty.Key) {
				previousLineObj = DependencyInjectionFactory.GetInstance<ILineObject>();
				previousLineObj.Parameter = currentLine.Parameter;
				previousLineObj.CoordinatesFromShapeLine(shapeLineTable[previousLine]);
			}
			// The direction check runs before CalculateCoordinates, which may change the signs it
			// compares.
			bool changeCausedByDirection = currentLine.AreSignsOfXDifferent(coordinateType);
			if (!currentLine.CalculateCoordinates(coordinateType, previousLineObj, null, false)) { return; }

			if (changeCausedByDirection) {
				// When the direction changed, the line function is reset before SetLineFunctionCom
				// sets it again.
				currentLineCoord.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction; //to prevent correction from back to black and white
			}
			currentLine.CoordinatesToShapeLine(currentLineCoord, coordinateType);
			BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, currentLineCoord, 3);
			if (shapeLineTable[line].ShapeLineMirroredKey.Key != Key16.Empty.Key) {
				Key16 mirroredLineNumber = shapeLineTable[line].ShapeLineMirroredKey;
				ITableItemRefShapeLine mirrored = shapeLineTable[mirroredLineNumber];
				// The mirrored line gets the sizes and steppings copied directly instead of being
				// calculated again, so both lines of a pair stay equal.
				mirrored.LineSizeXInCm = currentLineCoord.LineSizeXInCm;
				mirrored.LineSizeYInCm = currentLineCoord.LineSizeYInCm;
				mirrored.LineSizeXInStitches = currentLineCoord.LineSizeXInStitches;
				mirrored.LineSizeYInStitches = currentLineCoord.LineSizeYInStitches;
				mirrored.LineSteppingXInStitches = currentLineCoord.LineSteppingXInStitches;
				mirrored.LineSteppingYInStitches = currentLineCoord.LineSteppingYInStitches;
				mirrored.SteppingFactor = currentLineCoord.SteppingFactor;
				mirrored.LineSteppingRemainingXInStitches = currentLineCoord.LineSteppingRemainingXInStitches;
				mirrored.LineSteppingRemainingYInStitches = currentLineCoord.LineSteppingRemainingYInStitches;
				mirrored.LineHandKnittingXInStitches = currentLineCoord.LineHandKnittingXInStitches;
				mirrored.LineHandKnittingYInCourses = currentLineCoord.LineHandKnittingYInCourses;
				mirrored.SteppingFactorHandKnitting = currentLineCoord.SteppingFactorHandKnitting;
				mirrored.IsHandKnittingSuppressFirstYForSubLine = currentLineCoord.IsHandKnittingSuppressFirstYForSubLine;
				if (changeCausedByDirection) {
					mirrored.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
				}
				BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, mirrored, 3);
			}

			//update next line as well
			if (singleShape.ShapeInputType == ShapeInputType.HandKnitting && !isCalculateCoordinatesRecursively) {	//There may be another linepair after this one (e.g. diagonal hank and diagonal fc)
				System.Collections.Generic.List<Key16> allLineKeys = System.Linq.Enumerable.ToList(shapeElement.ShapeLineKeys);
				// If the line is not in the key list, IndexOf gives -1 and the first line of the
				// element is taken as the next line.
				int nextLinesIndx = allLineKeys.IndexOf(line) + 1;
				// Only a next line on the same side as this line is recalculated as its pair
				// partner.
				if (nextLinesIndx < allLineKeys.Count && shapeLineTable[allLineKeys[nextLinesIndx]].LineLocationForMainLine == shapeLineTable[line].LineLocationForMainLine) {
					isCalculateCoordinatesRecursively = true;
					CalculateCoordinatesLiS(singleShape, shapeElement, shapeLineTable, allLineKeys[nextLinesIndx], coordinateType, ref isCalculateCoordinatesRecursively, parameter);
					// The flag is reset afterwards so that later lines of the element can start
					// their own follow-up update.
					isCalculateCoordinatesRecursively = false;
				}
			}
        }

        private static bool CopyAttributesOfToLine(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 srcKey, Key16 destKey) {
			if (shapeLineTable == null || shapeElement == null ) { return false; }

			if (!shapeLineTable.TryGetValue(srcKey, out ITableItemRefShapeLine? source)) { return false; }
			if (!shapeLineTable.TryGetValue(destKey, out ITableItemRefShapeLine? dest)) { return false; }
			source.CopyAttributesTo(dest);

			return true;
		}

		private static void RemoveAllMirroredLines(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, bool preserveLeft) {
			// A line is deleted when its being on the left half differs from preserveLeft;
			// preserveLeft true deletes the right-half lines.
			System.Collections.Generic.List<Key16> lineKeysToBeDeleted = System.Linq.Enumerable.Where(System.Linq.Enumerable.ToList(shapeElement.ShapeLineKeys), line => shapeLineTable[line].LineLocationForMainLine == LineLocation.LeftHalf != preserveLeft).ToList();
			//possibly not all mirrored lines were get - as in the following case:
			//L and R alternate pattern
			//there will be R01 and its mirrored L02 ... R05 and its mirrored L06, but in the midle we have R03 followed by L04 which have no mirroring

			//remove old lines from array
			shapeElement.RemoveShapeLineKeys(lineKeysToBeDeleted);
			foreach (Key16 line in lineKeysToBeDeleted) {
				ITableItemRefShapeLine lineCoord = shapeLineTable[line];
				// The marks are copied first because RemoveShapeMark changes the collection being
				// looped over.
				foreach (Key16 mark in new System.Collections.Generic.List<Key16>(lineCoord.ShapeMarkKeys)) {
					lineCoord.RemoveShapeMark(mark);
				}

				shapeLineTable.Remove(line);
			}
		}

		internal static void AddPresetSteppingSubLinesLis(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLine, System.Collections.Generic.IEnumerable<ILineObject> lineObjects, Key16 mirroredLine, bool isClockwiseTurning, IShapeLineParameter? shapeLineParameter=null) {
			// previous tracks the last line placed, so each new sub-line is inserted after the one
			// before it and the order is kept.
			Key16 previous = mainLine;
			foreach (ILineObject lineObject in lineObjects) {
				// A line object with no key, or one for a hand-knitting substitution row, gets a
				// new sub-line; the others update their existing row.
				if (lineObject.ShapeLineKey.Key == Key16.Empty.Key || lineObject.IsHandKnittingSubstitutionRow) {
					Key16 saveMainLine = previous;
					// AddNewSubLineToTable takes previous and mirroredLine by reference and may
					// change both for the next loop pass.
					Key16 insertedSubLineKey = BasicShapeLineFcts.AddNewSubLineToTable(singleShape, shapeElement, shapeLineTable, ref previous, ref mirroredLine, lineObject, isClockwiseTurning, lineObject.Parameter);
					shapeElement.InsertShapeLineKey(insertedSubLineKey, saveMainLine, true);
					previous = insertedSubLineKey;
				} else {		//using passed lienObject has no benefit, instead use current shapeLineCoordinate for everything else
					ITableItemRefShapeLine subLineCoordinate = shapeLineTable[lineObject.ShapeLineKey];
					previous = subLineCoordinate.Key;

					subLineCoordinate.LineSteppingXInStitches = lineObject.StepX;
					subLineCoordinate.LineSteppingYInStitches = lineObject.StepY;
					subLineCoordinate.LineSizeXInStitches = lineObject.StepX * lineObject.StepRepeat;
					// With the first Y step suppressed, one fewer step counts towards the height;
					// for example a step Y of 2 with 5 repeats gives 8 instead of 10.
					subLineCoordinate.LineSizeYInStitches = lineObject.StepY * (int) (lineObject.IsHandKnittingSuppressFirstY ? lineObject.StepRepeat - 1 : lineObject.StepRepeat);
					subLineCoordinate.SteppingFactor = lineObject.StepRepeat;
					subLineCoordinate.LineSizeXInCm = lineObject.LineX;
					subLineCoordinate.LineSizeYInCm = lineObject.LineY;
					// Without a parameter the same default step of 3 is used as elsewhere in this
					// file.
					if (shapeLineParameter is null) { BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, subLineCoordinate, 3); }
					else { BasicShapeLineFcts.SetLineFunctionCom(shapeElement, shapeLineTable, subLineCoordinate, shapeLineParameter.MaxNarrowingStep); }
				}
			}
        }
	}
}
