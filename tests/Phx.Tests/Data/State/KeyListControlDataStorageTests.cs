/*
 * Checks key-list control data, whose Save writes its Key16 values as one c0 attribute. Each test
 * adds keys, saves with a fixed schema version, reads the attribute text and loads the element
 * into a new object to compare the key list.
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
    /// <summary>
    /// Same as the other schema class: every version lookup returns the constructor's number, which
    /// here must be given.
    /// </summary>
    private sealed class Schema : IStorageSchema
    {
      private readonly int version;
      public Schema(int version) { this.version = version; }
      public string SchemaVersion => "1";
      public double SchemaVersionNumeric => 1;
      public string SchemaTitle => "test";
      public int this[Enum id] => version;
      public int GetVersion(Enum id) => version;
      public bool LoadSchema(string version) => true;
      public bool LoadLatestSchema() => true;
      public string LatestSchemaVersion => "1";
      public string MinimalSupportedSoftwareVersion => "1";
      public bool IsShortName { get; set; }
      public bool IsTargetNative { get; set; }
      public int CompareToCurrent(string schemaVersion) => 0;
      public IEnumerable<IStorageSchema> GetPossibleSchemas() => new[] { this };
    }

    [Fact]
    public void RowRangeMarks_SaveTheKeysSorted_AndLoadThemBack()
    {
      var marks = new ControlDataRowRangeMarks();
      // With no keys, Save writes nothing and returns null instead of an element.
      Assert.Null(marks.Save(new Schema(2), new YElement("d0")));

      // Adding 7, 3 and 7 saves as "3,7": the duplicate 7 is kept once and the keys are written in
      // ascending order.
      marks.Add(new Key16(7));
      marks.Add(new Key16(3));
      marks.Add(new Key16(7));
      YElement saved = marks.Save(new Schema(2), new YElement("d0"));
      Assert.Equal("3,7", saved.Attribute("c0").Value);

      var loaded = new ControlDataRowRangeMarks();
      Assert.True(loaded.Load(saved));
      Assert.False(loaded.IsAuto);
      Assert.Equal(new[] { new Key16(3), new Key16(7) }, loaded.Keys);
      // Load rejects an element that holds only c0="3".
      Assert.False(new ControlDataRowRangeMarks().Load(YElement.Parse("<d0 c0=\"3\" />")));
    }

    [Fact]
    public void SintralPrint_SavesItsKeys_AndLoadsThemBack()
    {
      var print = new ControlDataSintralPrint();
      print.Add(new Key16(12));
      print.Add(new Key16(4));
      YElement saved = print.Save(new Schema(3), new YElement("d1"));
      Assert.Equal("4,12", saved.Attribute("c0").Value);

      var loaded = new ControlDataSintralPrint();
      Assert.True(loaded.Load(saved));
      Assert.Equal(new[] { new Key16(4), new Key16(12) }, loaded.Keys);

      // Once the data is transparent, Save leaves c0 out even though the keys are still held.
      print.IsTransparent = true;
      YElement transparent = print.Save(new Schema(3), new YElement("d1"));
      Assert.Null(transparent.Attribute("c0"));
    }
  }
}
