using System.Collections.Generic;
using System.Reflection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A state collects the columns of a selection as sorted spans: a column next to a span grows
  /// that span and nothing else.
  /// </summary>
  public class StateDataBaseSpanTests
  {
    [Fact]
    public void ColumnNextToASpan_GrowsIt_WithoutAddingASpanBeforeALaterOne()
    {
      var insert = typeof(IStateDataBase).Assembly.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!
        .GetMethod("InsertInSpan", BindingFlags.NonPublic | BindingFlags.Static)!;
      var spans = new List<PhxSpan<int>> { new PhxSpan<int>(2, 2), new PhxSpan<int>(10, 2), new PhxSpan<int>(20, 2) };

      insert.Invoke(null, new object[] { spans, 4 });
      insert.Invoke(null, new object[] { spans, 9 });

      Assert.Equal(new[] { new PhxSpan<int>(2, 3), new PhxSpan<int>(9, 3), new PhxSpan<int>(20, 2) }, spans);
    }
  }
}
