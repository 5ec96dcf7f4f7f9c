/*
 * Clears color positions for a row range and removes rows referenced by assignment entries; it
 * also builds a start-key lookup array indexed by key number. ClearColorPositionsWithoutNaOrKe
 * first hands the index range to rowColDataCache, then scans every entry of dictWorkUidRow,
 * whatever the range, gathering rows from SrcState to remove. GetStartKEKeys sizes its array from
 * MaxModNrSize and fills PatternData from SrcState when that is unset.
 */
namespace Phx.Components.Technic
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using JetBrains.Annotations;

  using Phx.Components.Data;
  using Phx.Components.Data.PatternData;
  using Phx.Components.Data.PatternData.KnittingElements;
  using Phx.Components.Data.PatternData.Pattern;
  using Phx.Components.Data.PatternData.PatternProject;
  using Phx.Components.Data.PatternData.State;
  using Phx.Components.Data.PatternData.Yarn;
  using Phx.Components.Technic;



  public partial class KACreateUtil : IKACreateUtil
  {
    public void ClearColorPositionsWithoutNaOrKe(int fromRowIndex, int toRowIndex)
    {
      this.rowColDataCache.ClearColorPositionsWithoutNaOrKe(fromRowIndex, toRowIndex, this.KAUtilsErrorList);
      List<IRowData> rowDataList = new List<IRowData>();
      foreach (KeyValuePair<uint, ITAssignRow> kvp in this.dictWorkUidRow)
      {
        if (kvp.Value != null)
        {
          if (kvp.Value.ADown != null)
          {
            foreach (IStructStructTranfer tStruct in kvp.Value.ADown)
            {
              // Entries whose RowUid is uint.MaxValue are skipped without a lookup.
              if (uint.MaxValue != tStruct.RowUid)
              {
                IRowData rowData = this.SrcState.GetRowByUid(tStruct.RowUid);
                // A row is kept only if SrcState finds it, its MA key differs from Key16.Empty's
                // key and IsEmptyOrNANotRow is set; a row referenced by several entries can be
                // added more than once.
                if (rowData != null && (rowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA)?.Key ?? Key16.Empty).Key != Key16.Empty.Key && rowData.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem)is var _ /* other version: ?.KnittingSystemInstruction != IControlDataEnums.KnittingSystem.FIX */)
                {
                  if (rowData.IsEmptyOrNANotRow)
                  {
                    rowDataList.Add(rowData);
                  }
                }
              }
            }
          }

          if (kvp.Value.AUp != null)
          {
            foreach (IStructStructTranfer tStruct in kvp.Value.AUp)
            {
              if (uint.MaxValue != tStruct.RowUid)
              {
                IRowData rowData = this.SrcState.GetRowByUid(tStruct.RowUid);
                if (rowData != null && (rowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA)?.Key ?? Key16.Empty).Key != Key16.Empty.Key && rowData.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem)is var _ /* other version: ?.KnittingSystemInstruction != IControlDataEnums.KnittingSystem.FIX */)
                {
                  if (rowData.IsEmptyOrNANotRow)
                  {
                    rowDataList.Add(rowData);
                  }
                }
              }
            }
          }
        }
      }

      // Rows are removed only after both lists of every entry are scanned, so lookups never see a
      // partly changed state; the last collected row goes first.
      rowDataList.Reverse();
      foreach (IRowData rowData in rowDataList)
      {
        this.SrcState.RemoveRow(rowData);
      }
    }

    public void DumpKAs()
    {
    }

    private void GetStartKEKeys([CanBeNull] out KeKey16[] keys)
    {
      if (MaxModNrSize <= 0)
      {
        // This also rewrites the field, so later calls reuse 65535.
        MaxModNrSize = ushort.MaxValue;
      }

      keys = new KeKey16[MaxModNrSize];
      keys.Initialize();

      if (PatternData == null)
      {
        // If neither source has pattern data, keys is returned unfilled.
        this.PatternData = SrcState?.PatternProject;
        if (PatternData == null)
        {
          return;
        }
      }

      int i = 0;
      // A null PatternCollection yields null, which skips the loop.
      ISinglePatternData[] sStart = this.PatternData.PatternCollection?.Orders.SelectMany(r => r.SinglePatterns).ToArray();
      while (sStart != null && i < sStart.Length)
      {
        ISinglePatternData s = sStart[i];
        // Example: with MaxModNrSize 100 and start key 12 resolving to key 40, keys[12] gets that
        // resolved key and keys[40].Key becomes 40.
        if (s.StartData.StartElementKeyOrId.Key.Key < MaxModNrSize)
        {
          KeKey16 k = s.StartData.StartElementKeyOrId.GetKeKey(s.KnittingTechnology, MirrorKind.NotMirrored);
          keys[(int)s.StartData.StartElementKeyOrId.Key.Key] = k;
          if (k.Key < MaxModNrSize)
          {
            keys[k.Key].Key = k.Key;
          }
        }

        if (s.PickingUpElementKeyOrId.Key.Key < MaxModNrSize)
        {
          // Picking-up keys mark only their own slot.
          keys[(int)s.PickingUpElementKeyOrId.Key.Key].Key = s.PickingUpElementKeyOrId.Key.Key;
        }

        i++;
      }

      foreach (KeyValuePair<uint, IKeData> kvp in this.dictKe)
      {
        if (false /* other version: ModuleTypes.ConnectionShifter == kvp.Value.KeElemData.ModuleType */ && kvp.Key < (uint)MaxModNrSize)
        {
          keys[kvp.Key].Key = (ushort)kvp.Key;
        }
      }
    }
  }
}
