/*
 * Saves U3M Material and Physics objects into a JObject for a schema version string and reads them
 * back with Load. The round trip goes through JSON text, so the values must survive serialisation.
 * Schema "1.1" carries metadata and physics while "1.0" leaves them out. A material without name
 * or id is saved with the name NN and a GUID id.
 */
using System;
using Newtonsoft.Json.Linq;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// The material of a U3M export, written to its JSON and read back from the file's text.
  /// </summary>
  public class U3MMaterialTests
  {
    /// <summary>
    /// Both times have DateTimeKind.Utc, so they can be compared with the loaded values after
    /// ToUniversalTime.
    /// </summary>
    private static readonly DateTime Created = new DateTime(2024, 3, 1, 10, 20, 30, DateTimeKind.Utc);
    private static readonly DateTime Modified = new DateTime(2024, 3, 2, 8, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void Material_Schema11_SavesAndLoadsNameTimesAndMetadata()
    {
      var material = new Material { Name = "Wool", Id = "m-1", Created = Created, Modified = Modified, Description = "front only", Metadata = new Metadata { Beproduct = "b-7" } };

      // ToString and a later Parse check the text form, not just the in-memory JObject.
      var text = material.Save("1.1", new JObject()).ToString();
      var loaded = new Material();

      Assert.True(loaded.Load("1.1", JObject.Parse(text)));
      Assert.Equal(("Wool", "m-1", "front only"), (loaded.Name, loaded.Id, loaded.Description));
      // Loaded times are converted to UTC before comparing, so the check does not depend on the
      // kind Load gives them.
      Assert.Equal((Created, Modified), (loaded.Created.ToUniversalTime(), loaded.Modified.ToUniversalTime()));
      Assert.Equal("b-7", loaded.Metadata.Beproduct);
    }

    [Fact]
    public void Material_WithoutNameAndId_IsWrittenAsNNWithAFreshId_MissingMetadataAsEmptyObject()
    {
      var saved = new Material { Created = Created, Modified = Modified }.Save("1.1", new JObject());

      Assert.Equal("NN", (string)saved["name"]!);
      // The id is only checked to parse as a GUID.
      Assert.True(Guid.TryParse((string)saved["id"]!, out _));
      Assert.Equal(JTokenType.Object, saved["metadata"]!.Type);
      Assert.Empty((JObject)saved["metadata"]!);
      // physics is written as an explicit JSON null, not left out as under schema 1.0.
      Assert.Equal(JTokenType.Null, saved["physics"]!.Type);
    }

    [Fact]
    public void Material_Schema10_HasNoSideMetadataOrPhysics()
    {
      var saved = new Material { Name = "Wool", Created = Created, Modified = Modified, Metadata = new Metadata() }.Save("1.0", new JObject());

      // Even with Metadata set, schema 1.0 writes no metadata key.
      Assert.Null(saved["metadata"]);
      Assert.Null(saved["physics"]);
      Assert.Null(saved["side"]);
    }

    [Fact]
    public void Physics_Schema11_LoadsTheDevicesConstructionAndMaterialTypeItSaved()
    {
      var physics = new Physics { Devices = new Devices { Fab = "f-3" }, Construction = new Construction { Name = "rib" }, Material_type = new Material_type { Name = "yarn" } };
      var loaded = new Physics();

      Assert.True(loaded.Load("1.1", JObject.Parse(physics.Save("1.1", new JObject()).ToString())));
      // Null-conditional reads make a missing sub-object fail the comparison instead of throwing.
      Assert.Equal(("f-3", "rib", "yarn"), (loaded.Devices?.Fab, loaded.Construction?.Name, loaded.Material_type?.Name));
    }
  }
}
