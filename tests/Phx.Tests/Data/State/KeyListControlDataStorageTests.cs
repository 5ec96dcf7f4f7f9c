/*
 * Builds key-list settings with Add, saves them into an empty element through a pinned schema
 * version, and loads the c0 attribute back into a new object. Save returns null for a new list
 * with nothing added. A transparent list is saved without c0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row's row range marks and sintral print settings are lists of table keys: the pattern file
  /// keeps them as one comma-separated attribute, sorted, and only for an explicit setting.
  /// </summary>
  public class KeyListControlDataStorageTests
  {
    [Fact]
    public void RowRangeMarks_SaveTheKeysSorted_AndLoadThemBack()
    {
      var marks = new ControlDataRowRangeMarks();
      Assert.Null(marks.Save(new FixedVersionSchema(2), new YElement("d0")));

      // The key 7 is added twice but stored once, and the keys are written in ascending order as
      // "3,7".
      marks.Add(new Key16(7));
      marks.Add(new Key16(3));
      marks.Add(new Key16(7));
      YElement saved = marks.Save(new FixedVersionSchema(2), new YElement("d0"));
      Assert.Equal("3,7", saved.Attribute("c0").Value);

      var loaded = new ControlDataRowRangeMarks();
      Assert.True(loaded.Load(saved));
      Assert.False(loaded.IsAuto);
      Assert.Equal(new[] { new Key16(3), new Key16(7) }, loaded.Keys);
      // A node written with only c0, and none of the other attributes Save writes, is refused.
      Assert.False(new ControlDataRowRangeMarks().Load(YElement.Parse("<d0 c0=\"3\" />")));
    }

    [Fact]
    public void SintralPrint_SavesItsKeys_AndLoadsThemBack()
    {
      var print = new ControlDataSintralPrint();
      print.Add(new Key16(12));
      print.Add(new Key16(4));
      YElement saved = print.Save(new FixedVersionSchema(3), new YElement("d1"));
      // Keys sort by number, so 4 comes before 12; in text order "12" would come first.
      Assert.Equal("4,12", saved.Attribute("c0").Value);

      var loaded = new ControlDataSintralPrint();
      Assert.True(loaded.Load(saved));
      Assert.Equal(new[] { new Key16(4), new Key16(12) }, loaded.Keys);

      print.IsTransparent = true;
      YElement transparent = print.Save(new FixedVersionSchema(3), new YElement("d1"));
      // Once transparent, the keys are kept out of the saved node.
      Assert.Null(transparent.Attribute("c0"));
    }
  }
}
