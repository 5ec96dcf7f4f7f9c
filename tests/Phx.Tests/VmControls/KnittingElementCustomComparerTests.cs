/*
 * Checks that the knitting element comparer is antisymmetric over the three special selector
 * entries, and that sorting by it puts them in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The knitting action selector sorts its drop-down with this comparer: the default entry, the
  // not-found entry and the empty entry head the list, in that order from either side.
  public class KnittingElementCustomComparerTests
  {
    /// <summary>
    /// A minimal concrete item, so that entries can be built from a type alone: the base gets null,
    /// KeyOrId stays unset and visibility updates do nothing.
    /// </summary>
    private sealed class Entry : KnittingActionSelectionItemViewModel
    {
      public Entry(KnittingActionSelectionItemType type) : base(null)
      {
        Type = type;
      }

      public override UnionKeKeyOrId? KeyOrId { get; set; }

      public override bool IsLocalElement => false;

      public override void UpdateVisibility()
      {
      }
    }

    [Fact]
    public void HeadEntriesOrderTheSameFromBothSides()
    {
      var comparer = new KnittingElementCustomComparer();
      // The entries are listed in the reverse of the expected order, so the sort at the end has to
      // reorder every one of them.
      var entries = new[]
      {
        new Entry(KnittingActionSelectionItemType.Empty),
        new Entry(KnittingActionSelectionItemType.KnittingElementNotFound),
        new Entry(KnittingActionSelectionItemType.Default),
      };

      foreach (var left in entries)
      {
        foreach (var right in entries)
        {
          // Exact negation is required, not only an opposite sign, and comparing an entry with
          // itself must therefore give 0.
          Assert.Equal(-comparer.Compare(right, left), comparer.Compare(left, right));
        }
      }

      // Comparer<Entry>.Create wraps the comparer's method so that OrderBy uses it; OrderBy is a
      // stable sort.
      Assert.Equal(
        new[] { KnittingActionSelectionItemType.Default, KnittingActionSelectionItemType.KnittingElementNotFound, KnittingActionSelectionItemType.Empty },
        entries.OrderBy(e => e, Comparer<Entry>.Create(comparer.Compare)).Select(e => e.Type));
    }
  }
}
