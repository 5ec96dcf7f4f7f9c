using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal partial class RowData : IRowData
  {
    public void ClearNeedles(
      int fromPosition,
      int count,
      bool considerRacking,
      NeedleDataKind[] needleData
    )
    {
      // Defaults are looked up per kind from the parent state, so a cleared range takes the same
      // value as a fresh row.
      var defaultNeedleData = parentState.DefaultNeedleData;

      var updatedPosition = fromPosition;
      var updatedCount = count;
      // Only the rear-bed kinds below use the shifted range; front kinds always use fromPosition
      // and count unchanged.
      if (considerRacking)
      {
        var cf = ((IControlDataRackingRearValue)GetOrDefault(ControlDataKind.RackingRearValue)).Value;
        // A missing racking value counts as zero. Example: fromPosition 5 with racking 3 gives 2,
        // and count stays the same.
        updatedPosition -= cf ?? 0;
        // The shifted range is clipped to the row's needles. Example: fromPosition 2 with racking 4
        // gives -2, clamped to 0, and the count drops by 2. With racking -4 the start is 6 and the
        // count drops only where the range would pass the last needle.
        if (updatedPosition < 0)
        {
          updatedCount = count + updatedPosition;
          updatedPosition = 0;
        }
        updatedCount = Math.Max(0, Math.Min(updatedCount, parentState.NrOfNeedles - updatedPosition));
      }

      // Duplicate kinds in the array just fill the same range again. An empty array leaves the row
      // unchanged.
      foreach (var key in needleData)
      {
        // Kinds the row does not use are skipped, so no storage is created for them here.
        if (!usedNeedleData.ContainsKey(key))
        {
          continue;
        }

        switch (key)
        {
          // other version: case NeedleDataKind.SymbolIdFront: (no such kind here)
            // {
              // GetWriteable returns the writable form that Fill acts on, and Set stores it back
              // under the same kind. Every case below repeats this read, fill and store order.
              // INeedleDataBaseRw<SymbolId> item =
                // GetOrDefault<INeedleDataBase<SymbolId>>(key).GetWriteable();
              // item.Fill(fromPosition, count, (SymbolId)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleAllocationAssignmentFront: (no such kind here)
          case NeedleDataKind.NeedleAllocationFront:
          // other version: case NeedleDataKind.VerticalPositionFront: (no such kind here)
          // other version: case NeedleDataKind.VerticalPositionRear: (no such kind here)
          // other version: case NeedleDataKind.YarnCarrierKey: (no such kind here)
          // other version: case NeedleDataKind.StitchLengthKeyFront: (no such kind here)
          // other version: case NeedleDataKind.StitchLengthKeyRear: (no such kind here)
          // other version: case NeedleDataKind.TakeDownKey: (no such kind here)
          // other version: case NeedleDataKind.SpeedKey: (no such kind here)
          // other version: case NeedleDataKind.FabricPressKey: (no such kind here)
          // other version: case NeedleDataKind.ModuleKey: (no such kind here)
            {
              // The cast must match the element type stored for this kind. A mismatch throws
              // InvalidCastException at run time.
              NeedleDataBase<Key16> item = (NeedleDataBase<Key16>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (Key16)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          // other version: case NeedleDataKind.NeedleAllocationAssignmentRear: (no such kind here)
          case NeedleDataKind.NeedleAllocationRear:
          // other version: case NeedleDataKind.NeedleAllocationRmf: (no such kind here)
            {
              NeedleDataBase<Key16> item = (NeedleDataBase<Key16>)GetOrDefault(key).GetWriteable();
              // Rear allocation data follows the rear racking, so it is cleared over the shifted
              // range.
              item.Fill(updatedPosition, updatedCount, (Key16)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          case NeedleDataKind.NeedleActionFront:
            {
              NeedleDataBase<FKey32> item = (NeedleDataBase<FKey32>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (FKey32)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          case NeedleDataKind.NeedleActionRear:
            {
              NeedleDataBase<int> item = (NeedleDataBase<int>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (int)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          // other version: case NeedleDataKind.NeedleActionIdFront: (no such kind here)
            // {
              // NeedleDataBase<NeedleActionId> item = (NeedleDataBase<NeedleActionId>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (NeedleActionId)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleActionIdRear: (no such kind here)
            // {
              // NeedleDataBase<NeedleActionId> item = (NeedleDataBase<NeedleActionId>)GetOrDefault(key).GetWriteable();
              // Rear action ids are shifted by racking. The row-type queries read this data, so
              // clearing it changes what they report once the cache is rebuilt.
              // item.Fill(updatedPosition, updatedCount, (NeedleActionId)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleFeeder: (no such kind here)
          // other version: case NeedleDataKind.KnitEffectFront: (no such kind here)
          // other version: case NeedleDataKind.KnitEffectRear: (no such kind here)
            // {
              // NeedleDataBase<KeKey16> item = (NeedleDataBase<KeKey16>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (KeKey16)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.StitchLengthSecondKind: (no such kind here)
            // {
              // NeedleDataBase<StitchLengthSecondKind> item = (NeedleDataBase<StitchLengthSecondKind>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.StitchLengthSecondKindBackup: (no such kind here)
            // {
              // NeedleDataBase<StitchLengthSecondKind> item = (NeedleDataBase<StitchLengthSecondKind>)GetOrDefault(key).GetWriteable();
              // The backup of the second stitch-length kind uses the shifted rear range.
              // item.Fill(updatedPosition, updatedCount, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleMovement: (no such kind here)
          // other version: case NeedleDataKind.NeedleMovementBackup: (no such kind here)
          // other version: case NeedleDataKind.PlatingKind: (no such kind here)
          // other version: case NeedleDataKind.GroupIndex: (no such kind here)
          // other version: case NeedleDataKind.SourceLayer: (no such kind here)
            // {
              // NeedleDataBase<ushort> item = (NeedleDataBase<ushort>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (ushort)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          case NeedleDataKind.DeleteFlags:
            {
              NeedleDataBase<DeleteFlags> item = (NeedleDataBase<DeleteFlags>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (DeleteFlags)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          case NeedleDataKind.FormFlags:
          // other version: case NeedleDataKind.FormFlagsBackup: (no such kind here)
            {
              NeedleDataBase<FormFlags> item = (NeedleDataBase<FormFlags>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (FormFlags)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          // other version: case NeedleDataKind.UserFlags: (no such kind here)
          // other version: case NeedleDataKind.UserFlagsBackup: (no such kind here)
          // other version: case NeedleDataKind.MarkerFlags: (no such kind here)
          // other version: case NeedleDataKind.LayerFlags: (no such kind here)
            // {
              // NeedleDataBase<byte> item = (NeedleDataBase<byte>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (byte)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          case NeedleDataKind.RowLayer:
            {
              NeedleDataBase<KwLayer> item = (NeedleDataBase<KwLayer>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (KwLayer)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          // other version: case NeedleDataKind.YarnCarrierPosition: (no such kind here)
            // {
              // NeedleDataBase<ExpandFlags> item = (NeedleDataBase<ExpandFlags>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (ExpandFlags)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.FormSelection: (no such kind here)
            // {
              // NeedleDataBase<FormPieceSeparationFlags> item = (NeedleDataBase<FormPieceSeparationFlags>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (FormPieceSeparationFlags)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleSelectionFlags: (no such kind here)
          // other version: case NeedleDataKind.NeedleSelectionFlagsFront: (no such kind here)
          // other version: case NeedleDataKind.NeedleSelectionFlagsRear: (no such kind here)
            // {
              // NeedleDataBase<SelectionKind> item = (NeedleDataBase<SelectionKind>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (SelectionKind)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleAllocationAssignmentBackupFront: (no such kind here)
          // other version: case NeedleDataKind.NeedleAllocationBackupFront: (no such kind here)
            // {
              // NeedleDataBase<NeedleAllocationId> item = (NeedleDataBase<NeedleAllocationId>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleAllocationAssignmentBackupRear: (no such kind here)
          // other version: case NeedleDataKind.NeedleAllocationBackupRear: (no such kind here)
            // {
              // NeedleDataBase<NeedleAllocationId> item = (NeedleDataBase<NeedleAllocationId>)GetOrDefault(key).GetWriteable();
              // Rear allocation backups use the shifted range, like the live rear allocation data.
              // item.Fill(updatedPosition, updatedCount, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.SystemModificationKind: (no such kind here)
            // {
              // NeedleDataBase<SystemModificationKind> item = (NeedleDataBase<SystemModificationKind>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (SystemModificationKind)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          case NeedleDataKind.Transparency:
            {
              NeedleDataBase<SystemModificationKind> item = (NeedleDataBase<SystemModificationKind>)GetOrDefault(key).GetWriteable();
              // This kind uses the shifted rear range.
              item.Fill(updatedPosition, updatedCount, (SystemModificationKind)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            break;
          // other version: case NeedleDataKind.AdditionalInformation: (no such kind here)
            // {
              // NeedleDataBase<NeedleTransparency> item = (NeedleDataBase<NeedleTransparency>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (NeedleTransparency)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleColor: (no such kind here)
          // other version: case NeedleDataKind.NeedleColorBackup: (no such kind here)
          // other version: case NeedleDataKind.NeedleInfo: (no such kind here)
            // {
              // NeedleDataBase<uint> item = (NeedleDataBase<uint>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (uint)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.NeedleRangeMarkPrfg: (no such kind here)
            // {
              // NeedleDataBase<NeedleRangeMark> item = (NeedleDataBase<NeedleRangeMark>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (NeedleRangeMark)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          // other version: case NeedleDataKind.JacInsertion: (no such kind here)
            // {
              // NeedleDataBase<JKey16> item = (NeedleDataBase<JKey16>)GetOrDefault(key).GetWriteable();
              // item.Fill(fromPosition, count, (JKey16)defaultNeedleData.GetDefaultValue(key));
              // Set(key, item);
            // }

            // break;
          case NeedleDataKind.WarpRotation:
            {
              NeedleDataBase<WarpRotationKind> item = (NeedleDataBase<WarpRotationKind>)GetOrDefault(key).GetWriteable();
              item.Fill(fromPosition, count, (WarpRotationKind)defaultNeedleData.GetDefaultValue(key));
              Set(key, item);
            }

            // Kinds with no case here are ignored without error, even when the row uses them.
            break;
        }

      }
    }

    /// <summary>
    /// Each action query builds the action cache on first use. Later reads reuse the set and the
    /// aggregate built then.
    /// </summary>
    public bool IsTransferRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // aggregat is the bitwise OR of every action id in the row, so this is true when any id
        // present has bit 64 set.
        return (this.aggregat & 64) == 64;
      }
    }

    public bool IsKnitRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // True when any action id present has bit 128 set.
        return (this.aggregat & 128) == 128;
      }
    }

    public bool IsCastOffLoopSinkRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // True when any action id present has bit 32 set.
        return (this.aggregat & 32) == 32;
      }
    }

    public bool IsCastOffRow
    {
      get
      {
        if (needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // Unlike the flag tests above, this compares exact ids and not OR-ed bits.
        foreach (var na in needleActionCache)
        {
          switch (na)
          {
            // other version: case NeedleActionId.CastOffLow: (no such kind here)
            // other version: case NeedleActionId.CastOffHigh: (no such kind here)
              // return true;
          }
        }

        return false;
      }
    }
    public bool IsLoopSinkingRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            // other version: case NeedleActionId.LoopSink: (no such kind here)
              // return true;
          }
        }

        return false;
      }
    }
    public bool IsSplitRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            case NeedleActionId.SplitStitch:
            // other version: case NeedleActionId.SplitLow: (no such kind here)
              return true;
          }
        }

        return false;
      }
    }
    public bool IsDeliverOrCastOffFloatRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            // other version: case NeedleActionId.DeliveredHigh: (no such kind here)
            // other version: case NeedleActionId.DeliveredLow: (no such kind here)
            case NeedleActionId.CastOffFloat:
              return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Unlike IsDeliverOrCastOffFloatRow, CastOffFloat alone does not count here.
    /// </summary>
    public bool IsDeliverFloatRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            // other version: case NeedleActionId.DeliveredHigh: (no such kind here)
            // other version: case NeedleActionId.DeliveredLow: (no such kind here)
              // return true;
          }
        }

        return false;
      }
    }

    public bool IsCastOffFloatRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            case NeedleActionId.CastOffFloat:
              return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Only the ids listed below count. Any other id, including a default or empty value, does not
    /// make the row a choosing row.
    /// </summary>
    public bool IsNeedleChoosingInRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        foreach (var na in this.needleActionCache)
        {
          switch (na)
          {
            // other version: case NeedleActionId.LoopSink: (no such kind here)
            // other version: case NeedleActionId.CastOffLow: (no such kind here)
            // other version: case NeedleActionId.CastOffHigh: (no such kind here)
            // other version: case NeedleActionId.TransferFrontToRear: (no such kind here)
            // other version: case NeedleActionId.TransferRearToFront: (no such kind here)
            // other version: case NeedleActionId.TransferRearToAux: (no such kind here)
            // other version: case NeedleActionId.TransferFrontToAux: (no such kind here)
            // other version: case NeedleActionId.TransferAuxToRear: (no such kind here)
            // other version: case NeedleActionId.TransferAuxToFront: (no such kind here)
            // other version: case NeedleActionId.TransferAuxRearToAuxFront: (no such kind here)
            // other version: case NeedleActionId.TransferAuxFrontToAuxRear: (no such kind here)
            case NeedleActionId.Stitch:
            // other version: case NeedleActionId.KnitLow: (no such kind here)
            // other version: case NeedleActionId.Hold: (no such kind here)
            // other version: case NeedleActionId.HoldLow: (no such kind here)
            case NeedleActionId.CastOffFloat:
            case NeedleActionId.Float:
            case NeedleActionId.SplitStitch:
            // other version: case NeedleActionId.SplitLow: (no such kind here)
            // other version: case NeedleActionId.DeliveredHigh: (no such kind here)
            // other version: case NeedleActionId.DeliveredLow: (no such kind here)
            // other version: case NeedleActionId.SplitCounterRow: (no such kind here)
              return true;
          }
        }

        return false;
      }
    }

    public bool IsEmptyRow
    {
      get
      {
        if (this.needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // 224 covers bits 32, 64 and 128. An empty row must also have bit 1 clear and no non-zero
        // warp rotation.
        return (this.aggregat & 224) == 0 && (this.aggregat & 1) == 0 && !this.IsWarpRotationRow();
      }
    }

    public bool IsEmptyOrNANotRow
    {
      get
      {
        if (needleActionCache == null)
        {
          this.CreateNeedleActionCache();
        }

        // Same as IsEmptyRow except that bit 1 is ignored.
        return (this.aggregat & 224) == 0 && !this.IsWarpRotationRow();
      }
    }

    public bool IsNeedleActionInRow(NeedleActionId needleAction)
    {
      if (this.needleActionCache == null)
      {
        this.CreateNeedleActionCache();
      }

      // Exact membership test against the ids in the front and rear action data.
      return this.needleActionCache.Contains(needleAction);
    }

    public bool IsAnyAuxNeedleActionInRow()
    {
      if (needleActionCache == null)
      {
        this.CreateNeedleActionCache();
      }

      // True for any of the four aux transfer ids. The two methods below each check a subset of
      // them.
      return false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxToRear): other version, no such member here */ ||
        false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxToFront): other version, no such member here */ ||
        false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxRearToAuxFront): other version, no such member here */ ||
        false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxFrontToAuxRear): other version, no such member here */;
    }

    public bool IsAnyAuxTransferUpInRow()
    {
      if (needleActionCache == null)
      {
        this.CreateNeedleActionCache();
      }

      // The up direction covers aux-to-rear and aux-rear-to-aux-front.
      return false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxToRear): other version, no such member here */ ||
             false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxRearToAuxFront): other version, no such member here */;
    }

    public bool IsAnyAuxTransferDownInRow()
    {
      if (needleActionCache == null)
      {
        this.CreateNeedleActionCache();
      }

      // The down direction covers aux-to-front and aux-front-to-aux-rear.
      return false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxToFront): other version, no such member here */ ||
        false /* this.needleActionCache.Contains(NeedleActionId.TransferAuxFrontToAuxRear): other version, no such member here */;
    }

    public bool IsWarpRotationRow()
    {
      if (warpRotationCache == null)
      {
        this.CreateWarpRotationCache();
      }

      // True when at least one non-zero warp rotation is present. Zero values are removed when the
      // cache is built.
      return warpRotationCache.Any();
    }

    private void CreateNeedleActionCache()
    {
      // The cache holds the distinct action ids from both the front and rear data.
      this.needleActionCache =
        new HashSet<NeedleActionId>(this.GetOrDefault<NeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
          .Occurrences
          .Union(this.GetOrDefault<NeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences));
      // Aggregate without a seed throws on an empty sequence, so an empty set skips it and
      // aggregat keeps its earlier value.
      if (this.needleActionCache.Count > 0)
      {
        lock (this.needleActionCache)
        {
          // The ids are OR-ed through a byte cast, so only the low eight bits of each id reach
          // aggregat.
          this.aggregat = (byte)this.needleActionCache.Aggregate(
            (working, next) =>
              (NeedleActionId)((byte)working | (byte)next));
        }
      }
    }

    private void CreateWarpRotationCache()
    {
      this.warpRotationCache =
        new HashSet<WarpRotationKind>(
          this.GetOrDefault<NeedleDataWarpRotation>(NeedleDataKind.WarpRotation).Occurrences);
      // Zero is dropped, so it never counts as a rotation in IsWarpRotationRow.
      this.warpRotationCache = this.warpRotationCache.Where(a => (ushort)a != 0).ToHashSet<WarpRotationKind>();
    }

    /// <summary>
    /// Applies one recorded property change. Undo writes OldValue and redo writes NewValue. Tasks
    /// whose Property is not a RowDataProperty are ignored.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      Enum dataTaskRefKind = dataTaskRef.Property;
      if (dataTaskRefKind is RowDataProperty)
      {
        switch ((RowDataProperty)dataTaskRefKind)
        {
          case RowDataProperty.RowNumber:
            // The cast to IDataTaskRef<int> must match the type used when the task was recorded. A
            // mismatch throws InvalidCastException.
            RowNumber = (ProcessType.Undo == processType) ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.RowId:
            RowId = (ProcessType.Undo == processType) ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.VisualRowNumber:
            VisualRowNumber = (ProcessType.Undo == processType) ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.IsRowSelected:
            IsRowSelected = (ProcessType.Undo == processType) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.IsDesignRow:
            IsDesignRow = (ProcessType.Undo == processType) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.RowKind:
            RowKind = (ProcessType.Undo == processType) ? ((IDataTaskRef<RowKind>)dataTaskRef).OldValue : ((IDataTaskRef<RowKind>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.RegionOrSinglePatternKey:
            RegionOrSinglePatternKey = (ProcessType.Undo == processType) ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.JacWorkFlowYc:
            JacWorkFlowYc = (ProcessType.Undo == processType) ? ((IDataTaskRef<JacWorkFlowYcKind>)dataTaskRef).OldValue : ((IDataTaskRef<JacWorkFlowYcKind>)dataTaskRef).NewValue;
            break;

          case RowDataProperty.IsInsertedForStartInPendingForm:
            IsInsertedForStartInPendingForm = (ProcessType.Undo == processType) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;

          default:
            // A RowDataProperty with no case here throws instead of being skipped.
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      // No task is recorded when the parent state has undo turned off or when no transaction
      // manager instance exists.
      if (this.parentState.IsUndoAbility)
      {
        // The task keeps both values so that Process can apply either direction later.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property, this.parentState);
      }
    }

    private SymbolId[] ConvertToNewerSymbolIdsOfSchema6_2(SymbolId[] source)
    {
      // The switch reads the source and writes the clone, so each code is mapped once from its
      // original value. Without the clone, codes that become another mapped code in the same pass
      // would map again.
      SymbolId[] updated = (SymbolId[])source.Clone();
      for (int i = 0; i < source.Length; i++)
      {
        switch ((ushort)source[i])
        {
          case 0x423: updated[i] = (SymbolId)0x41D; break;
          case 0x424: updated[i] = (SymbolId)0x41E; break;
          case 0x425: updated[i] = (SymbolId)0x41F; break;
          case 0x426: updated[i] = (SymbolId)0x420; break;
          case 0x41D: updated[i] = (SymbolId)0x421; break;
          case 0x41E: updated[i] = (SymbolId)0x422; break;
          case 0x41F: updated[i] = (SymbolId)0x423; break;
          case 0x420: updated[i] = (SymbolId)0x424; break;
          case 0x421: updated[i] = (SymbolId)0x425; break;
          case 0x422: updated[i] = (SymbolId)0x426; break;
          // Codes outside the table keep their cloned value.
          default: continue;
        }
      }
      return updated;
    }

    private SymbolId[] ConvertToNewerSymbolIdsOfSchema6_3(SymbolId[] source)
    {
      // Codes not found in the lookup table keep their original value. The input array is never
      // modified.
      SymbolId[] updated = (SymbolId[])source.Clone();
      for (int i = 0; i < source.Length; i++)
      {
        ushort value;
        if (oldNewSymbolIdsFor6_3.TryGetValue((ushort)source[i], out value))
        {
          updated[i] = (SymbolId)value;
        }
      }
      return updated;
    }
  }
}
