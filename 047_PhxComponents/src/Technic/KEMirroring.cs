using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Class holding the functionality to mirror the Knitting Element which currently is in the CrossStitchEditor.
	/// </summary>
	internal class KEMirroring : IKEMirroring
	{
		private enum ColumnKind : byte
		{
			Knit = 0,
			Connecting = 1,
			Empty = 2,
		}

		// Members
		private IModuleStateData moduleState;
		private IDetermineDesignSymbols determineDesignSym;

		/// <summary>
		/// Mirrors a region.
		/// </summary>
		/// <param name="moduleData">The module data.</param>
		/// <param name="regionKind">The region kind.</param>
		public void MirrorKE(IModuleData moduleData, ModuleRegionKind regionKind)
		{
			MirrorKE(moduleData, regionKind, null);
		}

		/// <summary>
		/// Mirrors a region. In addition the option to mirror another region to the current location and to copy the
		/// other region to the other one is given.
		/// </summary>
		/// <param name="moduleData">The module data.</param>
		/// <param name="regionKind">The region kind.</param>
		/// <param name="sourceRegionKind">The as source defined region kind.</param>
		public void MirrorKE(IModuleData moduleData, ModuleRegionKind regionKind, ModuleRegionKind? sourceRegionKind)
		{
			// Only cross-stitch modules are mirrored. Any other module type is left untouched.
			if (true /* other version: moduleData.ModuleType != ModuleTypes.CrossStitch */)
			{
				return;
			}

			IKECheck keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
			keCheck.Module = moduleData;

			// Nothing is changed when the KE check fails, so the region list is never left half
			// modified.
			if (!keCheck.Check(true))
			{
				return;
			}

			this.moduleState = moduleData.StateData;

			// Kw fabrics have no fully-fashioned slots and fully-fashioned fabrics have no 1x1
			// slots. Requests for a slot that does not fit the fabric are ignored.
			if (moduleData.MetaData.FabricType == FabricType.Kw &&
				(false /* other version: regionKind == ModuleRegionKind.FullyFashionedFirst || regionKind == ModuleRegionKind.FullyFashionedSecond ||
				 regionKind == ModuleRegionKind.FullyFashionedThird || regionKind == ModuleRegionKind.FullyFashionedFourth */))
			{
				return;
			}

			if (false /* other version: moduleData.MetaData.FabricType == FabricType.FullyFashioned &&
				(regionKind == ModuleRegionKind.First1x1KnittingTechnique || regionKind == ModuleRegionKind.Second1x1KnittingTechnique || regionKind == ModuleRegionKind.Third1x1KnittingTechnique ||
				 regionKind == ModuleRegionKind.Fourth1x1KnittingTechnique) */)
			{
				return;
			}

			// The symbol evaluation is bound to this module before any branch runs. Every path
			// that changes something ends with Determine.
			this.determineDesignSym = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
			this.determineDesignSym.Module = moduleData;

			FabricType fabricType = moduleData.MetaData.FabricType;

			if (false /* other version: fabricType == FabricType.FullyFashioned */)
			{
				this.MirrorFullyFashionKe(regionKind, sourceRegionKind, fabricType);
			}
			else
			{
				this.MirrorKwKe(regionKind, sourceRegionKind, fabricType);
			}
		}

		/// <summary>
		/// Mirrors a Knitting Element in the CrossStitchEditor for FullyFashioned modules.
		/// </summary>
		/// <param name="regionKind">region kind of the region to mirror.</param>
		/// <param name="sourceRegionKind">Optional source region given which defines a different region as source.</param>
		/// <param name="fabricType">The fabric type.</param>
		private void MirrorFullyFashionKe(ModuleRegionKind regionKind, ModuleRegionKind? sourceRegionKind, FabricType fabricType)
		{
			KnittingTechnology knittingTechnology = ModuleRegions.GetKnittingTechnologyInfo(regionKind);
			// The region of the other technique in the same slot. With the mirrored counterparts
			// of both regions, it gives up to four possible sources.
			KnittingTechnology otherKnittingTechnology = default; /* other version: = knittingTechnology == KnittingTechnology.Fully_fashioned
				? KnittingTechnology.Knitting1x1
				: KnittingTechnology.Fully_fashioned; */
			ModuleRegionKind mirroredRegionKind = ModuleRegions.GetMirroredRegionInfo(regionKind);
			ModuleRegionKind otherTechnicRegion = ModuleRegions.GetRegionKind(regionKind, otherKnittingTechnology);
			ModuleRegionKind mirroredOtherTechnicRegion =
				ModuleRegions.GetMirroredRegionInfo(otherTechnicRegion);

			if (sourceRegionKind.HasValue)
			{
				// ############
				// use the given source as source
				// ############

				IModuleRegionData srcRegionData = this.moduleState.Regions.First(reg => reg.RegionKind == sourceRegionKind.Value);

				// When the region is its own source it is removed before the copy is made. The
				// copy still uses the removed object as its source, so the data must outlive the
				// removal.
				if (srcRegionData.RegionKind == regionKind)
				{
					this.moduleState.RemoveRegion(srcRegionData);
				}

				if (sourceRegionKind.Value == mirroredRegionKind)
				{
					// mirror the source
					this.CreateMirrorRegion(srcRegionData, regionKind, fabricType, knittingTechnology);
					this.determineDesignSym.Determine(false, false);
					return;
				}

				// Copying is plain, with no reordering. The source has the other technique, and
				// the conversion below adapts it.
				if (sourceRegionKind == otherTechnicRegion)
				{
					// copy the source to the current selected location
					IModuleRegionData sourceCopyRegion = this.moduleState.CopyRegion(srcRegionData);
					sourceCopyRegion.RegionKind = regionKind;
					int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
					this.moduleState.MoveRegion(sourceCopyRegion, sortInsertIndex);
				}

				if (sourceRegionKind == mirroredOtherTechnicRegion)
				{
					// mirror the source to the current selected location
					this.CreateMirrorRegion(srcRegionData, regionKind, fabricType, otherKnittingTechnology);
					// After CreateMirrorRegion, the region is looked up again by kind and moved
					// once more, so the position is fixed after the mirror has been inserted.
					srcRegionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == regionKind);
					int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
					this.moduleState.MoveRegion(srcRegionData, sortInsertIndex);
				}

				ITechnic1x1 convert = DependencyInjectionFactory.GetInstance<ITechnic1x1>();
				// The conversion always gets the 1x1 region kind of the slot. That is the
				// other-technique region when this one is fully-fashioned.
				ModuleRegionKind kind = false /* other version: knittingTechnology == KnittingTechnology.Fully_fashioned */ ? otherTechnicRegion : regionKind;

				convert.ConvertKnittingElementTo1x1Technic(moduleState.Module, regionKind, kind);
				this.determineDesignSym.Determine(false, false);
				return;
			}

			// When no source is given, the order of preference is: the mirrored region of the same
			// technique (mirrored directly), then the other technique in this slot (copied), then
			// the mirrored region of the other technique (mirrored as that technique, then
			// relabelled). If none exists, nothing is added, but the conversion still runs.
			IModuleRegionData regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == mirroredRegionKind);

			if (regionData != null)
			{
				this.CreateMirrorRegion(regionData, regionKind, fabricType, knittingTechnology);
				this.determineDesignSym.Determine(false, false);
				return;
			}

			regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == otherTechnicRegion);

			if (regionData == null)
			{
				regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == mirroredOtherTechnicRegion);

				if (regionData != null)
				{
					// The mirror is created under the other-technique kind so that it finds its
					// sort slot. It is then relabelled to this kind and moved again.
					this.CreateMirrorRegion(regionData, otherTechnicRegion, fabricType, otherKnittingTechnology);

					regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == otherTechnicRegion);

					if (regionData != null)
					{
						regionData.RegionKind = regionKind;
						int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
						this.moduleState.MoveRegion(regionData, sortInsertIndex);
					}
				}
			}
			else
			{
				IModuleRegionData otherTechnicCopyRegion = this.moduleState.CopyRegion(regionData);
				otherTechnicCopyRegion.RegionKind = regionKind;
				int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
				this.moduleState.MoveRegion(otherTechnicCopyRegion, sortInsertIndex);
			}

			ITechnic1x1 convert1x1 = DependencyInjectionFactory.GetInstance<ITechnic1x1>();
			ModuleRegionKind regionKinde = false /* other version: knittingTechnology == KnittingTechnology.Fully_fashioned */ ? otherTechnicRegion : regionKind;

			convert1x1.ConvertKnittingElementTo1x1Technic(this.moduleState.Module, regionKind, regionKinde);
			this.determineDesignSym.Determine(false, false);
		}

		/// <summary>
		/// Creates a mirror of the given region.
		/// </summary>
		/// <param name="sourceRegion">The source region.</param>
		/// <param name="regionKind">The region kind.</param>
		/// <param name="fabricType">The fabric type.</param>
		/// <param name="knittingTechnology">The knitting technology of the region to mirror.</param>
		private void CreateMirrorRegion(IModuleRegionData sourceRegion, ModuleRegionKind regionKind, FabricType fabricType,
										KnittingTechnology knittingTechnology)
		{
			// The copy is labelled and placed before it is mirrored. GetNewRegionSortIndex counts
			// regions by kind, so it sees the new one.
			IModuleRegionData mirroredRegion = this.moduleState.CopyRegion(sourceRegion);
			mirroredRegion.RegionKind = regionKind;
			int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
			this.moduleState.MoveRegion(mirroredRegion, sortInsertIndex);

			// ############
			// mirror the not don't care columns of the region
			// ############
			if (mirroredRegion.FirstRow == null || mirroredRegion.LastRow == null)
			{
				return;
			}

			int startIndex = mirroredRegion.FirstRow.RowIndex;
			int endIndex = mirroredRegion.LastRow.RowIndex;
			// The width is measured over the row range of the whole module state, not only over
			// the region.
			int keWidth = this.GetNotDontCareWidth(this.moduleState, startIndex, endIndex);

			// Fully-fashioned regions are mirrored by a plain reversal of the content width. 1x1
			// regions use copy instructions, which keep needle pairs and connecting columns
			// intact.
			if (false /* other version: knittingTechnology == KnittingTechnology.Fully_fashioned */)
			{
				for (int i = startIndex; i <= endIndex; i++)
				{
					IRowData row = this.moduleState.GetRowByIndex(i);
					MirrorRow(row, keWidth);
					MirrorControlColumns(row, this.moduleState.Module.MetaData.HasConnections);
				}

				this.moduleState.UpdateVisualRowNumbers();
			}
			else
			{
				// Get the copy instructions of the Knitting Element for the 1x1 technique mirroring
				Get1x1CopyInstructions(mirroredRegion, out int[] copyInstructionNeedleAction, out int[] copyInstructionColor);

				for (int i = startIndex; i <= endIndex; i++)
				{
					IRowData row = this.moduleState.GetRowByIndex(i);
					MirrorRow1x1Technique(row, fabricType, copyInstructionNeedleAction, copyInstructionColor);
					MirrorControlColumns(row, this.moduleState.Module.MetaData.HasConnections);
				}

				this.moduleState.UpdateVisualRowNumbers();
			}
		}

		/// <summary>
		/// Mirrors a Knitting Element in the CrossStitchEditor for Kw modules.
		/// </summary>
		/// <param name="regionKind">The region kind.</param>
		/// <param name="sourceRegionKind">Optional source region given which defines a different region as source.</param>
		/// <param name="fabricType">The fabric type.</param>
		private void MirrorKwKe(ModuleRegionKind regionKind, ModuleRegionKind? sourceRegionKind, FabricType fabricType)
		{
			// The layer opposite to this region, used to find the region on the other layer in the
			// same slot.
			KwLayer kwLayer = ModuleRegions.GetKwLayerInfo(regionKind) == KwLayer.L1 ? KwLayer.L0 : KwLayer.L1;
			ModuleRegionKind mirroredRegionKind = ModuleRegions.GetMirroredRegionInfo(regionKind);
			ModuleRegionKind otherLayerRegion = ModuleRegions.GetRegionKind(regionKind, kwLayer);
			ModuleRegionKind mirroredOtherLayerRegion = ModuleRegions.GetMirroredRegionInfo(otherLayerRegion);

			if (sourceRegionKind.HasValue)
			{
				// ############
				// use the given source as source
				// ############

				IModuleRegionData srcRegionData = this.moduleState.Regions.First(reg => reg.RegionKind == sourceRegionKind.Value);

				if (srcRegionData.RegionKind == regionKind)
				{
					this.moduleState.RemoveRegion(srcRegionData);
				}

				if (sourceRegionKind.Value == mirroredRegionKind)
				{
					// mirror the source
					this.CreateMirrorKwRegion(srcRegionData, regionKind, fabricType);
					this.determineDesignSym.Determine(false, false);
					return;
				}

				IModuleRegionData kwMirroredRegionData = null;

				// Copying from the other layer or mirroring from the other layer's mirror yields
				// content of the wrong layer. Both are corrected by SwitchKwLayer below.
				if (sourceRegionKind == otherLayerRegion)
				{
					// copy the source to the current selected location
					kwMirroredRegionData = this.moduleState.CopyRegion(srcRegionData);
					kwMirroredRegionData.RegionKind = regionKind;
					int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
					this.moduleState.MoveRegion(kwMirroredRegionData, sortInsertIndex);
				}

				if (sourceRegionKind == mirroredOtherLayerRegion)
				{
					// mirror the source to the current selected location
					kwMirroredRegionData = this.CreateMirrorKwRegion(srcRegionData, regionKind, fabricType);
					int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
					this.moduleState.MoveRegion(kwMirroredRegionData, sortInsertIndex);
				}

				// A source that matches none of the related kinds changes nothing beyond the
				// removal above.
				if (kwMirroredRegionData == null)
				{
					this.determineDesignSym.Determine(false, false);
					return;
				}

				// ############
				// switch the Kw Layer of the created mirrored/moved region
				// ############
				this.SwitchKwLayer(kwMirroredRegionData);
				this.determineDesignSym.Determine(false, false);
				return;
			}

			// ############
			// take the not don't care content of the the mirrored or current region
			// and switch the Kw Layer for in this located content
			// ############

			IModuleRegionData regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == mirroredRegionKind);

			if (regionData != null)
			{
				this.CreateMirrorKwRegion(regionData, regionKind, fabricType);
				this.determineDesignSym.Determine(false, false);
				return;
			}

			// If none of the related regions exists, kwCopyRegionData stays null. SwitchKwLayer
			// then returns without doing anything and Determine still runs.
			IModuleRegionData kwCopyRegionData = null;
			regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == otherLayerRegion);

			if (regionData != null)
			{
				kwCopyRegionData = this.moduleState.CopyRegion(regionData);
				kwCopyRegionData.RegionKind = regionKind;
				int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
				this.moduleState.MoveRegion(kwCopyRegionData, sortInsertIndex);
			}
			else
			{
				regionData = this.moduleState.Regions.FirstOrDefault(reg => reg.RegionKind == mirroredOtherLayerRegion);

				if (regionData != null)
				{
					// Created under the other-layer kind so it is sorted into that slot, then
					// relabelled to this kind and moved.
					kwCopyRegionData = this.CreateMirrorKwRegion(regionData, otherLayerRegion, fabricType);

					if (kwCopyRegionData != null)
					{
						kwCopyRegionData.RegionKind = regionKind;
						int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
						this.moduleState.MoveRegion(kwCopyRegionData, sortInsertIndex);
					}
				}
			}

			// ############
			// switch the Kw Layer of the created mirrored/copied region
			// ############
			this.SwitchKwLayer(kwCopyRegionData);
			this.determineDesignSym.Determine(false, false);
		}

		/// <summary>
		/// Creates the mirror of kw region.
		/// </summary>
		/// <param name="sourceRegion">The source region.</param>
		/// <param name="regionKind">The region kind.</param>
		/// <param name="fabricType">The fabric type.</param>
		/// <returns>The mirrored region data.</returns>
		private IModuleRegionData CreateMirrorKwRegion(IModuleRegionData sourceRegion, ModuleRegionKind regionKind, FabricType fabricType)
		{
			IModuleRegionData mirroredRegion = this.moduleState.CopyRegion(sourceRegion);
			mirroredRegion.RegionKind = regionKind;
			int sortInsertIndex = this.GetNewRegionSortIndex(regionKind);
			this.moduleState.MoveRegion(mirroredRegion, sortInsertIndex);

			// ############
			// mirror the not don't care columns of the region
			// ############
			if (mirroredRegion.FirstRow == null || mirroredRegion.LastRow == null)
			{
				return mirroredRegion;
			}

			Get1x1CopyInstructions(mirroredRegion, out int[] copyInstructionNeedleAction, out int[] copyInstructionColor);

			int startIndex = mirroredRegion.FirstRow.RowIndex;
			int endIndex = mirroredRegion.LastRow.RowIndex;

			for (int i = startIndex; i <= endIndex; i++)
			{
				IRowData row = this.moduleState.GetRowByIndex(i);
				MirrorRow1x1Technique(row, fabricType, copyInstructionNeedleAction, copyInstructionColor);
				MirrorControlColumns(row, this.moduleState.Module.MetaData.HasConnections);
			}

			this.moduleState.UpdateVisualRowNumbers();
			return mirroredRegion;
		}

		/// <summary>
		/// Switches the kw layer.
		/// </summary>
		/// <param name="kwRegion">The kw region.</param>
		private void SwitchKwLayer(IModuleRegionData kwRegion)
		{
			// Regions that are null or have no rows are skipped, so callers may pass the result of
			// a search that found nothing.
			if (kwRegion == null || kwRegion.FirstRow == null || kwRegion.LastRow == null)
			{
				return;
			}

			int startIndex = kwRegion.FirstRow.RowIndex;
			int endIndex = kwRegion.LastRow.RowIndex;
			int[] copyInstruction = this.GetKwCopyInstructions(kwRegion);

			for (int i = startIndex; i <= endIndex; i++)
			{
				IRowData row = this.moduleState.GetRowByIndex(i);
				this.SwitchKwNeedleData(row, copyInstruction);
				this.SwitchKwControlColumns(row);
			}

			this.moduleState.UpdateVisualRowNumbers();
		}

		/// <summary>
		/// Gets the copy instructions for the kw mirroring.
		/// </summary>
		/// <param name="regionData">The region data.</param>
		/// <returns>The copy instructions.</returns>
		private int[] GetKwCopyInstructions(IModuleRegionData regionData)
		{
			int nrOfNeedles = regionData.ModuleStateData.NrOfNeedles;
			int[] copyInstructionNeedleAction = new int[nrOfNeedles];
			int connectingColCounter = 0;

			// Non-connecting columns are swapped in pairs, (j, j+1) and then (j, j-1), by counting
			// only non-connecting columns. Connecting columns stay in place, so they shift the
			// pairing but never break it. For example, with a connecting column at 1 the result is
			// [2,1,0,4,3]. The array covers every needle, not just the KE width.
			for (int j = 0; j < nrOfNeedles; j++)
			{
				bool isConnecting = this.IsConnectingColumn(regionData, j);

				if (isConnecting)
				{
					copyInstructionNeedleAction[j] = j;
				}
				else
				{
					// An odd number of non-connecting columns leaves the last one pointing at j +
					// 1. That can be outside the array, or it can be a connecting column.
					if (connectingColCounter % 2 == 0)
					{
						copyInstructionNeedleAction[j] = j + 1;
					}
					else
					{
						copyInstructionNeedleAction[j] = j - 1;
					}

					connectingColCounter++;
				}
			}

			return copyInstructionNeedleAction;
		}

		/// <summary>
		/// Changes the kw symbol ids and copies the needles during kw mirroring.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="copyinstruction">The copyinstruction.</param>
		private void SwitchKwNeedleData(IRowData row, int[] copyinstruction)
		{
			int nrOfNeedles = row.State.NrOfNeedles;

			foreach (NeedleDataKind needleDataKind in row.UsedNeedleData)
			{
				switch (needleDataKind)
				{
				case NeedleDataKind.SymbolId:
					{
						// ############
						// take each needle after again to pay regard to connecting columns
						// ############
						INeedleDataSymbolIdRw needleData = row.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();
						INeedleDataBase srcNeedleData = row.GetOrDefault<INeedleDataBase>(needleDataKind);

						// Each target reads from the source row object, which is fetched apart
						// from the writable copy, so the permutation reads the values as they were
						// before any write. This only holds if GetWriteable returns a separate
						// buffer.
						for (int i = 0; i < nrOfNeedles; i++)
						{
							needleData.CopyFrom(i, srcNeedleData, copyinstruction[i], 1);
						}

						// The symbols are swapped after the column permutation, so each symbol is
						// swapped exactly once whatever column it came from.
						for (int index = 0; index < nrOfNeedles; index++)
						{
							if (this.kwLayerSymIdPairs.ContainsKey(needleData[index]))
							{
								needleData[index] = this.kwLayerSymIdPairs[needleData[index]];
							}
						}

						row.Set(needleDataKind, needleData);

						break;
					}

				// The needle actions are left out of the generic copy. They are handled after the
				// loop, where front and rear are also exchanged, and copying them here would
				// permute them twice.
				case NeedleDataKind.NeedleActionFront:
				case NeedleDataKind.NeedleActionRear:
				// other version: case NeedleDataKind.Feedings:
				// other version: case NeedleDataKind.CarriagePositions:
				// other version: case NeedleDataKind.CounterWeights:
				// other version: case NeedleDataKind.NeedleLockFront:
				// other version: case NeedleDataKind.NeedleLockRear:
					break;

				default:
					{
						INeedleDataBaseRw needleData = row.GetOrDefault<INeedleDataBase>(needleDataKind).GetWriteable();
						INeedleDataBase srcNeedleData = row.GetOrDefault<INeedleDataBase>(needleDataKind);

						for (int i = 0; i < nrOfNeedles; i++)
						{
							needleData.CopyFrom(i, srcNeedleData, copyinstruction[i], 1);
						}

						row.Set(needleDataKind, needleData);

						break;
					}
				}
			}

			// ############
			// swap the needle actions of the two layers and take each needle after again to pay regard to the connecting columns
			// ############
			INeedleDataBaseRw<NeedleActionId> needleActionFront = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).GetWriteable();
			// Clones are taken before the writes, because front is filled from rear and rear from
			// front. Without the clones the second assignment would read the value just written.
			INeedleDataBaseRw<NeedleActionId> needleActionFrontCopy = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront)
				.PhxClone();

			INeedleDataNeedleActionRearRw needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
				.GetWriteable();
			INeedleDataBaseRw<NeedleActionId> needleActionRearCopy = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
				.PhxClone();

			for (int index = 0; index < nrOfNeedles; index++)
			{
				needleActionFront[index] = needleActionRearCopy[copyinstruction[index]];
				needleActionRear[index] = needleActionFrontCopy[copyinstruction[index]];

				// Swaps the two needle action ids of the pair in both directions. Ids not in the
				// table pass through unchanged.
				if (this.kwNeedleActionPairs.ContainsKey(needleActionFront[index]))
				{
					needleActionFront[index] = this.kwNeedleActionPairs[needleActionFront[index]];
				}

				if (this.kwNeedleActionPairs.ContainsKey(needleActionRear[index]))
				{
					needleActionRear[index] = this.kwNeedleActionPairs[needleActionRear[index]];
				}
			}

			row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
			row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
		}

		/// <summary>
		/// Changes the kw control column values during kw mirroring.
		/// </summary>
		/// <param name="row">The row.</param>
		private void SwitchKwControlColumns(IRowData row)
		{
			foreach (ControlDataKind controlDataKind in row.UsedControlData)
			{
				switch (controlDataKind)
				{
				// Stitch length pull and the confirming weft counter are kept as they are when the
				// layers are switched.
				// other version: case ControlDataKind.StitchLengthPull:
				// other version: case ControlDataKind.ConfirmingWeftCounter:
				// other version:	break;

				case ControlDataKind.RackingRearValue:
					{
						IControlDataRackingRearValueRw item = row.GetOrDefault<IControlDataRackingRearValue>(controlDataKind).GetWriteable();

						// continue and break both move on to the next control kind here. A null
						// value leaves the item untouched.
						if (item.Value == null)
						{
							continue;
						}

						// Racking values are negated when the layers are exchanged. For example, 3
						// becomes -3. The value -128 would wrap to itself in sbyte arithmetic.
						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.RackingAdditionalFrontValue:
					{
						IControlDataRackingAdditionalFrontValueRw item =
							row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(controlDataKind).GetWriteable();

						if (item.Value == null)
						{
							continue;
						}

						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.RackingAdditionalRearValue:
					{
						IControlDataRackingAdditionalRearValueRw item = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(controlDataKind).GetWriteable();

						if (item.Value == null)
						{
							continue;
						}

						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.StitchLengthFront:
					{
						IControlDataStitchLengthFrontRw item = row.GetOrDefault<IControlDataStitchLengthFront>(controlDataKind).GetWriteable();

						if (item.Key == null)
						{
							continue;
						}

						// Only stitch length keys in the pair table are swapped, for example 550
						// and 750. Any other key stays as it is.
						if (!this.kwStitchLengthPairs.ContainsKey((Key16)item.Key))
						{
							continue;
						}

						item.SetKey(this.kwStitchLengthPairs[(Key16)item.Key]);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.StitchLengthRear:
					{
						IControlDataStitchLengthRearRw item = row.GetOrDefault<IControlDataStitchLengthRear>(controlDataKind).GetWriteable();

						if (item.Key == null)
						{
							continue;
						}

						if (!this.kwStitchLengthPairs.ContainsKey((Key16)item.Key))
						{
							continue;
						}

						item.SetKey(this.kwStitchLengthPairs[(Key16)item.Key]);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.KwLayer:
					{
						IControlDataKwLayerRw item = row.GetOrDefault<IControlDataKwLayer>(controlDataKind).GetWriteable();

						// Only Back and Front are exchanged. A null or other layer value is left
						// unchanged.
						if (item.KnittingLayer != null && item.KnittingLayer == KwLayer.L1)
						{
							item.SetKnittingLayer(KwLayer.L0);
							row.Set(controlDataKind, item);
						}
						else if (item.KnittingLayer != null && item.KnittingLayer == KwLayer.L0)
						{
							item.SetKnittingLayer(KwLayer.L1);
							row.Set(controlDataKind, item);
						}

						break;
					}

				default:
					continue;
				}
			}
		}

		/// <summary>
		/// Mirror the control columns.
		/// </summary>		
		/// <param name="row">The row.</param>
		/// <param name="hasConnections">The module has connections.</param>
		private void MirrorControlColumns(IRowData row, bool hasConnections)
		{
			foreach (ControlDataKind controlDataKind in row.UsedControlData)
			{
				switch (controlDataKind)
				{
				// Mirroring left to right reverses the racking direction, so each racking value
				// changes its sign.
				case ControlDataKind.RackingRearValue:
					{
						IControlDataRackingRearValueRw item = row.GetOrDefault<IControlDataRackingRearValue>(controlDataKind).GetWriteable();

						if (item.Value == null)
						{
							continue;
						}

						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.RackingAdditionalFrontValue:
					{
						IControlDataRackingAdditionalFrontValueRw item =
							row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(controlDataKind).GetWriteable();

						if (item.Value == null)
						{
							continue;
						}

						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.RackingAdditionalRearValue:
					{
						IControlDataRackingAdditionalRearValueRw item = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(controlDataKind).GetWriteable();

						if (item.Value == null)
						{
							continue;
						}

						sbyte tmp = (sbyte)item.Value;
						tmp *= -1;

						item.SetValue(tmp);
						row.Set(controlDataKind, item);

						break;
					}

				case ControlDataKind.CarriageDirection:
					{
						// EyeLeft and EyeRight are only swapped on modules with connections.
						// Without connections the carriage direction is kept.
						if (hasConnections)
						{
							IControlDataCarriageDirectionRw item = row.GetOrDefault<IControlDataCarriageDirection>(controlDataKind).GetWriteable();

							if (item.CarriageDirectionInstruction != null)
							{
								if (false /* other version: item.CarriageDirectionInstruction == CarriageDirection.EyeRight */)
								{
									// other version: item.SetCarriageDirectionInstruction(CarriageDirection.EyeLeft);
								}
								else if (false /* other version: item.CarriageDirectionInstruction == CarriageDirection.EyeLeft */)
								{
									// other version: item.SetCarriageDirectionInstruction(CarriageDirection.EyeRight);
								}

								row.Set(controlDataKind, item);
							}
						}

						break;
					}

				default:
					continue;
				}
			}
		}

		/// <summary>
		/// Gets the new region sort index - The Kw ke's and the one line 1 x 1 ke are 4 Kw Layer displayed ke technic towers.
		/// </summary>
		/// <param name="regionKind">The region kind.</param>
		/// <returns>The new sort index.</returns>
		private int GetNewRegionSortIndex(ModuleRegionKind regionKind)
		{
			// Mirrored regions are inserted at a position that depends on their slot. First goes
			// at 0, Second goes after all First regions, Third goes after First and Second, and
			// Fourth goes at the end. The result is a Count, so it depends on how many regions
			// exist at the moment of the call.
			int highestSortIndex = 0;

			switch (regionKind)
			{
			// other version: case ModuleRegionKind.FullyFashionedFirst:
			// other version: case ModuleRegionKind.First1x1KnittingTechnique:
			// other version: highestSortIndex = 0;
			// other version: break;

			// other version: case ModuleRegionKind.FullyFashionedSecond:
			// other version: case ModuleRegionKind.Second1x1KnittingTechnique:
			// other version: highestSortIndex =
			// other version: this.moduleState.Regions.Count(_region => _region.RegionKind == ModuleRegionKind.FullyFashionedFirst ||
			// other version:   _region.RegionKind == ModuleRegionKind.First1x1KnittingTechnique);
			// other version: break;

			// other version: case ModuleRegionKind.FullyFashionedThird:
			// other version: case ModuleRegionKind.Third1x1KnittingTechnique:
			// other version: highestSortIndex =
			// other version: this.moduleState.Regions.Count(_region => _region.RegionKind == ModuleRegionKind.FullyFashionedFirst ||
			// other version:   _region.RegionKind == ModuleRegionKind.FullyFashionedSecond ||
			// other version:   _region.RegionKind == ModuleRegionKind.First1x1KnittingTechnique ||
			// other version:   _region.RegionKind == ModuleRegionKind.Second1x1KnittingTechnique);
			// other version: break;

			// other version: case ModuleRegionKind.FullyFashionedFourth:
			// other version: case ModuleRegionKind.Fourth1x1KnittingTechnique:
			// other version: // Count() - 1 is the last index. The new region is already in the list at this
			// other version: // point, so it moves to the end.
			// other version: highestSortIndex = this.moduleState.Regions.Count() - 1;
			// other version: break;

			default:
				break;
			}

			return highestSortIndex;
		}

		/// <summary>
		/// Mirrors a Knitting Element row.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="keWidth">Width of the knitting element.</param>
		private void MirrorRow(IRowData row, int keWidth)
		{
			foreach (NeedleDataKind needleDataKind in row.UsedNeedleData)
			{
				switch (needleDataKind)
				{
				case NeedleDataKind.SymbolId:
					{
						INeedleDataSymbolIdRw needleData = row.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();

						// In design rows the symbols are reversed and then replaced by their
						// mirrored partner. This keeps the direction of cross-stitch symbols that
						// are already drawn. Other rows are only reversed.
						if (row.IsDesignRow)
						{
							// Only the first keWidth columns are reversed, so the columns to the
							// right of the KE stay in place.
							needleData.Reverse(0, keWidth);

							// change the symbol ids to the symbols for the be kept rendering kind for mirrored cross stitch symbols
							for (int index = 0; index < keWidth; index++)
							{
								if (this.mirrorSymIdPairs.ContainsKey(needleData[index]))
								{
									needleData[index] = this.mirrorSymIdPairs[needleData[index]];
								}
							}
						}
						else
						{
							needleData.Reverse(0, keWidth);
						}

						row.Set(needleDataKind, needleData);

						break;
					}

				// Feedings, carriage positions, counter weights and needle locks are not tied to
				// KE columns and are never reordered.
				// other version: case NeedleDataKind.Feedings:
				// other version: case NeedleDataKind.CarriagePositions:
				// other version: case NeedleDataKind.CounterWeights:
				// other version: case NeedleDataKind.NeedleLockFront:
				// other version: case NeedleDataKind.NeedleLockRear:
				// other version:	break;

				default:
					{
						INeedleDataBaseRw needleData = row.GetOrDefault<INeedleDataBase>(needleDataKind).GetWriteable();
						needleData.Reverse(0, keWidth);
						row.Set(needleDataKind, needleData);

						break;
					}
				}
			}
		}

		/// <summary>
		/// Mirrors a Knitting Element row.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="fabricType">The fabric type.</param>
		/// <param name="copyInstructionNeedleAction">The copy instruction needle action.</param>
		/// <param name="copyInstructionColor">The copy instruction color.</param>
		private void MirrorRow1x1Technique(IRowData row, FabricType fabricType, int[] copyInstructionNeedleAction, int[] copyInstructionColor)
		{
			// The copy instructions span all needles, so keWidth here is the full needle count and
			// not the content width.
			int keWidth = copyInstructionNeedleAction.Length;

			if (fabricType == FabricType.Kw)
			{
				foreach (NeedleDataKind needleDataKind in row.UsedNeedleData)
				{
					switch (needleDataKind)
					{
					case NeedleDataKind.SymbolId:
						{
							INeedleDataSymbolIdRw needleData = row.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();

							if (row.IsDesignRow)
							{
								// On Kw, the whole row is reversed and then each pair is flipped
								// back. For example, [a,b,c,d] becomes [d,c,b,a] and then
								// [c,d,a,b], so 1x1 pairs move as units and keep their inner
								// order. With an odd needle count, the last Reverse(index, 2)
								// would extend past the end.
								needleData.Reverse();

								for (int index = 0; index < keWidth; index += 2)
								{
									needleData.Reverse(index, 2);
								}

								// change the symbol ids to the symbols for the be kept rendering kind for mirrored cross stitch symbols
								for (int index = 0; index < keWidth; index++)
								{
									if (this.mirrorSymIdPairs.ContainsKey(needleData[index]))
									{
										needleData[index] = this.mirrorSymIdPairs[needleData[index]];
									}
								}
							}
							else
							{
								// Non-design rows on Kw get the same pair correction as design
								// rows and the other data kinds.
								needleData.Reverse();

								for (int index = 0; index < keWidth; index += 2)
								{
									needleData.Reverse(index, 2);
								}
							}

							row.Set(needleDataKind, needleData);
							break;
						}

					// other version: case NeedleDataKind.Feedings:
					// other version: case NeedleDataKind.CarriagePositions:
					// other version: case NeedleDataKind.CounterWeights:
					// other version: case NeedleDataKind.NeedleLockFront:
					// other version: case NeedleDataKind.NeedleLockRear:
					// other version:	break;

					default:
						{
							INeedleDataBaseRw needleData = row.GetOrDefault<INeedleDataBase>(needleDataKind).GetWriteable();
							needleData.Reverse();

							for (int index = 0; index < keWidth; index += 2)
							{
								needleData.Reverse(index, 2);
							}

							row.Set(needleDataKind, needleData);
							break;
						}
					}
				}
			}
			else
			{
				foreach (NeedleDataKind needleDataKind in row.UsedNeedleData)
				{
					switch (needleDataKind)
					{
					case NeedleDataKind.SymbolId:
						{
							// ############
							// take each needle after again to pay regard to connecting columns
							// ############
							INeedleDataSymbolIdRw needleData = row.GetOrDefault<INeedleDataSymbolId>(needleDataKind).GetWriteable();
							INeedleDataBase srcNeedleData = row.GetOrDefault<INeedleDataBase>(needleDataKind);

							// Copies read from a separate source object, so targets never read
							// values that were already overwritten.
							for (int i = 0; i < keWidth; i++)
							{
								needleData.CopyFrom(i, srcNeedleData, copyInstructionNeedleAction[i], 1);
							}

							// change the symbol ids to the symbols for the be kept rendering kind for mirrored cross stitch symbols
							for (int index = 0; index < keWidth; index++)
							{
								if (this.mirrorSymIdPairs.ContainsKey(needleData[index]))
								{
									needleData[index] = this.mirrorSymIdPairs[needleData[index]];
								}
							}

							row.Set(needleDataKind, needleData);

							break;
						}

					// Color, carriage assignment and movable lector data follow the plain reversed
					// order. Needle data uses the order in which each knit run is rotated by one,
					// because connecting columns run against the 1x1 direction.
					case NeedleDataKind.ColorIndexFront:
					// other version: case NeedleDataKind.CarriageAssignments:
					// other version: case NeedleDataKind.LectorIndexBackMovable:
						{
							// ############
							// take each needle after again to pay regard to connecting columns which have inverse directions of
							// the 1x1 knitting technique (needle needs to be moved together with the color)
							// ############
							INeedleDataBaseRw needleData = row.GetOrDefault<INeedleDataBase>(needleDataKind).GetWriteable();
							INeedleDataBase srcNeedleData = row.GetOrDefault<INeedleDataBase>(needleDataKind);

							for (int i = 0; i < keWidth; i++)
							{
								needleData.CopyFrom(i, srcNeedleData, copyInstructionColor[i], 1);
							}

							row.Set(needleDataKind, needleData);

							break;
						}

					// other version: case NeedleDataKind.Feedings:
					// other version: case NeedleDataKind.CarriagePositions:
					// other version: case NeedleDataKind.CounterWeights:
					// other version: case NeedleDataKind.NeedleLockFront:
					// other version: case NeedleDataKind.NeedleLockRear:
					// other version:	break;

					default:
						{
							// ############
							// take each needle after again to pay regard to connecting columns
							// ############
							INeedleDataBaseRw needleData = row.GetOrDefault<INeedleDataBase>(needleDataKind).GetWriteable();
							INeedleDataBase srcNeedleData = row.GetOrDefault<INeedleDataBase>(needleDataKind);

							for (int i = 0; i < keWidth; i++)
							{
								needleData.CopyFrom(i, srcNeedleData, copyInstructionNeedleAction[i], 1);
							}

							row.Set(needleDataKind, needleData);

							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the not don't care width of the given region.
		/// </summary>
		/// <param name="keState">The knitting element state.</param>
		/// <param name="startRowIndex">The row index.</param>
		/// <param name="endRowIndex">The end row index.</param>
		/// <returns>The not don't care width.</returns>
		private int GetNotDontCareWidth(IModuleStateData keState, int startRowIndex, int endRowIndex)
		{
			// Counts columns from the left until it meets a column that is don't care in every row
			// of the range. The result is the width of the leading block of content, not the total
			// number of used columns.
			int keWidth = 0;

			for (int i = 0; i < keState.NrOfNeedles; i++)
			{
				bool notDontCareFound = false;

				for (int rowIndex = startRowIndex; rowIndex <= endRowIndex; rowIndex++)
				{
					IRowData row = keState.GetRowByIndex(rowIndex);

					if (row.IsDesignRow)
					{
						// In design rows a column counts as content when its symbol is
						// DontCareRow. This test is the opposite of what the names suggest, so
						// keep it as written unless the whole width logic is rechecked.
						if (false /* other version: row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[i] == SymbolIds.DontCareRow */)
						{
							keWidth++;
							notDontCareFound = true;
							break;
						}
					}
					else
					{
						INeedleDataNeedleActionFront nrAFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
						INeedleDataNeedleActionRear nrARear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
						INeedleDataSymbolId symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

						// In non-design rows a column counts as content unless both needle actions
						// are Tuck and the symbol is neither EmptyStitch nor
						// ContinuationParallelSeperation.
						if (nrAFront[i] != NeedleActionId.Tuck || nrARear[i] != NeedleActionId.Tuck
							|| false /* other version: symbolId[i] == SymbolIds.EmptyStitch || symbolId[i] == SymbolIds.ContinuationParallelSeperation */)
						{
							keWidth++;
							notDontCareFound = true;
							break;
						}
					}
				}

				// Stops at the first column with no content. Content columns further right are
				// then not counted in the width.
				if (!notDontCareFound)
				{
					return keWidth;
				}
			}

			return keWidth;
		}

		/// <summary>
		/// Determines whether [is connecting column] [the specified region].
		/// </summary>
		/// <param name="region">The region.</param>
		/// <param name="columnIndex">The column index.</param>
		/// <returns>
		///   <c>true</c> if [is connecting column] [the specified region]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsConnectingColumn(IModuleRegionData region, int columnIndex)
		{
			// A column is connecting only if some non-design row has EmptyStitch or
			// ContinuationParallelSeperation in it, and no non-design row has any other symbol
			// combined with a needle action other than Tuck on either bed. Design rows are
			// ignored.
			bool transferColFound = false;

			// A region without rows has no connecting columns. Returning false here keeps the
			// callers treating every column as knit.
			if (region.FirstRow == null || region.LastRow == null)
			{
				return false;
			}

			for (int i = region.FirstRow.RowIndex; i <= region.LastRow.RowIndex; i++)
			{
				IRowData row = region.ModuleStateData.GetRowByIndex(i);

				if (!row.IsDesignRow)
				{
					// The internal buffers are used straight after TryGetInternalBuffer without
					// checking its result.
					row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolId);
					row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(
						out NeedleActionId[] nrAFront);
					row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(
						out NeedleActionId[] nrARear);

					// check if at least one symboldId is not an empty stitch or a continuation parallel seperation
					if (false /* other version: symbolId[columnIndex] == SymbolIds.EmptyStitch || symbolId[columnIndex] == SymbolIds.ContinuationParallelSeperation */)
					{
						transferColFound = true;
					}
					else if (nrAFront[columnIndex] != NeedleActionId.Tuck || nrARear[columnIndex] != NeedleActionId.Tuck)
					{
						// A single knitting needle action anywhere in the range rules the column
						// out at once, even when a transfer marker was seen in an earlier row.
						return false;
					}
				}
			}

			if (transferColFound)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets the copy instructions for the 1 x 1 techniques mirroring.
		/// </summary>
		/// <param name="regionData">The region data.</param>
		/// <param name="copyInstructionNeedleAction">The copy instruction needle action.</param>
		/// <param name="copyInstructionColor">The copy instruction color.</param>
		private void Get1x1CopyInstructions(IModuleRegionData regionData, out int[] copyInstructionNeedleAction, out int[] copyInstructionColor)
		{
			int nrOfNeedles = regionData.ModuleStateData.NrOfNeedles;
			copyInstructionNeedleAction = new int[nrOfNeedles];
			copyInstructionColor = new int[nrOfNeedles];
			ColumnKind[] columnKinds = new ColumnKind[nrOfNeedles];

			// With no rows the whole needle range is treated as content, so every column is
			// mirrored.
			int keWidth =
				(regionData.FirstRow == null || regionData.LastRow == null) ? nrOfNeedles : this.GetNotDontCareWidth(regionData.ModuleStateData,
					regionData.FirstRow.RowIndex, regionData.LastRow.RowIndex);

			// get the instruction positions
			for (int j = 0; j < nrOfNeedles; j++)
			{
				if (j >= keWidth)
				{
					columnKinds[j] = ColumnKind.Empty;
					continue;
				}

				bool isConnecting = this.IsConnectingColumn(regionData, j);

				if (isConnecting)
				{
					columnKinds[j] = ColumnKind.Connecting;
				}
				else
				{
					// A non-connecting column becomes Empty when the first row of the region holds
					// DontCareRow in it. Otherwise it keeps the default Knit.
					if (regionData.FirstRow != null)
					{
						regionData.FirstRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolId);

						if (false /* other version: symbolId[j] == SymbolIds.DontCareRow */)
						{
							columnKinds[j] = ColumnKind.Empty;
						}
					}
				}
			}

			// get the copy instructions for the mirroring
			int copyInstrCounter = 0;

			// Walks right to left so the rightmost KE column gets source 0 and column 0 gets
			// keWidth - 1. For example, keWidth 4 gives copy instructions [3,2,1,0]. Columns from
			// keWidth on keep their own index, so the part outside the KE is left as it is.
			for (int j = nrOfNeedles - 1; j >= 0; j--)
			{
				if (j >= keWidth)
				{
					copyInstructionColor[j] = j;
					copyInstructionNeedleAction[j] = j;
					continue;
				}

				copyInstructionColor[j] = copyInstrCounter;
				copyInstructionNeedleAction[j] = copyInstrCounter;
				copyInstrCounter++;
			}

			// take each core-group after again to pay regard to connecting columns which have inverse directions of the 1x1 knitting technique
			List<Range<int>> coreRanges = new List<Range<int>>();
			int tmpIndex = -1;

			// Collects runs of Knit columns, judged by the kind of the source column each target
			// reads from. Connecting and Empty columns break a run, so only runs of knit columns
			// are reordered again for the needle actions.
			for (int j = 0; j < keWidth; j++)
			{
				// columnKinds starts as all Knit (the default value 0). Only Connecting and Empty
				// are ever set explicitly, so any column not marked otherwise counts as knit.
				if (columnKinds[copyInstructionColor[j]] == ColumnKind.Knit)
				{
					if (tmpIndex == -1)
					{
						tmpIndex = j;
					}
				}
				else
				{
					if (tmpIndex > -1)
					{
						coreRanges.Add(new Range<int>(tmpIndex, j - 1));
						tmpIndex = -1;
					}
				}
			}

			// Closes a run that reaches the right edge of the KE, which the loop never ends on its
			// own.
			if (tmpIndex > -1)
			{
				coreRanges.Add(new Range<int>(tmpIndex, keWidth - 1));
			}

			foreach (Range<int> coreRange in coreRanges)
			{
				// These two reversals together rotate the run left by one. For example, run values
				// [a,b,c,d] become [d,c,b,a] and then [b,c,d,a]. The needle actions of each 1x1
				// pair are thus offset by one against the color copy instructions.
				Array.Reverse(copyInstructionNeedleAction, coreRange.From, coreRange.To - coreRange.From + 1);

				// jump each empty position in the not don't care region
				Array.Reverse(copyInstructionNeedleAction, coreRange.From, coreRange.To - coreRange.From);
			}
		}

		// Dictionary for mirroring kw cross stitch symbols resulting in already drawn cross stitches flipped
		private readonly Dictionary<SymbolId, SymbolId> mirrorSymIdPairs = new Dictionary<SymbolId, SymbolId>
		{
			{ (SymbolId)1300, (SymbolId)1302 },
			{ (SymbolId)1302, (SymbolId)1300 },
			{ (SymbolId)1301, (SymbolId)1303 },
			{ (SymbolId)1303, (SymbolId)1301 },
			{ (SymbolId)1304, (SymbolId)1306 },
			{ (SymbolId)1306, (SymbolId)1304 },
			{ (SymbolId)1305, (SymbolId)1307 },
			{ (SymbolId)1307, (SymbolId)1305 },
			{ (SymbolId)1308, (SymbolId)1309 },
			{ (SymbolId)1309, (SymbolId)1308 },
			{ (SymbolId)1310, (SymbolId)1311 },
			{ (SymbolId)1311, (SymbolId)1310 },
			{ (SymbolId)1312, (SymbolId)1313 },
			{ (SymbolId)1313, (SymbolId)1312 },
			{ (SymbolId)1314, (SymbolId)1315 },
			{ (SymbolId)1315, (SymbolId)1314 },
			{ (SymbolId)1225, (SymbolId)1227 },
			{ (SymbolId)1227, (SymbolId)1225 },
			{ (SymbolId)1228, (SymbolId)1226 },
			{ (SymbolId)1226, (SymbolId)1228 },
			{ (SymbolId)1229, (SymbolId)1231 },
			{ (SymbolId)1231, (SymbolId)1229 },
			{ (SymbolId)1232, (SymbolId)1230 },
			{ (SymbolId)1230, (SymbolId)1232 },
			{ (SymbolId)1233, (SymbolId)1241 },
			{ (SymbolId)1241, (SymbolId)1233 },
			{ (SymbolId)1234, (SymbolId)1242 },
			{ (SymbolId)1242, (SymbolId)1234 },
			{ (SymbolId)1235, (SymbolId)1246 },
			{ (SymbolId)1246, (SymbolId)1235 },
			{ (SymbolId)1236, (SymbolId)1245 },
			{ (SymbolId)1245, (SymbolId)1236 },
			{ (SymbolId)1237, (SymbolId)1243 },
			{ (SymbolId)1243, (SymbolId)1237 },
			{ (SymbolId)1238, (SymbolId)1244 },
			{ (SymbolId)1244, (SymbolId)1238 },
			{ (SymbolId)1239, (SymbolId)1248 },
			{ (SymbolId)1248, (SymbolId)1239 },
			{ (SymbolId)1240, (SymbolId)1247 },
			{ (SymbolId)1247, (SymbolId)1240 },
		};

		// dictionary for the symbol ids which are used for switching the kw layer
		private readonly Dictionary<SymbolId, SymbolId> kwLayerSymIdPairs = new Dictionary<SymbolId, SymbolId>
		{
			{ (SymbolId)1000, (SymbolId)1001 },
			{ (SymbolId)1001, (SymbolId)1000 },
			{ (SymbolId)1002, (SymbolId)1003 },
			{ (SymbolId)1003, (SymbolId)1002 },
			{ (SymbolId)1004, (SymbolId)1005 },
			{ (SymbolId)1005, (SymbolId)1004 },
			{ (SymbolId)1006, (SymbolId)1007 },
			{ (SymbolId)1007, (SymbolId)1006 },
			{ (SymbolId)1009, (SymbolId)1010 },
			{ (SymbolId)1010, (SymbolId)1009 },
			{ (SymbolId)1012, (SymbolId)1013 },
			{ (SymbolId)1013, (SymbolId)1012 },
			{ (SymbolId)1015, (SymbolId)1016 },
			{ (SymbolId)1016, (SymbolId)1015 },
			{ (SymbolId)1017, (SymbolId)1018 },
			{ (SymbolId)1018, (SymbolId)1017 },
			{ (SymbolId)1019, (SymbolId)1020 },
			{ (SymbolId)1020, (SymbolId)1019 },
			{ (SymbolId)1021, (SymbolId)1022 },
			{ (SymbolId)1022, (SymbolId)1021 },
			{ (SymbolId)1023, (SymbolId)1024 },
			{ (SymbolId)1024, (SymbolId)1023 },
			{ (SymbolId)1044, (SymbolId)1045 },
			{ (SymbolId)1045, (SymbolId)1044 },
			{ (SymbolId)1053, (SymbolId)1054 },
			{ (SymbolId)1054, (SymbolId)1053 },
			{ (SymbolId)1055, (SymbolId)1056 },
			{ (SymbolId)1056, (SymbolId)1055 },
			{ (SymbolId)1060, (SymbolId)1061 },
			{ (SymbolId)1061, (SymbolId)1060 },
			{ (SymbolId)1063, (SymbolId)1065 },
			{ (SymbolId)1065, (SymbolId)1063 },
			{ (SymbolId)1064, (SymbolId)1066 },
			{ (SymbolId)1066, (SymbolId)1064 },
			{ (SymbolId)1067, (SymbolId)1068 },
			{ (SymbolId)1068, (SymbolId)1067 },
			{ (SymbolId)1069, (SymbolId)1070 },
			{ (SymbolId)1070, (SymbolId)1069 },
			{ (SymbolId)1201, (SymbolId)1202 },
			{ (SymbolId)1202, (SymbolId)1201 },
			{ (SymbolId)1203, (SymbolId)1204 },
			{ (SymbolId)1204, (SymbolId)1203 },
			{ (SymbolId)1205, (SymbolId)1206 },
			{ (SymbolId)1206, (SymbolId)1205 },
			{ (SymbolId)1207, (SymbolId)1208 },
			{ (SymbolId)1208, (SymbolId)1207 },
			{ (SymbolId)1209, (SymbolId)1210 },
			{ (SymbolId)1210, (SymbolId)1209 },
			{ (SymbolId)1211, (SymbolId)1212 },
			{ (SymbolId)1212, (SymbolId)1211 },
			{ (SymbolId)1213, (SymbolId)1214 },
			{ (SymbolId)1214, (SymbolId)1213 },
			{ (SymbolId)1216, (SymbolId)1217 },
			{ (SymbolId)1217, (SymbolId)1216 },
			{ (SymbolId)1219, (SymbolId)1220 },
			{ (SymbolId)1220, (SymbolId)1219 },
			{ (SymbolId)1221, (SymbolId)1222 },
			{ (SymbolId)1222, (SymbolId)1221 },
			{ (SymbolId)1225, (SymbolId)1228 },
			{ (SymbolId)1228, (SymbolId)1225 },
			{ (SymbolId)1226, (SymbolId)1227 },
			{ (SymbolId)1227, (SymbolId)1226 },
			{ (SymbolId)1229, (SymbolId)1232 },
			{ (SymbolId)1232, (SymbolId)1229 },
			{ (SymbolId)1230, (SymbolId)1231 },
			{ (SymbolId)1231, (SymbolId)1230 },
			{ (SymbolId)1233, (SymbolId)1234 },
			{ (SymbolId)1234, (SymbolId)1233 },
			{ (SymbolId)1235, (SymbolId)1236 },
			{ (SymbolId)1236, (SymbolId)1235 },
			{ (SymbolId)1237, (SymbolId)1238 },
			{ (SymbolId)1238, (SymbolId)1237 },
			{ (SymbolId)1239, (SymbolId)1240 },
			{ (SymbolId)1240, (SymbolId)1239 },
			{ (SymbolId)1241, (SymbolId)1242 },
			{ (SymbolId)1242, (SymbolId)1241 },
			{ (SymbolId)1243, (SymbolId)1244 },
			{ (SymbolId)1244, (SymbolId)1243 },
			{ (SymbolId)1245, (SymbolId)1246 },
			{ (SymbolId)1246, (SymbolId)1245 },
			{ (SymbolId)1247, (SymbolId)1248 },
			{ (SymbolId)1248, (SymbolId)1247 },
			{ (SymbolId)1300, (SymbolId)1302 },
			{ (SymbolId)1302, (SymbolId)1300 },
			{ (SymbolId)1301, (SymbolId)1303 },
			{ (SymbolId)1303, (SymbolId)1301 },
			{ (SymbolId)1304, (SymbolId)1306 },
			{ (SymbolId)1306, (SymbolId)1304 },
			{ (SymbolId)1305, (SymbolId)1307 },
			{ (SymbolId)1307, (SymbolId)1305 },
			{ (SymbolId)1308, (SymbolId)1309 },
			{ (SymbolId)1309, (SymbolId)1308 },
			{ (SymbolId)1310, (SymbolId)1311 },
			{ (SymbolId)1311, (SymbolId)1310 },
			{ (SymbolId)1312, (SymbolId)1313 },
			{ (SymbolId)1313, (SymbolId)1312 },
			{ (SymbolId)1314, (SymbolId)1315 },
			{ (SymbolId)1315, (SymbolId)1314 },
		};

		// dictionary for the nr as which are used for switching the kw layer - only specific jacquard patterns use needle actions which need to be changed
		private Dictionary<NeedleActionId, NeedleActionId> kwNeedleActionPairs = new Dictionary<NeedleActionId, NeedleActionId>
		{
			{ (NeedleActionId)134, (NeedleActionId)135 },
			{ (NeedleActionId)135, (NeedleActionId)134 }
		};

		// dictionary for the stitch lengths which are used for switching the kw layer
		private readonly Dictionary<Key16, Key16> kwStitchLengthPairs = new Dictionary<Key16, Key16>
		{
			{ (Key16)550, (Key16)750 },
			{ (Key16)750, (Key16)550 },
			{ (Key16)650, (Key16)850 },
			{ (Key16)850, (Key16)650 },
			{ (Key16)5350, (Key16)5550 },
			{ (Key16)5550, (Key16)5350 },
			{ (Key16)5450, (Key16)5650 },
			{ (Key16)5650, (Key16)5450 },
		};
	}
}
