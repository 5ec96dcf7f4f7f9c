/*
 * Appends protection rows to the end of a pattern from a configured knitting element (KE). It
 * copies them either by tiling each technical row of the module across every knit-area span, or,
 * when the module tile carries value-substitution markers, by building per-span insert lists from
 * the module's search and repeat rows. Start picks the comb or clamp key, resolves the module,
 * reports a message and stops on most failures, colors the new rows through GetColorIndex and
 * SetColor, then runs an invalid-needle-action check. In knitting-schedule state it instead trims
 * unused edge needles of rows already carrying the protection KE, then reruns carriage direction.
 * GetTileData fills _srListVNeck and _keRowRangeListVNeck; the insert-list builders,
 * IsOutsideShapeOverKnitting and IsFirstKnittingDirectionToRight read these lists, so they only
 * work after GetTileData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Inserts before the last row of the pattern a protection row. Optionally the comb or the clamp is added before the protection row so the yarns are cut off.
	/// </summary>
	public class ProcessUnitProtectionRows : ProcessUnitBase, IProcessUnitProtectionRows
	{
		/// <summary>
		/// Builds the search strings that locate a row; these are passed to the messages so the
		/// user can find the affected row.
		/// </summary>
		private readonly ISearchQueryBuilder _searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
		/// <summary>
		/// Module resolved by Start from the configured key; all helpers below read its StateData,
		/// so they may only run after Start has set it.
		/// </summary>
		private IRegionizedModuleData _regionizedKe;
		/// <summary>
		/// Set from Configuration near the top of Start, before the knitting-schedule branch, so
		/// RemoveNeedlesOutsideBindOff also sees it.
		/// </summary>
		private IConfigurationData _configurationData;
		/// <summary>
		/// Column runs found in the module's search and repeat rows, filled by GetTileData and
		/// grouped per shape range by the insert-list builders.
		/// </summary>
		private IEnumerable<SearchAndRepeatRowInfo> _srListVNeck;
		/// <summary>
		/// Module row indices marked as substitution range begins; in the substitution path each
		/// one becomes one inserted protection row, so its count is the number of rows inserted.
		/// </summary>
		private readonly List<int> _keRowRangeListVNeck = new List<int>();

		public override string UnitAbbreviation => EvidenceMessageKind.PRR.ToString();

		/// <summary>
		/// Applies the unit to the whole pattern, from the first row to the last.
		/// </summary>
		public override void Start()
		{
			Start(0, State.NrOfRows - 1);
		}

		/// <summary>
		/// Runs guard checks in order: parsed state, disabled protection row, working-pattern
		/// project, then knitting-schedule state, which trims rows instead of inserting them. Only
		/// past these does it clear messages, choose and resolve the module and insert rows.
		/// </summary>
		public void Start(int fromRowIndex, int toRowIndex)
		{

			if (State.StateKind == StateKind.Parsed)
			{
				return;
			}
			
			Stopwatch watch = new Stopwatch();
			watch.Start();
			// Must come before the knitting-schedule branch, since RemoveNeedlesOutsideBindOff
			// reads _configurationData.
			_configurationData = Configuration;

			// Check Insert protection rows
			if (_configurationData.UseProtectionRow == false)
			{
				return;
			}

			if (State.SinglePattern.PatternProject.ProjectKind == PatternProjectKind.WorkingPattern)
			{
				return;
			}

			// In knitting-schedule state the protection rows are already in the pattern, so only
			// their unused edge needles are removed.
			if (State.StateKind == StateKind.KnittingSchedule)
			{
				RemoveNeedlesOutsideBindOff();
				return;
			}

			// Messages from an earlier run are dropped here, after the early returns, so those
			// returns leave old messages in place.
			ClearMessages();

			// With band take-down available and a clamp possible, the clamp setting decides;
			// otherwise only CombUsage.Comb counts. Example: no band take-down and CombUsage.Comb
			// gives true, so the with-comb key is used.
			bool isClampUsed = MachineData.Attrib.BandTakeDown.IsAvailable && MachineData.Attrib.Clamp.IsClampPossible
				? _configurationData.UseClamp
				: _configurationData.CombUsage == CombUsage.Comb;

			UnionKeKeyOrId protectionRowUnionKey = isClampUsed
				? _configurationData.ProtectionRowWithCombKe
				: _configurationData.ProtectionRowWithoutCombKe;

			// No module configured for the chosen variant means no protection row and no message.
			if (protectionRowUnionKey.IsEmpty)
			{
				return;
			}

			// the KE should have one Region, matching the pattern Fabric Type. If not, find the matching one.

			ModuleRegionKind regionKind = SinglePattern.KnittingTechnology == KnittingTechnology.Linear
				? ModuleRegionKind.Linear1x1
				: ModuleRegionKind.Circular;

			// A key that carries a knitting technology is localized, so a region mismatch later is
			// reported as a wrong fabric type rather than a variant error.
			bool localize = protectionRowUnionKey.KnittingTechnology.HasValue;

			(GetKnittingElementResult result, string name, IRegionizedModuleData regKe) = GetKnittingElement(protectionRowUnionKey);
			_regionizedKe = regKe;

			// The last row is the anchor: new rows are inserted at its index, and its shape spans,
			// colors, source data and racking are copied into them.
			int lastTechnicalRowIndex = State.NrOfRows - 1;
			IRowData lastPatternRow = State.GetRowByIndex(lastTechnicalRowIndex);
			List<string> keys = new List<string> { _searchSyntaxGenerator.SearchRowById(lastPatternRow.RowId) };
			// Messages point at the first inside-shape needle of the last row, or at needle 0 when
			// the row has no inside-shape span.
			Position<uint> position = State.GetPositionIdsAtIndex(lastPatternRow.GetInsideShapeSpans().Any() ? lastPatternRow.GetInsideShapeSpans().First().Start : 0, lastPatternRow.RowIndex);
			switch (result)
			{
				// Every failure case except WrongFabricType reports a message and stops without
				// changing the pattern.
				case GetKnittingElementResult.KeCheckFailed:
					AddMessage(new PRR_KeCheckFailedMessage(name, State, keys, position));
					return;
				case GetKnittingElementResult.NotFound:
					AddMessage(new PRR_KeNotInDbMessage(State, keys, position));
					return;
				// The message names the needed variant: all-needle for circular knitting, 1x1 for
				// linear.
				case GetKnittingElementResult.RegionNotFound:
					if (regionKind == ModuleRegionKind.Circular)
					{
						AddMessage(new PRR_KeVariantErrorAllNeedlesMessage(name ?? string.Empty, State, keys, position));
					}
					else
					{
						AddMessage(new PRR_KeVariantError1x1Message(name ?? string.Empty, State, keys, position));
					}
					return;
				// A wrong fabric type only warns; the goto continues into the success path and
				// inserts the rows anyway.
				case GetKnittingElementResult.WrongFabricType:
					AddMessage(new PRR_WrongFabricTypeMessage(name));
					goto case GetKnittingElementResult.Success;
				case GetKnittingElementResult.LocalizeFailed:
					AddMessage(new PRR_LocalizeFailedMessage(name));
					return;
				case GetKnittingElementResult.Success:
				case GetKnittingElementResult.SuccessAndLocalized:
					// When the configuration names the module by id, the id is replaced by the
					// resolved module key, keeping knitting technology and mirror kind. Later runs
					// then find it by key.
					if (protectionRowUnionKey.IsId)
					{
						if (_regionizedKe != null)
						{
							KeKey16 key16 = _regionizedKe.Key;
							UnionKeKeyOrId unionKey = new UnionKeKeyOrId(key16.UnFlaggedKey, protectionRowUnionKey.KnittingTechnology, protectionRowUnionKey.MirrorKind);
							if (isClampUsed)
							{
								_configurationData.ReplaceKeIdToKey(ConfigurationProperties.ProtectionRowWithCombKe, unionKey);
							}
							else
							{
								_configurationData.ReplaceKeIdToKey(ConfigurationProperties.ProtectionRowWithoutCombKe, unionKey);
							}
						}
					}

					// KE keys of the last row; if the protection module's key already appears
					// there, the rows were inserted before and only their colors are refreshed.
					INeedleDataKeKey keKeys = lastPatternRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

					// Create a new KEInsert- Object to insert the new rows into the pattern.
					var keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
					keInsert.IsTechnicMode = true;

					Key16 yarnColor = _configurationData.ProtectionRowColorKey;
					Key16 yarnColor2 = _configurationData.ProtectionRowColor2Key;
					List<PhxSpan<int>> knitAreaSpans = State.GetRowByIndex(lastTechnicalRowIndex).GetInsideShapeSpans().ToList();
					// One color per knit-area span, computed once and reused for every new row.
					Key16[] colorIndexArray = GetColorIndex(yarnColor, yarnColor2, knitAreaSpans);

					// Recolor-only path: walks up from the last row. Knit rows that still hold the
					// protection key are recolored span by span, rows that are not knit rows are
					// passed over, and the first knit row without the key stops the walk. Row 0 is
					// never visited. It returns without inserting anything.
					foreach (KeKey16 keKey in keKeys)
					{
						if (keKey.Key == _regionizedKe.Key.Key)
						{
							for (int rowIndex = lastPatternRow.RowIndex; rowIndex > 0; rowIndex--)
							{
								IRowData row = State.GetRowByIndex(rowIndex);
								INeedleDataKeKey keKeyData = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

								if (row.IsKnitRow)
								{
									if (!keKeyData.Contains(_regionizedKe.Key))
									{
										break;
									}

									int shapeIndex = 0;
									foreach (PhxSpan<int> patternSpan in knitAreaSpans)
									{
										SetColor(colorIndexArray, shapeIndex, row, patternSpan);
										shapeIndex++;
									}
								}
							}
							return;
						}
					}

					// Only a module made of exactly one tile is used; no tile or several tiles end
					// the unit silently.
					IEnumerable<KeTile> tiles = _regionizedKe.GetTilesOfKe(0, _regionizedKe.StateData.NrOfRows - 1);

					if (!tiles.Any())
					{
						return;
					}

					if (tiles.Count() > 1)
					{
						return;
					}

					// InsertTo copies only these needle data kinds. Control data covers every kind
					// except rear racking, which is written separately below with the rack offset
					// added.
					NeedleDataKind mask = GetMaskForNeedleData();
					ControlDataKind[] controlDataMask = GetMaskForControlData();
					IRowData currentRow = State.GetRowByIndex(lastTechnicalRowIndex);
					INeedleDataSourceRow sourceRow = currentRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
					INeedleDataSourceNeedle sourceNeedle = currentRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
					// The form flags of the original last row, read before any insertion; they
					// decide which needles get separations.
					currentRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formFlags);
					int dimNrOfNeedles = State.NrOfNeedles;

					KeTile tile = tiles.First();

					// The substitution path is used only when the tile has a repeat column and
					// search-row ranges.
					bool isKesValuesSubstitutionProtectionRow = tile.RepeatColumnIndex > 0 && tile.SearchRowRanges != null;
					IRowData[] protectionRows;

					if (isKesValuesSubstitutionProtectionRow)
					{
						// GetTileData must run before InsertRows, because the range-begin count it
						// collects is the number of rows to insert.
						GetTileData(tile);
						protectionRows = State.InsertRows(lastTechnicalRowIndex, _keRowRangeListVNeck.Count);
					}
					else
					{
						// Without substitution, one row is inserted per technical row of the
						// module; the loop below fills them from lastTechnicalRowIndex upward.
						protectionRows = State.InsertRows(lastTechnicalRowIndex, _regionizedKe.StateData.NrOfTechnicalRows);
					}

					// Message location moves to the first inserted row.
					keys = new List<string> { _searchSyntaxGenerator.SearchRowById(protectionRows.First().RowId) };
					position = State.GetPositionIdsAtIndex(lastPatternRow.GetInsideShapeSpans().First().Start, protectionRows.First().RowIndex);

					// A VjaV last row passes its rear racking to the new rows: posRangeRack is
					// added to each module row's own rear racking, otherwise it stays 0.
					bool isVjaV = lastPatternRow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).IsVjaV ?? false;
					sbyte posRangeRack = 0;

					if (isVjaV)
					{
						posRangeRack = lastPatternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable()?.Value ?? 0;
					}

					// A missing module or a region kind that differs from the pattern only warns;
					// insertion goes on.
					if (_regionizedKe == null || _regionizedKe.Key.ModuleRegionKind != regionKind)
					{
						if (localize)
						{
							AddMessage(new PRR_WrongFabricTypeMessage(name));
						}
						else if (regionKind == ModuleRegionKind.Circular)
						{
							AddMessage(new PRR_KeVariantErrorAllNeedlesMessage(_regionizedKe?.MetaData.Name ?? string.Empty, State, keys, position));
						}
						else
						{
							AddMessage(new PRR_KeVariantError1x1Message(_regionizedKe?.MetaData.Name ?? string.Empty, State, keys, position));
						}
					}

					// When colors come from the module, any knitting needle without a color in the
					// copied module area is reported once.
					if (_configurationData.ProtectionRowColorMode == ProtectionRowColorModeKind.ColorsFromModule)
					{
						// The checked area is the range-begin rows and the search-row runs in
						// substitution mode, otherwise the tile's rows and needles, both ends
						// inclusive.
						int fromRow = isKesValuesSubstitutionProtectionRow ? _keRowRangeListVNeck.First() : tile.RowList.First().RowIndex;
						int toRow = isKesValuesSubstitutionProtectionRow ? _keRowRangeListVNeck.Last() : tile.RowList.Last().RowIndex;
						int fromNeedle = isKesValuesSubstitutionProtectionRow ? _srListVNeck.First().FromPosKe : tile.FromNeedle;
						// Example: last run FromPosKe 30 and Length 5 gives toNeedle 30 + 5 - 1 =
						// 34.
						int toNeedle = isKesValuesSubstitutionProtectionRow ? _srListVNeck.Last().FromPosKe + _srListVNeck.Last().Length - 1 : tile.ToNeedle;

						bool missingColor = false;
						for (int rowIndex = fromRow; rowIndex <= toRow; rowIndex++)
						{
							IRowData row = _regionizedKe.StateData.GetRowByIndex(rowIndex);
							row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] na);
							row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] na2);
							row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndex).TryGetInternalBuffer(out Key16[] colors);

							for (int needleIndex = fromNeedle; needleIndex <= toNeedle; needleIndex++)
							{
								// A needle counts if it knits on front or rear; the first such
								// needle with an empty color ends both loops through missingColor.
								if (NeedleActionIdExtensionInData.IsKnitting(na[needleIndex]) || NeedleActionIdExtensionInData.IsKnitting(na2[needleIndex]))
								{
									if (colors[needleIndex].Key == Key16.Empty.Key)
									{
										missingColor = true;
										break;
									}
								}
							}

							if (missingColor)
							{
								break;
							}
						}

						if (missingColor)
						{
							AddMessage(new PRR_KnittingActionWithoutColorMessage(_regionizedKe?.MetaData.Name ?? string.Empty, position));
						}
					}

					// Needles with the raster-line form flag in the last row; each of them gets a
					// separation in every new row.
					List<int> separationFlags = new List<int>();

					int j;
					for (j = 0; j < dimNrOfNeedles; j++)
					{
						if ((formFlags[j] & FormFlags.RasterLine) == FormFlags.RasterLine)
						{
							separationFlags.Add(j);
						}
					}

					// Substitution path: insert-list entries are built once per row layout and
					// applied to each range-begin module row.
					if (isKesValuesSubstitutionProtectionRow)
					{
						List<(PhxSpan<int>, byte, byte)> insideShapeSpans = State.GetRowByIndex(lastTechnicalRowIndex).GetInsideShapeSpansWithPieceNumbers().ToList();
						// Interleaves the last row's inside-shape spans with the gaps between
						// them, so span indices match the module's shape range indices.
						List<(PhxSpan<int>, bool, byte)> colorIndexList = GetInsideOutsideSpanList(insideShapeSpans);

						List<KeInsertData> insertDataList = new List<KeInsertData>(GetKeInsertDataList(colorIndexList));

						// An empty list means the module's ranges don't fit the pieces; a message
						// is added, but the rows stay inserted with needles out.
						if (insertDataList.Count == 0)
						{
							AddMessage(new PRR_KnittingAreasNotMatchingMessage(_regionizedKe?.MetaData.Name ?? string.Empty, position));
						}

						// Computed once for all rows: whether the module knits in the run that
						// lies outside the shape.
						bool isOutsideShapeOverKnitting = IsOutsideShapeOverKnitting();
						Position<int> fromPosKe = new Position<int>(0, 0);
						Position<int> toPosState = new Position<int>(0, 0);
						// Row i of protectionRows takes its needle data from module row
						// _keRowRangeListVNeck[i].
						for (int i = 0; i < protectionRows.Length; i++)
						{
							IRowData protectionRow = protectionRows[i];

							// Source row, source needle and piece separation are cloned from the
							// original last row so the new rows trace back to it.
							protectionRow.Set(NeedleDataKind.SourceRow, lastPatternRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
							protectionRow.Set(NeedleDataKind.SourceNeedle, lastPatternRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
							protectionRow.Set(NeedleDataKind.FormPieceSeparation, currentRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).PhxClone());
							// Front and rear actions are set to NeedleOut first, so needles not
							// covered by any insert entry stay out of work.
							INeedleDataNeedleActionFrontRw naf = protectionRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
							naf.Fill(0, State.NrOfNeedles, NeedleActionId.NeedleOut);
							protectionRow.Set(NeedleDataKind.NeedleActionFront, naf);

							INeedleDataNeedleActionRearRw nar = protectionRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
							nar.Fill(0, State.NrOfNeedles, NeedleActionId.NeedleOut);
							protectionRow.Set(NeedleDataKind.NeedleActionRear, nar);

							if (separationFlags.Any())
							{
								INeedleDataFormFlagsRw flags = protectionRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

								foreach (int flag in separationFlags)
								{
									flags.AddSeparation(flag);
								}

								protectionRow.Set(NeedleDataKind.FormFlags, flags);
							}

							fromPosKe.Y = _keRowRangeListVNeck[i];
							IRowData fromRowData = _regionizedKe.StateData.GetRowByIndex(fromPosKe.Y);

							toPosState.Y = protectionRow.RowIndex;

							// Each entry copies Length module needles from column FromPosKe to
							// pattern needle ToPosState, CountInsert times side by side.
							foreach (KeInsertData insertData in insertDataList)
							{
								fromPosKe.X = insertData.FromPosKe;
								toPosState.X = insertData.ToPosState;
								keInsert.InsertTo(_regionizedKe.StateData, State, fromPosKe, toPosState, insertData.Length, insertData.CountInsert, mask);
							}

							IControlDataRackingRearValue cdSource = fromRowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
							IControlDataRackingRearValueRw cdDestination = protectionRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();

							// A null module value leaves the row's racking as it is. Example:
							// module rear racking -1 and posRangeRack 2 gives 1, cast back to
							// sbyte.
							int? positionRange = (sbyte?)cdSource.Value;
							int plusPosRange = posRangeRack;
							int? position0 = positionRange is not null ? (positionRange.GetValueOrDefault() + plusPosRange) : null;

							if (position0.HasValue)
							{
								cdDestination.SetValue((sbyte)position0.Value);
								protectionRow.Set(ControlDataKind.RackingRearValue, cdDestination);
							}

							if (_configurationData.ProtectionRowColorMode != ProtectionRowColorModeKind.ColorsFromModule)
							{
								// If the outside-shape run knits, one color covers every knitting
								// needle from the first span start to the end of the last span. It
								// is the first span's color when knitting starts to the right,
								// otherwise the last span's.
								if (isOutsideShapeOverKnitting)
								{
									SetColor(IsFirstKnittingDirectionToRight()
											? colorIndexArray[0]
											: colorIndexArray[knitAreaSpans.Count - 1],
										protectionRow, knitAreaSpans.First().Start, knitAreaSpans.Last().Start + knitAreaSpans.Last().Count);
								}
								else
								{
									// Otherwise each span gets its own color from colorIndexArray,
									// only for knit rows, over all needles of the span.
									for (int index = 0; index < knitAreaSpans.Count; index++)
									{
										PhxSpan<int> patternSpan = knitAreaSpans[index];
										if (protectionRow.IsKnitRow)
										{
											SetColor(colorIndexArray, index, protectionRow, patternSpan);
										}
									}
								}
							}

							// Copies every control data kind except rear racking, which was set
							// above.
							keInsert.InsertControlDataTo(_regionizedKe.StateData, State, fromPosKe.Y, toPosState.Y, controlDataMask);
							IRowData newRow = State.GetRowByIndex(toPosState.Y);
							if (newRow != null && fromRowData != null)
							{
								// The visual number of the new row is raised by the module row's
								// visual number; UpdateVisualRowNumbers at the end renumbers all
								// rows again.
								newRow.VisualRowNumber += fromRowData.VisualRowNumber;
							}

							// Rows inserted under a VjaV last row are themselves marked VjaV.
							if (isVjaV)
							{
								IControlDataKnittingInRackingRw knittingInRacking = newRow?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();

								if (knittingInRacking != null)
								{
									knittingInRacking.SetIsVjaV(true);
									newRow.Set(ControlDataKind.KnittingInRacking, knittingInRacking);
								}
							}
						}
					}
					else
					{
						// Tiling path: each technical row of the module fills one inserted row,
						// repeated across every knit-area span.
						Position<int> fromPosKe = new Position<int>(0, 0);
						Position<int> toPosState = new Position<int>(0, 0);

						int j1 = 0;
						// j1 counts every module row, technical or not, so fromPosKe.Y always
						// matches the module row index.
						foreach (IRowData tileRow in _regionizedKe.StateData.Rows)
						{
							if (tileRow.IsTechnicalRow)
							{
								// lastTechnicalRowIndex now points at the next inserted row to
								// fill and is advanced after each technical module row.
								IRowData patternRow = State.GetRowByIndex(lastTechnicalRowIndex);
								INeedleDataNeedleActionRw na = patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
								na.Fill(0, State.NrOfNeedles, NeedleActionId.NeedleOut);
								patternRow.Set(NeedleDataKind.NeedleActionFront, na);

								na = patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
								na.Fill(0, State.NrOfNeedles, NeedleActionId.NeedleOut);
								patternRow.Set(NeedleDataKind.NeedleActionRear, na);

								// sourceRow and sourceNeedle were read from the original last row
								// before insertion and are copied needle by needle into each new
								// row.
								INeedleDataSourceRowRw sourceRowRw = patternRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
								for (int j2 = 0; j2 < State.NrOfNeedles; j2++)
								{
									sourceRowRw[j2] = sourceRow[j2];
								}
								patternRow.Set(NeedleDataKind.SourceRow, sourceRowRw);

								INeedleDataSourceNeedleRw sourceNeedleRw = patternRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
								for (int j2 = 0; j2 < State.NrOfNeedles; j2++)
								{
									sourceNeedleRw[j2] = sourceNeedle[j2];
								}
								patternRow.Set(NeedleDataKind.SourceNeedle, sourceNeedleRw);

								if (separationFlags.Any())
								{
									INeedleDataFormFlagsRw flags = patternRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
									foreach (int flag in separationFlags)
									{
										flags.AddSeparation(flag);
									}
									patternRow.Set(NeedleDataKind.FormFlags, flags);
								}

								fromPosKe.Y = j1;
								IRowData fromRow = _regionizedKe.StateData.GetRowByIndex(fromPosKe.Y);
								toPosState.Y = lastTechnicalRowIndex;

								int shapeRangeIndex = 0;
								foreach (PhxSpan<int> patternSpan in knitAreaSpans)
								{
									fromPosKe.X = 0;
									toPosState.X = patternSpan.Start;

									// The module is tiled across the span. Example: span of 25
									// needles, module 8 wide gives 3 full copies at Start, Start+8
									// and Start+16, then 1 needle from module column 0 at
									// Start+24.
									int rows = patternSpan.Count / _regionizedKe.StateData.NrOfNeedles;
									int restNeedles = patternSpan.Count % _regionizedKe.StateData.NrOfNeedles;

									keInsert.InsertTo(_regionizedKe.StateData, State, fromPosKe, toPosState, _regionizedKe.StateData.NrOfNeedles, rows, mask);

									// Relative racking on the inserter follows the last row's VjaV
									// flag.
									keInsert.IsRelativeRacking = isVjaV;

									IControlDataRackingRearValue cdSource = fromRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
									IControlDataRackingRearValueRw cdDestination = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();

									int? positionRange = (sbyte?)cdSource.Value;
									int plusPosRange = posRangeRack;
									int? position0 = positionRange is not null ? (positionRange.GetValueOrDefault() + plusPosRange) : null;

									if (position0.HasValue)
									{
										cdDestination.SetValue((sbyte)position0.Value);
										patternRow.Set(ControlDataKind.RackingRearValue, cdDestination);
									}
									if (restNeedles > 0)
									{
										toPosState.X += _regionizedKe.StateData.NrOfNeedles * rows;
										keInsert.InsertTo(_regionizedKe.StateData, State, fromPosKe, toPosState, restNeedles, 1, mask);
									}

									// Only knit module rows are recolored, and not when colors
									// come from the module.
									if (tileRow.IsKnitRow)
									{
										if (_configurationData.ProtectionRowColorMode != ProtectionRowColorModeKind.ColorsFromModule)
										{
											SetColor(colorIndexArray, shapeRangeIndex, patternRow, patternSpan);
										}
									}
									shapeRangeIndex++;
								}
								// fromPosKe.Y and toPosState.Y still hold this module row and
								// pattern row after the span loop.
								keInsert.InsertControlDataTo(_regionizedKe.StateData, State, fromPosKe.Y, toPosState.Y, controlDataMask);
								IRowData newRow = State.GetRowByIndex(toPosState.Y);
								if (newRow != null && fromRow != null)
								{
									newRow.VisualRowNumber += fromRow.VisualRowNumber;
								}

								if (isVjaV)
								{
									IControlDataKnittingInRackingRw knittingInRacking = newRow?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();

									if (knittingInRacking != null)
									{
										knittingInRacking.SetIsVjaV(true);
										newRow.Set(ControlDataKind.KnittingInRacking, knittingInRacking);
									}
								}
								patternRow.Set(NeedleDataKind.FormPieceSeparation, currentRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).PhxClone());
								lastTechnicalRowIndex++;
							}

							j1++;
						}
					}
					// Renumbers visual rows of the whole pattern after all rows are in place.
					State.UpdateVisualRowNumbers(0);
					watch.Stop();

					ICheckPreConditions preconditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();

					List<EvidenceMessage> messages = new List<EvidenceMessage>();

					// Invalid needle actions in the new rows are reported as warnings, not errors.
					preconditions.SetMessageType(PreConditions.DoCheckInvalidNeedleAction, PreConditionMessageType.ShowAsWarning);
					preconditions.CheckInvalideNeedleActions(State, ref messages);

					AddMessage(messages);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Set the color index for all spans in the given pattern row.
		/// </summary>
		/// <param name="colorIndexArray">Colors for all spans.</param>
		/// <param name="shapeIndex">The index of the span in the collection.</param>
		/// <param name="patternRow">The row in the pattern which colors will change.</param>
		/// <param name="patternSpan">The relevant needle span in the pattern.</param>
		private static void SetColor(Key16[] colorIndexArray, int shapeIndex, IRowData patternRow, PhxSpan<int> patternSpan)
		{
			// Fills front and rear color of the whole span with the span's color, whatever the
			// needle action.
			Key16 color16 = colorIndexArray[shapeIndex];

			INeedleDataColorIndexFrontRw colorIndex = patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndex).GetWriteable();
			colorIndex.Fill(patternSpan.Start, patternSpan.Count, color16);
			patternRow.Set(NeedleDataKind.ColorIndex, colorIndex);

			INeedleDataColorIndexRearRw colorIndexBack = patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			colorIndexBack.Fill(patternSpan.Start, patternSpan.Count, color16);
			patternRow.Set(NeedleDataKind.ColorIndexRear, colorIndexBack);
		}

		/// <summary>
		/// Set the color index for all spans in the given pattern row.
		/// </summary>
		/// <param name="color">Color set for the whole row.</param>
		/// <param name="patternRow">The row in the pattern which colors will change.</param>
		/// <param name="startNeedle">Index of first needle where actions are is set.</param>
		/// <param name="firstOutsideNeedle">Index of first needle outside the set row.</param>
		private static void SetColor(Key16 color, IRowData patternRow, int startNeedle, int firstOutsideNeedle)
		{
			// Colors only needles that knit on front or rear; the range is startNeedle inclusive
			// to firstOutsideNeedle exclusive.
			patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naf);
			patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] nar);
			INeedleDataColorIndexFrontRw colorIndex = patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndex).GetWriteable();
			INeedleDataColorIndexRearRw colorIndexBack = patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

			for (int j = startNeedle; j < firstOutsideNeedle; j++)
			{
				if (NeedleActionIdExtensionInData.IsKnitting(naf[j]) || NeedleActionIdExtensionInData.IsKnitting(nar[j]))
				{
					colorIndex[j] = color;
					colorIndexBack[j] = color;
				}
			}
			
			patternRow.Set(NeedleDataKind.ColorIndex, colorIndex);
			patternRow.Set(NeedleDataKind.ColorIndexRear, colorIndexBack);
		}

		/// <summary>
		/// Get all colors to setup the colors of the inserted rows
		/// </summary>
		/// <param name="yarnColor">First color (during knitting changing back to this color)</param>
		/// <param name="yarnColor2">First color changes to this second one and knits.</param>
		/// <param name="knitAreaSpans">How many shape spans exist.</param>
		/// <returns>Returns the colors for all shape spans.</returns>
		private Key16[] GetColorIndex(Key16 yarnColor, Key16 yarnColor2, List<PhxSpan<int>> knitAreaSpans)
		{
			// Entries stay Key16.Empty when no rule sets them, so in ColorsFromModule mode every
			// entry is empty.
			Key16[] colorIndexArray = new Key16[knitAreaSpans.Count];

			// Magazine colors that are not sub-items and not already used as a yarn key; TwoColors
			// mode hands them out to middle spans.
			Key16[] magColors = State.SinglePattern.PatternProject.TableColor
				.Where(col => col.ColorType == TableColorTypes.MagazinColor && col.IsSubItem == false && !State.SinglePattern.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.Yarn, col.Key))
				.Select(col => col.Key)
				.ToArray();

			int i = 0;
			for (int index = 0; index < knitAreaSpans.Count; index++)
			{
				PhxSpan<int> knitAreaSpan = knitAreaSpans[index];
				Key16 colorKey = Key16.Empty;
				// Automatic mode takes each span's color from the lowest row outside the
				// protection module that has a nonzero color in that span.
				if (_configurationData.ProtectionRowColorMode == ProtectionRowColorModeKind.Automatic)
				{
					// find the last row outside this KE that has a color in the knit area
					for (int rowIndex = State.NrOfRows - 1; rowIndex >= 0; rowIndex--)
					{
						IRowData previousRow = State.GetRowByIndex(rowIndex);
						if (!previousRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(_regionizedKe.Key))
						{
							INeedleDataColorIndex colorIndex = previousRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndex);
							List<Key16> spanColors = colorIndex.Skip(knitAreaSpan.Start).Take(knitAreaSpan.Count).ToList();

							// With several spans, even-indexed spans take the first nonzero color
							// of the span and the others the last one; a single span takes the
							// last one.
							if (knitAreaSpans.Count > 1 && (index % 2) == 0)
							{
								colorKey = spanColors.Find(entry => entry.Key != 0);
							}
							else
							{
								colorKey = spanColors.LastOrDefault(entry => entry.Key != 0);
							}

							// A zero result keeps the search going upward; if no row has a color,
							// the span stays empty.
							if (colorKey.Key != 0)
							{
								break;
							}
						}
					}
				}
				else if (_configurationData.ProtectionRowColorMode == ProtectionRowColorModeKind.TwoColors)
				{
					// TwoColors mode: one span gets yarnColor. With several spans the first gets
					// yarnColor2 and the last yarnColor.
					if (knitAreaSpans.Count == 1)
					{
						colorKey = yarnColor;
					}
					else
					{
						if (index == 0)
						{
							colorKey = yarnColor2;

						}
						else
						{
							if (index == (knitAreaSpans.Count - 1))
							{
								colorKey = yarnColor;
							}
							else
							{
								// Middle spans get unused magazine colors in order, only when
								// there are fewer than 5 spans and colors remain. Example: 3 spans
								// gives yarnColor2, first magazine color, yarnColor.
								if (knitAreaSpans.Count < 5 && i < magColors.Length)
								{
									colorKey = magColors[i++];
								}
							}
						}
					}
				}
				colorIndexArray[index] = colorKey;
			}
			return colorIndexArray;
		}

		private NeedleDataKind GetMaskForNeedleData()
		{
			// Needle data kinds that InsertTo copies from the module into the pattern.
			return NeedleDataKind.SymbolId
				| NeedleDataKind.ColorIndex
				| NeedleDataKind.ColorIndexRear
				| NeedleDataKind.NeedleActionFront
				| NeedleDataKind.NeedleActionRear
				| NeedleDataKind.KeKey
				| NeedleDataKind.StitchLengthIndexFront
				| NeedleDataKind.StitchLengthIndexRear
				| NeedleDataKind.StitchLengthSecondFront
				| NeedleDataKind.StitchLengthSecondRear
				| NeedleDataKind.KeOffsetX
				| NeedleDataKind.KeOffsetY
				| NeedleDataKind.LoopLength
				| NeedleDataKind.LoopLengthSecond;
		}

		private ControlDataKind[] GetMaskForControlData()
		{
			// Every control data kind except RackingRearValue, which Start computes with the rack
			// offset added.
			var mask = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind)))
				.Where(i => i != ControlDataKind.RackingRearValue);
			return mask.ToArray();
		}

		private void GetTileData(KeTile tile)
		{
			// Adds to the fields rather than replacing the range-begin list.
			_srListVNeck = GetSearchAndRepeatRowRanges(tile);

			// Every tile row marked as a range begin becomes one protection row, in tile row
			// order.
			foreach (KeTile.RowData myEntry in tile.RowList.Where(myEntry => myEntry.SymbolId == SymbolId.KesValuesSubstitutionRangeBegin))
			{
				_keRowRangeListVNeck.Add(myEntry.RowIndex);
			}
		}

		private IEnumerable<SearchAndRepeatRowInfo> GetSearchAndRepeatRowRanges(KeTile tile)
		{
			List<SearchAndRepeatRowInfo> results = new List<SearchAndRepeatRowInfo>();
			// The first tile rows marked as search row and repeat row supply the symbols and
			// colors that split the tile into column runs.
			IRowData searchRow = _regionizedKe.StateData.GetRowByIndex(tile.RowList.First(entry => entry.SymbolId == SymbolId.KesValuesSubstitutionSearch).RowIndex);
			IRowData repeatRow = _regionizedKe.StateData.GetRowByIndex(tile.RowList.First(entry => entry.SymbolId == SymbolId.KesValuesSubstitutionRepeat).RowIndex);
			IEnumerable<SearchRowRange> ranges = tile.SearchRowRanges;
			// The span reaches one needle past each side of the tile, so the scan also sees the
			// first needle after the tile.
			PhxSpan<int> span = new PhxSpan<int> { Start = tile.FromNeedle - 1, Count = tile.ToNeedle - tile.FromNeedle + 3 };
			INeedleDataColorIndex colorIndex = searchRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndex);
			INeedleDataSymbolId searchRowSymbols = searchRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			INeedleDataSymbolId repeatRowSymbols = repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			int startNeedle = span.Start + 1;
			SymbolId repeatColumnSymbol = repeatRowSymbols[startNeedle];
			SymbolId searchColumnSymbol = searchRowSymbols[startNeedle];
			Key16 searchColorIndex = colorIndex[startNeedle];

			// The bound uses startNeedle, which moves forward at each split, so the limit moves
			// with it; the repeat-end break or a run of span.Count unchanged needles ends the
			// scan.
			for (int i = startNeedle + 1; i < startNeedle + span.Count; i++)
			{
				// A new run starts where the search color, the repeat symbol or the search symbol
				// changes.
				if (colorIndex[i].Key != searchColorIndex.Key || repeatRowSymbols[i] != repeatColumnSymbol || searchRowSymbols[i] != searchColumnSymbol)
				{
					// The run takes the symbols of its last needle. Example: a change at needle 14
					// with startNeedle 10 gives FromPosKe 10 and Length 4.
					SearchAndRepeatRowInfo newRepeatRow = new SearchAndRepeatRowInfo
					{
						FromPosKe = startNeedle,
						Length = i - startNeedle,
						Symbol = repeatRowSymbols[i - 1],
						OutsideShape = searchRowSymbols[i - 1] == SymbolId.SearchNeedleOutsideShape
					};

					// The run is assigned to the first search range whose span holds needle i, the
					// needle after the run; the range end is inclusive. If none matches, the index
					// stays 0.
					for (int j = 0; j < ranges.Count(); j++)
					{
						if (i >= ranges.ElementAt(j).Span.Start && i <= (ranges.ElementAt(j).Span.Start + ranges.ElementAt(j).Span.Count))
						{
							newRepeatRow.ShapeRangeIndex = j;
							break;
						}
					}

					results.Add(newRepeatRow);

					if (repeatRowSymbols[i] == SymbolId.KesValuesSubstitutionRepeatEnd) //Last column is always the same
					{
						break;
					}
					
					// The next run starts at the needle that caused the split.
					startNeedle = i;
					searchColorIndex = colorIndex[i];
					repeatColumnSymbol = repeatRowSymbols[i];
					searchColumnSymbol = searchRowSymbols[i];
				}
			}

			return results;
		}

		private List<(PhxSpan<int> span, bool FirstOutside, byte index)> GetInsideOutsideSpanList(List<(PhxSpan<int>,byte, byte)> insideShapeSpans)
		{
			// Inside spans are marked true and gaps false; the second input element is used as the
			// piece number.
			List<(PhxSpan<int>, bool, byte)> listWithOutsideShape = new List<(PhxSpan<int>, bool, byte)>();

			foreach (var entry in insideShapeSpans)
			{
				(PhxSpan<int> insideShapeSpan, byte fabricPiece, _) = entry;

				if (listWithOutsideShape.Any())
				{
					(PhxSpan<int> lastSpan, _, byte lastFabricPiece) = listWithOutsideShape.Last();

					// A gap runs from the end of the previous inside span to the start of this
					// one. Example: [0,10) and [15,25) give the gap [10,15).
					int firstOutsideIndex = lastSpan.Start + lastSpan.Count;
					int count = insideShapeSpan.Start - firstOutsideIndex;
					// A gap between two different pieces gets piece 0, which the per-piece pass
					// skips.
					byte fabricPieceFlag = fabricPiece == lastFabricPiece ? fabricPiece : (byte)0;
					listWithOutsideShape.Add((new PhxSpan<int>(firstOutsideIndex, count), false, fabricPieceFlag));
				}
				listWithOutsideShape.Add((insideShapeSpan, true, fabricPiece));
			}

			return listWithOutsideShape;
		}

		private IEnumerable<KeInsertData> GetKeInsertDataList(List<(PhxSpan<int>, bool, byte)> insideOutsideSpanList)
		{
			List<KeInsertData> insertList = new List<KeInsertData>();

			// If the row has exactly as many spans as the module has shape ranges, the whole row
			// is built as one piece.
			bool oneKeRepeatsAllPiece = insideOutsideSpanList.Count == _srListVNeck.Select(r=>r.ShapeRangeIndex).Distinct().Count();

			if (oneKeRepeatsAllPiece)
			{
				GetInsertDataListForOnePiece(insideOutsideSpanList, insertList);
			}
			else //more than one piece and a repeat list with at least on KE that did not repeat over all pieces.
			{
				bool hadRepeatsForEvermyPiece = true;
				// A single piece whose span count doesn't match gives an empty list.
				if (insideOutsideSpanList.Select(r => r.Item3).Distinct().Count() == 1) //only one piece, part of one shape should already be captured
				{
					return insertList;
				}
				else
				{
					foreach (byte fabricPiece in insideOutsideSpanList.Select(r=>r.Item3).Distinct()) //is there is a piece without repeats for all shapes in the piece?
					{
						// Each nonzero piece must have as many spans as the module has shape
						// ranges, otherwise the whole list stays empty.
						if ((fabricPiece != 0 && insideOutsideSpanList.Count(r => r.Item3 == fabricPiece) != _srListVNeck.Select(r => r.ShapeRangeIndex).Distinct().Count()))
						{
							hadRepeatsForEvermyPiece = false;
							break;
						}
					}

					if (hadRepeatsForEvermyPiece == false)
					{
						return insertList;
					}
					else
					{
						// Pieces are built one at a time so span indices restart at 0 and match
						// the module's shape range indices within each piece.
						foreach (byte fabricPiece in insideOutsideSpanList.Select(r => r.Item3).Distinct())
						{
							if (fabricPiece != 0)
							{
								var itemsToHandle = insideOutsideSpanList.Where(r => r.Item3 == fabricPiece).ToList();
								GetInsertDataListForOnePiece(itemsToHandle, insertList);

							}
						}
					}
				}
			}

			// Sorted by pattern needle, since per-piece building and edge runs can add entries out
			// of order.
			return insertList.OrderBy(item => item.ToPosState);
		}

		private void GetInsertDataListForOnePiece(List<(PhxSpan<int> span, bool FirstOutside, byte index)> insideOutsideSpanList, List<KeInsertData> insertList)
		{
			for (int spanIndex = 0; spanIndex < insideOutsideSpanList.Count; spanIndex++)
			{
				(PhxSpan<int> span, _, _) = insideOutsideSpanList[spanIndex];
				int fromPosInPattern = span.Start;
				int restNeedles = span.Count;
				// Runs of this span's shape range, in module column order.
				List<SearchAndRepeatRowInfo> repeatRowOfRange = _srListVNeck.Where(sr => sr.ShapeRangeIndex == spanIndex).ToList();

				// A first run with the default symbol is a fixed left edge: copied once at the
				// span start and taken off the remaining width.
				if (repeatRowOfRange.First().Symbol == default(SymbolId))
				{
					SearchAndRepeatRowInfo repeatOutside = repeatRowOfRange.First();
					insertList.Add(new KeInsertData
					{
						FromPosKe = repeatOutside.FromPosKe,
						Length = repeatOutside.Length,
						CountInsert = 1,
						ToPosState = fromPosInPattern
					});
					fromPosInPattern += repeatOutside.Length;
					restNeedles -= repeatOutside.Length;
				}

				// If the edge runs already fill the span, nothing more is inserted for it.
				if (restNeedles < 1)
				{
					continue;
				}

				// A last default run is a fixed right edge, copied once so it ends at the span's
				// last needle; fromPosInPattern stays where it is.
				if (repeatRowOfRange.Last().Symbol == default(SymbolId))
				{
					SearchAndRepeatRowInfo repeatOutside = repeatRowOfRange.Last();
					insertList.Add(new KeInsertData
					{
						FromPosKe = repeatOutside.FromPosKe,
						Length = repeatOutside.Length,
						CountInsert = 1,
						ToPosState = span.Start + span.Count - repeatOutside.Length
					});

					restNeedles -= repeatOutside.Length;
				}

				if (restNeedles < 1)
				{
					continue;
				}

				SearchAndRepeatRowInfo repeatColumnFromOutside = repeatRowOfRange.FirstOrDefault(range =>
					range.Symbol == SymbolId.KesValuesSubstitutionRepeatColumnAfter ||
					range.Symbol == SymbolId.KesValuesSubstitutionRepeatColumnBeforeAfter);

				if (repeatColumnFromOutside != null)
				{
					// Repeat-from-outside: the leftover width comes first, taken from the end of
					// the run, then whole repeats follow. Example: 10 needles, run of 4 at column
					// 20 gives 2 needles from columns 22 and 23, then 2 repeats.
					int restAfter = restNeedles % repeatColumnFromOutside.Length;
					if (restAfter > 0)
					{
						insertList.Add(new KeInsertData
						{
							FromPosKe = repeatColumnFromOutside.FromPosKe + repeatColumnFromOutside.Length - restAfter,
							Length = restAfter,
							CountInsert = 1,
							ToPosState = fromPosInPattern
						});
					}

					fromPosInPattern += restAfter;
					restNeedles -= restAfter;

					if (restNeedles < 1)
					{
						continue;
					}

					insertList.Add(new KeInsertData
					{
						FromPosKe = repeatColumnFromOutside.FromPosKe,
						Length = repeatColumnFromOutside.Length,
						CountInsert = restNeedles / repeatColumnFromOutside.Length,
						ToPosState = fromPosInPattern
					});
				}

				// Repeat-from-inside: whole repeats start at the current position, then any
				// leftover is taken from the start of the run. Example: 10 needles, run of 4 gives
				// 2 repeats and then 2 needles.
				SearchAndRepeatRowInfo repeatColumnFromInside = repeatRowOfRange.FirstOrDefault(range =>
					range.Symbol == SymbolId.KesValuesSubstitutionRepeatColumnBegin ||
					range.Symbol == SymbolId.KesValuesSubstitutionRepeatBeforeBegin);

				if (repeatColumnFromInside != null)
				{
					int insertRows = restNeedles / repeatColumnFromInside.Length;

					insertList.Add(new KeInsertData
					{
						FromPosKe = repeatColumnFromInside.FromPosKe,
						Length = repeatColumnFromInside.Length,
						CountInsert = restNeedles / repeatColumnFromInside.Length,
						ToPosState = fromPosInPattern
					});

					fromPosInPattern += repeatColumnFromInside.Length * insertRows;
					restNeedles -= repeatColumnFromInside.Length * insertRows;

					if (restNeedles > 0)
					{
						insertList.Add(new KeInsertData
						{
							FromPosKe = repeatColumnFromInside.FromPosKe,
							Length = restNeedles,
							CountInsert = 1,
							ToPosState = fromPosInPattern
						});
					}
				}
			}
		}

		private bool IsOutsideShapeOverKnitting()
		{
			// Only the first run lying outside the shape is checked.
			SearchAndRepeatRowInfo myRange = _srListVNeck.FirstOrDefault(r => r.OutsideShape);

			if (myRange == null)
			{
				return false;
			}

			// True as soon as any range-begin row knits on front or rear in that run's columns.
			foreach (int keyRow in _keRowRangeListVNeck)
			{
				IRowData row = _regionizedKe.StateData.GetRowByIndex(keyRow);
				row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naf);
				row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] nar);

				for (int j = myRange.FromPosKe; j < myRange.FromPosKe + myRange.Length; j++)
				{
					if (NeedleActionIdExtensionInData.IsKnitting(naf[j]) || NeedleActionIdExtensionInData.IsKnitting(nar[j]))
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool IsFirstKnittingDirectionToRight()
		{
			// The first range-begin row with any knitting needle decides; rows without knitting
			// are skipped.
			foreach (int keyRow in _keRowRangeListVNeck)
			{
				IRowData row = _regionizedKe.StateData.GetRowByIndex(keyRow);
				if (row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.Any(na => NeedleActionIdExtensionInData.IsKnitting(na)) == false
					&& row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.Any(na => NeedleActionIdExtensionInData.IsKnitting(na)) == false)
				{
					continue;
				}

				IControlDataCarriageDirection cd = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

				// Only the explicit first-line-right instruction gives true; no instruction or any
				// other value gives false.
				if (cd.CarriageDirectionInstruction.HasValue)
				{
					if (cd.CarriageDirectionInstruction.Value == CarriageDirectionKind.FirstLineKnittingDirectionRight)
					{
						return true;
					}
				}
				return false;
			}

			return false;
		}


		private void RemoveNeedlesOutsideBindOff()
		{
			if (_configurationData.UseProtectionRow == false)
			{
				return;
			}

			// Only the last row's inside-shape spans are searched and trimmed.
			IList<PhxSpan<int>> spans = State.LastRow.GetInsideShapeSpans().ToList();

			if (spans.Count == 0)
			{
				return;
			}

			INeedleDataKeKey keKeys = State.LastRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
			KeKey16 protectionRowKeKey = KeKey16.Empty;

			foreach (PhxSpan<int> span in spans)
			{
				for (int i = span.Start; i < span.Start + span.Count; i++)
				{
					// The first nonzero KE key that resolves to a circular or linear
					// protection-row module is taken; keys without a module are skipped.
					if (keKeys[i].Key != KeKey16.Empty.Key)
					{
						IRegionizedModuleData moduleData = PatternProject.ModuleCollection.GetRegionizedModule(keKeys[i]);
						if (moduleData != null) // may be a pattern fragment
						{
							if (moduleData.ModuleSubType == ModuleSubTypes.ProtectionRowCircular
								|| moduleData.ModuleSubType == ModuleSubTypes.ProtectionRowLinear)
							{
								protectionRowKeKey = keKeys[i];
								break;
							}
						}
					}
				}

				if (protectionRowKeKey.Key != KeKey16.Empty.Key)
				{
					break;
				}
			}

			if (protectionRowKeKey.Key == KeKey16.Empty.Key)
			{
				return;
			}

			// Lowest row index changed by any side of any span; int.MaxValue means nothing was
			// changed.
			int firstStayingRowIndex = int.MaxValue;

			foreach (PhxSpan<int> span in spans)
			{
				// Each span is trimmed from its left edge and from its right edge.
				firstStayingRowIndex = Math.Min(firstStayingRowIndex, ProcessRemovingNeedleData(protectionRowKeKey, true, span.Start, span.Start + span.Count - 1));
				firstStayingRowIndex = Math.Min(firstStayingRowIndex, ProcessRemovingNeedleData(protectionRowKeKey, false, span.Start, span.Start + span.Count - 1));
			}

			if (firstStayingRowIndex < int.MaxValue && firstStayingRowIndex < State.NrOfRows)
			{
				IProcessUnitCarriageDirection process = DependencyInjectionFactory.GetInstance<IProcessUnitCarriageDirection>();

				process.Init(State);
				// Carriage direction is recomputed from the row before the first changed row to
				// the end. Example: first changed row 40 gives Start(39, last row).
				process.Start(firstStayingRowIndex - 1, State.NrOfRows - 1);
			}
		}

		/// <summary>
		/// Returns the row index of the first staying row.
		/// </summary>
		private int ProcessRemovingNeedleData(KeKey16 protectionRowKeKey, bool leftSide, int firstNeedlePositionLeft, int lastNeedlePositionRight)
		{
			IRowData lastRemainingRow = null;
			IRowData firstUnnecessaryRow = null;

			// The protection key is looked up at the span's edge needle on the side being
			// processed.
			int protectionRowsIndex = leftSide ? firstNeedlePositionLeft : lastNeedlePositionRight;

			// Rows above the first row with the protection key at the edge stay; the row just
			// before it is the reference for needle allocation.
			for (int i = 0; i < State.NrOfRows; i++)
			{
				IRowData currentRow = State.GetRowByIndex(i);
				currentRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeys);
				if (keKeys[protectionRowsIndex].Key == protectionRowKeKey.Key)
				{
					// the pack around part starts here, find out how many needles are used for the pack around.
					firstUnnecessaryRow = currentRow;
					break;
				}

				lastRemainingRow = currentRow;
			}

			// A key in row 0 or no key at all leaves the rows unchanged.
			if (lastRemainingRow == null || firstUnnecessaryRow == null)
			{
				return int.MaxValue;
			}

			INeedleDataNeedleAllocationFront naf = lastRemainingRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
			INeedleDataNeedleAllocationRear nar = lastRemainingRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);

			int fromIndex = protectionRowsIndex;
			int restNeedles = 0;
			bool restNeedlesFound = true;
			// Counts edge needles with zero front and rear allocation in the reference row, from
			// the left edge inward or from the right edge inward; the first allocated needle stops
			// the count. Example: left edge 10 with 10 to 12 free and 13 allocated gives 3.
			if (leftSide)
			{
				for (int i = firstNeedlePositionLeft; i <= lastNeedlePositionRight; i++)
				{
					if (naf[i] != 0 || nar[i] != 0)
					{
						restNeedlesFound = false;
						break;
					}

					restNeedles++;
				}
			}
			else
			{
				for (int i = lastNeedlePositionRight; i >= firstNeedlePositionLeft; i--)
				{
					if (naf[i] != 0 || nar[i] != 0)
					{
						restNeedlesFound = false;
						break;
					}
					// On the right side fromIndex follows the count inward, so the cleared range
					// is fromIndex to fromIndex + restNeedles - 1. Example: right edge 50 with 49
					// and 50 free gives fromIndex 49 and 2.
					fromIndex = i;
					restNeedles++;
				}
			}

			if (leftSide)
			{
				if (restNeedles == 0)
				{
					return int.MaxValue;
				}
			}
			else
			{
				// The right side needs at least 2 free needles, the left side at least 1.
				if (restNeedles < 2)
				{
					return int.MaxValue;
				}
			}

			List<IRowData> removingRows = new List<IRowData>();

			for (int i = firstUnnecessaryRow.RowIndex; i < State.NrOfRows; i++)
			{
				IRowData currentRow = State.GetRowByIndex(i);

				// If the whole span is free, the rows from the first protection row to the end are
				// collected for removal instead of cleared.
				if (restNeedlesFound)
				{
					removingRows.Add(currentRow);
					continue;
				}
				INeedleDataNeedleActionFrontRw naFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
					.GetWriteable();
				INeedleDataNeedleActionRearRw naRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
					.GetWriteable();
				INeedleDataColorIndexFrontRw colorindex = currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndex)
					.GetWriteable();
				INeedleDataColorIndexRearRw colorindexBack = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
					.GetWriteable();
				INeedleDataKeKeyRw keKey = currentRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
					.GetWriteable();
				INeedleDataKeOffsetXRw keOffsetX = currentRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
					.GetWriteable();
				INeedleDataKeOffsetYRw keOffsetY = currentRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
					.GetWriteable();
				INeedleDataYcDefinitionColorKeyFrontRw ycDefinitionColorKey = currentRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront)
					.GetWriteable();
				INeedleDataYcDefinitionColorKeyRearRw ycDefinitionColorKeyBack = currentRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear)
					.GetWriteable();
				INeedleDataStitchLengthIndexFrontRw stitchLengthF = currentRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
					.GetWriteable();
				INeedleDataStitchLengthIndexRearRw stitchLengthRear = currentRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
					.GetWriteable();
				INeedleDataStitchLengthSecondFrontRw stitchLengthFrontSecond = currentRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront)
					.GetWriteable();
				INeedleDataStitchLengthSecondRearRw stitchLengthRearSecond = currentRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear)
					.GetWriteable();

				// The free edge needles are set out of work, KE data is cleared, and colors,
				// yarn-carrier keys and stitch lengths go back to the state defaults, in every row
				// from the first protection row down.
				for (int needlePosition = fromIndex; needlePosition < fromIndex + restNeedles; needlePosition++)
				{
					naFront[needlePosition] = NeedleActionId.NeedleOut;
					naRear[needlePosition] = NeedleActionId.NeedleOut;
					colorindex[needlePosition] = State.DefaultNeedleData.DefaultColorIndexFrontValue;
					colorindexBack[needlePosition] = State.DefaultNeedleData.DefaultColorIndexRearValue;
					keKey[needlePosition] = KeKey16.Empty;
					keOffsetX[needlePosition] = 0;
					keOffsetY[needlePosition] = 0;
					ycDefinitionColorKey[needlePosition] = State.DefaultNeedleData.DefaultYcDefinitionColorKeyFrontValue;
					ycDefinitionColorKeyBack[needlePosition] = State.DefaultNeedleData.DefaultYcDefinitionColorKeyRearValue;
					stitchLengthF[needlePosition] = State.DefaultNeedleData.DefaultStitchLengthIndexFrontValue;
					stitchLengthRear[needlePosition] = State.DefaultNeedleData.DefaultStitchLengthIndexRearValue;
					stitchLengthFrontSecond[needlePosition] = State.DefaultNeedleData.DefaultStitchLengthSecondFrontValue;
					stitchLengthRearSecond[needlePosition] = State.DefaultNeedleData.DefaultStitchLengthSecondRearValue;
				}

				currentRow.Set(NeedleDataKind.NeedleActionFront, naFront);
				currentRow.Set(NeedleDataKind.NeedleActionRear, naRear);
				currentRow.Set(NeedleDataKind.ColorIndex, colorindex);
				currentRow.Set(NeedleDataKind.ColorIndexRear, colorindexBack);
				currentRow.Set(NeedleDataKind.KeKey, keKey);
				currentRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
				currentRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
				currentRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefinitionColorKey);
				currentRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeyBack);
				currentRow.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthF);
				currentRow.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRear);
				currentRow.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthFrontSecond);
				currentRow.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthRearSecond);

				// On the left side a piece separation at the old edge moves to the first kept
				// needle. Example: fromIndex 10 and 3 cleared needles moves it to 13.
				if (leftSide && currentRow.IsDefault(NeedleDataKind.FormPieceSeparation) == false)
				{
					INeedleDataFormPieceSeparationRw separationFlags = currentRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();

					if (separationFlags[fromIndex] != 0)
					{
						separationFlags[fromIndex + restNeedles] = separationFlags[fromIndex];
						separationFlags[fromIndex] = 0;

						currentRow.Set(NeedleDataKind.FormPieceSeparation, separationFlags);
					}
				}
			}

			// Returns int.MaxValue when rows are removed, so they don't start the carriage
			// direction rerun.
			if (restNeedlesFound)
			{
				State.RemoveRows(removingRows);
				return int.MaxValue;
			}

			return firstUnnecessaryRow.RowIndex;
		}

		/// <summary>
		/// One copy job: Length module needles from column FromPosKe, placed CountInsert times side
		/// by side from pattern needle ToPosState.
		/// </summary>
		private class KeInsertData
		{
			public int FromPosKe;
			public int Length;
			public int CountInsert;
			public int ToPosState;
		}

		/// <summary>
		/// One column run of the module's search and repeat rows.
		/// </summary>
		private class SearchAndRepeatRowInfo
		{
			public int FromPosKe;
			public int Length;
			/// <summary>
			/// Repeat-row symbol of the run's last needle; the default value marks fixed edge runs.
			/// </summary>
			public SymbolId Symbol;
			public int ShapeRangeIndex; //Which color area to use.
			/// <summary>
			/// True when the run's last needle carries the search-outside-shape symbol.
			/// </summary>
			public bool OutsideShape;
		}
	}
}
