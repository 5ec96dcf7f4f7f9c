using Phx.Components.UI;
using Xunit;

namespace Phx.Tests.CoreUI
{
  // The print layout editor's undo list: a new edit drops the entries after the current one (the
  // redo steps) and keeps the current one and those before it; -1 means every edit is undone.
  // The entries stand empty here (an entry names its WPF panel).
  public class UndoListTests
  {
    [Fact]
    public void RemoveAllAfterCurrentPosition_DropsOnlyTheEntriesAfterTheCurrentOne()
    {
      var list = new UndoList { null, null, null, null };

      list.CurrentPosition = 1;
      list.RemoveAllAfterCurrentPosition();
      Assert.Equal(2, list.Count);

      list.CurrentPosition = 0;
      list.RemoveAllAfterCurrentPosition();
      Assert.Single(list);

      list.CurrentPosition = -1;
      list.RemoveAllAfterCurrentPosition();
      Assert.Empty(list);
    }
  }
}
