/*
 * Tests MouseOverCounter and SinglePatternOption. SetHighlightMouseOver(true) counts a mouse enter
 * and SetHighlightMouseOver(false) a leave, and it returns true only while enters outnumber
 * leaves. SinglePatternOption writes its key and tool window flags as attributes of an XML element
 * and reads them back. Load reads nothing and returns false unless the Version attribute is V1. A
 * value that does not parse leaves its property as it was while the other attributes are still
 * read.
 */
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  public class MouseOverCounterTests
  {
    [Fact]
    public void Highlight_StaysOnUntilEveryEnterIsMatchedByALeave()
    {
      var counter = new MouseOverCounter();

      // Traced count: enter gives 1, true; enter gives 2, true; leave gives 1, true; leave gives
      // 0, false.
      Assert.True(counter.SetHighlightMouseOver(true));
      Assert.True(counter.SetHighlightMouseOver(true));
      Assert.True(counter.SetHighlightMouseOver(false));
      Assert.False(counter.SetHighlightMouseOver(false));
    }

    [Fact]
    public void Highlight_ExtraLeavesMustBeMadeUpBeforeItReturns()
    {
      var counter = new MouseOverCounter();

      // A leave with no enter before it takes the count to -1.
      counter.SetHighlightMouseOver(false);

      // The first enter only brings the count back to 0, so it returns false. The second enter
      // brings it to 1 and returns true.
      Assert.False(counter.SetHighlightMouseOver(true));
      Assert.True(counter.SetHighlightMouseOver(true));
    }
  }

  public class SinglePatternOptionTests
  {
    [Fact]
    public void SaveAndLoad_KeepTheKeyAndTheOpenToolWindows()
    {
      var saved = new SinglePatternOption
      {
        SinglePatternKey = new Key16(513),
        WasToolWindowFormBorderColorOpen = true,
        WasToolWindowFormMarksOpen = false,
      };
      // Save fills the element it is given and returns it.
      XElement element = saved.Save(new XElement(SinglePatternOption.XElementName));

      // The Marks flag starts as true, to show that Load overwrites it with the saved false.
      var loaded = new SinglePatternOption { WasToolWindowFormMarksOpen = true };

      Assert.True(loaded.Load(element));
      Assert.Equal((ushort)513, loaded.SinglePatternKey.Key);
      Assert.True(loaded.WasToolWindowFormBorderColorOpen);
      Assert.False(loaded.WasToolWindowFormMarksOpen);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("V2")]
    public void Load_OfAMissingOrOtherVersion_ReadsNothing(string version)
    {
      var element = new XElement(SinglePatternOption.XElementName,
                                 new XAttribute("SinglePatternKey", "7"),
                                 new XAttribute("WasToolWindowFormMarksOpen", "true"));
      // Without the attribute, or with V2, Load returns false and both properties keep their
      // defaults, even though valid attributes are present.
      if (version != null)
      {
        element.SetAttributeValue("Version", version);
      }

      var option = new SinglePatternOption();

      Assert.False(option.Load(element));
      Assert.Equal((ushort)0, option.SinglePatternKey.Key);
      Assert.False(option.WasToolWindowFormMarksOpen);
    }

    [Fact]
    public void Load_ValueThatDoesNotParse_KeepsThePropertyAndReadsTheRest()
    {
      var element = new XElement(SinglePatternOption.XElementName,
                                 new XAttribute("Version", "V1"),
                                 new XAttribute("SinglePatternKey", "not a key"),
                                 new XAttribute("WasToolWindowFormBorderColorOpen", "true"));
      // The key starts as 3, to show that an unparsable key value leaves it as it was.
      var option = new SinglePatternOption { SinglePatternKey = new Key16(3) };

      // Load still returns true, and the Border Color flag is read even though the key failed to
      // parse.
      Assert.True(option.Load(element));
      Assert.Equal((ushort)3, option.SinglePatternKey.Key);
      Assert.True(option.WasToolWindowFormBorderColorOpen);
    }
  }
}
