/*
 * Part of RowData that edits, copies and queries a row's per-needle data, which usedNeedleData
 * holds as one NeedleDataBase per NeedleDataKind. The edits share one pattern. Each fetches a
 * writeable instance of a kind, changes it, and stores that instance back under the same key.
 * UndoRemoveNeedles2, CopyNeedleDataTo and CreateEmptyNeedleActionAndColor then set
 * isVisualSymbolBufferDirty, because the VisualSymbol kind is derived data they never touch.
 * UpdateVisualSymbolIds rebuilds that kind from symbol ids and front and rear needle actions and
 * clears the flag. The remaining methods test one position for emptiness, or scan the row's symbol
 * ids for fixed ids to classify the row and cut it into repeat segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.State
{
	internal partial class RowData : IRowData
	{
		/// <summary>
		/// Re-inserts needle entries at insertSpans in every stored kind except VisualSymbol,
		/// filling each inserted entry with that kind's value from the parent state's
		/// DefaultNeedleData. Kinds that have no case in the switch are written back without any
		/// insertion.
		/// </summary>
		public void UndoRemoveNeedles2(List<PhxSpan<int>> insertSpans, bool considerRacking)
		{
			var def = parentState.DefaultNeedleData;
			// Works on a snapshot of the keys, so the loop can assign to usedNeedleData while it
			// walks them.
			var kindsTemp = new NeedleDataKind[usedNeedleData.Keys.Count];
			usedNeedleData.Keys.CopyTo(kindsTemp, 0);
			foreach (NeedleDataKind kind in kindsTemp)
			{
				// VisualSymbol is not shifted here. It is marked dirty at the end and rebuilt by
				// UpdateVisualSymbolIds.
				if (kind == NeedleDataKind.VisualSymbol) continue;
				var writeable = usedNeedleData[kind].GetWriteable();
				switch (kind)
				{
					case NeedleDataKind.SymbolId:
						var n1 = (NeedleDataSymbolId)writeable;
						n1.Insert(insertSpans, def.DefaultSymbolIdValue);
						break;
					case NeedleDataKind.ColorIndexFront:
						var n2 = (NeedleDataColorIndexFront)writeable;
						n2.Insert(insertSpans, def.DefaultColorIndexFrontValue);
						break;
					case NeedleDataKind.ColorIndexRear:
						var n3 = (NeedleDataColorIndexRear)writeable;
						n3.Insert(insertSpans, def.DefaultColorIndexRearValue);
						break;
					case NeedleDataKind.FormBorderColorKey:
						var n4 = (NeedleDataFormFormBorderColorKey)writeable;
						n4.Insert(insertSpans, def.DefaultFormBorderColorKeyValue);
						break;
					case NeedleDataKind.FormMarkKey:
						var n5 = (NeedleDataFormMarkKey)writeable;
						n5.Insert(insertSpans, def.DefaultFormMarkKeyValue);
						break;
					case NeedleDataKind.KeKey:
						var n6 = (NeedleDataKeKey)writeable;
						n6.Insert(insertSpans, def.DefaultKeKeyValue);
						break;
					case NeedleDataKind.FormFadeoutKey:
						var n7 = (NeedleDataFormFadeoutKey)writeable;
						n7.Insert(insertSpans, def.DefaultRasterFadeoutKeyValue);
						break;
					case NeedleDataKind.FormReferenceKey:
						var n8 = (NeedleDataFormReferenceReferenceKey)writeable;
						n8.Insert(insertSpans, def.DefaultRasterFormKeyValue);
						break;
					case NeedleDataKind.StitchLengthIndexFront:
						var n9 = (NeedleDataStitchLengthIndexFront)writeable;
						n9.Insert(insertSpans, def.DefaultStitchLengthIndexFrontValue);
						break;
					case NeedleDataKind.StitchLengthIndexRear:
						var n10 = (NeedleDataStitchLengthIndexRear)writeable;
						n10.Insert(insertSpans, def.DefaultStitchLengthIndexRearValue);
						break;
					case NeedleDataKind.NeedleActionFront:
						var n11 = (NeedleDataNeedleActionFront)writeable;
						n11.Insert(insertSpans, def.DefaultNeedleActionFrontValue);
						break;
					case NeedleDataKind.NeedleActionRear:
						var n12 = (NeedleDataNeedleActionRear)writeable;
						n12.Insert(insertSpans, def.DefaultNeedleActionRearValue);
						break;
					case NeedleDataKind.KeOffsetX:
						var n13 = (NeedleDataKeOffsetX)writeable;
						n13.Insert(insertSpans, def.DefaultKeOffsetXValue);
						break;
					case NeedleDataKind.KeOffsetY:
						var n14 = (NeedleDataKeOffsetY)writeable;
						n14.Insert(insertSpans, def.DefaultKeOffsetYValue);
						break;
					case NeedleDataKind.CaOffsetX:
						var n15 = (NeedleDataCaOffsetX)writeable;
						n15.Insert(insertSpans, def.DefaultCaOffsetXValue);
						break;
					case NeedleDataKind.CaOffsetY:
						var n16 = (NeedleDataCaOffsetY)writeable;
						n16.Insert(insertSpans, def.DefaultCaOffsetYValue);
						break;
					case NeedleDataKind.StitchLengthSecondFront:
						var n17 = (NeedleDataStitchLengthSecondFront)writeable;
						n17.Insert(insertSpans, def.DefaultStitchLengthSecondFrontValue);
						break;
					case NeedleDataKind.StitchLengthSecondRear:
						var n18 = (NeedleDataStitchLengthSecondRear)writeable;
						n18.Insert(insertSpans, def.DefaultStitchLengthSecondRearValue);
						break;
					// other version: case NeedleDataKind.NeedleAllocation: (no such kind here)
						// var n19 = (NeedleDataNeedleAllocation)writeable;
						// n19.Insert(insertSpans, def.DefaultNeedleAllocationValue);
						// break;
					// other version: case NeedleDataKind.NeedleAllocationYarnPath1: (no such kind here)
						// var n20 = (NeedleDataNeedleAllocationYarnPath1)writeable;
						// n20.Insert(insertSpans, def.DefaultNeedleAllocationValue);
						// break;
					// other version: case NeedleDataKind.NeedleAllocationYarnPath2: (no such kind here)
						// var n21 = (NeedleDataNeedleAllocationYarnPath2)writeable;
						// n21.Insert(insertSpans, def.DefaultNeedleAllocationValue);
						// break;
					// other version: case NeedleDataKind.NeedleAllocationYarnPath3: (no such kind here)
						// var n22 = (NeedleDataNeedleAllocationYarnPath3)writeable;
						// n22.Insert(insertSpans, def.DefaultNeedleAllocationValue);
						// break;
					case NeedleDataKind.SystemModificationFront:
						var n23 = (NeedleDataSystemModificationFront)writeable;
						n23.Insert(insertSpans, def.DefaultSystemModificationFrontValue);
						break;
					case NeedleDataKind.SystemModificationRear:
						var n24 = (NeedleDataSystemModificationRear)writeable;
						n24.Insert(insertSpans, def.DefaultSystemModificationRearValue);
						break;
					case NeedleDataKind.FormModuleKey:
						var n25 = (NeedleDataFormModuleKey)writeable;
						n25.Insert(insertSpans, def.DefaultFormModuleKey);
						break;
					case NeedleDataKind.FormModuleKeyL1:
						var n26 = (NeedleDataFormModuleKeyL1)writeable;
						n26.Insert(insertSpans, def.DefaultFormModuleKeyL1);
						break;
					case NeedleDataKind.DeleteFlags:
						var n27 = (NeedleDataDeleteFlags)writeable;
						n27.Insert(insertSpans, def.DefaultDeleteFlagsValue);
						break;
					case NeedleDataKind.FormFlags:
						var n28 = (NeedleDataFormFlags)writeable;
						n28.Insert(insertSpans, def.DefaultFormFlagsValue);
						break;
					case NeedleDataKind.FormFlagsL1:
						var n29 = (NeedleDataFormFlagsL1)writeable;
						n29.Insert(insertSpans, def.DefaultFormFlagsL1Value);
						break;
					case NeedleDataKind.TransferBlocking:
						var n30 = (NeedleDataTransferBlocking)writeable;
						n30.Insert(insertSpans, def.DefaultTransferBlockingValue);
						break;
					case NeedleDataKind.ProtectionFlag:
						var n31 = (NeedleDataProtectionFlag)writeable;
						n31.Insert(insertSpans, def.DefaultProtectionFlagValue);
						break;
					case NeedleDataKind.ChangedFlag:
						var n32 = (NeedleDataChangedFlag)writeable;
						n32.Insert(insertSpans, def.DefaultChangedFlagValue);
						break;
					case NeedleDataKind.JacquardKey:
						var n33 = (NeedleDataJacquardKey)writeable;
						n33.Insert(insertSpans, def.DefaultJacquardKeyValue);
						break;
					case NeedleDataKind.YcDefinitionColorKeyFront:
						var n34 = (NeedleDataYcDefinitionColorKeyFront)writeable;
						n34.Insert(insertSpans, def.DefaultYcDefinitionColorKeyFrontValue);
						break;
					case NeedleDataKind.YcDefinitionColorKeyRear:
						var n35 = (NeedleDataYcDefinitionColorKeyRear)writeable;
						n35.Insert(insertSpans, def.DefaultYcDefinitionColorKeyRearValue);
						break;
					case NeedleDataKind.TechnicInsertion:
						var n36 = (NeedleDataTechnicInsertion)writeable;
						n36.Insert(insertSpans, def.DefaultTechnicInsertionValue);
						break;
					case NeedleDataKind.ExpandFlags:
						var n37 = (NeedleDataExpandFlag)writeable;
						n37.Insert(insertSpans, def.DefaultExpandFlagValue);
						break;
					case NeedleDataKind.FormPieceSeparation:
						var n38 = (NeedleDataFormPieceSeparation)writeable;
						n38.Insert(insertSpans, def.DefaultFormPieceSeparationValue);
						break;
					// Selection kinds are restored as unselected rather than taking a value from
					// the default needle data.
					// other version: case NeedleDataKind.Selection: (no such kind here)
						// var n39 = (NeedleDataSelectionSelected)writeable;
						// n39.Insert(insertSpans, SelectionKind.None);
						// break;
					// other version: case NeedleDataKind.SelectionHighlighted: (no such kind here)
					// other version: case NeedleDataKind.SelectionMarked: (no such kind here)
						// var n53 = (NeedleDataBase<SelectionKind>)writeable;
						// n53.Insert(insertSpans, SelectionKind.None);
						// break;
					case NeedleDataKind.SourceRow:
						var n40 = (NeedleDataSourceRow)writeable;
						n40.Insert(insertSpans, def.DefaultSourceRowValue);
						break;
					case NeedleDataKind.SourceNeedle:
						var n41 = (NeedleDataSourceNeedle)writeable;
						n41.Insert(insertSpans, def.DefaultSourceNeedleValue);
						break;
					case NeedleDataKind.Transparency:
						var n42 = (NeedleDataTransparency)writeable;
						n42.Insert(insertSpans, def.DefaultTransparencyValue);
						break;
					case NeedleDataKind.NeedleRangeMarks:
						var n43 = (NeedleDataRangeMarks)writeable;
						n43.Insert(insertSpans, def.DefaultRangeMarkValue);
						break;
					// other version: case NeedleDataKind.RangeMarkL1: (no such kind here)
						// var n54 = (NeedleDataBase<NeedleRangeMark>)writeable;
						// n54.Insert(insertSpans, def.DefaultRangeMarkValue);
						// break;
					// other version: case NeedleDataKind.ShapeLineRightKey: (no such kind here)
						// var n44 = (NeedleDataShapeLineKeyRight)writeable;
						// n44.Insert(insertSpans, def.DefaultShapeLineKeyRightValue);
						// break;
					// other version: case NeedleDataKind.ShapeLineTopKey: (no such kind here)
						// var n45 = (NeedleDataShapeLineKeyTop)writeable;
						// n45.Insert(insertSpans, def.DefaultShapeLineKeyTopValue);
						// break;
					// other version: case NeedleDataKind.ShapeLineBottomKey: (no such kind here)
						// var n46 = (NeedleDataShapeLineKeyBottom)writeable;
						// n46.Insert(insertSpans, def.DefaultShapeLineKeyBottomValue);
						// break;
					case NeedleDataKind.YarnArea:
						var n47 = (NeedleDataYarnArea)writeable;
						n47.Insert(insertSpans, def.DefaultYarnAreaValue);
						break;
					case NeedleDataKind.DesignVisualRow:
						var n48 = (NeedleDataDesignVisualRow)writeable;
						n48.Insert(insertSpans, def.DefaultDesignVisualRowValue);
						break;
					// other version: case NeedleDataKind.WarpYcColorKeyKey: (no such kind here)
						// var n49 = (NeedleDataWarpYcColorKeyKey)writeable;
						// n49.Insert(insertSpans, def.DefaultWarpYcColorKeyValue);
						// break;
					case NeedleDataKind.WarpRotation:
						var n50 = (NeedleDataWarpRotation)writeable;
						n50.Insert(insertSpans, def.DefaultWarpRotationValue);
						break;
					case NeedleDataKind.RowLayer:
						var n51 = (NeedleDataRowLayer)writeable;
						n51.Insert(insertSpans, def.DefaultRowLayerValue);
						break;
					case NeedleDataKind.Distortions:
						var n52 = (NeedleDataDistortions)writeable;
						n52.Insert(insertSpans, def.DefaultDistortionsValue);
						break;
				}

				// Stores the instance that received the insert, so the row holds the changed data
				// whether or not GetWriteable returned the same object it was called on.
				usedNeedleData[kind] = (NeedleDataBase)writeable;
			}

			// The symbol-id and needle-action kinds may have shifted, so the derived visual
			// symbols no longer match them.
			isVisualSymbolBufferDirty = true;
		}

		/// <summary>
		/// Rebuilds the VisualSymbol buffer: for each needle it uses the needle's own symbol id
		/// when that id is nonzero, otherwise it looks up NeedleDataConverter.Cache by the front
		/// and rear needle action. When it is done it clears isVisualSymbolBufferDirty.
		/// </summary>
		public void UpdateVisualSymbolIds()
		{
			SymbolId[] symbolIds;
			bool directData = false;
			// The buffer is 80 entries longer than the needle count, and needle idx is written at
			// idx + 40. That leaves 40 slots in front of needle 0 that this loop never writes.
			var nrOfNeedles = parentState.NrOfNeedles + 80;
			needleActionCache = null;

			// A buffer that is missing or has the wrong length is replaced by a new one. One of
			// the right length is reused in place through OpenDirectData and must be closed again
			// after the loop.
			if (!usedNeedleData.TryGetValue(NeedleDataKind.VisualSymbol, out var bufferRaw) ||
			    (bufferRaw.Length != nrOfNeedles))
			{
				symbolIds = new SymbolId[nrOfNeedles];
				usedNeedleData[NeedleDataKind.VisualSymbol] = new NeedleDataVisualSymbol(symbolIds);
			}
			else
			{
				symbolIds = ((NeedleDataVisualSymbol)bufferRaw).OpenDirectData();
				directData = true;
			}

			GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFront);
			GetOrDefault<NeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRear);
			GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var needleSymbolIds);
			NeedleDataConverter.SymbolDefinition[] symbolDefinitionCache = NeedleDataConverter.Cache;

			// The loop length comes from the front needle-action buffer. Both action buffers are
			// indexed with the same idx.
			for (int idx = 0; idx < needleActionFront.Length; idx++)
			{
				int visualSymbolIdx = idx + 40;
				// A symbol id of 0 counts as "no symbol", so the action-based symbol is used
				// instead.
				if (needleSymbolIds != null && needleSymbolIds[idx] != 0)
				{
					symbolIds[visualSymbolIdx] = needleSymbolIds[idx];
				}
				else
				{
					// Packs the front action into the high byte and the rear action into the low
					// byte. For example, front 3 and rear 5 give (3 << 8) | 5 = 773.
					var cacheIdx = (ushort)((((ushort)needleActionFront[idx]) << 8) | (ushort)needleActionRear[idx]);

					symbolIds[visualSymbolIdx] = symbolDefinitionCache[cacheIdx].AuxiliaryId;
				}
			}

			// Only a reused buffer was opened with OpenDirectData. A newly created one is already
			// stored in usedNeedleData and needs no closing.
			if (directData)
			{
				((NeedleDataVisualSymbol)bufferRaw).CloseDirectData(true);
			}

			isVisualSymbolBufferDirty = false;
		}

		/// <summary>
		/// Clears the selection kind through Set with null, the same call CopyNeedleDataTo uses to
		/// drop kinds that the source row lacks.
		/// </summary>
		public void RemoveNeedleSelection()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.Selection))
			{
				Set(NeedleDataKind.Selection, null);
			}
		}

		[NotNull]
		private DefaultNeedleData DefaultNeedleData => parentState.DefaultNeedleData;


		/// <summary>
		/// Forwards to the RowData overload with withUndo left false.
		/// </summary>
		public void CopyNeedleDataTo(IRowData targetRow)
		{
			var targetRowball = targetRow as RowData;
			CopyNeedleDataTo(targetRowball);
		}

		/// <summary>
		/// Makes targetRow's kinds follow this row. Kinds that only the target has are cleared
		/// through Set(kind, null). Every other kind except VisualSymbol is deep-cloned with
		/// PhxClone. withUndo chooses between Set and a direct write to the target's dictionary.
		/// </summary>
		public void CopyNeedleDataTo(RowData targetRow, bool withUndo = false)
		{
			// UsedNeedleData returns a key array, so calling Set on the target inside ForEach does
			// not enumerate its live dictionary.
			targetRow.UsedNeedleData
				.Where(needleDataKind  => !UsedNeedleData.Contains(needleDataKind))
				.ForEach(needleDataKind => targetRow.Set(needleDataKind, null));

			foreach (var usedNeedleDataKind in UsedNeedleData)
			{
				if (usedNeedleDataKind == NeedleDataKind.VisualSymbol) continue;
				var clone = (NeedleDataBase)GetOrDefault(usedNeedleDataKind).PhxClone();
				// A zero-length clone is skipped. If the target already had that kind, it keeps
				// its old data for it.
				if (clone.Length > 0)
				{
					if (withUndo == true)
					{
						targetRow.Set(usedNeedleDataKind, clone);
					}
					else
					{
						targetRow.usedNeedleData[usedNeedleDataKind] = clone;
					}
				}
			}

			// VisualSymbol was not copied, so the target must rebuild its buffer.
			targetRow.isVisualSymbolBufferDirty = true;
		}

		/// <summary>
		/// Copies the rear racking from the row's control data into every rear-side needle data
		/// kind listed in the switch. A missing value counts as 0.
		/// </summary>
		public void AdjustNdRackingFromCd()
		{
			sbyte nadRacking = GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

			foreach (var usedNeedleDataKind in UsedNeedleData)
			{
				var rear = (NeedleDataBase)GetOrDefault(usedNeedleDataKind);

				// Only rear kinds are rewritten. Rear kinds not named in the switch are still
				// replaced by their writeable instance, with no racking change.
				if (rear.IsRear)
				{
					var newND = (INeedleDataBaseRw)rear.GetWriteable();

					switch (usedNeedleDataKind)
					{
						case NeedleDataKind.ColorIndexRear:
						case NeedleDataKind.YcDefinitionColorKeyRear:
							((NeedleDataBase<Key16>)newND).RackingValue = nadRacking;
							break;
						case NeedleDataKind.NeedleActionRear:
							((NeedleDataNeedleActionRear)newND).RackingValue = nadRacking;
							break;
						case NeedleDataKind.StitchLengthIndexRear:
							((NeedleDataStitchLengthIndexRear)newND).RackingValue = nadRacking;
							break;
						case NeedleDataKind.StitchLengthSecondRear:
							((NeedleDataBase<StitchLengthSecondKind>)newND).RackingValue = nadRacking;
							break;
						// other version: case NeedleDataKind.NeedleAllocationYarnPath1: (no such kind here)
						// other version: case NeedleDataKind.NeedleAllocationYarnPath3: (no such kind here)
							// ((NeedleDataBase<NeedleAllocationId>)newND).RackingValue = nadRacking;
							// break;
					}											
									
					usedNeedleData[usedNeedleDataKind] = (NeedleDataBase)newND;
				}
			}
		}

		/// <summary>
		/// Adds front and rear needle-action and colour-index data, each filled over its whole
		/// length with the DefaultNeedleData "Empty" value for that kind. It uses Add rather than
		/// the indexer, so none of these four kinds is expected to be present yet.
		/// </summary>
		public void CreateEmptyNeedleActionAndColor()
		{
			var defNe = parentState.DefaultNeedleData;

			NeedleDataNeedleActionFront NDNaF;
			NDNaF = Create<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			NDNaF.Fill(0, NDNaF.Length, defNe.EmptyNeedleActionFrontValue);
			usedNeedleData.Add(NeedleDataKind.NeedleActionFront, NDNaF);

			NeedleDataNeedleActionRear NDNaR;
			NDNaR = Create<NeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
			NDNaR.Fill(0, NDNaR.Length, defNe.EmptyNeedleActionRearValue);
			usedNeedleData.Add(NeedleDataKind.NeedleActionRear, NDNaR);

			NeedleDataColorIndexFront NDCiF;
			NDCiF = Create<NeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
			NDCiF.Fill(0, NDCiF.Length, defNe.EmptyColorIndexFrontValue);
			usedNeedleData.Add(NeedleDataKind.ColorIndexFront, NDCiF);

			NeedleDataColorIndexRear NDCiR;
			NDCiR = Create<NeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
			NDCiR.Fill(0, NDCiR.Length, defNe.EmptyColorIndexRearValue);
			usedNeedleData.Add(NeedleDataKind.ColorIndexRear, NDCiR);

			isVisualSymbolBufferDirty = true;
		}

		/// <summary>
		/// Copies only the selection kind, as a PhxClone, and bypasses Set. If this row has no
		/// selection, or one of zero length, the target's selection is left unchanged.
		/// </summary>
		public void CopySelectionNeedleDataTo(RowData targetRow)
		{
			if (UsedNeedleData.Contains(NeedleDataKind.Selection))
			{
				var selection = (NeedleDataBase)GetOrDefault(NeedleDataKind.Selection);
				if (selection.Length > 0)
				{
					targetRow.usedNeedleData[NeedleDataKind.Selection] = (NeedleDataBase)selection.PhxClone();
				}
			}
		}

		/// <summary>
		/// A new array on each call, so callers may change usedNeedleData while iterating it.
		/// </summary>
		public NeedleDataKind[] UsedNeedleData => usedNeedleData.Keys.ToArray();

		public bool IsEmptyAtPosition(NeedleDataKind kind, int position)
		{
			return GetOrDefault(kind).IsEmptyAt(position);
		}

		/// <summary>
		/// A position counts as empty when every NeedleDataKind except VisualSymbol is empty there,
		/// or when both the front and rear needle actions are OutsideForm. It walks all enum
		/// values, not only the stored ones, and goes through GetOrDefault for each.
		/// </summary>
		public bool IsEmptyOrOutOfShapeAtPosition(int position)
		{
			bool isShapeOutsDouble = false;
			bool isEmpty = true;
			foreach (var kind in Enum.GetValues(typeof(NeedleDataKind)))
			{
				if ((NeedleDataKind)kind == NeedleDataKind.VisualSymbol) continue;
				// Once one kind reports non-empty, the later kinds are not checked and isEmpty
				// stays false.
				if (isEmpty)
				{
					isEmpty = IsEmptyAtPosition((NeedleDataKind)kind, position);
					if ((NeedleDataKind)kind == NeedleDataKind.NeedleActionFront ||
					    (NeedleDataKind)kind == NeedleDataKind.NeedleActionRear)
					{
						if (false /* ((INeedleDataNeedleAction)GetOrDefault((NeedleDataKind)kind))[position] == NeedleActionId.OutBetweenStep: other version, no such member here */)
						{
							isEmpty = true;
						}
					}
					// A KeOffsetX or KeOffsetY value of ushort.MaxValue (65535) also counts as
					// empty. For example, if every other kind is empty and KeOffsetX holds 65535,
					// the result is still true.
					if ((NeedleDataKind)kind == NeedleDataKind.KeOffsetX  ||
					    (NeedleDataKind)kind == NeedleDataKind.KeOffsetY)
					{
						if (((INeedleDataBase<ushort>)GetOrDefault((NeedleDataKind)kind))[position] ==
						    ushort.MaxValue)
						{
							isEmpty = true;
						}
					}
				}
			}
			// Checked whatever the loop found, so a double OutsideForm gives true even at a
			// position that holds other data.
			if (((INeedleDataNeedleActionFront)GetOrDefault(NeedleDataKind.NeedleActionFront))[position] ==
			    NeedleActionId.OutsideForm &&
			    ((INeedleDataNeedleActionRear)GetOrDefault(NeedleDataKind.NeedleActionRear))[position] ==
			    NeedleActionId.OutsideForm)
			{
				isShapeOutsDouble = true;
			}
			return isEmpty || isShapeOutsDouble;
		}

		/// <summary>
		/// Each Is...Row method returns false when the row stores no SymbolId data. Otherwise it
		/// returns true if any listed id occurs anywhere in the row's Occurrences.
		/// </summary>
		public bool IsSearchRow()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.SymbolId))
			{
				var occs = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences;
				if (occs.Contains((SymbolId)2522) ||   // search
				    occs.Contains((SymbolId)2528) ||   // search start
				    occs.Contains((SymbolId)2529))     // search end
				{
					return true;
				}
			}
			return false;
		}

		public bool IsRepeatRow()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.SymbolId))
			{
				var occs = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences;
				if (occs.Contains((SymbolId)2520))   // repeat is searches in the same row
				{
					return true;
				}
			}
			return false;
		}

		public bool IsAttributeRow()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.SymbolId))
			{
				var occs = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences;
				if (occs.Contains((SymbolId)2530))   // single attribute
				{
					return true;
				}
			}
			return false;
		}

		public bool IsReferenceRow()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.SymbolId))
			{
				var occs = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences;
				// True when symbol id 2534 occurs in the row.
				if (occs.Contains((SymbolId)2534))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsAlternativeExcessWidthRow()
		{
			if (usedNeedleData.ContainsKey(NeedleDataKind.SymbolId))
			{
				var occs = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences;
				// True when symbol id 1350 occurs in the row.
				if (occs.Contains((SymbolId)1350))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns an empty list unless IsRepeatRow holds. Otherwise each 2521 closes a span that
		/// starts at the latest 2520 before it and includes both ends. Ids 2520 at 3 and 2521 at 7
		/// give Start 3 and Count 7 - 3 + 1 = 5.
		/// </summary>
		public IReadOnlyList<PhxSpan<int>> GetRepeatRowSegments()
		{
			var rtnSpans = new List<PhxSpan<int>>();
			if (IsRepeatRow() == false) return rtnSpans;
			var NdSi = GetOrDefault<NeedleDataSymbolId>(NeedleDataKind.SymbolId);
			// Starts at 0, so a 2521 with no earlier 2520 yields a span from needle 0. Several
			// 2521 ids after the same 2520 each yield a span from that same start.
			var beginIndex = 0;
			for (int i = 0; i < NdSi.Length; i++)
			{
				if (NdSi[i] == (SymbolId)2520)
				{
					beginIndex = i;
				}
				if (NdSi[i] == (SymbolId)2521)
				{
					var span = PhxSpan<int>.Empty;
					span.Start = beginIndex;
					span.Count = i - beginIndex + 1;
					rtnSpans.Add(span);
				}
			}
			return rtnSpans;
		}
	}
}
