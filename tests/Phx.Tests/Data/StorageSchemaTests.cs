using Phx.Components.Data.PatternData;

using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A file's schema version is compared with the latest one number by number; a schema that
  /// cannot be found lists no data set, so every data set reads -1 (not written).
  /// </summary>
  public class StorageSchemaTests
  {
    [Fact]
    public void CompareToCurrent_ComparesNumberByNumber_AMissingVersionIsOlder()
    {
      var schema = new StorageSchema();
      Assert.Equal(0, schema.CompareToCurrent(schema.LatestSchemaVersion));
      Assert.Equal(-1, schema.CompareToCurrent("19.2"));
      Assert.Equal(-1, schema.CompareToCurrent("9.9"));
      Assert.Equal(1, schema.CompareToCurrent("19.10"));
      Assert.Equal(1, schema.CompareToCurrent("20"));
      Assert.Equal(-1, schema.CompareToCurrent(""));
      Assert.Equal(-1, schema.CompareToCurrent(null));
    }

    [Fact]
    public void ASchemaThatIsNotThere_ListsNoDataSet()
    {
      var schema = new StorageSchema();
      Assert.False(schema.LoadSchema("0.0"));
      Assert.Equal(-1, schema[StorageDataIdentifier.dataset091]);
    }
  }
}
