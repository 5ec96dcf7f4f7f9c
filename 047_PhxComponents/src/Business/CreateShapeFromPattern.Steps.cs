namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

	/// <summary>
	/// The main piece's steps that the other pieces call and no file declares, written from their
	/// callers and the pieces' own helpers (FillNeck, FillStartHole, GetMiddlePosition).
	/// </summary>
	internal partial class CreateShapeFromPattern
	{
		/// <summary>
		/// Reads which of the creation parameters differ from the default shape line values of
		/// the grading properties; only those are written into the created lines.
		/// </summary>
		private void GetIsDefaultParameter(IDefaultShapeLineValueData defaultShapeLineValues)
		{
			_isNotDefaultFadeOutWidth = _parameter.FadeOutWidth != defaultShapeLineValues.FadeOutWidth;
			_isNotDefaultFadeOutKe = _parameter.FadeOutUnionKeKeyOrId != defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId;
			_isNotDefaultFadeOutPe = _parameter.FadeOutPatternElementUnionKeKeyOrId != defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId;
			_isNotDefaultNarrowingWidth = _parameter.NarrowingWidth != defaultShapeLineValues.NarrowingWidth;
			_isNotDefaultNarrowingKe = _parameter.NarrowingUnionKeKeyOrId != defaultShapeLineValues.NarrowingFillingUnionKeyOrId;
			_isNotDefaultNarrowingLook = _parameter.NarrowingLook != defaultShapeLineValues.NarrowingShapeNarrowingLook;
			_isNotDefaultWideningWidth = _parameter.WideningWidth != defaultShapeLineValues.WideningWidth;
			_isNotDefaultWideningKe = _parameter.WideningUnionKeKeyOrId != defaultShapeLineValues.WideningFillingUnionKeyOrId;
			_isNotDefaultMultiStepNarrowingOverlapWidth = _parameter.MultiStepNarrowingOverlapWidth != defaultShapeLineValues.MultiStepNarrowingShapeOverlapWidthNarrowing;
			_isNotDefaultMultiStepNarrowingKe = _parameter.MultiStepNarrowingUnionKeKeyOrId != defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId;
			_isNotDefaultMultiStepNarrowingLook = _parameter.MultiStepNarrowingLook != defaultShapeLineValues.MultiStepNarrowingShapeNarrowingLook;
			_isNotDefaultMultiStepWideningKe = _parameter.MultiStepWideningUnionKeKeyOrId != defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId;
			_isNotDefaultBindOffKe = _parameter.BindOffUnionKeKeyOrId != defaultShapeLineValues.BindOffKnittingElement;
			_isNotDefaultBindOffAtTheEndKe = _parameter.BindOffAtTheEndUnionKeKeyOrId != defaultShapeLineValues.BindOffKnittingElement;
			_isNotDefaultStitchLengthBorderWidthFront = _parameter.StitchLengthBorderWidthFront != defaultShapeLineValues.StitchLengthBorderWidthFront;
			_isNotDefaultStitchLengthBorderWidthRear = _parameter.StitchLengthBorderWidthRear != defaultShapeLineValues.StitchLengthBorderWidthRear;
			_isNotDefaultStitchLengthBorderKeyFront = _parameter.StitchLengthBorderKeyFront.Key != defaultShapeLineValues.StitchLengthBorderKeyFront.Key;
			_isNotDefaultStitchLengthBorderKeyRear = _parameter.StitchLengthBorderKeyRear.Key != defaultShapeLineValues.StitchLengthBorderKeyRear.Key;
		}

		/// <summary>
		/// The start column of the outside fill in the frame row below the pattern. The frame
		/// holds no shape information and touches every outside area, so the fill from there
		/// reaches all of them; the first frame cell still without information is taken.
		/// </summary>
		private int MinimizeFillArea()
		{
			for (int x = 0; x < _enlargedWidth; x++)
			{
				if (_shapeInfoArray[x] == ShapeInfoType.None)
				{
					return x;
				}
			}

			return 0;
		}

		/// <summary>
		/// A fabric piece whose highest row has outside cells between its first and last cell
		/// has a neck opening there: the opening is filled into the piece as neck (FillNeck, which
		/// does not go above that row) and marked as the V-neck element. Returns true when a neck
		/// was found.
		/// </summary>
		private bool HandleVNeck(byte fabricPieceCount)
		{
			bool found = false;
			for (byte fabricPiece = 1; fabricPiece <= fabricPieceCount && fabricPiece != 0; fabricPiece++)
			{
				for (int y = _enlargedHeight - 1; y >= 0; y--)
				{
					if (!FindPieceInRow(y, fabricPiece, out int firstX, out int lastX))
					{
						continue;
					}

					for (int x = firstX + 1; x < lastX; x++)
					{
						if (_fabricPieceArray[(y * _enlargedWidth) + x] == 0)
						{
							FillNeck(x, y, fabricPiece);
							found = true;
						}
					}

					break;
				}
			}

			if (found)
			{
				for (int i = 0; i < _shapeInfoArray.Length; i++)
				{
					if ((_shapeInfoArray[i] & ShapeInfoType.Neck) != 0)
					{
						_shapeInfoArray[i] |= ShapeInfoType.VNeck;
					}
				}
			}

			return found;
		}

		/// <summary>
		/// A fabric piece whose lowest row has outside cells between its first and last cell
		/// starts with a hole there: the hole is filled into the piece (FillStartHole, which does
		/// not go below that row). Returns true when a start hole was found.
		/// </summary>
		private bool HandleStartHole(byte fabricPieceCount)
		{
			bool found = false;
			for (byte fabricPiece = 1; fabricPiece <= fabricPieceCount && fabricPiece != 0; fabricPiece++)
			{
				for (int y = 0; y < _enlargedHeight; y++)
				{
					if (!FindPieceInRow(y, fabricPiece, out int firstX, out int lastX))
					{
						continue;
					}

					for (int x = firstX + 1; x < lastX; x++)
					{
						if (_fabricPieceArray[(y * _enlargedWidth) + x] == 0)
						{
							FillStartHole(x, y, fabricPiece);
							found = true;
						}
					}

					break;
				}
			}

			return found;
		}

		/// <summary>
		/// The first and last column of a row of the piece map that belong to the fabric piece.
		/// </summary>
		private bool FindPieceInRow(int y, byte fabricPiece, out int firstX, out int lastX)
		{
			firstX = -1;
			lastX = -1;
			for (int x = 0; x < _enlargedWidth; x++)
			{
				if (_fabricPieceArray[(y * _enlargedWidth) + x] == fabricPiece)
				{
					if (firstX < 0)
					{
						firstX = x;
					}

					lastX = x;
				}
			}

			return firstX >= 0;
		}

		/// <summary>
		/// The inside spans of a Kw row, split where two neighbouring needles carry border colours
		/// of different form pieces (the spans touch there; GetShapeInfoArray marks the division).
		/// </summary>
		private IEnumerable<PhxSpan<int>> GetInsideShapeSpansWithBorderColor(IRowData row)
		{
			row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var borderColors);
			foreach (var span in row.GetInsideShapeSpans())
			{
				int start = span.Start;
				for (int x = span.Start + 1; x < span.Start + span.Count; x++)
				{
					if (borderColors[x - 1].Key != Key16.Empty.Key && borderColors[x].Key != Key16.Empty.Key &&
					    _formBorderTable.DataTable[borderColors[x - 1]].FormPieceKey.Key != _formBorderTable.DataTable[borderColors[x]].FormPieceKey.Key)
					{
						yield return new PhxSpan<int>(start, x - start);
						start = x;
					}
				}

				yield return new PhxSpan<int>(start, span.Start + span.Count - start);
			}
		}

		/// <summary>
		/// Inserts a main line after the given line (the line business's key form) and returns the
		/// new line's view model, or null when no line was inserted, as the business's stepping
		/// overload does; the callers set the line's geometry themselves.
		/// </summary>
		private ITableItemShapeLineViewModel InsertMainLineViewModel(IShapeElementDataViewModel shapeElement, ITableItemShapeLineViewModel selectedShapeLine, bool after, LineLocation lineLocation)
		{
			var newLineKey = _shapingBusiness.ShapeLineBusiness.InsertMainLine(shapeElement, selectedShapeLine, after, lineLocation);
			if (newLineKey.Key == 0)
			{
				return null;
			}

			foreach (var line in shapeElement.TableItemShapeLineCollection)
			{
				if (line.Key.Key == newLineKey.Key)
				{
					return line;
				}
			}

			return null;
		}

		/// <summary>
		/// The form symbols of a step's row that belong to its border: from the step's start
		/// column in the search direction up to the middle of the fabric piece (GetMiddlePosition),
		/// widening symbols for a widening step, narrowing and bind-off symbols otherwise. The
		/// function width is the symbol's distance from the border column, both counted. A step
		/// without width and a design area carry none.
		/// </summary>
		private List<FormSymbolData> GetFormSymbolData(bool searchDirectionToRight, bool isWidening, Position<int> formSymbolReferencePosition, ShapeElementType shapeElementType, uint stepWidth)
		{
			var result = new List<FormSymbolData>();
			if (stepWidth == 0 || _formSymbols == null ||
			    formSymbolReferencePosition.Y < 0 || formSymbolReferencePosition.Y >= _formSymbols.Length ||
			    formSymbolReferencePosition.X < -1 || formSymbolReferencePosition.X + 1 >= _enlargedWidth - 1 ||
			    _formSymbols[formSymbolReferencePosition.Y] == null)
			{
				return result;
			}

			int middle = GetMiddlePosition(formSymbolReferencePosition, searchDirectionToRight);
			foreach (var symbol in _formSymbols[formSymbolReferencePosition.Y])
			{
				bool inRange = searchDirectionToRight
					? symbol.XPosition >= formSymbolReferencePosition.X && symbol.XPosition <= middle
					: symbol.XPosition <= formSymbolReferencePosition.X && symbol.XPosition >= middle;
				if (!inRange)
				{
					continue;
				}

				bool isWideningSymbol = symbol.KeType == ModuleTypes.WideningFormModule || symbol.KeType == ModuleTypes.MultiWideningFormModule;
				if (isWideningSymbol != isWidening)
				{
					continue;
				}

				result.Add(new FormSymbolData(symbol.KeKey, symbol.SteppingDirection, (ushort)(Math.Abs(symbol.XPosition - formSymbolReferencePosition.X) + 1),
					symbol.IsUnderlying, symbol.KeType, symbol.OverlapWidth, symbol.XPosition));
			}

			return result;
		}
	}
}
