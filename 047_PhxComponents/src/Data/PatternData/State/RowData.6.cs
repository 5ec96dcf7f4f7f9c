using Phx.Components.Data.PatternData.Pattern;
using System;

using System.Collections.Generic;


namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Data object representing the data of one row.
    /// </summary>
    internal partial class RowData
    {
        /// <inheritdoc/>
        public void MoveNeedles(int srcNeedle, int destNeedle, int count)
        {
            ITransactionTask transactionTask = null;
            bool isTransactionOpener = false;
            ITaskItemDataObject newTask = null;
            if (this.parentState.IsUndoAbility)
            {
                transactionTask = TransactionManagerAccess.Instance?.Current;
                // A step is recorded only when undo is enabled and the current transaction is
                // open. Otherwise nothing is recorded.
                isTransactionOpener = transactionTask != null && transactionTask.IsOpened;
                if (isTransactionOpener)
                {
                    newTask = transactionTask.CreateDataObjectElement(this.parentState);
                    newTask.Type = TransactionModification.Moved;
                    newTask.Reference = this;
                    newTask.Parameters.Add(srcNeedle);
                    newTask.Parameters.Add(destNeedle);
                    newTask.Parameters.Add(count);
                    // Snapshot the needle data before the move so the undo step can restore this
                    // row. It must be taken before the loop below changes anything.
                    RowData row = new RowData(this.State);
                    this.CopyNeedleDataTo(row, false);
                    newTask.Parameters.Add(row);
                }
            }

            // Fail before any data is touched, so the row is never left partly moved.
            if (this.parentState.DefaultNeedleData == null)
            {
                throw new NullReferenceException("defaultData");
            }

            // Copy the keys into an array so the loop does not enumerate the dictionary it writes
            // back into on each pass.
            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                    continue;
                }

                // The writable instance may not be the stored one, so the result is written back
                // into usedNeedleData at the end of each pass.
                var needleData = this.GetOrDefault(needleKind).GetWriteable();
                switch (needleKind)
                {
                    case NeedleDataKind.SymbolId: ((NeedleDataBase<SymbolId>)needleData).Move(srcNeedle, destNeedle, count); break;
                    // other version: case NeedleDataKind.LD_P_P_MD_KR_XR_Bitmask: (no such kind here)
                    // other version: case NeedleDataKind.LD_P_P_MD_KR_XR_BitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.TransferBitmask: (no such kind here)
                    // other version: case NeedleDataKind.TransferBitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask2: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask3: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask4: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask5: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask6: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask7: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask8: (no such kind here)
                    // other version: case NeedleDataKind.ProtectionBitmask: (no such kind here)
                    // other version: case NeedleDataKind.ProtectionBitmaskRear: ((NeedleDataBase<Key16>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.FD: ((NeedleDataBase<FKey32>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.KE: (no such kind here)
                    // other version: case NeedleDataKind.KESecond: (no such kind here)
                    // other version: case NeedleDataKind.KEThird: ((NeedleDataBase<KeKey16>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.ActionIndexBitmask: (no such kind here)
                    // other version: case NeedleDataKind.ActionIndexBitmaskRear: ((NeedleDataBase<NeedleActionId>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.PLeg1Count_PLeg2Count_Threading: (no such kind here)
                    // other version: case NeedleDataKind.PLeg1Count_PLeg2Count_ThreadingSecond: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex2: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex3: ((NeedleDataBase<ushort>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.RequiredForAssemblingObsolete: ((NeedleDataBase<int>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.LastFullRow: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalRowIndex1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalRowIndex2: ((NeedleDataBase<uint>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.SystemModification: (no such kind here)
                    case NeedleDataKind.SystemModificationRear: ((NeedleDataBase<SystemModificationKind>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.DeleteFlags: ((NeedleDataBase<DeleteFlags>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.FormFlags:
                    /* other version: case NeedleDataKind.FormFlagsSecond: (no such kind here) */ ((NeedleDataBase<FormFlags>)needleData).Move(srcNeedle, destNeedle, count); break;
                    // other version: case NeedleDataKind.FlagsForContainerEndObsolete: (no such kind here)
                    // other version: case NeedleDataKind.FlagsForContainerStartObsolete: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalFlags1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalFlags2: ((NeedleDataBase<byte>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // other version: case NeedleDataKind.KnowledgeLayer: ((NeedleDataBase<KwLayer>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    case NeedleDataKind.Transparency: ((NeedleDataBase<NeedleTransparency>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.NeedleRangeMarks: ((NeedleDataBase<NeedleRangeMark>)needleData).Move(srcNeedle, destNeedle, count); break;
                    // other version: case NeedleDataKind.StitchLengthSecond: (no such kind here)
                    case NeedleDataKind.StitchLengthSecondRear: ((NeedleDataBase<StitchLengthSecondKind>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.ExpandFlags: ((NeedleDataBase<ExpandFlags>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.FormPieceSeparation: ((NeedleDataBase<FormPieceSeparationFlags>)needleData).Move(srcNeedle, destNeedle, count); break;
                    // other version: case NeedleDataKind.NeedleAllocation: (no such kind here)
                    case NeedleDataKind.NeedleAllocationRear:
                    // other version: case NeedleDataKind.NeedleAllocationSecond: (no such kind here)
                    /* other version: case NeedleDataKind.NeedleAllocationThird: (no such kind here) */ ((NeedleDataBase<NeedleAllocationId>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.Selection:
                    // other version: case NeedleDataKind.SelectedSecond: (no such kind here)
                    /* other version: case NeedleDataKind.SelectedThird: (no such kind here) */ ((NeedleDataBase<SelectionKind>)needleData).Move(srcNeedle, destNeedle, count); break;
                    case NeedleDataKind.WarpRotation: ((NeedleDataBase<WarpRotationKind>)needleData).Move(srcNeedle, destNeedle, count); break;
                    // other version: case NeedleDataKind.JKnotAndOptions: ((NeedleDataBase<Phx.Components.Data.JKey16>)needleData).Move(srcNeedle, destNeedle, count); break; (no such kind here)
                    // Kinds not listed are not moved but are still written back and reported.
                    default: break;
                }

                // The report is shared state, so it is locked around the flag, kind and row
                // updates. Kinds the switch leaves untouched are still reported as changed.
                if (this.parentState.ChangeReport != null)
                {
                    lock (this.parentState.ChangeReport)
                    {
                        this.parentState.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.NeedleDataChanged;
                        this.parentState.ChangeReport.ChangedNeedleData.Add(needleKind);
                        // The reported row index is RowNumber minus one, so row 5 is reported as
                        // 4.
                        this.parentState.ChangeReport.ChangedRows.Add(this.RowNumber - 1);
                    }
                }

                // Store the writable instance, otherwise the move may be lost for this kind.
                this.usedNeedleData[needleKind] = (NeedleDataBase)needleData;
            }

            // VisualSymbol is derived from the other kinds, so it is marked for a rebuild after
            // any change.
            this.isVisualSymbolBufferDirty = true;

            if (this.parentState.IsUndoAbility)
            {
                if (isTransactionOpener)
                {
#pragma warning disable CA2008
                    // The transaction may be shared, so adding the step is locked. It is added
                    // only after all kinds have been moved.
                    lock (transactionTask)
                    {
                        transactionTask.Add(newTask);
                    }
#pragma warning restore CA2008
                }
            }
        }

        /// <inheritdoc/>
        public void UndoRemoveNeedles(int start, int count)
        {
            // Every restored needle takes the configured default of its kind, so the defaults are
            // required before anything is inserted.
            DefaultNeedleData defaultData = this.parentState.DefaultNeedleData;
            if (defaultData == null)
            {
                throw new NullReferenceException("defaultData");
            }

            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            // All kinds insert at the same index. No racking shift is applied here.
            int x = start;
            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row.
                    continue;
                }

                var needleData = this.GetOrDefault(needleKind).GetWriteable();
                switch (needleKind)
                {
                    case NeedleDataKind.SymbolId: ((NeedleDataBase<SymbolId>)needleData).Insert(x, count, (SymbolId)defaultData.GetDefaultValue(needleKind)); break;
                    // other version: case NeedleDataKind.LD_P_P_MD_KR_XR_Bitmask: (no such kind here)
                    // other version: case NeedleDataKind.LD_P_P_MD_KR_XR_BitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.TransferBitmask: (no such kind here)
                    // other version: case NeedleDataKind.TransferBitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask2: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask3: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask4: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask5: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask6: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask7: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalBitmask8: (no such kind here)
                    // other version: case NeedleDataKind.ProtectionBitmask: (no such kind here)
                    // other version: case NeedleDataKind.ProtectionBitmaskRear: ((NeedleDataBase<Key16>)needleData).Insert(x, count, (Key16)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.FD: ((NeedleDataBase<FKey32>)needleData).Insert(x, count, (FKey32)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.RequiredForAssemblingObsolete: ((NeedleDataBase<int>)needleData).Insert(x, count, (int)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.KE: (no such kind here)
                    // other version: case NeedleDataKind.KESecond: (no such kind here)
                    // other version: case NeedleDataKind.KEThird: ((NeedleDataBase<KeKey16>)needleData).Insert(x, count, (KeKey16)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.ActionIndexBitmask: (no such kind here)
                    // other version: case NeedleDataKind.ActionIndexBitmaskRear: ((NeedleDataBase<NeedleActionId>)needleData).Insert(x, count, (NeedleActionId)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.PLeg1Count_PLeg2Count_Threading: (no such kind here)
                    // other version: case NeedleDataKind.PLeg1Count_PLeg2Count_ThreadingSecond: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex2: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalIndex3: ((NeedleDataBase<ushort>)needleData).Insert(x, count, (ushort)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.StitchLengthSecond: (no such kind here)
                    case NeedleDataKind.StitchLengthSecondRear: ((NeedleDataBase<StitchLengthSecondKind>)needleData).Insert(x, count, (StitchLengthSecondKind)defaultData.GetDefaultValue(needleKind)); break;
                    // other version: case NeedleDataKind.NeedleAllocation: (no such kind here)
                    case NeedleDataKind.NeedleAllocationRear:
                    // other version: case NeedleDataKind.NeedleAllocationSecond: (no such kind here)
                    /* other version: case NeedleDataKind.NeedleAllocationThird: (no such kind here) */ ((NeedleDataBase<NeedleAllocationId>)needleData).Insert(x, count, (NeedleAllocationId)defaultData.GetDefaultValue(needleKind)); break;
                    // other version: case NeedleDataKind.SystemModification: (no such kind here)
                    case NeedleDataKind.SystemModificationRear: ((NeedleDataBase<SystemModificationKind>)needleData).Insert(x, count, (SystemModificationKind)defaultData.GetDefaultValue(needleKind)); break;
                    case NeedleDataKind.DeleteFlags: ((NeedleDataBase<DeleteFlags>)needleData).Insert(x, count, (DeleteFlags)defaultData.GetDefaultValue(needleKind)); break;
                    case NeedleDataKind.FormFlags:
                    /* other version: case NeedleDataKind.FormFlagsSecond: (no such kind here) */ ((NeedleDataBase<FormFlags>)needleData).Insert(x, count, (FormFlags)defaultData.GetDefaultValue(needleKind)); break;
                    // other version: case NeedleDataKind.FlagsForContainerEndObsolete: (no such kind here)
                    // other version: case NeedleDataKind.FlagsForContainerStartObsolete: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalFlags1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalFlags2: ((NeedleDataBase<byte>)needleData).Insert(x, count, (byte)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.KnowledgeLayer: ((NeedleDataBase<KwLayer>)needleData).Insert(x, count, (KwLayer)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    // other version: case NeedleDataKind.JKnotAndOptions: ((NeedleDataBase<JKey16>)needleData).Insert(x, count, (JKey16)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    case NeedleDataKind.ExpandFlags: ((NeedleDataBase<ExpandFlags>)needleData).Insert(x, count, (ExpandFlags)defaultData.GetDefaultValue(needleKind)); break;
                    case NeedleDataKind.FormPieceSeparation: ((NeedleDataBase<FormPieceSeparationFlags>)needleData).Insert(x, count, (FormPieceSeparationFlags)defaultData.GetDefaultValue(needleKind)); break;
                    case NeedleDataKind.Selection:
                    // other version: case NeedleDataKind.SelectedSecond: (no such kind here)
                    // Restored needles take the default of SelectionKind itself, not the value
                    // from the defaults table.
                    // other version: case NeedleDataKind.SelectedThird: ((NeedleDataBase<SelectionKind>)needleData).Insert(x, count, default(SelectionKind)); break; (no such kind here)
                    case NeedleDataKind.Transparency: ((NeedleDataBase<NeedleTransparency>)needleData).Insert(x, count, (NeedleTransparency)defaultData.GetDefaultValue(needleKind)); break;
                    case NeedleDataKind.NeedleRangeMarks: ((NeedleDataBase<NeedleRangeMark>)needleData).Insert(x, count, (NeedleRangeMark)defaultData.GetDefaultValue(needleKind)); break;
                    // other version: case NeedleDataKind.LastFullRow: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalRowIndex1: (no such kind here)
                    // other version: case NeedleDataKind.AdditionalRowIndex2: ((NeedleDataBase<uint>)needleData).Insert(x, count, (uint)defaultData.GetDefaultValue(needleKind)); break; (no such kind here)
                    case NeedleDataKind.WarpRotation: ((NeedleDataBase<WarpRotationKind>)needleData).Insert(x, count, (WarpRotationKind)defaultData.GetDefaultValue(needleKind)); break;
                    // Kinds not listed get no inserted needles but are still written back.
                    default: break;
                }

                this.usedNeedleData[needleKind] = (NeedleDataBase)needleData;
            }

            this.isVisualSymbolBufferDirty = true;
        }

        /// <inheritdoc/>
        public void RemoveNeedles(int start, int count, bool considerRacking)
        {
            // Keep at least one needle. With 10 needles and count 10 the call returns and nothing
            // changes.
            if (this.State.NrOfNeedles - count < 1)
            {
                return; // do not empty row
            }

            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            int x = start;
            // Rear-bed kinds are shifted by the rear racking. With start 20 and racking 3, rear
            // kinds lose needles from 17 and front kinds from 20. A null racking means no shift.
            if (considerRacking)
            {
                IControlDataRackingRearValue rear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rear.Value != null)
                {
                    x -= (int)rear.Value;
                }
            }

            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                    continue;
                }

                NeedleDataBase needleData = (NeedleDataBase)this.GetOrDefault(needleKind).GetWriteable();
                // IsRear picks the shifted start for rear-bed data and the plain start for all
                // other kinds.
                needleData.Remove(needleData.IsRear ? x : start, count);
                this.usedNeedleData[needleKind] = needleData;
            }

            this.isVisualSymbolBufferDirty = true;
        }

        /// <inheritdoc/>
        [Obsolete]
        public void RemoveNeedlesOLD(List<int> positions, bool considerRacking)
        {
            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            int x = 0;
            // Sorting changes the caller's list. The run grouping below needs ascending positions.
            positions.Sort();
            while (x < positions.Count)
            {
                // Each earlier run has already removed x needles, so later positions move left by
                // x. For positions {3, 4, 8}, the first run removes 2 needles at 3, then 8 becomes
                // 8 - 2 = 6.
                int y = positions[x] - x;
                int ny = positions[x] - x;
                int c = 1;
                // Extend the run while the positions stay consecutive. A gap ends the run.
                for (; x + c < positions.Count; c++)
                {
                    if (positions[x + c - 1] != positions[x + c] - 1)
                    {
                        break;
                    }
                }

                if (considerRacking)
                {
                    IControlDataRackingRearValue rear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                    if (rear.Value != null)
                    {
                        // The rear shift is applied after the left-shift correction, so rear kinds
                        // remove at the corrected position minus the racking.
                        ny -= (int)rear.Value;
                    }
                }

                foreach (NeedleDataKind needleKind in keys)
                {
                    if (needleKind == NeedleDataKind.VisualSymbol)
                    {
                        // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                        continue;
                    }

                    NeedleDataBase needleData = (NeedleDataBase)this.GetOrDefault(needleKind).GetWriteable();
                    needleData.Remove(needleData.IsRear ? ny : y, c);
                    this.usedNeedleData[needleKind] = needleData;
                }

                // Skip past the whole run. This count also drives the left-shift correction of the
                // next run.
                x += c;
            }

            this.isVisualSymbolBufferDirty = true;
        }

        /// <inheritdoc/>
        public void RemoveNeedles(List<int> positions, bool considerRacking)
        {
            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            // Sorting changes the caller's list. Ascending order is needed to build consecutive
            // spans.
            positions.Sort();

            int rearOffset = 0;
            if (considerRacking)
            {
                IControlDataRackingRearValue rear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rear.Value != null)
                {
                    rearOffset = (int)rear.Value;
                }
            }

            int i = 0;
            List<PhxSpan<int>> ranges = new();
            while (i < positions.Count)
            {
                // Positions are used as given, without left-shift correction. All spans are passed
                // to each kind in one call.
                int y = positions[i];
                int c = 1;
                for (; i + c < positions.Count; c++)
                {
                    if (positions[i + c - 1] != positions[i + c] - 1)
                    {
                        break;
                    }
                }

                // For positions {3, 4, 8} this builds the spans (3, 2) and (8, 1).
                ranges.Add(new PhxSpan<int>(y, c));
                i += c;
            }

            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                    continue;
                }

                NeedleDataBase needleData = (NeedleDataBase)this.GetOrDefault(needleKind).GetWriteable();
                switch (needleKind)
                {
                    // Only the kinds listed here get the rear racking offset. All other kinds,
                    // including ones with a rear flag not listed, get 0.
                    // other version: case NeedleDataKind.LD_P_P_MD_KR_XR_BitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.ActionIndexBitmaskRear: (no such kind here)
                    // other version: case NeedleDataKind.TransferBitmaskRear: (no such kind here)
                    case NeedleDataKind.StitchLengthSecondRear:
                    case NeedleDataKind.NeedleAllocationRear:
                    // other version: case NeedleDataKind.ProtectionBitmaskRear: (no such kind here)
                    case NeedleDataKind.SystemModificationRear:
                        needleData.Remove(ranges, rearOffset);
                        break;
                    default:
                        needleData.Remove(ranges, 0);
                        break;
                }

                this.usedNeedleData[needleKind] = needleData;
            }

            this.isVisualSymbolBufferDirty = true;
        }

        /// <inheritdoc/>
        public void RemoveNeedles(IReadOnlyList<PhxSpan<int>> spansDelete, bool considerRacking)
        {
            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);

            // The offset stays 0 unless racking is considered and a rear racking value is set.
            int offset = 0;
            if (considerRacking)
            {
                IControlDataRackingRearValue rear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rear.Value != null)
                {
                    offset = (int)rear.Value;
                }
            }

            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                    continue;
                }

                NeedleDataBase needleData = (NeedleDataBase)this.GetOrDefault(needleKind).GetWriteable();
                // Rear-bed data gets the racking offset, all other kinds get 0.
                needleData.Remove(spansDelete, needleData.IsRear ? offset : 0);
                this.usedNeedleData[needleKind] = needleData;
            }

            this.isVisualSymbolBufferDirty = true;
        }

        /// <inheritdoc/>
        public void RemoveNeedles(int[] copyInstruction)
        {
            NeedleDataKind[] keys = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(keys, 0);
            foreach (NeedleDataKind needleKind in keys)
            {
                if (needleKind == NeedleDataKind.VisualSymbol)
                {
                    // NeedleDataKind.VisualSymbol is computed on demand and not part of a data row
                    continue;
                }

                NeedleDataBase needleData = (NeedleDataBase)this.GetOrDefault(needleKind).GetWriteable();
                // Each kind interprets the instruction array itself. This method applies no
                // racking and does not check positions.
                needleData.Remove(copyInstruction);
                this.usedNeedleData[needleKind] = needleData;
            }

            this.isVisualSymbolBufferDirty = true;
        }
    }
}
