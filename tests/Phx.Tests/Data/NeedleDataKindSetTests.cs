/*
 * Tests the ordered flag sets for needle data kinds, row and column data properties and selection
 * kinds. Adding keeps the first-seen order and refuses repeats and zero, removing closes the gap,
 * and a value made of several flags is never treated as one member.
 */
using System.Linq;
using Phx.Components.Data.PatternData.Collections;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A row keeps the kinds of needle data it uses in a NeedleDataKindSet: a flag mask for
  /// membership and the kinds in the order they were added.
  /// </summary>
  public class NeedleDataKindSetTests
  {
    [Fact]
    public void Set_KeepsAddingOrder_RefusesRepeatsAndZero_AndCompactsOnRemove()
    {
      var set = new NeedleDataKindSet();

      Assert.True(set.Add(NeedleDataKind.KeKey));
      Assert.True(set.Add(NeedleDataKind.SymbolId));
      Assert.True(set.Add(NeedleDataKind.NeedleActionRear));
      // Adding SymbolId a second time returns false and leaves it in its first position. 0 holds
      // no flag, so it is refused.
      Assert.False(set.Add(NeedleDataKind.SymbolId));
      Assert.False(set.Add(0));
      Assert.Equal(new[] { NeedleDataKind.KeKey, NeedleDataKind.SymbolId, NeedleDataKind.NeedleActionRear }, set.ToArray());
      Assert.True(set.Contains(NeedleDataKind.SymbolId));
      Assert.False(set.Contains(NeedleDataKind.ColorIndexFront));

      // Remove returns true only the first time. The kind after SymbolId moves up, so the order
      // becomes KeKey, NeedleActionRear.
      Assert.True(set.Remove(NeedleDataKind.SymbolId));
      Assert.False(set.Remove(NeedleDataKind.SymbolId));
      Assert.Equal(new[] { NeedleDataKind.KeKey, NeedleDataKind.NeedleActionRear }, set.ToArray());
      Assert.Equal(2, set.Count);

      // After Clear, SymbolId is no longer a member, so adding it succeeds again.
      set.Clear();
      Assert.Empty(set);
      Assert.True(set.Add(NeedleDataKind.SymbolId));
    }

    [Fact]
    public void FlagSets_RemovingACombinationOfStoredFlags_ChangesNothing()
    {
      var needles = new NeedleDataKindSet { NeedleDataKind.KeKey, NeedleDataKind.SymbolId };
      // KeKey | SymbolId sets two bits and matches no single stored kind, so Remove returns false
      // and both kinds stay where they were.
      Assert.False(needles.Remove(NeedleDataKind.KeKey | NeedleDataKind.SymbolId));
      Assert.Equal(new[] { NeedleDataKind.KeKey, NeedleDataKind.SymbolId }, needles.ToArray());

      // The row, column and selection sets keep the same rule, each with its own enum.
      var rows = new RowDataPropertySet { RowDataProperty.RowId, RowDataProperty.RowKind };
      Assert.False(rows.Remove(RowDataProperty.RowId | RowDataProperty.RowKind));
      Assert.Equal(new[] { RowDataProperty.RowId, RowDataProperty.RowKind }, rows.ToArray());
      Assert.True(rows.Contains(RowDataProperty.RowKind));

      var columns = new ColumnDataPropertySet { ColumnDataProperty.ColumnId, ColumnDataProperty.ColumnNumber };
      Assert.False(columns.Remove(ColumnDataProperty.ColumnId | ColumnDataProperty.ColumnNumber));
      Assert.Equal(new[] { ColumnDataProperty.ColumnId, ColumnDataProperty.ColumnNumber }, columns.ToArray());

      var selections = new SelectionKindSet { SelectionKind.Selection, SelectionKind.SearchHit };
      Assert.False(selections.Remove(SelectionKind.Selection | SelectionKind.SearchHit));
      Assert.Equal(new[] { SelectionKind.Selection, SelectionKind.SearchHit }, selections.ToArray());
    }
  }
}
