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
	public void GetKwStartData(IDesignStateData stateData, out List<KwStartTubeData> startTubeDataList, out List<KwStartType> kwStartList)
	{
		kwStartList = new List<KwStartType>();
		startTubeDataList = new List<KwStartTubeData>();
		// A null result yields two empty lists, while an empty result yields one body-wide tube
		// with a default start element.
		IList<FormPiecePositionInfo> allFormPiecePositionInfos = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(stateData.SinglePattern, stateData, false, false /* other version: forWaistsOnly: true, justHostedElements: false */);
		if (allFormPiecePositionInfos == null)
		{
			return;
		}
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
		List<FormPiecePositionInfo> list = new List<FormPiecePositionInfo>();
		// Pieces are taken bottom row first, left to right; a piece is dropped when an earlier
		// piece ends below it and the last row range of that piece overlaps the first row range of
		// this one, so only the lowest piece of a stack starts a tube.
		foreach (int item in (from a in allFormPiecePositionInfos
			orderby a.LeftBottomPos.Y
			select a.LeftBottomPos.Y).Distinct())
		{
			foreach (FormPiecePositionInfo item2 in allFormPiecePositionInfos.Where((FormPiecePositionInfo a) => a.LeftBottomPos.Y == item).OrderBy((FormPiecePositionInfo a) => a.LeftBottomPos.X))
			{
				if (!list.Any((FormPiecePositionInfo a) => a.RightTopPos.Y < item2.LeftBottomPos.Y && a.RowRanges.Last().Value.To > item2.RowRanges.First().Value.From && a.RowRanges.Last().Value.From < item2.RowRanges.First().Value.To))
				{
					list.Add(item2);
				}
			}
		}
		List<(string, PhxSpan<int>, int, KwStartTubeKind)> list2 = new List<(string, PhxSpan<int>, int, KwStartTubeKind)>();
		foreach (FormPiecePositionInfo item3 in list.OrderBy((FormPiecePositionInfo a) => a.LeftBottomPos.X))
		{
			string arg = ((IFormDataTablePresenter)stateData.SinglePattern).TableFormPiece[item3.FormPieceKey].Name;
			list2.AddRange(GetTubes(item3, arg));
		}
		foreach (var item4 in list2)
		{
			startTubeDataList.Add(new KwStartTubeData
			{
				StartTubeName = item4.Item1,
				WidthReduction = 0,
				SkipRowsPercentage = 0,
				StartData = DependencyInjectionFactory.GetInstance<IStartData>(),
				TubeSpan = item4.Item2,
				RowIndex = item4.Item3
			});
		}
		// True when every tube starts on the same row.
		bool flag = (from a in list2
			orderby a.Item3
			select a.Item3).ToHashSet().Count == 1;
		foreach (int item5 in (from a in list2
			orderby a.Item3
			select a.Item3).Distinct())
		{
			List<KwStartTubeKind> list3 = new List<KwStartTubeKind>();
			// A tube that starts above the current start row is still short at that row, whatever
			// its own kind.
			foreach (var (item7, phxSpan, item9, kwStartTubeKind) in list2)
			{
				if (item9 > item5)
				{
					list3.Add(KwStartTubeKind.ShortTube);
				}
				else
				{
					list3.Add(kwStartTubeKind);
				}
			}
			UnionKeKeyOrId value = default(UnionKeKeyOrId);
			if (item5 > 0)
			{
				// The start element comes from the row just below the start row; the last
				// non-empty key there whose module is a PowerNet in Kw state wins. Row 0 has no
				// row below, so it keeps the default.
				IRowData rowByIndex = stateData.GetRowByIndex(item5 - 1);
				if (!rowByIndex.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).IsDefault)
				{
					rowByIndex.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var span);
					for (int k = 0; k < span.Length; k++)
					{
						if (!(span[k].Key == KeKey16.Empty.Key))
						{
							IModuleData module = stateData.SinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(span[k].UnFlaggedKey).Module;
							if (false /* module.ModuleType == ModuleTypes.PowerNet: other version */ && module.StateData.IsStateKw)
							{
								value = new UnionKeKeyOrId(span[k]);
							}
						}
					}
				}
			}
			if (Environment.UserName == "devuser" && !flag)
			{
				if (item5 == 0)
				{
					IModuleRegionHost moduleRegionHost = stateData.PatternProject.ModuleCollection.ModuleRegionHosts.Where((IModuleRegionHost h) => false /* h.Module.ModuleSubType == ModuleSubTypes.KwEl: other version */).FirstOrDefault();
					if (moduleRegionHost != null)
					{
						if (moduleRegionHost.Module.IsLocalAndAttached)
						{
							value = new UnionKeKeyOrId(moduleRegionHost.Module.Key);
						}
						else
						{
							value = new UnionKeKeyOrId(moduleRegionHost.Id);
						}
					}
				}
				else
				{
					IModuleRegionHost moduleRegionHost2 = stateData.PatternProject.ModuleCollection.ModuleRegionHosts.Where((IModuleRegionHost h) => false /* h.Module.ModuleSubType == ModuleSubTypes.KwElAuto: other version */).FirstOrDefault();
					if (moduleRegionHost2 != null)
					{
						if (moduleRegionHost2.Module.IsLocalAndAttached)
						{
							value = new UnionKeKeyOrId(moduleRegionHost2.Module.Key);
						}
						else
						{
							value = new UnionKeKeyOrId(moduleRegionHost2.Id);
						}
					}
				}
			}
			kwStartList.Add(new KwStartType
			{
				StartElementKeyOrId = value,
				StartTubeKindList = list3,
				MinimalWaistHeight = 10
			});
		}
	}

	private List<(string, PhxSpan<int>, int, KwStartTubeKind)> GetTubes(FormPiecePositionInfo formPiece, string name)
	{
		List<PhxSpan<int>> list = new List<PhxSpan<int>>();
		List<PhxSpan<int>> list2 = new List<PhxSpan<int>>();
		// Takes the first row with inside-shape spans on layer 0 and the first on any other layer;
		// the scan stops once both are found.
		for (int i = 0; i < formPiece.PatternElementData.StateData.NrOfRows; i++)
		{
			IRowData rowByIndex = formPiece.PatternElementData.StateData.GetRowByIndex(i);
			KwLayer? knittingLayer = rowByIndex.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			KwLayer kwLayer = KwLayer.L0;
			if (knittingLayer.GetValueOrDefault() == kwLayer && knittingLayer.HasValue)
			{
				if (list.Any())
				{
					continue;
				}
				IReadOnlyList<PhxSpan<int>> insideShapeSpans = rowByIndex.GetInsideShapeSpans();
				if (!insideShapeSpans.Any())
				{
					continue;
				}
				list = insideShapeSpans.ToList();
				if (!list2.Any())
				{
					continue;
				}
				break;
			}
			else
			{
				if (list2.Any())
				{
					continue;
				}
				IReadOnlyList<PhxSpan<int>> insideShapeSpans2 = rowByIndex.GetInsideShapeSpans();
				if (insideShapeSpans2.Any())
				{
					list2 = insideShapeSpans2.ToList();
					if (list.Any())
					{
						break;
					}
				}
			}
		}
		List<PhxSpan<int>> list3 = new List<PhxSpan<int>>();
		bool flag = true;
		if (!list.Any())
		{
			list3 = list2.ToList();
		}
		else if (!list2.Any())
		{
			list3 = list.ToList();
		}
		else
		{
			// Spans equal in count, start and width on both layers give closed tubes taken
			// straight from layer 0; any difference sends them through the merge below.
			if (list.Count == list2.Count)
			{
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j].Start != list2[j].Start || list[j].Count != list2[j].Count)
					{
						flag = false;
						break;
					}
				}
			}
			else
			{
				flag = false;
			}
			if (flag)
			{
				list3 = list.ToList();
			}
			else
			{
				int currentStartNeedle = int.MaxValue;
				// Seeded from the first layer-0 span, but every iteration overwrites it before it
				// is read; after the loop it holds the end of the last merged tube, so only
				// layer-1 spans starting right of that are appended as their own tubes.
				int endNeedle = list[0].Start + list[0].Count - 1;
				int workedIndex = -1;
				for (int k = 0; k < list.Count; k++)
				{
					PhxSpan<int> currentL0span = list[k];
					if (currentL0span.Start < currentStartNeedle)
					{
						currentStartNeedle = currentL0span.Start;
					}
					// Each layer-1 span that ends left of this layer-0 span and was not yet
					// consumed is added as its own tube.
					foreach (PhxSpan<int> item in list2.Where((PhxSpan<int> a) => a.Start + a.Count - 1 < currentL0span.Start && a.Start > workedIndex))
					{
						list3.Add(item);
						workedIndex = item.Start + item.Count - 1;
					}
					if (list2.Any((PhxSpan<int> a) => a.Start < currentStartNeedle && !(a.Start + a.Count - 1 < currentL0span.Start)))
					{
						currentStartNeedle = list2.First((PhxSpan<int> a) => a.Start < currentStartNeedle && !(a.Start + a.Count - 1 < currentL0span.Start)).Start;
					}
					endNeedle = currentL0span.Start + currentL0span.Count - 1;
					// A layer-1 span ending on the same needle closes the tube here; the pending
					// start resets so the next layer-0 span opens a new tube.
					if (list2.Any((PhxSpan<int> a) => a.Start + a.Count - 1 == endNeedle))
					{
						list3.Add(new PhxSpan<int>(currentStartNeedle, endNeedle - currentStartNeedle + 1));
						currentStartNeedle = int.MaxValue;
						workedIndex = endNeedle;
						continue;
					}
					int startNextSpan = ((k == list.Count - 1) ? formPiece.PatternElementData.StateData.NrOfNeedles : list[k + 1].Start);
					// A layer-1 span that starts inside the current tube but runs past its end,
					// stopping before the next layer-0 span, stretches the tube to its end. For
					// the last span the limit is the needle count.
					if (list2.Any((PhxSpan<int> a) => a.Start <= endNeedle && a.Start + a.Count - 1 < startNextSpan && a.Start + a.Count - 1 > endNeedle))
					{
						PhxSpan<int> phxSpan = list2.First((PhxSpan<int> a) => a.Start <= endNeedle && a.Start + a.Count - 1 < startNextSpan && a.Start + a.Count - 1 > endNeedle);
						endNeedle = phxSpan.Start + phxSpan.Count - 1;
					}
					// The tube is emitted only when no layer-1 span reaches into or beyond the
					// next layer-0 span; otherwise the start is kept and the tube carries on into
					// the next iteration.
					if (!list2.Any((PhxSpan<int> a) => a.Start <= endNeedle && !(a.Start + a.Count - 1 < startNextSpan)))
					{
						list3.Add(new PhxSpan<int>(currentStartNeedle, endNeedle - currentStartNeedle + 1));
						currentStartNeedle = int.MaxValue;
					}
					workedIndex = endNeedle;
				}
				foreach (PhxSpan<int> item2 in list2.Where((PhxSpan<int> a) => a.Start > endNeedle))
				{
					list3.Add(item2);
				}
			}
		}
		int num = 0;
		List<(string, PhxSpan<int>, int, KwStartTubeKind)> list4 = new List<(string, PhxSpan<int>, int, KwStartTubeKind)>();
		string text = string.Empty;
		foreach (PhxSpan<int> item3 in list3)
		{
			KwStartTubeKind item = ((!flag) ? GetStartTubeKind(list, list2, item3) : KwStartTubeKind.Tube);
			// Spans are relative to the form piece and are moved to pattern needles by its left X.
			PhxSpan<int> item4 = new PhxSpan<int>(item3.Start + formPiece.LeftBottomPos.X, item3.Count);
			list4.Add((name + text, item4, formPiece.LeftBottomPos.Y, item));
			// Suffixes follow the tube count: the first tube gets the bare name, then "_A", "_B"
			// and so on; after 26 tubes the letters wrap back to "A", so names can repeat.
			int num2 = num % 26 + 65;
			text = "_" + (char)num2;
			num++;
		}
		return list4;
	}

	private KwStartTubeKind GetStartTubeKind(List<PhxSpan<int>> l0Spans, List<PhxSpan<int>> l1Spans, PhxSpan<int> commonSpan)
	{
		// Counts the spans of each layer that lie wholly inside the merged tube; the layer with
		// more spans gives the opening side, and a tie gives a closed tube.
		int num = l0Spans.Count((PhxSpan<int> a) => a.Start >= commonSpan.Start && !(a.Start + a.Count > commonSpan.Start + commonSpan.Count));
		int num2 = l1Spans.Count((PhxSpan<int> a) => a.Start >= commonSpan.Start && !(a.Start + a.Count > commonSpan.Start + commonSpan.Count));
		if (num > num2)
		{
			return KwStartTubeKind.FrontOpening;
		}
		if (num2 > num)
		{
			return KwStartTubeKind.RearOpening;
		}
		return KwStartTubeKind.Tube;
	}
}
