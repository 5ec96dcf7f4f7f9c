using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A storage schema that gives every data set the same version, for saving one item at that version.
  /// </summary>
  internal sealed class FixedVersionSchema : IStorageSchema
  {
    private readonly int version;
    public FixedVersionSchema(int version = 1) { this.version = version; }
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
}
