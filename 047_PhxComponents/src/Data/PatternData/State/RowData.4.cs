/*
 * Inserts a run of needles at one position in the per-needle arrays of a row. InsertNeedles reads
 * the empty default values from the parent state and computes a front insertion index. When
 * racking is considered, it also computes a second index shifted by the rear racking value. It
 * then walks each needle-data kind the row holds and inserts count cells of that kind's element
 * type, filled with either a copy of the needle at the start position or the kind's empty default.
 * If not copying, it then creates any needle action and color index arrays the row lacked, and
 * finally marks the visual symbol buffer dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Helpers;

// ReSharper disable ConditionIsAlwaysTrueOrFalse

namespace Phx.Components.Data.PatternData.State;

internal partial class RowData : IRowData, IDataContractRef, IDataContract
{
	/// <summary>
	/// start is the reference needle and count the number of new cells. insertAfter places the run
	/// just after start instead of at start. copyNeedleData fills the run with the value found at
	/// start instead of the kind's empty default. considerRacking shifts rear-side positions by the
	/// row's rear racking value.
	/// </summary>
	public void InsertNeedles(int start, int count, bool insertAfter, bool copyNeedleData, bool considerRacking)
	{
		// possible if control dataset is not stated yet
		var defaultData = parentState.DefaultNeedleData;
		// Checked before any array is touched, so a missing default set stops the insertion
		// without leaving some arrays longer than others.
		if (defaultData == null)
		{
			throw new NullReferenceException(nameof(defaultData));
		}

		// The keys are copied into an array before the loop, which writes back into
		// usedNeedleData. The copy also records which kinds were present before this call, and the
		// Contains checks after the loop depend on that.
		var needleDataKindKeys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
		this.usedNeedleData.Keys.CopyTo(needleDataKindKeys, 0);

		var startNormal = start;
		// Example: with start 10, insertAfter true gives insertStart 11 and false gives 10. The
		// value read for copying is always taken at start (or its racked twin), never at
		// insertStart.
		var insertStart = insertAfter ? start + 1 : start;
		var startRacked = startNormal;
		// The racked pair begins equal to the unracked pair and only differs when racking is
		// considered and a rear racking value is set.
		var insertStartRacked = insertStart;
		if (considerRacking)
		{
			// GetOrDefault returns the control data for the racking kind and the cast assumes it
			// implements IControlDataRackingRearValue; its Value is nullable.
			var dataControlRackingRearValue = (IControlDataRackingRearValue)GetOrDefault(ControlDataKind.RackingRearValue);
			// A null racking value leaves the racked positions equal to the unracked ones.
			if (dataControlRackingRearValue.Value.HasValue)
			{
				// The same offset is subtracted from both the read and the insert position, so
				// rear arrays stay aligned. Example: start 10, insertAfter true, rear value 2
				// gives startRacked 8 and insertStartRacked 9; a rear value of -2 gives 12 and 13.
				startRacked -= dataControlRackingRearValue.Value.Value;
				insertStartRacked -= dataControlRackingRearValue.Value.Value;
			}
		}

		// Only kinds already present in the row are widened here; the four core kinds that may be
		// missing are handled after the loop.
		foreach (var arrayKind in needleDataKindKeys)
		{
			// The condition is the constant false, so every kind takes the else branch.
			if (false /* arrayKind == NeedleDataKind.VisualRow: other version, no such member here */)
			{
				// ignoring complete row
			}
			else
			{
				// Each case below casts this writable view to NeedleDataBase<T> with the element
				// type that belongs to the kind, so a kind stored with another element type would
				// fail at the cast.
				INeedleDataBaseRw tensorWrapper = this.GetOrDefault(arrayKind).GetWriteable();
				// A kind with no case here is not widened, but it still goes through the
				// write-back after the switch.
				switch (arrayKind)
				{
					// other version: case NeedleDataKind.SymbolIdFront: (no such kind here)
					// {
						// The copy source is read before Insert, so it is the value at start
						// before any shifting.
						// SymbolId emptyValue = copyNeedleData ? ((NeedleDataBase<SymbolId>)tensorWrapper).GetAt(start) : defaultData.EmptySymbolIdValue;
						// ((NeedleDataBase<SymbolId>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					case NeedleDataKind.ColorIndexFront:
					{
						// The copy source is read before Insert, so it is the value at start
						// before any shifting, and all count new cells receive that single value.
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyColorIndexFrontValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.ColorIndexRear:
					{
						// Rear-side kinds read and insert at the racked positions. Here that is
						// ColorIndexRear, StitchLengthIndexRear, NeedleActionRear,
						// StitchLengthSecondRear and NeedleAllocationRear, plus KeOffsetX and
						// CaOffsetX below.
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyColorIndexRearValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormBorderColorKey:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyBorderColorKeyValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormMarkKey:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyShapeMarkKeyValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.KeKey:
					{
						KeKey16 emptyValue = copyNeedleData ? ((NeedleDataBase<KeKey16>)tensorWrapper).GetAt(start) : defaultData.EmptyKeKeyValue;
						((NeedleDataBase<KeKey16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormFadeoutKey:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyRasterFadeoutKeyValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormReferenceKey:
					{
						FKey32 emptyValue = copyNeedleData ? ((NeedleDataBase<FKey32>)tensorWrapper).GetAt(start) : defaultData.EmptyRasterFormKeyValue;
						((NeedleDataBase<FKey32>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.StitchLengthIndexFront:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyStitchLengthIndexFrontValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.StitchLengthIndexRear:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyStitchLengthIndexRearValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.NeedleActionFront:
					{
						NeedleActionId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleActionId>)tensorWrapper).GetAt(start) : defaultData.EmptyNeedleActionFrontValue;
						((NeedleDataBase<NeedleActionId>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.NeedleActionRear:
					{
						NeedleActionId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleActionId>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyNeedleActionRearValue;
						((NeedleDataBase<NeedleActionId>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.KeOffsetX:
					{
						// The X offset follows the racked positions while the Y offset at the next
						// case uses the unracked ones.
						ushort emptyValue = copyNeedleData ? ((NeedleDataBase<ushort>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyKeOffsetXValue;
						((NeedleDataBase<ushort>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.KeOffsetY:
					{
						ushort emptyValue = copyNeedleData ? ((NeedleDataBase<ushort>)tensorWrapper).GetAt(start) : defaultData.EmptyKeOffsetYValue;
						((NeedleDataBase<ushort>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.CaOffsetX:
					{
						ushort emptyValue = copyNeedleData ? ((NeedleDataBase<ushort>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyCaOffsetXValue;
						((NeedleDataBase<ushort>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.CaOffsetY:
					{
						ushort emptyValue = copyNeedleData ? ((NeedleDataBase<ushort>)tensorWrapper).GetAt(start) : defaultData.EmptyCaOffsetYValue;
						((NeedleDataBase<ushort>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.StitchLengthSecondFront:
					{
						StitchLengthSecondKind emptyValue = copyNeedleData ? ((NeedleDataBase<StitchLengthSecondKind>)tensorWrapper).GetAt(start) : defaultData.EmptyStitchLengthSecondFrontValue;
						((NeedleDataBase<StitchLengthSecondKind>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.StitchLengthSecondRear:
					{
						StitchLengthSecondKind emptyValue = copyNeedleData ? ((NeedleDataBase<StitchLengthSecondKind>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyStitchLengthSecondRearValue;
						((NeedleDataBase<StitchLengthSecondKind>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					case NeedleDataKind.NeedleAllocationFront:
					{
						NeedleAllocationId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).GetAt(start) : defaultData.EmptyNeedleAllocationValue;
						((NeedleDataBase<NeedleAllocationId>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.NeedleAllocationRear:
					{
						// Front and rear allocation share the same empty default,
						// EmptyNeedleAllocationValue.
						NeedleAllocationId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyNeedleAllocationValue;
						((NeedleDataBase<NeedleAllocationId>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						break;
					}
					// other version: case NeedleDataKind.RelativeNeedleAllocationFront: (no such kind here)
					// {
						// NeedleAllocationId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).GetAt(start) : defaultData.EmptyNeedleAllocationValue;
						// ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					// other version: case NeedleDataKind.RelativeNeedleAllocationRear: (no such kind here)
					// {
						// NeedleAllocationId emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).GetAt(startRacked) : defaultData.EmptyNeedleAllocationValue;
						// ((NeedleDataBase<NeedleAllocationId>)tensorWrapper).Insert(insertStartRacked, count, emptyValue);
						// break;
					// }
					case NeedleDataKind.FormModuleKey:
					{
						// FormModuleKey stores KeKey16 elements, the same element type as KeKey,
						// but it takes its own empty default.
						KeKey16 emptyValue = copyNeedleData ? ((NeedleDataBase<KeKey16>)tensorWrapper).GetAt(start) : defaultData.EmptyFormModuleKey;
						((NeedleDataBase<KeKey16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					// other version: case NeedleDataKind.FormModuleKeyLevel1: (no such kind here)
					// {
						// KeKey16 emptyValue = copyNeedleData ? ((NeedleDataBase<KeKey16>)tensorWrapper).GetAt(start) : defaultData.EmptyFormModuleKeyL1;
						// ((NeedleDataBase<KeKey16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					case NeedleDataKind.DeleteFlags:
					{
						DeleteFlags emptyValue = copyNeedleData ? ((NeedleDataBase<DeleteFlags>)tensorWrapper).GetAt(start) : defaultData.EmptyDeleteFlagsValue;
						((NeedleDataBase<DeleteFlags>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormFlags:
					{
						PatternData.FormFlags emptyValue = copyNeedleData ? ((NeedleDataBase<PatternData.FormFlags>)tensorWrapper).GetAt(start) : defaultData.EmptyFormFlagsValue;
						((NeedleDataBase<PatternData.FormFlags>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormFlagsL1:
					{
						PatternData.FormFlags emptyValue = copyNeedleData ? ((NeedleDataBase<PatternData.FormFlags>)tensorWrapper).GetAt(start) : defaultData.EmptyFormFlagsL1Value;
						((NeedleDataBase<PatternData.FormFlags>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.TransferBlocking:
					{
						byte emptyValue = copyNeedleData ? ((NeedleDataBase<byte>)tensorWrapper).GetAt(start) : defaultData.EmptyTransferBlockingValue;
						((NeedleDataBase<byte>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.ProtectionFlag:
					{
						byte emptyValue = copyNeedleData ? ((NeedleDataBase<byte>)tensorWrapper).GetAt(start) : defaultData.EmptyProtectionFlagValue;
						((NeedleDataBase<byte>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.ChangedFlag:
					{
						byte emptyValue = copyNeedleData ? ((NeedleDataBase<byte>)tensorWrapper).GetAt(start) : defaultData.EmptyChangedFlagValue;
						((NeedleDataBase<byte>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.JacquardKey:
					{
						JKey16 emptyValue = copyNeedleData ? ((NeedleDataBase<JKey16>)tensorWrapper).GetAt(start) : defaultData.EmptyJacquardKeyValue;
						((NeedleDataBase<JKey16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.YcDefinitionColorKeyFront:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyYcDefinitionColorKeyFrontValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.YcDefinitionColorKeyRear:
					{
						// Like its front counterpart, this rear kind reads and inserts at the
						// unracked positions, as does SystemModificationRear further down.
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyYcDefinitionColorKeyRearValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.TechnicInsertion:
					{
						byte emptyValue = copyNeedleData ? ((NeedleDataBase<byte>)tensorWrapper).GetAt(start) : defaultData.EmptyTechnicInsertionValue;
						((NeedleDataBase<byte>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.ExpandFlags:
					{
						ExpandFlags emptyValue = copyNeedleData ? ((NeedleDataBase<ExpandFlags>)tensorWrapper).GetAt(start) : defaultData.EmptyExpandFlagValue;
						((NeedleDataBase<ExpandFlags>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.FormPieceSeparation:
					{
						FormPieceSeparationFlags emptyValue = copyNeedleData ? ((NeedleDataBase<FormPieceSeparationFlags>)tensorWrapper).GetAt(start) : defaultData.EmptyFormPieceSeparationValue;
						((NeedleDataBase<FormPieceSeparationFlags>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.Selection:
					// other version: case NeedleDataKind.SelectionFront: (no such kind here)
					// other version: case NeedleDataKind.SelectionRear: (no such kind here)
					{
						// Selection ignores copyNeedleData: the new cells always take the
						// selection state found at start, so inserting inside a selected range
						// keeps the range contiguous.
						SelectionKind emptyValue = ((NeedleDataBase<SelectionKind>)tensorWrapper).GetAt(start);
						((NeedleDataBase<SelectionKind>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.SourceRow:
					{
						// SourceRow uses uint elements and SourceNeedle at the next case uses
						// ushort, so each cast must match that width.
						uint emptyValue = copyNeedleData ? ((NeedleDataBase<uint>)tensorWrapper).GetAt(start) : defaultData.EmptySourceRowValue;
						((NeedleDataBase<uint>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.SourceNeedle:
					{
						ushort emptyValue = copyNeedleData ? ((NeedleDataBase<ushort>)tensorWrapper).GetAt(start) : defaultData.EmptySourceNeedleValue;
						((NeedleDataBase<ushort>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.Transparency:
					{
						NeedleTransparency emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleTransparency>)tensorWrapper).GetAt(start) : defaultData.EmptyTransparencyValue;
						((NeedleDataBase<NeedleTransparency>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.NeedleRangeMarks:
					{
						NeedleRangeMark emptyValue = copyNeedleData ? ((NeedleDataBase<NeedleRangeMark>)tensorWrapper).GetAt(start) : defaultData.EmptyRangeMarkValue;
						((NeedleDataBase<NeedleRangeMark>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					// other version: case NeedleDataKind.ShapeLineLeftKey: (no such kind here)
					// {
						// Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyShapeLineKeyLeftValue;
						// ((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					// other version: case NeedleDataKind.ShapeLineRightKey: (no such kind here)
					// {
						// Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyShapeLineKeyRightValue;
						// ((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					// other version: case NeedleDataKind.ShapeLineTopKey: (no such kind here)
					// {
						// Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyShapeLineKeyTopValue;
						// ((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					// other version: case NeedleDataKind.ShapeLineBottomKey: (no such kind here)
					// {
						// Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyShapeLineKeyBottomValue;
						// ((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// break;
					// }
					case NeedleDataKind.YarnArea:
					{
						uint emptyValue = copyNeedleData ? ((NeedleDataBase<uint>)tensorWrapper).GetAt(start) : defaultData.EmptyYarnAreaValue;
						((NeedleDataBase<uint>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.DesignVisualRow:
					{
						// DesignVisualRow is the one kind here stored as int.
						int emptyValue = copyNeedleData ? ((NeedleDataBase<int>)tensorWrapper).GetAt(start) : defaultData.EmptyDesignVisualRowValue;
						((NeedleDataBase<int>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.WarpYcColorKey:
					{
						Key16 emptyValue = copyNeedleData ? ((NeedleDataBase<Key16>)tensorWrapper).GetAt(start) : defaultData.EmptyWarpYcColorKeyValue;
						((NeedleDataBase<Key16>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.WarpRotation:
					{
						WarpRotationKind emptyValue = copyNeedleData ? ((NeedleDataBase<WarpRotationKind>)tensorWrapper).GetAt(start) : defaultData.EmptyWarpRotationValue;
						((NeedleDataBase<WarpRotationKind>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.SystemModificationFront:
					{
						SystemModificationKind emptyValue = copyNeedleData ? ((NeedleDataBase<SystemModificationKind>)tensorWrapper).GetAt(start) : defaultData.EmptySystemModificationFrontValue;
						((NeedleDataBase<SystemModificationKind>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.SystemModificationRear:
					{
						SystemModificationKind emptyValue = copyNeedleData ? ((NeedleDataBase<SystemModificationKind>)tensorWrapper).GetAt(start) : defaultData.EmptySystemModificationRearValue;
						((NeedleDataBase<SystemModificationKind>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.RowLayer:
					{
						KwLayer emptyValue = copyNeedleData ? ((NeedleDataBase<KwLayer>)tensorWrapper).GetAt(start) : defaultData.EmptyRowLayerValue;
						((NeedleDataBase<KwLayer>)tensorWrapper).Insert(insertStart, count, emptyValue);
						break;
					}
					case NeedleDataKind.Distortions:
					{
						uint emptyValue = copyNeedleData ? ((NeedleDataBase<uint>)tensorWrapper).GetAt(start) : defaultData.EmptyDistortionsValue;
						((NeedleDataBase<uint>)tensorWrapper).Insert(insertStart, count, emptyValue);
						// Distortions is the last kind with a case; any kind not listed falls out
						// of the switch unchanged.
						break;
					}
				}

				// The writable view replaces the dictionary entry only when it is non-null and
				// holds at least one element. An empty array is left as the entry that was already
				// stored.
				if (tensorWrapper != null && tensorWrapper.Length > 0)
				{
					this.usedNeedleData[arrayKind] = (NeedleDataBase)tensorWrapper;
				}
			}
		}

		// Without copying, the row must end up with needle action and color index arrays for both
		// sides. Kinds that were absent from the snapshot are created here; kinds that were
		// present were already widened in the loop.
		if (copyNeedleData == false)
		{
			if (needleDataKindKeys.Contains(NeedleDataKind.NeedleActionFront) == false)
			{
				// Create builds a fresh array for the kind. Add is used instead of the indexer
				// because the snapshot shows the key was absent and the loop only overwrote
				// existing keys.
				var arrayValues = Create<INeedleDataNeedleActionFrontRw>(NeedleDataKind.NeedleActionFront);
				// Only the inserted range gets the empty default. Example: insertStart 11 and
				// count 3 set indices 11, 12 and 13, and other positions keep what Create
				// initialized.
				for (var n = insertStart; n < insertStart + count; n++)
				{
					arrayValues[n] = defaultData.EmptyNeedleActionFrontValue;
				}

				this.usedNeedleData.Add(NeedleDataKind.NeedleActionFront, (NeedleDataBase)arrayValues);
			}

			if (needleDataKindKeys.Contains(NeedleDataKind.NeedleActionRear) == false)
			{
				var arrayValues = Create<INeedleDataNeedleActionRearRw>(NeedleDataKind.NeedleActionRear);
				// The rear needle action fill uses the unracked insertStart range, not
				// insertStartRacked.
				for (var n = insertStart; n < insertStart + count; n++)
				{
					arrayValues[n] = defaultData.EmptyNeedleActionRearValue;
				}

				this.usedNeedleData.Add(NeedleDataKind.NeedleActionRear, (NeedleDataBase)arrayValues);
			}

			if (needleDataKindKeys.Contains(NeedleDataKind.ColorIndexFront) == false)
			{
				// The front color index fill follows the same pattern as the needle action arrays,
				// with EmptyColorIndexFrontValue.
				var arrayValues = Create<INeedleDataColorIndexFrontRw>(NeedleDataKind.ColorIndexFront);
				for (var n = insertStart; n < insertStart + count; n++)
				{
					arrayValues[n] = defaultData.EmptyColorIndexFrontValue;
				}

				this.usedNeedleData.Add(NeedleDataKind.ColorIndexFront, (NeedleDataBase)arrayValues);
			}

			if (needleDataKindKeys.Contains(NeedleDataKind.ColorIndexRear) == false)
			{
				var arrayValues = Create<INeedleDataColorIndexRearRw>(NeedleDataKind.ColorIndexRear);
				// The rear color index is also filled over the unracked range and added under its
				// own key.
				for (var n = insertStart; n < insertStart + count; n++)
				{
					arrayValues[n] = defaultData.EmptyColorIndexRearValue;
				}

				this.usedNeedleData.Add(NeedleDataKind.ColorIndexRear, (NeedleDataBase)arrayValues);
			}
		}

		// Set on every completed call, including when count is zero, because the needle arrays may
		// have changed length or gained new kinds.
		this.isVisualSymbolBufferDirty = true;
	}
}
