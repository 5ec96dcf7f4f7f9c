using System;
using Cps.Scripting;
using Xunit;

namespace Phx.Tests.CpsScripting
{
  /// <summary>
  /// A script's Help() on an automation object lists the members of its interface: methods first,
  /// then properties with their accessors, the type column padded to its widest entry.
  /// </summary>
  public class AutomationHelpTests
  {
    [Fact]
    public void Help_ListsMethodsBeforeProperties_InAnAlignedTypeColumn()
    {
      string nl = Environment.NewLine;

      Assert.Equal("M: String ToString()" + nl + "P: String Version { get; }" + nl,
        Automation.HelpByRefelection<IVersionInfoAutomation>());
      Assert.Equal("P: String Name { get; set; }" + nl,
        ((IAutomationBase)new SingleShapeAutomation(Guid.NewGuid())).Help());
    }
  }
}
