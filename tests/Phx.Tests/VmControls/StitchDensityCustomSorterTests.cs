using Phx.Components.UI.VmControls.Common.StitchDensitySelector;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The stitch density selector sorts its drop-down with this comparer; the "create new" entry
  // has no table item and heads the list.
  public class StitchDensityCustomSorterTests
  {
    [Fact]
    public void CreateNewEntryComparedWithItselfIsEqual()
    {
      var sorter = new StitchDensityCustomSorter();
      var createNew = new StitchDensityItemWrapperViewModel(null);

      Assert.Equal(0, sorter.Compare(createNew, createNew));
    }
  }
}
