/*
 * Extends the partial FormShapeElement with passes over the current element's rasterized shape
 * matrix that write form data where shape lines meet or bound a row's inside cells.
 * WriteSeparationSymbol looks for seams where one cell's right key and the next cell's left key
 * both name a line, and sets a separation flag there in the row's shape flags, stopping at gore
 * lines. WriteStitchLengthAtBorder walks each row's span edges and inner seams, resolves each
 * key's loop lengths once through a per-call cache, and passes them to
 * FormatRowFormBorderColorWithLine. CalculateGoreSymbolsOfBaseElementLines and
 * WriteGoreSymbolsOfBaseElementLines share the baseElementgoreNeedleRanges field: the first fills
 * it with needle ranges per gore line and row, and the second draws them, so the first must run
 * before the second.
 */
namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;
	using Phx.Components.Business.Messages;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Infrastructure;
	using System.Linq;

	internal partial class FormShapeElement
	{
		/// <summary>
		/// Flags each seam of a row on its left cell and records in temp, per row, the last column
		/// flagged, so a row without a seam can continue the previous row's column. The scan of a
		/// row ends at the first seam whose line has no main table line (an error message is added)
		/// or is a gore line.
		/// </summary>
		internal void WriteSeparationSymbol()
		{
			if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Arc || shapeElement.ShapeElementType is ShapeElementType.CloseBack or ShapeElementType.CloseFront */)
				return;

			// temp holds the last flagged column per row, and 0 doubles as "none", so a separation
			// at column 0 is never carried to the next row.
			int[] temp = new int[this.dataReferences.TargetHeight];

			var form = this.dataReferences.CurrentForm;

			// A base element scans the whole target width, and any other element only its own
			// valid columns. The last column is pulled in by one when it is at or past
			// TargetWidth. The inner loop reads columnIndex+1, so it stops one short of
			// lastValidColumn, e.g. lastValidColumn 99 scans up to 98 and compares it with 99.
			int firstValidColumn = this.IsBaseShapeElement ? 0 : rasterFormShapeElementInfo.FirstValidColumn;
			int lastValidColumn = this.IsBaseShapeElement
				? (this.dataReferences.TargetWidth - 1)
				: (rasterFormShapeElementInfo.LastValidColumn < this.dataReferences.TargetWidth
				? rasterFormShapeElementInfo.LastValidColumn
				: rasterFormShapeElementInfo.LastValidColumn - 1);

			bool isBarLine =
				(this.shapeLinesLeft == null || this.shapeLinesLeft.FirstXStepping == 0) &&
				(this.shapeLinesRight == null || this.shapeLinesRight.FirstXStepping == 0) &&
				(false /* other version: this.shapeElement.ShapeElementType == ShapeElementType.LeftBindOff */
				|| false /* other version: this.shapeElement.ShapeElementType == ShapeElementType.CloseFrontBindOff */);
			
			if (isBarLine && lastValidColumn <= firstValidColumn)
				lastValidColumn = firstValidColumn + 1;

			// Anmerkung: für die Form-Taste 200 darf es nur an Linienübergängen gesetzt sein,
			// da es sonst bei waschbarer Bindungskante passieren würde, dass die ersten zwei Reihen halten
			for (int rowIndex = rasterFormShapeElementInfo.FirstValidRow; rowIndex <= rasterFormShapeElementInfo.LastValidRow; rowIndex++)
			{
				// Row arrays from the form; shapeFlags elements are changed through ref further
				// down.
				var shapeFlags = form.ShapeFlags(rowIndex);
				var needleActionFronts = form.NeedleActionFront(rowIndex);

				for (int columnIndex = firstValidColumn; columnIndex < lastValidColumn; columnIndex++)
				{
					if (isBarLine)
					{
						if (rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey != Key16.Empty.Key
						    && rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey == Key16.Empty.Key)
						{
							rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey;
						}

						if (rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey == Key16.Empty.Key
						    && rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey != Key16.Empty.Key)
						{
							rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey;
						}
					}


					// A seam exists only where both sides carry a key; a cell with just one side
					// keyed is not flagged.
					if (rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey != Key16.Empty.Key
						&& rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey != Key16.Empty.Key)
					{
						// GetLine may yield null for a key; that side is then not checked against
						// the table, and the seam can still be flagged.
						var firstShapeLineRef = this.GetLine(rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey);
						var secondShapeLineRef = this.GetLine(rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex + 1].leftKey);

						if (false /* other version: this.ShapeElement.ShapeElementType == ShapeElementType.Arc */)
						{
							break;
						}

						if (firstShapeLineRef != null)
						{
							// The main line is looked up in the rasterized shape's line table. A
							// missing entry is reported as RAZ_ReferencedForeignLineMessage with
							// the position ids of this cell.
							var firstTableLine = this.dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(firstShapeLineRef.ShapeLine);
							if (firstTableLine == null)
							{
								var crossStitchingPosition = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(columnIndex, rowIndex);
								this.dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage(crossStitchingPosition));
								// break leaves the column loop, so no further seams of this row
								// are flagged; the row carry-over step below still runs.
								break;
							}

							//	Anmerkung: Es darf auf den Goreeckenlinien keine Trennung gesetzt werden
							if (firstTableLine.IsGoreKnitting)
							{
								// As in the error case, this ends the scan of the whole row, not
								// just this seam.
								break;
							}
						}

						if (secondShapeLineRef != null)
						{
							var secondTableLine = this.dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(secondShapeLineRef.ShapeLine);
							if (secondTableLine == null)
							{
								var crossStitchingPosition = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(columnIndex, rowIndex);
								this.dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage(crossStitchingPosition));
								break;
							}

							//	Anmerkung: Es darf auf den Goreeckenlinien keine Trennung gesetzt werden
							if (secondTableLine.IsGoreKnitting)
							{
								break;
							}


						}

						//	Anmerkung: Wenn beide Maschen "Abmaschen" haben, dann darf kein Rapport gesetzt werden
						if (false /* other version: needleActionFronts[columnIndex] == NeedleActionId.Shake */)
						{
							break;
						}

						//	Anmerkung: Abgemaschte Maschen können getrennt werden und waschen nur an der Bindungskante nicht mehr auf.

						FormFlagsEncoder.AddSeparation(ref shapeFlags[columnIndex]);
						temp[rowIndex] = columnIndex;
					}
				}

				// Carry-over: a row whose scan flagged nothing inherits the previous row's column,
				// but only when some cell in the row already has a BasicSeparation bit. Example:
				// row 5 flagged 12, row 6 found no seam but has such a bit elsewhere, so column 12
				// of row 6 is flagged and temp[6] becomes 12, letting row 7 continue the chain.
				// rowIndex > 0 keeps temp[rowIndex - 1] in range.
				if (rowIndex > 0 && temp[rowIndex] == 0)
				{
					if (temp[rowIndex - 1] != 0)
					{
						if(shapeFlags.Any(f => (f & FormFlags.BasicSeparation) != 0)) {
							FormFlagsEncoder.AddSeparation(ref shapeFlags[temp[rowIndex - 1]]);
							temp[rowIndex] = temp[rowIndex - 1];
						}
					}
				}
			}
		}

		/// <summary>
		/// Formats border loop lengths for each row at three places: the left edge of every inside
		/// span, its right edge (or one column past LastValidColumn when the span runs to the end),
		/// and every inner seam where two line keys meet.
		/// </summary>
		internal void WriteStitchLengthAtBorder()
		{
			// One struct instance is passed by ref to every FindValuesForLine and
			// FormatRowFormBorderColorWithLine call, so anything they store in it carries over
			// between calls within this method.
			var form = new FindValuesForLineStruct { form = this.dataReferences.CurrentForm };

			// Caches the lengths per shape-line key so that FindValuesForLine runs once per
			// key for the whole element.
			Dictionary<ushort, (Key16 leftKey, ushort leftLength, Key16 rightKey, ushort rightLength)> keyShapeLineCache = new Dictionary<ushort, (Key16 leftKey, ushort leftLength, Key16 rightKey, ushort rightLength)>();

			switch (this.shapeElement.ShapeElementType)
			{
				// other version: case ShapeElementType.OpenFront:
				// other version: case ShapeElementType.CloseFront:

					// other version: if (!this.IsUsingStitchLengthAtBorder)
						// other version: return;

					// other version: break;

				// other version: case ShapeElementType.CloseFrontBindOff:
				// other version: case ShapeElementType.Arc:
				// other version: case ShapeElementType.LeftBindOff:

					// other version: if (!this.IsUsingStitchLengthAtBorder)
						// other version: return;

					// other version: break;

				// Folgende ShapeElementTypes stellen keine Formrelevante Anforderungen
				// other version: case ShapeElementType.OpenBack:
				// other version: case ShapeElementType.CloseBack:
				default:
					return;
			}

			for (int rowIndex = rasterFormShapeElementInfo.FirstValidRow; rowIndex <= rasterFormShapeElementInfo.LastValidRow; rowIndex++)
			{
				// found is true while the scan is inside a span of isInside cells. It turns on at
				// the span's first cell and off at the first cell after it or at LastValidColumn.
				bool found = false;

				// Columns run through LastValidColumn inclusive; the seam check below tests
				// columnIndex+1 against LastValidColumn before reading it.
				for (int columnIndex = rasterFormShapeElementInfo.FirstValidColumn; columnIndex <= rasterFormShapeElementInfo.LastValidColumn; columnIndex++)
				{
					if (!found && rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside)
					{
						found = true;

						// Die Linker Schlaufenlänge ggf aus der nächsten Schlaufe holen
						var leftKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
						// An empty left key falls back to the left neighbour's right key; at
						// column 0 there is no neighbour and the key stays empty.
						if (leftKey == Key16.Empty.Key)
							leftKey = (columnIndex > 0 ? rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey : Key16.Empty.Key);

						// continue here also skips the right-edge, end-of-row and seam checks for
						// this column.
						if (leftKey == Key16.Empty.Key)
							continue;

						// FindValuesForLine runs only the first time a key appears in this call;
						// later hits reuse the cached tuple.
						if (!keyShapeLineCache.TryGetValue(leftKey, out var lengths))
						{
							lengths = this.FindValuesForLine(leftKey, ref form);
							keyShapeLineCache.Add(leftKey, lengths);
						}
						// Lines whose left and right lengths are both 0 are not formatted. Left
						// edges use IsIncreasing, right edges its negation.
						if (lengths.leftLength != 0 || lengths.rightLength != 0)
							this.FormatRowFormBorderColorWithLine(rowIndex, columnIndex, this.ShapeElement.IsIncreasing, lengths, ref form);
					}

					if (found && !rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside)
					{
						found = false;

						// Die Linker Schlaufenlänge ggf aus der nächsten Schlaufe holen
						var leftKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex-1].rightKey;
						if (leftKey == Key16.Empty.Key)
							leftKey = (columnIndex <= this.dataReferences.TargetWidth ? rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey : Key16.Empty.Key);

						if (leftKey == Key16.Empty.Key)
							continue;

						if (!keyShapeLineCache.TryGetValue(leftKey, out var lengths))
						{
							lengths = this.FindValuesForLine(leftKey, ref form);
							keyShapeLineCache.Add(leftKey, lengths);
						}
						if (lengths.leftLength != 0 || lengths.rightLength != 0)
							this.FormatRowFormBorderColorWithLine(rowIndex, columnIndex, !this.ShapeElement.IsIncreasing, lengths, ref form);
					}

					// A span that reaches LastValidColumn is closed here, and its border is
					// written one column past the end. Example: inside cells 3..9 with
					// LastValidColumn 9 give a left edge at 3 and a right border at 10.
					if (found && columnIndex == rasterFormShapeElementInfo.LastValidColumn)
					{
						found = false;

						// Die Linker Schlaufenlänge ggf aus der nächsten Schlaufe holen
						var leftKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey;
						if (leftKey == Key16.Empty.Key)
							leftKey = (columnIndex <= this.dataReferences.TargetWidth
								? rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey 
								: Key16.Empty.Key);

						if (leftKey == Key16.Empty.Key)
							continue;

						if (!keyShapeLineCache.TryGetValue(leftKey, out var lengths))
						{
							lengths = this.FindValuesForLine(leftKey, ref form);
							keyShapeLineCache.Add(leftKey, lengths);
						}
						if (lengths.leftLength != 0 || lengths.rightLength != 0)
							this.FormatRowFormBorderColorWithLine(rowIndex, columnIndex + 1, !this.ShapeElement.IsIncreasing, lengths, ref form);
					}

					// Inner seam: when this cell's right key and the next cell's left key are both
					// set, both lines are formatted at the boundary column columnIndex+1 with
					// opposite directions. Unlike at the edges, this happens even when their
					// lengths are 0.
					var key = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].rightKey;
					if (key != Key16.Empty.Key
						&& columnIndex + 1 <= rasterFormShapeElementInfo.LastValidColumn)
					{
						var nextKey = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex+1].leftKey;
						if (nextKey != Key16.Empty.Key)
						{
							if (!keyShapeLineCache.TryGetValue(key, out var lengths))
							{
								lengths = this.FindValuesForLine(key, ref form);
								keyShapeLineCache.Add(key, lengths);
							}
							this.FormatRowFormBorderColorWithLine(rowIndex, columnIndex + 1, this.ShapeElement.IsIncreasing, lengths, ref form);

							if (!keyShapeLineCache.TryGetValue(nextKey, out lengths))
							{
								lengths = this.FindValuesForLine(nextKey, ref form);
								keyShapeLineCache.Add(nextKey, lengths);
							}
							this.FormatRowFormBorderColorWithLine(rowIndex, columnIndex + 1, !this.ShapeElement.IsIncreasing, lengths, ref form);
						}
					}
				}
			}
		}


		/// <summary>
		/// Returns one flag per needle across TargetWidth. A flag is true where any main index
		/// stored a gore range for rowIndex, with From through To marked inclusive.
		/// </summary>
		private bool[] GetCalculatedGoreSymbolsAtRow(int rowIndex)
		{
			bool[] cachedValues = new bool[this.dataReferences.TargetWidth];

			// Ranges of different main indices may overlap; the result is their union.
			foreach (var mainIndex in this.baseElementgoreNeedleRanges)
			{
				// Schaue ob diese LinienId überhaupt auf der Zeile steht
				if (mainIndex.Value.TryGetValue(rowIndex, out GoreNeedleRange goreRange))
				{
					// Hole die Nadeln von bis und Markiere sie im CachedArray
					for (int needleIndex = goreRange.From; needleIndex <= goreRange.To; needleIndex++)
						cachedValues[needleIndex] = true;
				}
			}

			return cachedValues;
		}

		/// <summary>
		/// Fills baseElementgoreNeedleRanges, keyed by a gore line's main index and then by row,
		/// with the needles beside each gore edge that continue the area from the row below. The
		/// local grid marks cells already taken, so a later row can grow through a cell whose row
		/// below was marked.
		/// </summary>
		public void CalculateGoreSymbolsOfBaseElementLines()
		{
			// Wenn es im Muster keine Goreecken gibt, dann muss man auch keine Bereiche ermitteln.
			if (!this.dataReferences.IsGoreInLineOfShape)
				return;

			if (!this.IsBaseShapeElement)
				return;

			Form form = this.dataReferences.CurrentForm;
			// Grid of gore cells found so far in this call. Only the row below is ever read, which
			// is why the row loop starts one above FirstValidRow.
			bool[,] cachedValues = new bool[this.dataReferences.TargetHeight, this.dataReferences.TargetWidth];

			// Beginne ab der zweiten Reihe von unten bis zur letzten Reihe
			for (int rowIndex = rasterFormShapeElementInfo.FirstValidRow + 1; rowIndex <= rasterFormShapeElementInfo.LastValidRow; rowIndex++)
			{
				// hasMainLine turns on at a span's first inside cell (left edge) and off at the
				// first cell after it (right edge); a span running to LastValidColumn gets no
				// right-edge step.
				bool hasMainLine = false;

				for (int columnIndex = rasterFormShapeElementInfo.FirstValidColumn; columnIndex <= rasterFormShapeElementInfo.LastValidColumn; columnIndex++)
				{
					if (rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside && !hasMainLine)
					{
						hasMainLine = true;

						// Only the last valid row records the front color of its first inside cell
						// into colorOfShapesLastRow.
						if (rowIndex == rasterFormShapeElementInfo.LastValidRow)
						{
							this.colorOfShapesLastRow = form.ColorIndexFront(rowIndex)[columnIndex];
						}

						// Key of the line forming the left edge, taken from this cell or else from
						// the left neighbour's right key.
						ushort shapeRef = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
						if (shapeRef == Key16.Empty.Key)
							shapeRef = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;

						// The result of GetLine is used directly, so this code expects the edge
						// key to resolve to a line.
						var shapeLine = this.GetLine(shapeRef).TableItemShapeLine;
						//	Anmerkung: Nur Goreecken haben einen Bereich in der die Symbole berechnet werden
						if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Gore)
							continue;

						// Beginne von der Position des Gorestartet nach links bis der Rand nicht hit
						for (int iteratorIndex = columnIndex - 1; iteratorIndex >= rasterFormShapeElementInfo.FirstValidColumn; iteratorIndex--)
						{
							// scaue in die reihe drunter ob es eine Masche gibt und prüfe ob bindoffKey null
							if (rasterFormShapeElementInfo.Matrix[rowIndex - 1, iteratorIndex].isInside
								&& !this.bindOffKeys.Contains(form.FormModuleKey(rowIndex - 1)[iteratorIndex]))
							{
								// The boundary line between the row below and this row is the
								// lower cell's top key, or else this cell's bottom key. An empty
								// key or a narrowing line ends the walk.
								var lowerShapeReference = rasterFormShapeElementInfo.Matrix[rowIndex - 1, iteratorIndex].topKey;
								if (lowerShapeReference == Key16.Empty.Key)
									lowerShapeReference = rasterFormShapeElementInfo.Matrix[rowIndex, iteratorIndex].bottomKey;

								if (lowerShapeReference == Key16.Empty.Key || this.GetLine(lowerShapeReference).TableItemShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
									break;

								// Marks the cell for later rows and widens this row's range for
								// the line's main index. Walking left, each hit moves StartIndex
								// down while EndIndex stays at the first hit, e.g. hits at 6, 5, 4
								// give 4..6.
								cachedValues[rowIndex, iteratorIndex] = true;

								if (!this.baseElementgoreNeedleRanges.TryGetValue(shapeLine.MainIndex, out var indexRanges))
									this.baseElementgoreNeedleRanges[shapeLine.MainIndex] = indexRanges = new Dictionary<int, GoreNeedleRange>();
								if (!indexRanges.TryGetValue(rowIndex, out var goreNeedleRange))
								{
									goreNeedleRange = indexRanges[rowIndex] = new GoreNeedleRange();
									goreNeedleRange.StartIndex = iteratorIndex;
									goreNeedleRange.EndIndex = iteratorIndex;
									goreNeedleRange.RowIndex = rowIndex;
									goreNeedleRange.IsLeft = true;
								}
								else
								{
									goreNeedleRange.StartIndex = iteratorIndex;
								}
							}
							else if (cachedValues[rowIndex - 1, iteratorIndex])
							{
								// A cell whose row below was marked joins the area even without a
								// stitch below, so the area keeps growing upward through earlier
								// gore cells.
								cachedValues[rowIndex, iteratorIndex] = true;

								if (!this.baseElementgoreNeedleRanges.TryGetValue(shapeLine.MainIndex, out var indexRanges))
									this.baseElementgoreNeedleRanges.Add(shapeLine.MainIndex, indexRanges = new Dictionary<int, GoreNeedleRange>());
								if (!indexRanges.TryGetValue(rowIndex, out var goreNeedleRange))
								{
									goreNeedleRange = indexRanges[rowIndex] = new GoreNeedleRange();
									goreNeedleRange.StartIndex = iteratorIndex;
									goreNeedleRange.EndIndex = iteratorIndex;
									goreNeedleRange.RowIndex = rowIndex;
									goreNeedleRange.IsLeft = true;
								}
								else
								{
									goreNeedleRange.StartIndex = iteratorIndex;
								}
							}
							else
								break;
						}
					}

					// Die Masche gehört nicht mehr zum Muster, aber vorher war noch eine im Muster. dann überprüfe ggf ob Gore eintritt.
					if (!rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside && hasMainLine)
					{
						// Right edge: the walk starts at this first outside cell and moves right,
						// extending EndIndex instead of StartIndex. Ranges created here leave
						// IsLeft at its default, and an existing range of the same main index and
						// row from the left edge is extended.
						hasMainLine = false;

						// Here columnIndex is past the span's first cell, so columnIndex-1 is the
						// span's last inside cell.
						ushort shapeRef = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
						if (shapeRef == Key16.Empty.Key)
							shapeRef = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;

						var shapeLine = this.GetLine(shapeRef).TableItemShapeLine;
						//	Anmerkung: Nur Goreecken haben einen Bereich in der die Symbole berechnet werden
						if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Gore)
							continue;

						// Beginne von der Position des Gorestartet nach rechts bis der Rand nicht hit
						for (int iteratorIndex = columnIndex; iteratorIndex <= rasterFormShapeElementInfo.LastValidColumn; iteratorIndex++)
						{
							// scaue in die reihe drunter ob es eine Masche gibt und prüfe ob bindoffKey null
							if (rasterFormShapeElementInfo.Matrix[rowIndex-1, iteratorIndex].isInside
								&& !this.bindOffKeys.Contains(form.FormModuleKey(rowIndex - 1)[iteratorIndex]))
							{
								var lowerShapeReference = rasterFormShapeElementInfo.Matrix[rowIndex-1, iteratorIndex].topKey;
								if (lowerShapeReference == Key16.Empty.Key)
									lowerShapeReference = rasterFormShapeElementInfo.Matrix[rowIndex, iteratorIndex].bottomKey;
								if (lowerShapeReference == Key16.Empty.Key || this.GetLine(lowerShapeReference).TableItemShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Narrowing)
									break;

								cachedValues[rowIndex, iteratorIndex] = true;

								if (!this.baseElementgoreNeedleRanges.TryGetValue(shapeLine.MainIndex, out var indexRanges))
									this.baseElementgoreNeedleRanges[shapeLine.MainIndex] = indexRanges = new Dictionary<int, GoreNeedleRange>();
								if (!indexRanges.TryGetValue(rowIndex, out var goreNeedleRange))
								{
									goreNeedleRange = indexRanges[rowIndex] = new GoreNeedleRange();
									goreNeedleRange.StartIndex = iteratorIndex;
									goreNeedleRange.EndIndex = iteratorIndex;
									goreNeedleRange.RowIndex = rowIndex;
								}
								else
								{
									// Example: hits at columns 20, 21, 22 give StartIndex 20 and
									// EndIndex 22.
									goreNeedleRange.EndIndex = iteratorIndex;
								}
							}
							else if (cachedValues[rowIndex - 1, iteratorIndex])
							{
								cachedValues[rowIndex, iteratorIndex] = true;

								if (!this.baseElementgoreNeedleRanges.TryGetValue(shapeLine.MainIndex, out var indexRanges))
									this.baseElementgoreNeedleRanges.Add(shapeLine.MainIndex, indexRanges = new Dictionary<int, GoreNeedleRange>());
								if (!indexRanges.TryGetValue(rowIndex, out var goreNeedleRange))
								{
									goreNeedleRange = indexRanges[rowIndex] = new GoreNeedleRange();
									goreNeedleRange.StartIndex = iteratorIndex;
									goreNeedleRange.EndIndex = iteratorIndex;
									goreNeedleRange.RowIndex = rowIndex;
								}
								else
								{
									goreNeedleRange.EndIndex = iteratorIndex;
								}
							}
							else
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the areas collected by CalculateGoreSymbolsOfBaseElementLines, once per main
		/// index, passing that line's ranges sorted by row ascending together with the current
		/// state data. With nothing collected it draws nothing, and main indices come in dictionary
		/// order.
		/// </summary>
		public void WriteGoreSymbolsOfBaseElementLines()
		{
			foreach (var indexWithRanges in this.baseElementgoreNeedleRanges)
			{
				this.DrawGoreAreaOfLine(indexWithRanges.Key, indexWithRanges.Value.OrderBy(valuePair => valuePair.Key).Select(pair => pair.Value).ToList(), this.dataReferences.CurrentTargetPatternElement.StateData);
			}
		}
	}
}
