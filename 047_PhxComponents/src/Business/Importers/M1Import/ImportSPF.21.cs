/*
 * Builds the helper rows and modules that the SPF import writes into currentModuleData around
 * knitting elements. AddPreconditionModuleSearchRow fills one visual row with a symbol and an
 * alternating range mark per key column, taking the symbols from the last row of each referenced
 * module. AddNonePreconditionModuleWithSearchRow writes a uniform header row and then copies every
 * row of a child module beneath it. RecalculateSegmentPositionsInKe widens the left or right
 * padding so that a border position falls inside the row. getKnitElementData resolves a key to its
 * module and metadata, and can create a one-row pseudo module under a derived GUID.
 * CreateTransparentDummyKeIfNotExists creates the 1x1 module whose key the search row checks
 * before flipping marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.Business.Importers.M1Import
{
  public partial class ImportSPF : IImportSPF
  {
    /// <summary>
    /// Advances visualRowNumber by one, then finds or creates the technic row for that visual row.
    /// It writes one column per entry of aKeNr at column index + leftAddSegmentCount + 1, and
    /// returns the row.
    /// </summary>
    private IRowData AddPreconditionModuleSearchRow(
      ref int visualRowNumber,
      Key16[] aKeNr,
      Key16[] aOffsetX,
      int leftAddSegmentCount,
      int rightAddSegmentCount,
      SymbolId[] failbackSymbolIds = null)
    {
      IModuleCollection modulesDataPresenter = currentStateData.FindModulesDataPresenter();
      ++visualRowNumber;
      currentModuleData.StateData.GetRowsOfVisualRow(visualRowNumber);
      IRowData rowsOfVisualRow = currentModuleData.StateData.GetRowsOfVisualRow(visualRowNumber).FirstOrDefault();
      // A new row is as wide as the keys plus both paddings plus 3. For example, 4 keys with left
      // 2 and right 1 give 10 needles, with the keys in columns 3 to 6.
      if (rowsOfVisualRow == null)
        rowsOfVisualRow = InsertTechnicRow(currentModuleData, -1, ((IEnumerable<Key16>) aKeNr).Count<Key16>() + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[1]
        {
          (SymbolId) 2531
        }, (SymbolId) 1, new SymbolId[2]
        {
          (SymbolId) 1,
          (SymbolId) 1
        }, visualRowNumber, true);
      int rowIndex1 = rowsOfVisualRow.RowIndex;
      INeedleDataRangeMarksRw writeable1 = rowsOfVisualRow.GetOrDefault<INeedleDataRangeMarks>((NeedleDataKind) 34359738368L).GetWriteable();
      // The starting mark comes from a leftward scan beginning at column leftAddSegmentCount: the
      // nearest 7 gives false, the nearest 6 gives true, and true is the default. Because index 0
      // always flips the flag, the first key column gets the opposite of the run to its left.
      bool flag1 = true;
      for (int index = leftAddSegmentCount; index >= 0; --index)
      {
        if (writeable1[index] == (NeedleRangeMark) 7)
        {
          flag1 = false;
          break;
        }
        if (writeable1[index] == (NeedleRangeMark) 6)
        {
          flag1 = true;
          break;
        }
      }
      for (int index = 0; index < ((IEnumerable<Key16>) aKeNr).Count<Key16>(); ++index)
      {
        // An entry whose key is 0xFFFF gets its nonzero fallback symbol and a recolour of the
        // row's last needle. Its range mark and the flag are left unchanged.
        if (failbackSymbolIds != null && aKeNr[index].Key == ushort.MaxValue && (ushort) failbackSymbolIds[index] != (ushort) 0)
        {
          INeedleDataSymbolIdRw writeable2 = rowsOfVisualRow.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
          writeable2[index + leftAddSegmentCount + 1] = failbackSymbolIds[index];
          rowsOfVisualRow.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable2, true);
          Key16 colorKey = ColorTableKeyExtension.CreateColorKey(byte.MaxValue, (byte) 207);
          this.SetRowColor(rowsOfVisualRow, colorKey, rowsOfVisualRow.State.NrOfNeedles - 1, 1);
        }
        else if (aOffsetX[index].Key == (ushort) 0 || aKeNr[index].Key == ushort.MaxValue)
        {
          flag1 = true;
        }
        else
        {
          if (index != 0)
          {
            // Marks flip between runs. A new key starts a run, and so does the same key with a
            // non-consecutive offset. For example, keys A,A,B with offsets 1,2,1 give marks 7,7,6
            // from a starting flag of true. Without a dummy module, or when either key is the
            // dummy key, the flag is kept.
            if (dummyModuleDataTransparent != null && aKeNr[index - 1].Key != dummyModuleDataTransparent.Key.Key && aKeNr[index].Key != dummyModuleDataTransparent.Key.Key)
            {
              if ((int) aKeNr[index - 1].Key != (int) aKeNr[index].Key)
                flag1 = !flag1;
              else if ((int) aOffsetX[index - 1].Key + 1 != (int) aOffsetX[index].Key)
                flag1 = !flag1;
            }
          }
          else
            flag1 = !flag1;
          writeable1.Fill(index + leftAddSegmentCount + 1, 1, (NeedleRangeMark) (flag1 ? 6 : 7));
          // Offsets are 1-based, so an offset of 1 reads column 0 of the module's row.
          int num = (int) aOffsetX[index].Key - 1;
          KeKey16 keKey16 = new KeKey16(aKeNr[index], ModuleRegionKind.Visual);
          IModuleData module = modulesDataPresenter.GetModuleRegionHost(keKey16.UnFlaggedKey).Module;
          // The symbol source is the last row of the module that hosts the key's visual region.
          INeedleDataSymbolId orDefault = module.StateData.GetRowByIndex(module.StateData.NrOfRows - 1).GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L);
          // When that row holds any symbol from 2537 to 2545, the symbol at the offset column is
          // copied. Otherwise the column gets 2542.
          if (((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2537) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2538) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2539) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2540) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2541) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2542) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2543) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2544) || ((INeedleDataBase<SymbolId>) orDefault).Contains((SymbolId) 2545))
          {
            SymbolId at = ((INeedleDataBase<SymbolId>) orDefault).GetAt(num);
            INeedleDataSymbolIdRw writeable3 = rowsOfVisualRow.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
            writeable3[index + leftAddSegmentCount + 1] = at;
            rowsOfVisualRow.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable3, true);
          }
          else
          {
            INeedleDataSymbolIdRw writeable4 = rowsOfVisualRow.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
            writeable4[index + leftAddSegmentCount + 1] = (SymbolId) 2542;
            rowsOfVisualRow.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable4, true);
          }
        }
      }
      // This runs only when columns exist to the right of the key columns.
      if (leftAddSegmentCount + ((IEnumerable<Key16>) aKeNr).Count<Key16>() + 1 < ((IEnumerable<NeedleRangeMark>) writeable1).Count<NeedleRangeMark>())
      {
        bool flag2 = false;
        // Scans rightward from the first column after the keys to find which mark the next run to
        // the right starts with.
        for (int index = leftAddSegmentCount + ((IEnumerable<Key16>) aKeNr).Count<Key16>() + 1; index < ((IEnumerable<NeedleRangeMark>) writeable1).Count<NeedleRangeMark>(); ++index)
        {
          if (flag1 && writeable1[index] == (NeedleRangeMark) 6 || !flag1 && writeable1[index] == (NeedleRangeMark) 7)
          {
            flag2 = true;
            break;
          }
          if (flag1 && writeable1[index] == (NeedleRangeMark) 7 || !flag1 && writeable1[index] == (NeedleRangeMark) 6)
          {
            flag2 = false;
            break;
          }
        }
        // flag2 is true when the first marked column to the right carries the same mark as the
        // last key column. In that case every 6 and 7 to the right is swapped, so the two runs
        // stay distinguishable.
        if (flag2)
        {
          for (int index = leftAddSegmentCount + ((IEnumerable<Key16>) aKeNr).Count<Key16>() + 1; index < ((IEnumerable<NeedleRangeMark>) writeable1).Count<NeedleRangeMark>(); ++index)
          {
            if (writeable1[index] == (NeedleRangeMark) 7)
              writeable1[index] = (NeedleRangeMark) 6;
            else if (writeable1[index] == (NeedleRangeMark) 6)
              writeable1[index] = (NeedleRangeMark) 7;
          }
        }
      }
      // The marks are written back once, after all key columns and any swap on the right are done.
      rowsOfVisualRow.Set((NeedleDataKind) 34359738368L, (INeedleDataBaseRw) writeable1);
      return rowsOfVisualRow;
    }

    /// <summary>
    /// Appends a header technic row in which every child needle column gets symbol 2542 and mark 6.
    /// Then, for each row of containerChildKe, it inserts a technic row and copies that child row's
    /// needle data and control data into it, starting at column leftAddSegmentCount + 1.
    /// </summary>
    private void AddNonePreconditionModuleWithSearchRow(
      IModuleData containerChildKe,
      ref int visualRowNumber,
      int leftAddSegmentCount,
      int rightAddSegmentCount)
    {
      // Passing every ControlDataKind value makes InsertControlDataTo copy all control data kinds
      // of each child row.
      ControlDataKind[] array = (ControlDataKind[]) Enum.GetValues(typeof (ControlDataKind));
      IKEInsert instance = DependencyInjectionFactory.GetInstance<IKEInsert>();
      // Transparency is switched on before any InsertTo call, so all copies of the child rows use
      // it.
      instance.UseTransparency = true;
      ++visualRowNumber;
      IRowData technicRow1 = this.AddTechnicRow(currentModuleData, containerChildKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[1]
      {
        (SymbolId) 2531
      }, (SymbolId) 1, new SymbolId[2]
      {
        (SymbolId) 1,
        (SymbolId) 1
      }, visualRowNumber);
      INeedleDataSymbolIdRw writeable1 = technicRow1.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
      writeable1.Fill(leftAddSegmentCount + 1, containerChildKe.StateData.NrOfNeedles, (SymbolId) 2542);
      technicRow1.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable1, true);
      INeedleDataRangeMarksRw writeable2 = technicRow1.GetOrDefault<INeedleDataRangeMarks>((NeedleDataKind) 34359738368L).GetWriteable();
      writeable2.Fill(leftAddSegmentCount + 1, containerChildKe.StateData.NrOfNeedles, (NeedleRangeMark) 6);
      technicRow1.Set((NeedleDataKind) 34359738368L, (INeedleDataBaseRw) writeable2);
      // index1 is the header row's index, taken right after it was added. Child row index2 is
      // written to row index1 + index2 + 1, directly below the header.
      int index1 = currentModuleData.StateData.NrOfRows - 1;
      // The first child row goes one visual row below the header.
      ++visualRowNumber;
      for (int index2 = 0; index2 < containerChildKe.StateData.NrOfRows; ++index2)
      {
        // The visual row only advances when the child's visual row number changes, so child rows
        // that share a visual row still share one here.
        if (index2 > 0 && containerChildKe.StateData.GetRowByIndex(index2 - 1).VisualRowNumber != containerChildKe.StateData.GetRowByIndex(index2).VisualRowNumber)
          ++visualRowNumber;
        this.InsertTechnicRow(currentModuleData, -1, containerChildKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[1]
        {
          (SymbolId) 1563
        }, (SymbolId) 61, new SymbolId[2]
        {
          (SymbolId) 1,
          (SymbolId) 1
        }, visualRowNumber, true);
        instance.InsertTo(containerChildKe.StateData, currentModuleData.StateData, new Position<int>(0, index2), new Position<int>(leftAddSegmentCount + 1, index1 + index2 + 1), containerChildKe.StateData.NrOfNeedles, 1, (NeedleDataKind) 268436441L, false, false, EdgingType.Exact, false);
        instance.InsertControlDataTo(containerChildKe.StateData, currentModuleData.StateData, index2, index1 + index2 + 1, array, false, true, false, false);
      }
    }

    /// <summary>
    /// Adjusts the paddings so that segmendBorderInsertPos lies within 1..needles+left+right.
    /// </summary>
    private void RecalculateSegmentPositionsInKe(
      ref int segmendBorderInsertPos,
      ref int leftAddSegmentCount,
      ref int rightAddSegmentCount,
      int insertKeNrOfNeedles)
    {
      // A position below 1 is moved to 1 and the left padding grows by the shortfall. For example,
      // a position of -2 adds 3 to leftAddSegmentCount.
      if (segmendBorderInsertPos < 1)
      {
        leftAddSegmentCount -= segmendBorderInsertPos - 1;
        segmendBorderInsertPos = 1;
      }
      if (segmendBorderInsertPos <= insertKeNrOfNeedles + leftAddSegmentCount + rightAddSegmentCount)
        return;
      // Past the right edge, the right padding is set so that the position becomes the last
      // column. For example, 10 needles, left 2 and position 15 give rightAddSegmentCount 3.
      rightAddSegmentCount = segmendBorderInsertPos - (insertKeNrOfNeedles + leftAddSegmentCount);
    }

    /// <summary>
    /// Returns false with a null module and empty metadata when the key is 0, has no region host,
    /// the host has no module, or the key has no imported metadata. The pseudo-module branch is
    /// checked before bGetOnlyPreconditionModules, so when both flags are set the pseudo module
    /// wins. A failed filter returns null metadata rather than empty metadata.
    /// </summary>
    private bool getKnitElementData(
      Key16 key,
      out IModuleData containerChildKe,
      out ImportedKnittingElementMetaData containerChildMetaData,
      bool bGetOnlyPreconditionModules = false,
      bool bCreatePseudoPreconditionModule = false)
    {
      if (key.Key == (ushort) 0)
      {
        containerChildKe = (IModuleData) null;
        containerChildMetaData = new ImportedKnittingElementMetaData();
        return false;
      }
      IModuleCollection modulesDataPresenter = this.currentStateData.FindModulesDataPresenter();
      if (modulesDataPresenter.GetModuleRegionHost(key) == null)
      {
        containerChildKe = (IModuleData) null;
        containerChildMetaData = new ImportedKnittingElementMetaData();
        return false;
      }
      containerChildKe = modulesDataPresenter.GetModuleRegionHost(key).Module;
      if (containerChildKe == null)
      {
        containerChildKe = (IModuleData) null;
        containerChildMetaData = new ImportedKnittingElementMetaData();
        return false;
      }
      if (!this.listImportedKnittingElementMetaData.ContainsKey(key))
      {
        containerChildKe = (IModuleData) null;
        containerChildMetaData = new ImportedKnittingElementMetaData();
        return false;
      }
      containerChildMetaData = this.listImportedKnittingElementMetaData[key];
      if (bCreatePseudoPreconditionModule && !containerChildMetaData.isPreconditionModule)
      {
        IModuleData newModule = (IModuleData) null;
        byte[] byteArray = containerChildMetaData.guidKnittingElement.ToByteArray();
        // The pseudo GUID is derived only from the element's GUID, with bytes 7 and 8 overwritten
        // afterwards. The same element therefore always maps to the same GUID, which lets the
        // lookup below reuse an existing pseudo module.
        for (int index = 0; index < 16; ++index)
          byteArray[index] = (byte) ((uint) byteArray[index] ^ (uint) (byte) (index * 11 + 23 ^ (int) byteArray[(index + 3) % 16]));
        byteArray[7] = (byte) (64 + (int) byteArray[7] % 15);
        byteArray[8] = (byte) ((uint) byteArray[6] & 63U);
        Guid newPseudoPreconditiomModuleGuid = new Guid(byteArray);
        IModuleRegionHost moduleRegionHost1 = modulesDataPresenter.ModuleRegionHosts.FirstOrDefault<IModuleRegionHost>((Func<IModuleRegionHost, bool>) (_x => _x.Id == newPseudoPreconditiomModuleGuid));
        if (moduleRegionHost1 == null)
        {
          // The new module takes the smallest key from 1 up to 8099 that the project's module
          // collection does not already use.
          ushort num = 0;
          Dictionary<ushort, bool> dictionary = patternCollection.PatternProject.ModuleCollection.ModuleKeys.ToDictionary<Key16, ushort, bool>((Func<Key16, ushort>) (_x => _x.Key), (Func<Key16, bool>) (_x => true));
          for (num = (ushort) 1; num < (ushort) 8100 && dictionary.ContainsKey(num); ++num)
          {
          }
          if (num > (ushort) 0)
          {
            newModule = patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.TechnicModuleData);
            // The pseudo module has one row and as many needles as the source element.
            newModule.Create(newPseudoPreconditiomModuleGuid, (int) containerChildKe.StateData.NrOfNeedles, 1, KnittingTechnology.Flat);
            ((IRegionizedModuleData) newModule).ModuleSubType = ModuleSubTypes.FROND;
            ((IRegionizedModuleData) newModule).Key = new KeKey16(num, KnittingTechnology.Flat, MirrorKind.None);
            newModule.MetaData.Name = newPseudoPreconditiomModuleGuid.ToString() + "__PseudoPreconditiomModule";
            newModule.StateData.ResetChanges();
            // The source element's key is stored in custom metadata under
            // "SourceKey4PseudoModule".
            newModule.MetaData.SetCustomMetaData("SourceKey4PseudoModule", new CustomMetaDataItem()
            {
              Value = (object) containerChildMetaData.keyInPattern.Key
            });
            IRowData rowByIndex = newModule.StateData.GetRowByIndex(0);
            INeedleDataSymbolIdRw writeable1 = rowByIndex.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
            writeable1.Fill(0, (int) containerChildKe.StateData.NrOfNeedles, (SymbolId) 2542);
            rowByIndex.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable1, true);
            INeedleDataColorIndexRw colorIndices = (INeedleDataColorIndexRw) rowByIndex.GetOrDefault<INeedleDataColorIndex>((NeedleDataKind) 4L).GetWriteable();
            INeedleDataColorIndexRw writeable2 = (INeedleDataColorIndexRw) rowByIndex.GetOrDefault<INeedleDataColorIndex>((NeedleDataKind) 2L).GetWriteable();
            INeedleDataKeKeyRw writeable3 = rowByIndex.GetOrDefault<INeedleDataKeKey>((NeedleDataKind) 32L).GetWriteable();
            // Each needle records the source key in kinds 4 and 32, and its 1-based column number
            // in kind 2. The same column numbers are also set as kind 1024.
            for (int index = 0; index < (int) containerChildKe.StateData.NrOfNeedles; ++index)
            {
              colorIndices[index] = key;
              writeable3[index] = new KeKey16(key, ModuleRegionKind.Visual);
              writeable2[index] = (Key16) (ushort) (index + 1);
            }
            rowByIndex.Set((NeedleDataKind) 4L, (INeedleDataBaseRw) colorIndices);
            rowByIndex.Set((NeedleDataKind) 2L, (INeedleDataBaseRw) writeable2);
            rowByIndex.Set((NeedleDataKind) 32L, (INeedleDataBaseRw) writeable3);
            rowByIndex.Set((NeedleDataKind) 1024L, (INeedleDataBaseRw) writeable2);
            INeedleDataNeedleActionRw writeable4 = (INeedleDataNeedleActionRw) rowByIndex.GetOrDefault<INeedleDataNeedleAction>((NeedleDataKind) 8L).GetWriteable();
            INeedleDataNeedleActionRw writeable5 = (INeedleDataNeedleActionRw) rowByIndex.GetOrDefault<INeedleDataNeedleAction>((NeedleDataKind) 16L).GetWriteable();
            // Both needle action rows are first filled with 139. The source element's transparent
            // columns at the left and right edges are then overwritten with 2.
            writeable4.Fill(0, ((IEnumerable<NeedleActionId>) writeable4).Count<NeedleActionId>(), (NeedleActionId) 139);
            writeable5.Fill(0, ((IEnumerable<NeedleActionId>) writeable5).Count<NeedleActionId>(), (NeedleActionId) 139);
            int transparentColsAtLeft = containerChildKe.GetCountOfTransparentColsAtLeft();
            int transparentColsAtRight = containerChildKe.GetCountOfTransparentColsAtRight();
            writeable4.Fill(0, transparentColsAtLeft, (NeedleActionId) 2);
            writeable5.Fill(0, transparentColsAtLeft, (NeedleActionId) 2);
            writeable4.Fill(((IEnumerable<NeedleActionId>) writeable4).Count<NeedleActionId>() - transparentColsAtRight, transparentColsAtRight, (NeedleActionId) 2);
            writeable5.Fill(((IEnumerable<NeedleActionId>) writeable4).Count<NeedleActionId>() - transparentColsAtRight, transparentColsAtRight, (NeedleActionId) 2);
            rowByIndex.Set((NeedleDataKind) 8L, (INeedleDataBaseRw) writeable4);
            rowByIndex.Set((NeedleDataKind) 16L, (INeedleDataBaseRw) writeable5);
            patternCollection.PatternProject.ModuleCollection.AddModule(newModule);
          }
          else
          {
            containerChildKe = (IModuleData) null;
            containerChildMetaData = (ImportedKnittingElementMetaData) null;
            return false;
          }
        }
        else
          newModule = moduleRegionHost1.Module;
        // The returned metadata is a new object, with the attributes copied through PhxClone. It
        // is not added to listImportedKnittingElementMetaData, and the source element's entry
        // keeps its own values.
        ImportedKnittingElementMetaData knittingElementMetaData = containerChildMetaData;
        containerChildMetaData = new ImportedKnittingElementMetaData();
        containerChildMetaData.attributes = knittingElementMetaData.attributes.PhxClone();
        containerChildMetaData.guidKnittingElement = newPseudoPreconditiomModuleGuid;
        containerChildMetaData.isPreconditionModule = true;
        containerChildMetaData.keyInPattern = newModule.Key;
        containerChildMetaData.ModuleSubType = newModule.ModuleSubType;
        containerChildMetaData.ModuleType = newModule.ModuleType;
        containerChildMetaData.sizeX = (ushort) newModule.StateData.NrOfNeedles;
        containerChildMetaData.sizeY = (ushort) newModule.StateData.NrOfRows;
        containerChildMetaData.__debugInfo = "_pseudoPreconditionModule_" + knittingElementMetaData.__debugInfo;
        containerChildKe = newModule;
        return true;
      }
      // Only reached when no pseudo module was requested for this element.
      if (bGetOnlyPreconditionModules && !containerChildMetaData.isPreconditionModule)
      {
        containerChildKe = (IModuleData) null;
        containerChildMetaData = (ImportedKnittingElementMetaData) null;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Creates the 1x1 transparent dummy module once and registers its metadata. Later calls return
    /// immediately.
    /// </summary>
    private void CreateTransparentDummyKeIfNotExists()
    {
      if (this.dummyModuleDataTransparent != null)
        return;
      // CreateModule and the row edits below work on the currentModuleData field, so the caller's
      // module is saved here and restored at the end.
      IModuleData moduleData = this.currentModuleData;
      ImportedDirMetaData importedDirMetaData = new ImportedDirMetaData();
      importedDirMetaData.guid = Guid.NewGuid();
      importedDirMetaData.ModuleSubType = ModuleSubTypes.FROND;
      importedDirMetaData.ModuleType = ModuleTypes.TechnicModuleData;
      IModuleCollection modulesDataPresenter = this.currentStateData.FindModulesDataPresenter();
      // The dummy key is the first key from 1000 upward that the presenter's ModuleKeys does not
      // contain.
      Key16 key = (Key16) 1000;
      while (key.Key < ushort.MaxValue)
      {
        if (!((IEnumerable<Key16>) modulesDataPresenter.ModuleKeys).Contains<Key16>(key))
        {
          importedDirMetaData.keyInPattern = new KeKey16()
          {
            Key = key.Key
          };
          break;
        }
        ++key.Key;
      }
      importedDirMetaData.name = "____dummy__";
      this.currentModuleData = this.patternCollection.PatternProject.ModuleCollection.CreateModule(importedDirMetaData.ModuleType);
      this.currentModuleData.Create(importedDirMetaData.guid, 1, 1, KnittingTechnology.Flat);
      ((IRegionizedModuleData) this.currentModuleData).ModuleSubType = importedDirMetaData.ModuleSubType;
      ((IRegionizedModuleData) this.currentModuleData).Key = importedDirMetaData.keyInPattern;
      this.currentModuleData.MetaData.Name = importedDirMetaData.name;
      this.currentModuleData.StateData.ResetChanges();
      this.patternCollection.PatternProject.ModuleCollection.AddModule(this.currentModuleData);
      IRowData rowByIndex = this.currentModuleData.StateData.GetRowByIndex(0);
      INeedleDataSymbolIdRw writeable1 = rowByIndex.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind) 1L).GetWriteable();
      INeedleDataNeedleActionRw writeable2 = (INeedleDataNeedleActionRw) rowByIndex.GetOrDefault<INeedleDataNeedleActionFront>((NeedleDataKind) 8L).GetWriteable();
      INeedleDataNeedleActionRw writeable3 = (INeedleDataNeedleActionRw) rowByIndex.GetOrDefault<INeedleDataNeedleActionRear>((NeedleDataKind) 16L).GetWriteable();
      // The single needle gets symbol 1249 and needle action 2 on both beds.
      writeable1[0] = (SymbolId) 1249;
      writeable2[0] = (NeedleActionId) 2;
      writeable3[0] = (NeedleActionId) 2;
      rowByIndex.Set((NeedleDataKind) 8L, (INeedleDataBaseRw) writeable2);
      rowByIndex.Set((NeedleDataKind) 16L, (INeedleDataBaseRw) writeable3);
      rowByIndex.SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable1, true);
      this.currentModuleData.StateData.GetRowByIndex(0).Set((NeedleDataKind) 8L, (INeedleDataBaseRw) writeable2);
      this.currentModuleData.StateData.GetRowByIndex(0).Set((NeedleDataKind) 16L, (INeedleDataBaseRw) writeable3);
      this.currentModuleData.StateData.GetRowByIndex(0).SetEx((NeedleDataKind) 1L, (INeedleDataBaseRw) writeable1, true);
      this.dummyModuleDataTransparent = this.currentModuleData;
      // The metadata is registered under the unflagged key, which is the form getKnitElementData
      // looks keys up in.
      this.listImportedKnittingElementMetaData.Add(importedDirMetaData.keyInPattern.UnFlaggedKey, new ImportedKnittingElementMetaData()
      {
        guidKnittingElement = importedDirMetaData.guid,
        keyInPattern = importedDirMetaData.keyInPattern,
        sizeX = (ushort) 1,
        sizeY = (ushort) 1,
        __debugInfo = "dummy_1x1 ke",
        ModuleType = importedDirMetaData.ModuleType,
        ModuleSubType = importedDirMetaData.ModuleSubType
      });
      // The caller's current module is restored, leaving the dummy reachable only through
      // dummyModuleDataTransparent and the module collection.
      this.currentModuleData = moduleData;
    }
  }
}
