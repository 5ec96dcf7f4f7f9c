/*
 * Places collection-clamp instructions (cut, clamp on, middle open, change state) in the control
 * data of pattern rows, and inserts yarn-carrier move rows where a carrier has to be taken out of
 * the clamp first. LowerClamping and InsideClamping each take a group of yarn-carrier usages for
 * one side. They walk the rows forward or backward, skipping rows that lie inside the `cycles`
 * ranges, and end by writing the cut and clamp-on items. LowerClamping can also call OpenClamp,
 * which adds a middle-open item using `clampOpenOffset`; OpenAllClamps may first set that field to
 * zero. LowerClamping sets the per-side ignore flags, so later calls for that side drop the offset
 * after the start. GetLastStartRow searches rows from the bottom for the last one whose needles
 * carry a start-element key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic {
  public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp {

    #region private methods
    /// <summary>
    /// Usages are handled in order, and each one moves `rowIndex` forward to the row it ended on,
    /// so the next usage starts its scan there. The clamp items are then written on the row that
    /// FindClampCloseRow settles on.
    /// </summary>
    private void LowerClamping(IRowData lastUsageRow, List<KeyValuePair<Key16, YcUsage>> outsideClampUsages, bool forLeftSide, CollectionClampInstruction clampCloseInstruction, bool openInnerClamp = false) {
      int rowIndex = lastUsageRow.RowIndex;
      IRowData rowByIndex;

      // Ascending order of `maxEndRow`, so the usage that ends earliest is placed first and the
      // later ones land at or after it. Every usage needs a non-null `maxEndRow`.
      using(IEnumerator<KeyValuePair<Key16, YcUsage>> enumerator1 = outsideClampUsages.OrderBy(a => a.Value.maxEndRow.RowIndex).GetEnumerator())
        while(enumerator1.MoveNext()) {
          KeyValuePair<Key16, YcUsage> keyValuePair = enumerator1.Current;
          YcUsage caches = keyValuePair.Value;
          IRowData row = null;
          
          // The scan stops at the first row that either marks the carrier with ClampOffRight or
          // receives an inserted move row; the `break`s below end this loop, not the outer one.
          for(int index = rowIndex; index < this.State.NrOfRows; ++index) {
           IRowData rowByIndex1 = this.State.GetRowByIndex(index);
            if(true /* other version: rowByIndex1.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.LockingPoint */ || true /* other version: ((IStateDataBase) this.State).GetNextRow(rowByIndex1).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.UnlockingPoint */) {
              IControlDataCarriageDirection orDefault1 = rowByIndex1.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
              int num2;
              
              if(forLeftSide) {
                CarriageDirection? nullable = orDefault1.CarriageDirectionInstruction;
                CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
                num2 = nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue ? 1 : 0;
              }
              else
                num2 = 0;
              
              int num3;
              
              if(!forLeftSide) {
                CarriageDirection? nullable = orDefault1.CarriageDirectionInstruction;
                CarriageDirection carriageDirection = CarriageDirection.LeftToRight;
                num3 = nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue ? 1 : 0;
              }
              else
                num3 = 0;
              
              // num4 is 1 when the row's carriage direction points toward the clamp side:
              // RightToLeft for the left clamp, LeftToRight for the right. A row with no direction
              // instruction gives 0.
              int num4 = num2 != 0 || num3 != 0 ? 1 : 0;
              
              // flag2 is set when the row lies inside any cycle range. flag stays true only if the
              // row is the first row of every range that contains it. Example: ranges 10–15 and
              // 10–20 at index 10 give flag true; at index 12 flag is false.
              bool flag = true;
              bool flag2 = false;
              foreach (RowRange rowRange in cycles.Where(a => index >= a.From.RowIndex && index <= a.To.RowIndex)) {
                flag2 = true;
                flag &= index == rowRange.From.RowIndex;
              }
              // At the start of a cycle the move row is aimed at the row just before it, so it
              // does not land inside the cycle.
              if (flag2 && flag) row = State.GetRowByIndex(index - 1);
              // Outside a cycle, the carrier can be clamped off directly if this row is where its
              // first usage ends, the row has an entry for the same carrier key, and the carriage
              // already runs toward the clamp side. No row is inserted then, and the scan for the
              // next usage resumes here.
              if(!flag2) {
                IControlDataYcRw controlDataYcRw = rowByIndex1.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().FirstOrDefault(a => a.YcColorKey.Key == keyValuePair.Key.Key);
                if(rowByIndex1.RowIndex == keyValuePair.Value.endRowFirstUsage.RowIndex && controlDataYcRw != null) {
                  if(num4 != 0) {
                    controlDataYcRw.Clamp = ClampInstruction.ClampOffRight;
                    rowIndex = index;
                    break;
                  }
                }
                // Otherwise a move row is inserted relative to the current row.
                row = State.GetRowByIndex(index);
              } else if (rowIndex < State.NrOfRows - 1)
                continue;
              if (row == null)
                row = State.GetRowByIndex(State.NrOfRows - 1);
              CarriageDirection carriageInstruction = forLeftSide ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
              // The inserted row's index becomes the new scan start, so later usages cannot be
              // placed before it.
              rowIndex = InsertCollectionClampYcMoveRow(row, keyValuePair.Key, caches.designColor, keyValuePair.Key, true, carriageInstruction).RowIndex;
              break;
            }
          }
        }
      // FindClampCloseRow takes the row by ref, so it may replace it; the clamp items below go on
      // whichever row it leaves.
      rowByIndex = State.GetRowByIndex(rowIndex);
      this.FindClampCloseRow(ref rowByIndex, forLeftSide);
      
      IControlDataCollectionClampRw writeable = rowByIndex.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
      
      // The last cut row for each side is taken from `rowIndex`, the row reached by the loop
      // above, and only when the close instruction is the cut for that same side.
      if(forLeftSide) {
        if(clampCloseInstruction == CollectionClampInstruction.CutLeft || false /* other version: clampCloseInstruction == CollectionClampInstruction.CutLeftRightBefore */)
          this.lastLeftCutRow = this.State.GetRowByIndex(rowIndex);
      }
      
      if(!forLeftSide) {
        if(clampCloseInstruction == CollectionClampInstruction.CutRight || false /* other version: clampCloseInstruction == CollectionClampInstruction.CutRightLeftBefore */)
          this.lastRightCutRow = this.State.GetRowByIndex(rowIndex);
      }
      
      List<CollectionClampItem> list1 = new List<CollectionClampItem>(writeable.Items);
      
      int num7 = 0;
      
      // The start offset applies only until a side has been clamped once, because the flags at the
      // end of this method switch it off.
      if(forLeftSide && !this.ignoreClampOffsetLeft || !forLeftSide && !this.ignoreClampOffsetRight) {
        int row2 = this.lastStartRow.VisualRowNumber;
        
        // Example: lastStartRow at visual row 100, close row at 103, clampOffsetAfterStart 5: the
        // distance 3 is under 5, so both items get offset 5. At a distance of 5 or more the offset
        // stays 0.
        if(rowByIndex.VisualRowNumber - row2 < this.clampOffsetAfterStart)
          num7 = this.clampOffsetAfterStart;
      }
      
      // CollectionClampItem is a struct, so each Add stores a copy and the same local can be
      // refilled for the second item.
      CollectionClampItem collectionClampItem;
      
      collectionClampItem.Instruction = clampCloseInstruction;
      collectionClampItem.InstructionOffsetRows = (ushort) num7;
      list1.Add(collectionClampItem);
      // The clamp-on for the side is appended after the close instruction, with the same offset,
      // so the existing items are kept and both new ones follow them in this order.
      collectionClampItem.Instruction = forLeftSide ? CollectionClampInstruction.ClampOnLeft : CollectionClampInstruction.ClampOnRight;
      collectionClampItem.InstructionOffsetRows = (ushort) num7;
      list1.Add(collectionClampItem);
      
      writeable.SetItems(list1);
      
      rowByIndex.Set(ControlDataKind.CollectionClamp, writeable);
      if (openInnerClamp) {
        // Looks for the first row from the close row onward that is outside every cycle, is not
        // empty or NA, and runs its carriage toward the clamp side. If none is found, `rowByIndex`
        // ends on the last row.
        for(int index = rowByIndex.RowIndex; index < State.NrOfRows; ++index) {
          rowByIndex = State.GetRowByIndex(index);
          if (!rowByIndex.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Any() && !rowByIndex.IsEmptyOrNANotRow) {
            IControlDataCarriageDirection orDefault2 = rowByIndex.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

            int num2;

            if(forLeftSide) {
              CarriageDirection? nullable = orDefault2.CarriageDirectionInstruction;
              CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
              num2 = nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue ? 1 : 0;
            }
            else
              num2 = 0;
            
            int num3;
            
            if(!forLeftSide) {
              CarriageDirection? nullable = orDefault2.CarriageDirectionInstruction;
              CarriageDirection carriageDirection = CarriageDirection.LeftToRight;
              num3 = nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue ? 1 : 0;
            }
            else
              num3 = 0;

            int num4 = num2 != 0 || num3 != 0 ? 1 : 0;

            if(num4 != 0)
              break;
          }
        }
        // OpenClamp then moves past any cycle and non-knit rows to the first knit row, so the
        // middle-open item may land later than this row.
        OpenClamp(rowByIndex.RowIndex, forLeftSide ? CollectionClampInstruction.ClampMiddleOpenLeft : CollectionClampInstruction.ClampMiddleOpenRight);
      }
      // Marks the side as clamped, so later LowerClamping calls for it skip the offset after the
      // start.
      if (forLeftSide)
        this.ignoreClampOffsetLeft = true;
      else
        this.ignoreClampOffsetRight = true;
    }

    /// <summary>
    /// Unlike LowerClamping, every usage scans backward from the same starting row, the original
    /// `lastUsageForInsideClamp`. The cut row is moved only when an inserted row lies past it.
    /// </summary>
    private void InsideClamping(IRowData lastUsageForInsideClamp, List<KeyValuePair<Key16, YcUsage>> insideClampUsages, bool forLeftSide) {
      int rowIndex = lastUsageForInsideClamp.RowIndex;
      IRowData rowByIndex;

      // Descending order of `maxEndRow`, so the usage ending latest is placed first.
      using(IEnumerator<KeyValuePair<Key16, YcUsage>> enumerator1 = insideClampUsages.OrderByDescending(a => a.Value.maxEndRow.RowIndex).GetEnumerator())
        while(enumerator1.MoveNext()) {
          KeyValuePair<Key16, YcUsage> keyValuePair = enumerator1.Current;
          YcUsage caches = keyValuePair.Value;
          IRowData row = null;
          int num;
          // The lower bound of the backward scan is where the carrier's second usage ends if it
          // has one, otherwise where its first usage ends.
          if (caches.endRowFirstUsage != null && caches.endRowSecondUsage != null) num = caches.endRowSecondUsage.RowIndex;
          else num = caches.endRowFirstUsage.RowIndex;
          for(int index = rowIndex; index >= num; --index) {
            IRowData rowByIndex1 = State.GetRowByIndex(index);
            if(true /* other version: rowByIndex1.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.LockingPoint */ || true /* other version: ((IStateDataBase) State).GetNextRow(rowByIndex1).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.UnlockingPoint */) {
              bool flag = true;
              bool flag2 = false;
              foreach (RowRange rowRange in cycles.Where(a => index >= a.From.RowIndex && index <= a.To.RowIndex)) {
                flag2 = true;
                flag &= index == rowRange.From.RowIndex;
              }
              if (flag2 && flag) row = State.GetRowByIndex(index - 1);
              if(!flag2) {
                IControlDataYcRw controlDataYcRw = rowByIndex1.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().FirstOrDefault(a => a.YcColorKey.Key == keyValuePair.Key.Key);
                // The carrier is clamped off in place only on the lower-bound row, when that row
                // holds an entry for the carrier and its carriage already runs toward the clamp
                // side.
                if(rowByIndex1.RowIndex == num && controlDataYcRw != null) {
                  IControlDataCarriageDirection orDefault2 = rowByIndex1.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                  CarriageDirection? nullable = orDefault2.CarriageDirectionInstruction;
                  CarriageDirection carriageDirection = forLeftSide ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
                  if(nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue) {
                    controlDataYcRw.Clamp = ClampInstruction.ClampOffRight;
                    break;
                  }
                }
                row = State.GetRowByIndex(index);
              } else if (rowIndex < State.NrOfRows - 1)
                continue;
              if (row == null)
                row = State.GetRowByIndex(State.NrOfRows - 1);
              CarriageDirection carriageInstruction = forLeftSide ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
              // Every other path that reaches here inserts a move row for the carrier with the
              // carriage heading toward the clamp side.
              IRowData newRowByIndex = InsertCollectionClampYcMoveRow(row, keyValuePair.Key, caches.designColor, keyValuePair.Key, true, carriageInstruction);

              // Only an inserted row past the current cut row becomes the new cut row; otherwise
              // the cut stays where it was.
              if(newRowByIndex.RowIndex <= lastUsageForInsideClamp.RowIndex)
                break;
              
              lastUsageForInsideClamp = newRowByIndex;
              break;
            }
          }
        }
      
      rowByIndex = lastUsageForInsideClamp;
      
      IControlDataCollectionClampRw writeable1 = rowByIndex.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
      List<CollectionClampItem> list1 = new List<CollectionClampItem>(writeable1.Items);
      
      CollectionClampItem collectionClampItem;
      
      // The cut is appended to the existing items with no row offset.
      collectionClampItem.Instruction = forLeftSide ? CollectionClampInstruction.CutLeft : CollectionClampInstruction.CutRight;
      
      collectionClampItem.InstructionOffsetRows = 0;
      
      list1.Add(collectionClampItem);
      
      writeable1.SetItems(list1);
      
      rowByIndex.Set(ControlDataKind.CollectionClamp, writeable1);
      
      // The clamp-on goes three rows after the cut when more than three rows follow, otherwise on
      // the cut row itself. Example: 50 rows, cut at 40 gives clamp-on at 43; cut at 47 gives 50 -
      // 47 = 3, not over 3, so it stays at 47 and never goes past the last row.
      IRowData rowData = (State.NrOfRows - rowByIndex.RowIndex) > 3 ? State.GetRowByIndex(rowByIndex.RowIndex + 3) : State.GetRowByIndex(rowByIndex.RowIndex);
      
      IControlDataCollectionClampRw writeable2 = rowData.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
      
      List<CollectionClampItem> list2 = new List<CollectionClampItem>(writeable2.Items);
      
      collectionClampItem.Instruction = forLeftSide ? CollectionClampInstruction.ClampOnLeft : CollectionClampInstruction.ClampOnRight;
      
      collectionClampItem.InstructionOffsetRows = 0;
      
      list2.Add(collectionClampItem);
      
      writeable2.SetItems(list2);
      
      rowData.Set(ControlDataKind.CollectionClamp, writeable2);
    }

    /// <summary>
    /// Opens both clamps and changes their state once, somewhere between the last row where a
    /// carrier first comes in and the last start row.
    /// </summary>
    private void OpenAllClamps() {
      // Max throws on an empty sequence, so ycUsages must hold at least one usage.
      int rowIndexOfLastIncomingYc = ycUsages.Max(a => a.Value.startRowFirstUsage.RowIndex);
      
      // Cycles lying wholly between the last incoming carrier and the last start row. If there are
      // any, the target is the row just before the From row of the last such range in list order.
      List<RowRange> list = this.cycles.Where(a => a.To.RowIndex < lastStartRow.RowIndex && a.From.RowIndex > rowIndexOfLastIncomingYc).ToList();
      
      int rowIndex;
      
      if(list.Any())
        rowIndex = list.Last().From.RowIndex - 1;
      else {
        // Without such a cycle the midpoint is used and the open offset is reset; the reset also
        // affects later OpenClamp calls. Example: last incoming row 20, last start row 60 gives
        // row 40.
        rowIndex = (rowIndexOfLastIncomingYc + lastStartRow.RowIndex) / 2;
        this.clampOpenOffset = 0;
      }
      
      List<CollectionClampItem> list2 = new List<CollectionClampItem>();

      // All four items share `clampOpenOffset`; as a struct, each Add copies the current values,
      // so only Instruction needs changing between them.
      CollectionClampItem collectionClampItem = new CollectionClampItem {
        Instruction = CollectionClampInstruction.ClampMiddleOpenLeft,
        InstructionOffsetRows = this.clampOpenOffset
      };
      
      list2.Add(collectionClampItem);
      
      collectionClampItem.Instruction = CollectionClampInstruction.ClampMiddleOpenRight;
      
      list2.Add(collectionClampItem);
      
      collectionClampItem.Instruction = CollectionClampInstruction.ClampChangeStateLeft;
      list2.Add(collectionClampItem);
      
      collectionClampItem.Instruction = CollectionClampInstruction.ClampChangeStateRight;
      list2.Add(collectionClampItem);
      
      if(SinglePattern.Configuration.IsClampingAtCastOff) {
        IRowData rowData = State.GetRowByIndex(rowIndex);
        
        for(int index = rowIndex; index > rowIndexOfLastIncomingYc; --index) {
          if(true /* other version: rowData.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.LockingPoint */ && true /* other version: State.GetRowByIndex(index + 1).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.UnlockingPoint */)
            break;

          rowData = State.GetRowByIndex(index - 1);
        }
        
        // A new clamp row is inserted only when the chosen row has a carriage direction. It runs
        // opposite to that direction: LeftToRight gives RightToLeft, and anything else gives
        // LeftToRight.
        CarriageDirection? instruction = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
        
        if(instruction.HasValue) {
          CarriageDirection? nullable = instruction;
          CarriageDirection carriageDirection = CarriageDirection.LeftToRight;
          
          CarriageDirection newCarriageDirection = nullable.GetValueOrDefault() == carriageDirection & nullable.HasValue || false /* other version: instruction.GetValueOrDefault() == CarriageDirection.Neutral */ ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
          
          InsertCollectionClampRow(rowData, list2, true, newCarriageDirection);
        }
      } else {
        // Same value as `rowIndexOfLastIncomingYc`, used as the exclusive lower bound of the
        // search below.
        int num = ycUsages.Values.Max(a => a.startRowFirstUsage.RowIndex);
        
        bool flag = false;
        
        // Searches downward for the first row without cycle keys and writes the four items there.
        // SetItems replaces any items the row held, instead of appending as the other methods do.
        for(int index = rowIndex; index > num; --index) {
         IRowData rowByIndex = State.GetRowByIndex(index);
          if(!rowByIndex.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Any()) {
            IControlDataCollectionClampRw writeable = rowByIndex.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
            writeable.SetItems(list2);
            
            rowByIndex.Set(ControlDataKind.CollectionClamp, writeable);
            
            flag = true;
            break;
          }
        }
        
        // If every candidate row is part of a cycle, a separate clamp row is inserted instead.
        if(!flag) {
          IRowData rowData = State.GetRowByIndex(rowIndex);
          
          for(int index = rowIndex; index > rowIndexOfLastIncomingYc; --index) {
            if(true /* other version: rowData.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.LockingPoint */ && true /* other version: State.GetRowByIndex(index + 1).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.UnlockingPoint */)
              break;
            
            rowData = State.GetRowByIndex(index - 1);
          }
          
         CarriageDirection? nullable = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
          
          // Takes the chosen row's own carriage direction; with no instruction, the enum's default
          // value is used.
          CarriageDirection newCarriageDirection = nullable.GetValueOrDefault();
          
          InsertCollectionClampRow(rowData, list2, true, newCarriageDirection);
        }
      }
    }

    /// <summary>
    /// Appends the open instruction to the first knit row at or after `fromRowIndex` that lies
    /// outside all cycles. If there is none before the end, nothing is written.
    /// </summary>
    private void OpenClamp(int fromRowIndex, CollectionClampInstruction clampOpenInstruction) {
      int rowIndex = fromRowIndex;
      
      while (rowIndex<State.NrOfRows) {
        if(this.cycles.Any((a => rowIndex >= a.From.RowIndex && rowIndex <= a.To.RowIndex))) {
          RowRange rowRange = this.cycles.FirstOrDefault((a => rowIndex >= a.From.RowIndex && rowIndex <= a.To.RowIndex));
          
          // Jumps to the end of the enclosing cycle, and the increment below moves past it.
          // Example: from 30 with cycle 30–35, the next row checked is 36.
          rowIndex = rowRange.To.RowIndex;
        } else {
          IRowData rowByIndex = State.GetRowByIndex(rowIndex);
          
          // Rows that are not knit rows are passed over.
          if(rowByIndex.IsKnitRow) {
            IControlDataCollectionClampRw writeable = rowByIndex.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
            
            List<CollectionClampItem> list = new List<CollectionClampItem>(writeable.Items);
            
            CollectionClampItem collectionClampItem;
            
            collectionClampItem.Instruction = clampOpenInstruction;
            
            collectionClampItem.InstructionOffsetRows = this.clampOpenOffset;
            
            list.Add(collectionClampItem);
            
            writeable.SetItems(list);
            
            rowByIndex.Set(ControlDataKind.CollectionClamp, writeable);
            break;
          }
        }
        ++rowIndex;
      }
    }

    /// <summary>
    /// Returns the highest-index row where any needle carries a start-element key, or null.
    /// </summary>
    private IRowData GetLastStartRow() {
      HashSet<ushort> value = new HashSet<ushort>();

      // Collects nonzero start-element keys from the fabric pieces of the pending forms.
      foreach (IPendingFormData pendingForm in this.State.SinglePattern.PendingForms) {
        if (pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsKey && pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key != 0)
          value.Add(pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key);
      }
      // Only if no pending form supplies a key does the pattern's own start data count.
      if (!value.Any())
      {
        if (this.State.SinglePattern.StartData.StartElementKeyOrId.IsKey && this.State.SinglePattern.StartData.StartElementKeyOrId.Key.Key != 0)
          value.Add(this.State.SinglePattern.StartData.StartElementKeyOrId.Key.Key);
      }
      if(!value.Any())
        return null;
      
      // Flags are set only up to the largest module key, so a start key above it is never matched.
      // ModuleKeys must be non-empty for Max.
      ushort keyOfLastUsedStart = State.PatternProject.ModuleCollection.ModuleKeys.Max().Key;
      bool[] ycKeyFlags = new bool[ushort.MaxValue];
      
      for(ushort index = 0; index <= keyOfLastUsedStart; ++index)
        ycKeyFlags[index] = value.Contains(index);
      
      int nrOfNeedles = State.NrOfNeedles;
      
      // Rows are scanned from the last one up, so the first match is the lowest row in the pattern
      // that uses a start element.
      for(int index1 = State.NrOfRows - 1; index1 >= 0; --index1) {
       IRowData rowByIndex = State.GetRowByIndex(index1);
        Key16[] unflaggedData = rowByIndex.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();
        
        for(int index2 = 0; index2 < nrOfNeedles; ++index2) {
          // Each needle's unflagged key looks up the flag table directly, so this is one array
          // read per needle.
          if(ycKeyFlags[unflaggedData[index2].Key])
            return rowByIndex;
        }
      }
      return null;
    }
    #endregion
  }
}
