using System;
using Phx.Components.Data.PatternData;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The shape mark table copies its filling element as text: a pattern element is turned into the
  // knitting element form, written with its ToString, and on paste parsed back and turned into a
  // pattern element again (TableItemShapeMarkWrapperViewModel.FillingElement).
  public class FillingElementTextTests
  {
    private static UnionKeyOrId ThroughTheFillingText(UnionKeyOrId patternElement)
    {
      string text = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(patternElement).ToString();
      return UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(UnionKeKeyOrId.Parse(text));
    }

    [Fact]
    public void PatternElementId_SurvivesTheFillingText()
    {
      var id = new Guid("0f4e2d1c-3b5a-4978-8a6b-5c4d3e2f1a0b");

      UnionKeyOrId pasted = ThroughTheFillingText(new UnionKeyOrId(id));

      Assert.True(pasted.IsId);
      Assert.Equal(id, pasted.Id);
    }

    [Fact]
    public void NoPatternElement_StaysEmpty()
    {
      Assert.True(ThroughTheFillingText(new UnionKeyOrId()).IsEmpty);
    }
  }
}
