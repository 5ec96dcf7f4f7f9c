/*
 * Automatically assigns colour arrangements (CAs) to the rows of knitting patterns and reports
 * rows for which none fits. The candidate CAs are built once from the project or a repository
 * directory. Each CA is reduced to the colour sets found in its reference rows, grouped per knit
 * area and shape area. Each unassigned pattern row is reduced the same way and compared against
 * these candidates. A fitting CA is then extended over as many following rows as still match.
 * Adjacent equal assignments are merged, written to the rows' CA control data and optionally
 * exported to a text file, while gaps are collected as evidence messages.
 */
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Phx.Components.Business {
	/// <summary>
	/// Instances keep state between calls: the candidate CA list, the segment analyser, the
	/// localizer and all collected evidence messages persist for the instance's lifetime.
	/// </summary>
	internal class AssignColorArrangements : IAssignColorArrangements {

		public IReadOnlyList<IEvidenceMessageData> EvidenceMessages => _evidenceMessages;

		/// <summary>
		/// Grows with every AddError call and is never cleared, so it holds messages from all
		/// patterns processed by this instance.
		/// </summary>
		private readonly List<IEvidenceMessageData> _evidenceMessages = new();
		/// <summary>
		/// Built on the first AssignCa call and reused afterwards, so sourceDirectory and
		/// matchSubColors passed to later calls do not change the candidates.
		/// </summary>
		private List<CaCompareData> _colorArrangements;
		private ICASegments _caSegments;
		private ILocalizer _localizer;
		/// <summary>
		/// Each inner list holds the row ids of consecutive rows that have multi-colour areas but
		/// got no CA. It is recreated at the start of every AssignCa call.
		/// </summary>
		private List<List<uint>> _rowBlocksWithoutCaAssignment;

		/// <summary>
		/// An empty list returns immediately. Otherwise each pattern is processed in order with no
		/// export file, and the per-pattern success results are discarded.
		/// </summary>
		public void AssignCaAutomatically(Guid sourceDirectory, List<ISinglePatternData> singlePatternList, bool deleteAssignments, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, bool assignSingleColorAreas, bool matchSubColors) {
			if (!singlePatternList.Any()) {
				return;
			}

			foreach (ISinglePatternData singlePatternData in singlePatternList) {
				AssignCa(sourceDirectory, singlePatternData, deleteAssignments, assignOnlyCompleteCAs, tryExactNumberOfColors, useSelection, null, assignSingleColorAreas, matchSubColors);
			}
		}

		/// <summary>
		/// Returns true only when every row with a multi-colour area is covered by an assignment.
		/// It returns false when nothing was assigned or no candidate CA exists.
		/// </summary>
		public bool AssignCaAutomatically(Guid sourceDirectory, ISinglePatternData singlePatternData, bool deleteAssignments, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, string resultFileName, bool assignSingleColorAreas, bool matchSubColors) {
			return AssignCa(sourceDirectory, singlePatternData, deleteAssignments, assignOnlyCompleteCAs, tryExactNumberOfColors, useSelection, resultFileName, assignSingleColorAreas, matchSubColors);
		}

		private bool AssignCa(Guid sourceDirectory, ISinglePatternData singlePatternData, bool deleteAssignments, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, string resultFileName, bool assignSingleColorAreas, bool matchSubColors) {

			if (singlePatternData == null) {
				return false;
			}

			IPatternProjectData patternProject = singlePatternData.PatternProject;
			_caSegments ??= DependencyInjectionFactory.GetInstance<ICASegments>();

			_localizer ??= DependencyInjectionFactory.GetInstance<ILocalizer>();

			IDesignStateData state = singlePatternData.DesignState;

			// reset evidenceMessage for invalid search range
			if (state.EvidenceMessages.Any(em => (int)em.ShortSign == 503808)) {
				List<IEvidenceMessageData> oldMessages = new();
				foreach (IEvidenceMessageData evidenceMessage in state.EvidenceMessages) {
					if ((int)evidenceMessage.ShortSign != 503808) {
						oldMessages.Add(evidenceMessage);
					}
				}

				state.EvidenceMessages = oldMessages.ToArray();
				state.UpdateTransactionClient();
			}

			// When no usable CA exists, an error is attached to the pattern and no row is touched.
			// Because the list is cached, a later call on the same instance skips this check once
			// the list was filled.
			if (_colorArrangements == null) {
				_colorArrangements = GetColorArrangeElements(sourceDirectory, patternProject, matchSubColors);
				if (_colorArrangements.Count == 0) {
					AddError(new ACA_NoCaInSourceMessage(), state);
					return false;
				}
			}

			int nrOfRows = state.NrOfRows;

			// Clears CA control data before the search so the cleared rows count as unassigned in
			// GetAssignmentList. With useSelection, only selected rows are cleared.
			if (deleteAssignments) {
				for (int row = 0; row < nrOfRows; row++) {
					IRowData rowData = state.GetRowByIndex(row);

					if (useSelection && !rowData.IsRowSelected) {
						continue;
					}

					Key16? keyId = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable().Key;
					if (keyId != null) {
						rowData.Set(ControlDataKind.CA, null);
					}
				}
			}

			_rowBlocksWithoutCaAssignment = new List<List<uint>>();

			List<Assignment> assignmentList = GetAssignmentList(singlePatternData, assignOnlyCompleteCAs, tryExactNumberOfColors, useSelection, assignSingleColorAreas, matchSubColors, out bool caFoundForAllRows);

			// The error message receives the first row id of every block as its row reference,
			// plus a search string for each single row of every block.
			if (_rowBlocksWithoutCaAssignment.Any()) {
				ISearchQueryBuilder searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

				List<string> rowBlocksNames = new();
				List<(uint? fromRowId, uint toRowId, ControlDataKind? controlDataKind)> rowIds = new();
				foreach (List<uint> rowIdBlock in _rowBlocksWithoutCaAssignment) {
					rowIds.Add((null, rowIdBlock.First(), ControlDataKind.CA));

					foreach (uint rowId in rowIdBlock) {
						rowBlocksNames.Add(searchQueryBuilder.SearchRowById(rowId));
					}
				}

				AddError(new ACA_NoCAForRowFoundMessage(state, rowBlocksNames, rowIds), state);
			}

			if (!assignmentList.Any()) {
				return false;
			}

			// Merges consecutive assignments with the same key whose ranges touch. The seed has
			// key 0, so the first real assignment replaces it. Example: [0-3 key 5], [4-7 key 5],
			// [8-9 key 6] become [0-7 key 5] and [8-9 key 6].
			List<Assignment> summarizedAssignments = new();
			Assignment lAssignment = new();

			foreach (Assignment assignment in assignmentList) {
				if (assignment.CaKeKey.Key == lAssignment.CaKeKey.Key && lAssignment.ToRowIndex + 1 == assignment.FromRowIndex) {
					lAssignment.ToRowIndex = assignment.ToRowIndex;
				}
				else if (lAssignment.CaKeKey.Key == 0) {
					lAssignment = assignment;
				}
				else {
					summarizedAssignments.Add(lAssignment);
					lAssignment = assignment;
				}
			}

			// Appends the last open range, which the loop only adds when a different assignment
			// follows it.
			if (lAssignment.CaKeKey.Key > 0) {
				summarizedAssignments.Add(lAssignment);
			}

			// Writes the key into each row's writable CA control data, overwriting any CA the row
			// had.
			foreach (Assignment assignment in summarizedAssignments) {
				for (int row = assignment.FromRowIndex; row <= assignment.ToRowIndex; row++) {
					IRowData rowData = state.GetRowByIndex(row);
					IControlDataCARw caKa = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
					caKa.SetKey(assignment.CaKeKey);
					rowData.Set(ControlDataKind.CA, caKa);
				}
			}

			// export
			if (resultFileName != null) {
				List<string> lines = new() {
					"from: - to:    Color Arrangement"
				};

				foreach (Assignment assignment in summarizedAssignments) {
					StringBuilder line = new();
					string fromRow = (assignment.FromRowIndex + 1).ToString();

					for (int i = 0; i < 5 - fromRow.Length; i++) {
						line.Append(" ");
					}

					line.Append(fromRow);
					line.Append(" - ");
					string toRow = (assignment.ToRowIndex + 1).ToString();
					for (int i = 0; i < 5 - toRow.Length; i++) {
						line.Append(" ");
					}

					line.Append(toRow);
					line.Append(": ");
					line.Append(singlePatternData.PatternProject.ColorArrangementCollection.GetColorArrangement(assignment.CaKeKey)?.MetaData.Name);

					lines.Add(line.ToString());
				}

				File.WriteAllLines(resultFileName, lines);
			}

			return caFoundForAllRows;
		}

		/// <summary>
		/// Turns each CA into the colour signature used for matching. CAs with an invalid segment,
		/// a missing start or stop reference row, or no closed shape area are skipped. A repository
		/// id that does not resolve to a directory yields an empty list.
		/// </summary>
		private List<CaCompareData> GetColorArrangeElements(Guid sourceDirectory, IPatternProjectData patternProject, bool matchSubColors) {

			List<IColorArrangementData> caN = new();

			// An empty Guid means the project's own CAs are used instead of a repository
			// directory.
			if (sourceDirectory == Guid.Empty) {
				foreach (IColorArrangementData localCa in patternProject.ColorArrangementCollection.ColorArrangements) {
					caN.Add(localCa);
				}
			}
			else {
				IRepositoryDirectory sourceRepositoryDirectory = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(sourceDirectory) as IRepositoryDirectory;
				if (sourceRepositoryDirectory == null) {
					return new List<CaCompareData>();
				}

				foreach (IRepositoryColorArrangement colorArrangement in sourceRepositoryDirectory.ColorArrangements) {
					caN.Add(colorArrangement.ColorArrangementData);
				}
			}

			List<CaCompareData> caCollection = new();

			foreach (IColorArrangementData colorArrangement in caN) {
				// Init is called once per CA, and _caSegments.Segments is read for that CA until
				// the next Init.
				_caSegments.Init(colorArrangement);

				if (_caSegments.Segments.Any(cam => cam.CaSegmentKind == CaSegmentKind.InvalidSegment)) {
					continue;
				}

				// The reference rows are the first rows whose first needle carries the start or
				// the stop symbol.
				IRowData referenceRowN = colorArrangement.StateData.Rows.FirstOrDefault(r => r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0] == SymbolId.KaStart);
				IRowData referenceRowNp1 = colorArrangement.StateData.Rows.FirstOrDefault(r => r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0] == SymbolId.KaStop);

				if (referenceRowN == null || referenceRowNp1 == null) {
					continue;
				}

				// The segment walk collects the colours of color segments into the current knit
				// area. Every odd-numbered stop symbol closes the knit area. Every even-numbered
				// start symbol closes the shape area with the knit areas collected so far. Colours
				// that are still open after the last closing symbol are dropped.
				List<ushort> searchRowColors = new();
				int numberOfStartSymbolsInKa = 0;
				int numberOfEndSymbolsInKa = 0;
				List<KnitAreaSearchColors> knitAreaSearchColors = new();
				List<ShapeArea> shapeAreas = new();

				foreach (ICASegment segment in _caSegments.Segments) {
					switch (segment.CaSegmentKind) {
						case CaSegmentKind.ColorSegment:
							if (matchSubColors) {
								// The colour is read one needle right of the segment start in row
								// N. Either the full key or only its main number is stored,
								// matching the form GetShapeAreaList produces for pattern rows.
								searchRowColors.Add(referenceRowN.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[segment.StartPosition + 1].Key);
							}
							else {
								searchRowColors.Add(referenceRowN.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[segment.StartPosition + 1].GetColorKeyMainNumber());
							}

							break;
						case CaSegmentKind.KnitAreaBorderSegment:
							// Border symbols are read from the stop reference row at the segment
							// start, not from row N.
							SymbolId symbolIdInRowN = referenceRowNp1.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[segment.StartPosition];

							switch (symbolIdInRowN) {
								case SymbolId.KaKeyStart:
								case SymbolId.KaForSecondStitchStart:
									numberOfStartSymbolsInKa += 1;
									if (numberOfStartSymbolsInKa % 2 != 0) {
										break;
									}

									knitAreaSearchColors.Add(new KnitAreaSearchColors { SearchRowColors = searchRowColors });

									searchRowColors = new List<ushort>();
									shapeAreas.Add(new ShapeArea { KnitAreas = knitAreaSearchColors });

									knitAreaSearchColors = new List<KnitAreaSearchColors>();

									break;
								case SymbolId.KaKeyStop:
								case SymbolId.KaForSecondStitchStop:
									numberOfEndSymbolsInKa += 1;
									if (numberOfEndSymbolsInKa % 2 == 1) {
										knitAreaSearchColors.Add(new KnitAreaSearchColors { SearchRowColors = searchRowColors });
										searchRowColors = new List<ushort>();
									}

									break;
							}

							break;
					}
				}

				if (!shapeAreas.Any()) {
					continue;
				}

				caCollection.Add(new CaCompareData {
					ColorArrangement = colorArrangement,
					ReferenceRowHeight = colorArrangement.NumberDesignRowsForStart,
					ShapeAreas = shapeAreas
				});
			}

			return caCollection;
		}

		/// <summary>
		/// Works on a merged copy of the state, so existing CAs are read from the merged rows. Each
		/// row is skipped when it is unselected while useSelection is set, or when it already has a
		/// CA. Any other row is tried against the candidates and extended downward. Rows without a
		/// fit but with multi-colour areas are grouped into blocks of consecutive row indices.
		/// </summary>
		private List<Assignment> GetAssignmentList(ISinglePatternData singlePatternData, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, bool assignSingleColorAreas, bool matchSubColors, out bool caFoundForAllRows) {
			caFoundForAllRows = true;
			List<Assignment> assignments = new();

			IStateLayerMerger merger = DependencyInjectionFactory.GetInstance<IStateLayerMerger>();
			IStateDataBase state = merger.CreateMergedState(singlePatternData, true, true, true, true);
			ISetShapePartData setShapePart = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
			setShapePart.SetData(state);

			int nrOfRows = state.NrOfRows;
			List<ShapeArea>[] shapeAreaOfMultiRows = new List<ShapeArea>[nrOfRows];
			Dictionary<Guid, Key16> localizedCas = new();
			List<IRowData> blockRows = new();

			for (int row = 0; row < nrOfRows; row++) {
				IRowData rowData = state.GetRowByIndex(row);

				// check cam es
				INeedleDataKeKey rowKeys = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
				bool hasCam = false;
				foreach (KeKey16 occurrence in rowKeys.Occurrences) {
					if (false /* other version: singlePatternData.PatternProject.ModuleCollection.GetModuleType(occurrence) == ModuleTypes.Movement */) {
						hasCam = true;
						break;
					}
				}

				if (hasCam) {
					if (blockRows.Any()) {
						_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
						blockRows = new List<IRowData>();
					}

					continue;
				}

				// A row counts as selected when the whole row is selected or any needle carries
				// the selection mark.
				bool rowIsSelected = rowData.IsRowSelected || rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection);

				if (useSelection && !rowIsSelected) {
					if (blockRows.Any()) {
						_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
						blockRows = new List<IRowData>();
					}

					continue;
				}
				Key16? rowCa = rowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key;

				// CA assigned manually
				if (rowCa != null) {
					if (blockRows.Any()) {
						_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
						blockRows = new List<IRowData>();
					}

					continue;
				}

				shapeAreaOfMultiRows[row] = GetShapeAreaList(rowData, assignSingleColorAreas, matchSubColors);
				List<(CaCompareData, int)> fittingCAs = GetFittingCAs(shapeAreaOfMultiRows[row], assignSingleColorAreas, matchSubColors);

				// A row with no fitting CA joins the current block only if one of its knit areas
				// has two or more colours. A single-colour row ends the block instead.
				if (!fittingCAs.Any()) {
					if (shapeAreaOfMultiRows[row].Any(saa => saa.KnitAreas.Any(c => c.SearchRowColors.Count > 1))) {
						if (!blockRows.Any()) {
							blockRows.Add(rowData);
						}
						else if (blockRows.Last().RowIndex == rowData.RowIndex - 1) {
							blockRows.Add(rowData);
						}
						else {
							_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
							blockRows = new List<IRowData> { rowData };
						}
					}
					else if (blockRows.Any()) {
						_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
						blockRows = new List<IRowData>();
					}

					continue;
				}

				// Candidates are tried from the smallest colour difference upward. The first one
				// that covers at least one row after rounding is taken, and the rest are ignored.
				foreach (CaCompareData fittingCa in fittingCAs.OrderBy(fca => fca.Item2).Select(nuc => nuc.Item1)) {

					// With tryExactNumberOfColors, at most ReferenceRowHeight further rows are
					// compared. Otherwise the extension may run to the end of the pattern.
					int indexDifference = tryExactNumberOfColors ? fittingCa.ReferenceRowHeight : nrOfRows;

					// Counts the matched rows including the starting row, so a CA that matches
					// only its own row gives 1.
					int indexOffset = 1;
					for (int index = 1; index <= indexDifference; index++) {

						if (row + index >= nrOfRows) {
							break;
						}

						IRowData rowForCompare = state.GetRowByIndex(row + index);
						bool nextRowIsSelected = rowForCompare.IsRowSelected || rowForCompare.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection);
						// An unselected row is passed over without ending the run and without
						// increasing indexOffset.
						if (useSelection && !nextRowIsSelected) {
							continue;
						}

						// A row that already has a CA ends the run, so an automatic range never
						// overwrites it.
						if (rowForCompare.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key != null) {
							break;
						}

						shapeAreaOfMultiRows[row + index] ??= GetShapeAreaList(rowForCompare, assignSingleColorAreas, matchSubColors);
						List<ShapeArea> rowShapeAreas = shapeAreaOfMultiRows[row + index];
							
						// The two-colour rule of GetFittingCAs applies only where indexOffset is a
						// multiple of the reference height. Example: height 4 checks it for the
						// rows where indexOffset is 4, 8, and so on.
						bool searchAreas = indexOffset % fittingCa.ReferenceRowHeight == 0;

						// Contains uses the struct's Equals, which matches the same CA object,
						// height and ShapeAreas list. This works because every candidate is a copy
						// taken from _colorArrangements.
						if (!GetFittingCAs(rowShapeAreas, assignSingleColorAreas, matchSubColors, searchAreas).Select(fc => fc.Item1).Contains(fittingCa)) {
							break;
						}

						indexOffset++;
					}

					// Rounds down to whole repeats. Example: height 4 and 10 matched rows give 8,
					// while 3 rows give 0, so the next candidate is tried.
					if (assignOnlyCompleteCAs) {
						indexOffset -= indexOffset % fittingCa.ReferenceRowHeight;
					}

					if (indexOffset <= 0) {
						continue;
					}

					Key16 localizedCaKeKey = GetLocalizedKey(singlePatternData, fittingCa.ColorArrangement, localizedCas);

					int lastRow = row + indexOffset - 1;
					assignments.Add(new Assignment { FromRowIndex = row, ToRowIndex = lastRow, CaKeKey = localizedCaKeKey });

					// Moves the outer loop so that its increment continues after the assigned
					// range.
					row = lastRow;
					break;
				}
			}

			if (blockRows.Any()) {
				_rowBlocksWithoutCaAssignment.Add(blockRows.Select(cb => cb.RowId).ToList());
			}

			// caFoundForAllRows becomes false if any analysed row with a multi-colour knit area
			// lies outside every assignment. Rows never analysed stay null and are ignored.
			for (int i = 0; i < shapeAreaOfMultiRows.Length; i++) {
				List<ShapeArea> shapeArea = shapeAreaOfMultiRows[i];

				if (shapeArea == null || !shapeArea.Any() || !shapeArea.Any(area => area.KnitAreas.Any(sc => sc.SearchRowColors.Count > 1))) {
					continue;
				}

				if (assignments.Any(ass => i >= ass.FromRowIndex && i <= ass.ToRowIndex)) {
					continue;
				}

				caFoundForAllRows = false;
				break;
			}

			return assignments;
		}

		/// <summary>
		/// A key of 0 marks a CA that still has to be localized into the project's collection. The
		/// dictionary is created in GetAssignmentList, so each CA id is localized at most once per
		/// pattern, and later rows reuse the stored key.
		/// </summary>
		private Key16 GetLocalizedKey(ISinglePatternData singlePatternData, IColorArrangementData fittingCa, Dictionary<Guid, Key16> localizedCas) {
			Key16 caKey;

			// CA is local => localize it
			if (fittingCa.Key.Key == 0) {
				if (localizedCas.ContainsKey(fittingCa.Id)) {
					caKey = localizedCas[fittingCa.Id];
				}
				else {
					_localizer.LocalizeColorArrangement(fittingCa, singlePatternData.PatternProject.ColorArrangementCollection, out IColorArrangementData localizedCa, true);
					caKey = localizedCa.Key;
					localizedCas.Add(fittingCa.Id, caKey);
				}
			}
			// CA is global => no localizing
			else {
				caKey = fittingCa.Key;
			}

			return caKey;
		}

		/// <summary>
		/// Returns every candidate whose shape areas contain the row's as a prefix, with each row
		/// colour set a subset of the matching CA colour set. The number paired with each CA counts
		/// the CA colours the row does not use. An empty row list returns no candidates.
		/// </summary>
		private List<(CaCompareData, int)> GetFittingCAs(List<ShapeArea> shapeAreas, bool assignSingleColorAreas, bool matchSubColors = false, bool forFirstRow = true) {
			List<(CaCompareData, int)> fittingCAs = new();

			if (shapeAreas.Count == 0) {
				return fittingCAs;
			}

			foreach (CaCompareData ca in _colorArrangements) {
				bool isFitting = true;
				int shapeAreaDifference = 0;

				// A row with more shape areas than the CA can never fit.
				if (ca.ShapeAreas.Count < shapeAreas.Count) {
					continue;
				}

				for (int i = 0; i < ca.ShapeAreas.Count; i++) {
					ShapeArea caShapeArea = ca.ShapeAreas[i];

					// Shape areas the row lacks add all of their colours to the difference.
					if (i >= shapeAreas.Count) {
						foreach (KnitAreaSearchColors knit in caShapeArea.KnitAreas) {
							shapeAreaDifference += knit.SearchRowColors.Count;
						}

						continue;
					}

					ShapeArea rowShapeArea = shapeAreas[i];

					// Knit areas are compared by position. The row may have fewer knit areas than
					// the CA but not more.
					if (rowShapeArea.KnitAreas.Count > caShapeArea.KnitAreas.Count) {
						isFitting = false;
						break;
					}

					for (int j = 0; j < caShapeArea.KnitAreas.Count; j++) {
						KnitAreaSearchColors caKnitArea = caShapeArea.KnitAreas[j];

						if (j >= rowShapeArea.KnitAreas.Count) {
							shapeAreaDifference += caKnitArea.SearchRowColors.Count;
							continue;
						}

						KnitAreaSearchColors rowKnitArea = rowShapeArea.KnitAreas[j];

						if (rowKnitArea.SearchRowColors.Count > caKnitArea.SearchRowColors.Count) {
							isFitting = false;
							break;
						}

						foreach (ushort rowColor in rowKnitArea.SearchRowColors) {
							if (!caKnitArea.SearchRowColors.Contains(rowColor)) {
								isFitting = false;
								break;
							}
						}

						// Adds the unused colours of this knit area. Example: CA colours {1, 2, 3}
						// and row colours {1, 2} add 1.
						shapeAreaDifference += caKnitArea.SearchRowColors.Count - rowKnitArea.SearchRowColors.Count;

						if (!isFitting) {
							break;
						}
					}

					if (!isFitting) {
						break;
					}
				}

				if (!isFitting) {
					continue;
				}

				// for first row we only allow CAs with 2 colors
				if (!assignSingleColorAreas & forFirstRow && shapeAreas.All(area => area.KnitAreas.All(ka => ka.SearchRowColors.Count < 2))) {
					continue;
				}

				fittingCAs.Add((ca, shapeAreaDifference));
			}

			return fittingCAs;
		}

		/// <summary>
		/// Groups the row's inside-shape spans by piece number, in first-seen order. Each piece
		/// becomes a shape area and each span a knit area. Every knit area holds the distinct
		/// non-zero front colours of its needles.
		/// </summary>
		private static List<ShapeArea> GetShapeAreaList(IRowData row, bool assignSingleColorAreas, bool matchSubColors) {
			row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] frontColors);

			bool hasMultipleColCoMarks = false;
			List<ShapeArea> shapeAreaList = new();
			IReadOnlyList<(PhxSpan<int> colorArea, byte, byte)> spans = row.GetInsideShapeSpansWithPieceNumbers();

			foreach (byte multiPieceNumber in spans.Select(sp => sp.Item2).Distinct()) {
				List<KnitAreaSearchColors> knitAreaSearchColors = new();

				foreach ((PhxSpan<int> colorArea, byte, byte) insideSpan in spans.Where(sp => sp.Item2 == multiPieceNumber)) {
					HashSet<ushort> searchRowColors = new();
					for (int i = insideSpan.colorArea.Start; i < insideSpan.colorArea.Start + insideSpan.colorArea.Count; i++) {
						// Needles with colour key 0 do not count as a colour.
						if (frontColors[i].Key != 0) {
							if (matchSubColors) {
								searchRowColors.Add(frontColors[i].Key);
							}
							else {
								searchRowColors.Add(frontColors[i].GetColorKeyMainNumber());
							}
						}
					}

					if (!hasMultipleColCoMarks && searchRowColors.Count > 1) {
						hasMultipleColCoMarks = true;
					}

					knitAreaSearchColors.Add(new KnitAreaSearchColors { SearchRowColors = searchRowColors.ToList() });
				}

				shapeAreaList.Add(new ShapeArea { KnitAreas = knitAreaSearchColors });
			}

			// only allow shapes with at least 2 colors
			if (!assignSingleColorAreas && !hasMultipleColCoMarks) {
				return new List<ShapeArea>();
			}

			return shapeAreaList;
		}

		/// <summary>
		/// The message is kept on the instance, and the state receives the whole accumulated list,
		/// including messages added for earlier patterns.
		/// </summary>
		private void AddError(EvidenceMessage message, IStateDataBase state) {
			_evidenceMessages.Add(message.Data);
			state.EvidenceMessages = _evidenceMessages.ToArray();
		}

		/// <summary>
		/// The matching signature of one CA. ReferenceRowHeight is the repeat length used when a CA
		/// is extended over rows or rounded to whole repeats.
		/// </summary>
		private struct CaCompareData : IEquatable<CaCompareData> {
			public IColorArrangementData ColorArrangement;
			public ushort ReferenceRowHeight;
			public List<ShapeArea> ShapeAreas;

			/// <summary>
			/// ColorArrangement and ShapeAreas are compared by reference, so two signatures are
			/// equal only when built from the same objects.
			/// </summary>
			public bool Equals(CaCompareData other) {
				return Equals(this.ColorArrangement, other.ColorArrangement) && this.ReferenceRowHeight == other.ReferenceRowHeight && Equals(this.ShapeAreas, other.ShapeAreas);
			}
		}

		/// <summary>
		/// A row range with both ends inclusive, given as 0-based indices, together with the CA key
		/// written into those rows.
		/// </summary>
		private struct Assignment {
			public int FromRowIndex, ToRowIndex;
			public Key16 CaKeKey;
		}

		private struct KnitAreaSearchColors {
			public List<ushort> SearchRowColors;
		}

		private struct ShapeArea {
			public List<KnitAreaSearchColors> KnitAreas;
		}
	}
}
