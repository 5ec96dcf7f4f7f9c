/*
 * Converts the knitting elements of a pattern region to a 1x1 technique, with a stretch factor
 * deciding between the 1x1 and 1x2 variants. Create1x1KeRegion copies a region under a new kind
 * and stores its first and last row indices in fields. ReplaceKeData and
 * ReplaceKeDataDesignTechnic then read those fields, so it has to run first. SetFormModuleKeys and
 * AdjustRacking each take an explicit inclusive row range and rewrite needle keys and racking
 * values in place. The fields firstColumnInside, keData and designState are also shared state, set
 * outside these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	internal partial class Technic1x1 : ITechnic1x1
	{
		/// <summary>
		/// Rewrites every nonzero form module key in rows firstRowIndex..lastRowIndex inclusive,
		/// keeping its unflagged key and mirror kind and changing only the technology. A positive
		/// stretchFactor gives OneX2 and zero or negative gives OneX1. Every matching row is
		/// written back, even if nothing in it changed.
		/// </summary>
		private void SetFormModuleKeys(IStateDataBase state, int firstRowIndex, int lastRowIndex, int stretchFactor)
		{
			foreach (IRowData row in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
			{
				INeedleDataFormModuleKeyRw keData = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

				for (int i = 0; i < keData.Length; i++)
				{
					// A key of zero means the needle has no form module, so it is left as it is.
					if (keData[i].Key > 0)
					{
						if (stretchFactor > 0)
						{
							keData[i] = new KeKey16(keData[i].UnFlaggedKey, KnittingTechnology.OneX2, keData[i].MirrorKind);
						}
						else
						{				 
							keData[i] = new KeKey16(keData[i].UnFlaggedKey, KnittingTechnology.OneX1, keData[i].MirrorKind);
						}
					}
				}
			
				row.Set(NeedleDataKind.FormModuleKey, keData);
			}
		}

		/// <summary>
		/// Scales the three racking values of each row in the inclusive range by the stretch. Null
		/// and zero values are skipped and not written back.
		/// </summary>
		private void AdjustRacking(IStateDataBase state, int firstRowIndex, int lastRowIndex, int stretchFactor)
		{
			if (stretchFactor > 0)
			{
				// Stretching multiplies by stretchFactor + 1, e.g. stretchFactor 1 gives factor 2,
				// so a rear racking of 3 becomes 6.
				sbyte factor = (sbyte)(stretchFactor + 1);

				foreach (IRowData row in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
				{
					IControlDataRackingRearValueRw backValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
					if (backValue.Value != null && (int)backValue.Value != 0)
					{
						backValue.SetValue((sbyte)((int?)backValue.Value * factor));
						row.Set(ControlDataKind.RackingRearValue, backValue);
					}

					IControlDataRackingAdditionalFrontValueRw frontValue = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
					if (frontValue.Value != null && (int)frontValue.Value != 0)
					{
						frontValue.SetValue((sbyte)((int?)frontValue.Value * factor));
						row.Set(ControlDataKind.RackingAdditionalFrontValue, frontValue);
					}

					IControlDataRackingAdditionalRearValueRw backSecondValue = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
					if (backSecondValue.Value != null && (int)backSecondValue.Value != 0)
					{
						backSecondValue.SetValue((sbyte)((int?)backSecondValue.Value * factor));
						row.Set(ControlDataKind.RackingAdditionalRearValue, backSecondValue);
					}
				}
			}
			else
			{
				// Shrinking divides by |stretchFactor - 1|, e.g. stretchFactor -1 gives factor 2,
				// so 6 becomes 3. A stretchFactor of 0 gives factor 1, which leaves the values
				// unchanged. Integer division truncates toward zero, so -3 becomes -1.
				sbyte factor = (sbyte)Math.Abs(stretchFactor - 1);

				foreach (IRowData row in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
				{
					IControlDataRackingRearValueRw backValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
					if (backValue.Value != null && (int)backValue.Value != 0)
					{
						backValue.SetValue((sbyte)((int?)backValue.Value / factor));
						row.Set(ControlDataKind.RackingRearValue, backValue);
					}

					IControlDataRackingAdditionalFrontValueRw frontValue = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
					if (frontValue.Value != null && (int)frontValue.Value != 0)
					{
						frontValue.SetValue((sbyte)((int?)frontValue.Value / factor));
						row.Set(ControlDataKind.RackingAdditionalFrontValue, frontValue);
					}

					IControlDataRackingAdditionalRearValueRw backSecondValue = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
					if (backSecondValue.Value != null && (int)backSecondValue.Value != 0)
					{
						backSecondValue.SetValue((sbyte)((int?)backSecondValue.Value / factor));
						row.Set(ControlDataKind.RackingAdditionalRearValue, backSecondValue);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the module has no state data. Otherwise it copies the region of kind
		/// regionKind, gives the copy regionKindNew, and records the copy's row span in
		/// firstRowOfRegion and lastRowOfRegion.
		/// </summary>
		private bool Create1x1KeRegion(IModuleData ke, ModuleRegionKind regionKind, ModuleRegionKind regionKindNew)
		{
			IModuleStateData keState = ke.StateData;
			if (keState == null)
			{
				return false;
			}

			IModuleRegionData keRegionData = keState.Regions.FirstOrDefault(entry => entry.RegionKind == regionKind);
			
			IModuleRegionData regionData = keState.CopyRegion(keRegionData);
			regionData.RegionKind = regionKindNew;
		
			// First and Last throw if no row carries the copied region's key. The span is
			// inclusive and runs from the first to the last row that has that key.
			firstRowOfRegion = keState.Rows.First(a => a.RegionOrSinglePatternKey.Key == regionData.Key.Key).RowIndex;
			lastRowOfRegion = keState.Rows.Last(a => a.RegionOrSinglePatternKey.Key == regionData.Key.Key).RowIndex;
			
			ke.StateData.UpdateTransactionClient();
			return true;
		}

		/// <summary>
		/// Replaces every needle in the recorded region span that uses keKey with the design data
		/// of keNew and moves the needle to newKey. Manual design modules are left untouched.
		/// </summary>
		private void ReplaceKeData(IStateDataBase state, IRegionizedModuleData keNew, KeKey16 keKey, KeKey16 newKey, int stretchFactor)
		{
			if (keNew.ModuleType != ModuleTypes.ManualDesignModule)
			{
				// The design rows are indexed by each needle's Y offset, so their order in
				// StateData.Rows decides which design row a needle reads.
				List<IRowData> designRows = keNew.StateData.Rows.ToList().FindAll(entry => entry.IsDesignRow);

				foreach (IRowData row in state.Rows.Where(entry => entry.RowIndex >= firstRowOfRegion && entry.RowIndex <= lastRowOfRegion))
				{
					INeedleDataSymbolIdRw symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
					INeedleDataKeOffsetYRw offsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
					INeedleDataKeOffsetXRw offsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
					INeedleDataKeKeyRw formModulKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
					INeedleDataColorIndexFrontRw colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
					INeedleDataColorIndexRearRw colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
					INeedleDataStitchLengthIndexFrontRw stitchLengthFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
					INeedleDataStitchLengthIndexRearRw stitchLengthRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
					INeedleDataStitchLengthSecondFrontRw stitchLengthSecondFront = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
					INeedleDataStitchLengthSecondRearRw stitchLengthSecondRear = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();

					// The needle scan starts at firstColumnInside and runs to the last needle of
					// the state.
					int designRowCount = designRows.Count;

					for (int i = firstColumnInside; i < state.NrOfNeedles; i++)
					{
						// find all needles with searched keKey
						if (formModulKey[i].Key == keKey.Key)
						{
										
							int offsetYnew = offsetY[i];
							int offsetXnew = offsetX[i];

							// With no stretch, the X offset is mapped onto the new design around
							// the hotspots. For example, offset 10, old hotspot 4 and new hotspot
							// 2 give (10 - 4) / 2 + 2 = 5. If no KeInfo matches keKey, the old
							// offset is kept.
							if (stretchFactor <= 0)
							{
								// stretch needles with new kejacquard
								KeInfo keInfo = keData.FirstOrDefault(a => keKey.Key == a.key.Key);
								
								if (keInfo != null)
								{
									offsetXnew = (offsetXnew - keInfo.hotspotOffsetXDesign) / 2 +
									              keInfo.hotspotOffsetXDesignNew;
								}
							}
							
							// A needle whose Y offset lies beyond the design rows keeps all of its
							// old data, including its old key.
							if (offsetYnew < designRowCount)
							{
								IRowData keRow = designRows[offsetYnew];

								INeedleDataSymbolId keSymbolId = keRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

								INeedleDataColorIndexFront keColorFront =
									keRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);

								INeedleDataColorIndexRear keColorRear =
									keRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

								INeedleDataStitchLengthIndexFront keStitchLengthFront =
									keRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);

								INeedleDataStitchLengthIndexRear keStitchLengthRear =
									keRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);

								INeedleDataStitchLengthSecondFront keStitchLengthSecondFront =
									keRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront);

								INeedleDataStitchLengthSecondRear keStitchLengthSecondRear =
									keRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);

								symbolId[i] = keSymbolId[offsetXnew];
							
								// A design color with key 0 is treated as no color, so the needle
								// keeps its current front color.
								if (keColorFront[offsetXnew].Key != 0)
								{
									colorFront[i] = keColorFront[offsetXnew];
								}

								if (keColorRear[offsetXnew].Key != 0)
								{
									colorRear[i] = keColorRear[offsetXnew];
								}

								formModulKey[i] = newKey;
								offsetX[i] = (ushort)offsetXnew;
								// Stitch lengths are copied without a zero check, so design values
								// of zero overwrite the existing ones.
								stitchLengthFront[i] = keStitchLengthFront[offsetXnew];
								stitchLengthRear[i] = keStitchLengthRear[offsetXnew];
								stitchLengthSecondFront[i] = keStitchLengthSecondFront[offsetXnew];
								stitchLengthSecondRear[i] = keStitchLengthSecondRear[offsetXnew];
							}
						}
					}
					
					// Only the arrays a write marked as modified are stored back on the row.
					if (symbolId.IsModified) 
						row.Set(NeedleDataKind.SymbolId, symbolId);
					
					if (formModulKey.IsModified)
						row.Set(NeedleDataKind.KeKey, formModulKey);
					
					if (offsetX.IsModified)
						row.Set(NeedleDataKind.KeOffsetX, offsetX);
					
					if (colorFront.IsModified)
						row.Set(NeedleDataKind.ColorIndexFront, colorFront);

					if (colorRear.IsModified)
						row.Set(NeedleDataKind.ColorIndexRear, colorRear);

					if (stitchLengthFront.IsModified)
						row.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthFront);

					if (stitchLengthRear.IsModified)
						row.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRear);

					if (stitchLengthSecondFront.IsModified)
						row.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFront);

					if (stitchLengthSecondRear.IsModified)
						row.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear);
				}
			}
		}

		/// <summary>
		/// Hands the region's key replacement to the service for the region's jacquard subtype,
		/// using the designState field and the span recorded by Create1x1KeRegion. Any other
		/// subtype does nothing.
		/// </summary>
		private void ReplaceKeDataDesignTechnic(IRegionizedModuleData keDataOfRegion, KeInfo info)
		{
			if (keDataOfRegion.ModuleSubType == ModuleSubTypes.FadeInOutJacquard)
			{
				// Fade in/out transitions get the row span, the starting column and the old and
				// new keys from info.
				DependencyInjectionFactory.GetInstance<IJacquardTransitionDesign>().ReplaceTransition(designState, firstRowOfRegion, lastRowOfRegion, firstColumnInside, keDataOfRegion, info.key, info.newKey);
			}

			if (keDataOfRegion.ModuleSubType == ModuleSubTypes.FadeOutJacquard)
			{
				// Fade-out jacquard replaces keys by the technology of the region's key alone, not
				// by the span or info.
				DependencyInjectionFactory.GetInstance<IFadeOutJacquard>().ReplaceFadeOutJacquardKeKeys(designState, keDataOfRegion.Key.KnittingTechnology);
			}
		}
	}
}
