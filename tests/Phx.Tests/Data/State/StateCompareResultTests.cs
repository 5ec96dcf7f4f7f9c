/*
 * Checks that IsOnlyCommentChanged is true when IsCommentChanged is the only flag set. Adding any
 * other change flag, such as a local table or transparency info, makes it false.
 */
using Phx.Components.Data.PatternData;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// Comparing two states tells whether only their comment differs.
  /// </summary>
  public class StateCompareResultTests
  {
    [Fact]
    public void OnlyComment_IsTrueForACommentAlone_AndFalseWithAnyOtherChange()
    {
      Assert.True(new StateCompareResult { IsCommentChanged = true }.IsOnlyCommentChanged);
      Assert.False(new StateCompareResult { IsCommentChanged = true, IsAnyLocalTableChanged = true }.IsOnlyCommentChanged);
      Assert.False(new StateCompareResult { IsCommentChanged = true, IsAnyTransparencyInfoChanged = true }.IsOnlyCommentChanged);
    }
  }
}
