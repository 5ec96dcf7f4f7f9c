/*
 * Builds the knitting start setup for a design: one start-tube entry per tube found at the bottom
 * of the pattern, and one start type per distinct tube start row. GetKwStartData collects
 * form-piece positions and keeps only the pieces with no overlapping kept piece below them. Each
 * kept piece is passed, left to right, to GetTubes. GetTubes compares the first filled row of
 * layer L0 with the first filled row of any other layer and turns them into needle spans. Where
 * the two layers differ, GetStartTubeKind labels each merged span by which layer holds more whole
 * spans inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.Business;

internal class KwStartDataAnalysis : IKwStartDataAnalysis
{
	/// <summary>
	/// Both out lists are always assigned. A null position list leaves both empty, and an empty one
	/// yields a single body tube. Otherwise the tube list and each KwStartType's StartTubeKindList
	/// follow the same order, so index i refers to the same tube in both.
	/// </summary>
	public void GetKwStartData(IDesignStateData stateData, out List<KwStartTubeData> startTubeDataList, out List<KwStartType> kwStartList)
	{
		kwStartList = new List<KwStartType>();
		startTubeDataList = new List<KwStartTubeData>();
		IList<FormPiecePositionInfo> allFormPiecePositionInfos = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(stateData.SinglePattern, stateData, false, false /* other version: forWaistsOnly: true, justHostedElements: false */);
		if (allFormPiecePositionInfos == null)
		{
			return;
		}
		// With no form pieces, the whole pattern is treated as one plain tube with a default start
		// element.
		if (allFormPiecePositionInfos.Count == 0)
		{
			startTubeDataList.Add(new KwStartTubeData
			{
				SkipRowsPercentage = 0,
				WidthReduction = 0,
				StartTubeName = TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindBody"].ToString(),
				StartData = DependencyInjectionFactory.GetInstance<IStartData>()
			});
			kwStartList.Add(new KwStartType
			{
				StartElementKeyOrId = default(UnionKeKeyOrId),
				StartTubeKindList = new List<KwStartTubeKind> { KwStartTubeKind.Tube }
			});
			return;
		}
		List<FormPiecePositionInfo> lowestFormPieces = new List<FormPiecePositionInfo>();
		// Bottom rows are visited in ascending order, so lower pieces are kept before higher
		// pieces are tested against them.
		foreach (int bottomRow in (from a in allFormPiecePositionInfos
			orderby a.LeftBottomPos.Y
			select a.LeftBottomPos.Y).Distinct())
		{
			foreach (FormPiecePositionInfo formPiece in allFormPiecePositionInfos.Where((FormPiecePositionInfo a) => a.LeftBottomPos.Y == bottomRow).OrderBy((FormPiecePositionInfo a) => a.LeftBottomPos.X))
			{
				// A piece is dropped when a kept piece ends below it and that piece's last row
				// range overlaps this piece's first row range. Example: kept top Y 40 with last
				// range 10..30, candidate bottom Y 50 with first range 20..40; since 30 > 20 and
				// 10 < 40, the candidate is dropped.
				if (!lowestFormPieces.Any((FormPiecePositionInfo a) => a.RightTopPos.Y < formPiece.LeftBottomPos.Y && a.RowRanges.Last().Value.To > formPiece.RowRanges.First().Value.From && a.RowRanges.Last().Value.From < formPiece.RowRanges.First().Value.To))
				{
					lowestFormPieces.Add(formPiece);
				}
			}
		}
		List<(string, PhxSpan<int>, int, KwStartTubeKind)> tubes = new List<(string, PhxSpan<int>, int, KwStartTubeKind)>();
		foreach (FormPiecePositionInfo formPiece in lowestFormPieces.OrderBy((FormPiecePositionInfo a) => a.LeftBottomPos.X))
		{
			string formPieceName = ((IFormDataTablePresenter)stateData.SinglePattern).TableFormPiece[formPiece.FormPieceKey].Name;
			tubes.AddRange(GetTubes(formPiece, formPieceName));
		}
		foreach (var tube in tubes)
		{
			startTubeDataList.Add(new KwStartTubeData
			{
				StartTubeName = tube.Item1,
				WidthReduction = 0,
				SkipRowsPercentage = 0,
				StartData = DependencyInjectionFactory.GetInstance<IStartData>(),
				TubeSpan = tube.Item2,
				RowIndex = tube.Item3
			});
		}
		// This is false when there are no tubes, since the set count is then 0.
		bool allTubesStartOnSameRow = (from a in tubes
			orderby a.Item3
			select a.Item3).ToHashSet().Count == 1;
		// One KwStartType is produced per distinct start row, in ascending order. For tube rows 0,
		// 0 and 20, start row 0 gets [kind, kind, ShortTube] and start row 20 keeps all three
		// original kinds.
		foreach (int startRow in (from a in tubes
			orderby a.Item3
			select a.Item3).Distinct())
		{
			List<KwStartTubeKind> tubeKinds = new List<KwStartTubeKind>();
			foreach (var (tubeName, tubeSpan, tubeStartRow, tubeKind) in tubes)
			{
				if (tubeStartRow > startRow)
				{
					tubeKinds.Add(KwStartTubeKind.ShortTube);
				}
				else
				{
					tubeKinds.Add(tubeKind);
				}
			}
			// This stays default unless one of the blocks below assigns a start element.
			UnionKeKeyOrId startElementKeyOrId = default(UnionKeKeyOrId);
			if (startRow > 0)
			{
				IRowData rowBelowStart = stateData.GetRowByIndex(startRow - 1);
				if (!rowBelowStart.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).IsDefault)
				{
					rowBelowStart.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var span);
					for (int k = 0; k < span.Length; k++)
					{
						if (!(span[k].Key == KeKey16.Empty.Key))
						{
							IModuleData module = stateData.SinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(span[k].UnFlaggedKey).Module;
							if (false /* module.ModuleType == ModuleTypes.PowerNet: other version */ && module.StateData.IsStateKw)
							{
								startElementKeyOrId = new UnionKeKeyOrId(span[k]);
							}
						}
					}
				}
			}
			// This block runs only for a fixed current user name, and only when the tubes start on
			// different rows.
			if (Environment.UserName == "devuser" && !allTubesStartOnSameRow)
			{
				if (startRow == 0)
				{
					IModuleRegionHost moduleRegionHost = stateData.PatternProject.ModuleCollection.ModuleRegionHosts.Where((IModuleRegionHost h) => false /* h.Module.ModuleSubType == ModuleSubTypes.KwEl: other version */).FirstOrDefault();
					if (moduleRegionHost != null)
					{
						if (moduleRegionHost.Module.IsLocalAndAttached)
						{
							startElementKeyOrId = new UnionKeKeyOrId(moduleRegionHost.Module.Key);
						}
						else
						{
							startElementKeyOrId = new UnionKeKeyOrId(moduleRegionHost.Id);
						}
					}
				}
				else
				{
					IModuleRegionHost moduleRegionHost = stateData.PatternProject.ModuleCollection.ModuleRegionHosts.Where((IModuleRegionHost h) => false /* h.Module.ModuleSubType == ModuleSubTypes.KwElAuto: other version */).FirstOrDefault();
					if (moduleRegionHost != null)
					{
						if (moduleRegionHost.Module.IsLocalAndAttached)
						{
							startElementKeyOrId = new UnionKeKeyOrId(moduleRegionHost.Module.Key);
						}
						else
						{
							startElementKeyOrId = new UnionKeKeyOrId(moduleRegionHost.Id);
						}
					}
				}
			}
			kwStartList.Add(new KwStartType
			{
				StartElementKeyOrId = startElementKeyOrId,
				StartTubeKindList = tubeKinds,
				MinimalWaistHeight = 10
			});
		}
	}

	/// <summary>
	/// Each tuple holds the tube name, its needle span in pattern coordinates, the piece's bottom
	/// row, and the tube kind.
	/// </summary>
	private List<(string, PhxSpan<int>, int, KwStartTubeKind)> GetTubes(FormPiecePositionInfo formPiece, string name)
	{
		List<PhxSpan<int>> l0Spans = new List<PhxSpan<int>>();
		List<PhxSpan<int>> l1Spans = new List<PhxSpan<int>>();
		// Rows are scanned from index 0 upward. Each layer keeps only its first row with
		// inside-shape spans, and the loop stops once both layers have one. Rows whose layer is
		// not L0, including rows with no layer, fill l1Spans.
		for (int i = 0; i < formPiece.PatternElementData.StateData.NrOfRows; i++)
		{
			IRowData row = formPiece.PatternElementData.StateData.GetRowByIndex(i);
			KwLayer? knittingLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			KwLayer kwLayer = KwLayer.L0;
			if (knittingLayer.GetValueOrDefault() == kwLayer && knittingLayer.HasValue)
			{
				if (l0Spans.Any())
				{
					continue;
				}
				IReadOnlyList<PhxSpan<int>> insideShapeSpans = row.GetInsideShapeSpans();
				if (!insideShapeSpans.Any())
				{
					continue;
				}
				l0Spans = insideShapeSpans.ToList();
				if (!l1Spans.Any())
				{
					continue;
				}
				break;
			}
			else
			{
				if (l1Spans.Any())
				{
					continue;
				}
				IReadOnlyList<PhxSpan<int>> insideShapeSpans = row.GetInsideShapeSpans();
				if (insideShapeSpans.Any())
				{
					l1Spans = insideShapeSpans.ToList();
					if (l0Spans.Any())
					{
						break;
					}
				}
			}
		}
		List<PhxSpan<int>> tubeSpans = new List<PhxSpan<int>>();
		bool layersMatch = true;
		// If only one layer has spans, those spans become the tubes unchanged. If both layers have
		// the same spans index by index, the L0 spans are used and every tube is a plain Tube.
		if (!l0Spans.Any())
		{
			tubeSpans = l1Spans.ToList();
		}
		else if (!l1Spans.Any())
		{
			tubeSpans = l0Spans.ToList();
		}
		else
		{
			if (l0Spans.Count == l1Spans.Count)
			{
				for (int j = 0; j < l0Spans.Count; j++)
				{
					if (l0Spans[j].Start != l1Spans[j].Start || l0Spans[j].Count != l1Spans[j].Count)
					{
						layersMatch = false;
						break;
					}
				}
			}
			else
			{
				layersMatch = false;
			}
			if (layersMatch)
			{
				tubeSpans = l0Spans.ToList();
			}
			else
			{
				// The L0 spans are merged with the L1 spans. currentStartNeedle holds the leftmost
				// needle of the tube being built, and workedIndex holds the last needle already
				// placed in a tube. Example: L0 0..9 and 20..29, L1 0..29. At k=0 the L1 span
				// reaches into the next gap, so no tube closes. At k=1 the L1 span ends at 29, so
				// one tube 0..29 is emitted.
				int currentStartNeedle = int.MaxValue;
				int endNeedle = l0Spans[0].Start + l0Spans[0].Count - 1;
				int workedIndex = -1;
				for (int k = 0; k < l0Spans.Count; k++)
				{
					PhxSpan<int> currentL0span = l0Spans[k];
					if (currentL0span.Start < currentStartNeedle)
					{
						currentStartNeedle = currentL0span.Start;
					}
					// Each layer-1 span that ends left of this layer-0 span and was not yet
					// consumed is added as its own tube.
					foreach (PhxSpan<int> l1Span in l1Spans.Where((PhxSpan<int> a) => a.Start + a.Count - 1 < currentL0span.Start && a.Start > workedIndex))
					{
						tubeSpans.Add(l1Span);
						workedIndex = l1Span.Start + l1Span.Count - 1;
					}
					// An L1 span that starts further left, and does not end before this L0 span,
					// pulls the tube's start leftward.
					if (l1Spans.Any((PhxSpan<int> a) => a.Start < currentStartNeedle && !(a.Start + a.Count - 1 < currentL0span.Start)))
					{
						currentStartNeedle = l1Spans.First((PhxSpan<int> a) => a.Start < currentStartNeedle && !(a.Start + a.Count - 1 < currentL0span.Start)).Start;
					}
					endNeedle = currentL0span.Start + currentL0span.Count - 1;
					// An L1 span ending on the same needle as this L0 span closes the tube exactly
					// there.
					if (l1Spans.Any((PhxSpan<int> a) => a.Start + a.Count - 1 == endNeedle))
					{
						tubeSpans.Add(new PhxSpan<int>(currentStartNeedle, endNeedle - currentStartNeedle + 1));
						currentStartNeedle = int.MaxValue;
						workedIndex = endNeedle;
						continue;
					}
					// The limit is the next L0 span's start, or the needle count after the last L0
					// span.
					int startNextSpan = ((k == l0Spans.Count - 1) ? formPiece.PatternElementData.StateData.NrOfNeedles : l0Spans[k + 1].Start);
					// An L1 span that starts inside the tube and ends past it, but before the next
					// L0 span, stretches the end to its own end.
					if (l1Spans.Any((PhxSpan<int> a) => a.Start <= endNeedle && a.Start + a.Count - 1 < startNextSpan && a.Start + a.Count - 1 > endNeedle))
					{
						PhxSpan<int> overrunSpan = l1Spans.First((PhxSpan<int> a) => a.Start <= endNeedle && a.Start + a.Count - 1 < startNextSpan && a.Start + a.Count - 1 > endNeedle);
						endNeedle = overrunSpan.Start + overrunSpan.Count - 1;
					}
					// The tube closes only if no L1 span bridges into the next L0 span. Otherwise
					// currentStartNeedle is kept, so the next L0 span joins this tube.
					if (!l1Spans.Any((PhxSpan<int> a) => a.Start <= endNeedle && !(a.Start + a.Count - 1 < startNextSpan)))
					{
						tubeSpans.Add(new PhxSpan<int>(currentStartNeedle, endNeedle - currentStartNeedle + 1));
						currentStartNeedle = int.MaxValue;
					}
					workedIndex = endNeedle;
				}
				// L1 spans that lie entirely right of the last end needle become tubes of their
				// own.
				foreach (PhxSpan<int> l1Span in l1Spans.Where((PhxSpan<int> a) => a.Start > endNeedle))
				{
					tubeSpans.Add(l1Span);
				}
			}
		}
		int tubeIndex = 0;
		List<(string, PhxSpan<int>, int, KwStartTubeKind)> tubes = new List<(string, PhxSpan<int>, int, KwStartTubeKind)>();
		string nameSuffix = string.Empty;
		foreach (PhxSpan<int> tubeSpan in tubeSpans)
		{
			KwStartTubeKind tubeKind = ((!layersMatch) ? GetStartTubeKind(l0Spans, l1Spans, tubeSpan) : KwStartTubeKind.Tube);
			// Spans are piece-relative, so the piece's left X shifts them into pattern needles.
			PhxSpan<int> patternSpan = new PhxSpan<int>(tubeSpan.Start + formPiece.LeftBottomPos.X, tubeSpan.Count);
			tubes.Add((name + nameSuffix, patternSpan, formPiece.LeftBottomPos.Y, tubeKind));
			// The first tube takes the bare name and later ones get "_A", "_B" and so on. The
			// letter wraps back to "_A" after 26 tubes, so names can repeat.
			int suffixLetter = tubeIndex % 26 + 65;
			nameSuffix = "_" + (char)suffixLetter;
			tubeIndex++;
		}
		return tubes;
	}

	/// <summary>
	/// Only spans lying wholly inside commonSpan are counted. In the merge example, two L0 spans
	/// against one L1 span inside 0..29 give FrontOpening. Equal counts give Tube.
	/// </summary>
	private KwStartTubeKind GetStartTubeKind(List<PhxSpan<int>> l0Spans, List<PhxSpan<int>> l1Spans, PhxSpan<int> commonSpan)
	{
		int l0SpanCount = l0Spans.Count((PhxSpan<int> a) => a.Start >= commonSpan.Start && !(a.Start + a.Count > commonSpan.Start + commonSpan.Count));
		int l1SpanCount = l1Spans.Count((PhxSpan<int> a) => a.Start >= commonSpan.Start && !(a.Start + a.Count > commonSpan.Start + commonSpan.Count));
		if (l0SpanCount > l1SpanCount)
		{
			return KwStartTubeKind.FrontOpening;
		}
		if (l1SpanCount > l0SpanCount)
		{
			return KwStartTubeKind.RearOpening;
		}
		return KwStartTubeKind.Tube;
	}
}
