/*
 * Saves an EvidenceMessageData through the latest StorageSchema, parses the text back into a new
 * instance, and checks the parameters and back-reference rectangles. Parameters come back in URI
 * form as name=value. A rectangle built from point 10,20 with width 5 and height 3 reads back with
 * those four values.
 */
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A check message saved into the pattern file loads back with its parameters and back
  /// references.
  /// </summary>
  public class EvidenceMessageDataTests
  {
    [Fact]
    public void SavedMessage_LoadsBackItsParametersAndRectangles()
    {
      var message = new EvidenceMessageData();
      message.Init(EvidenceMessageKind.CAD, 12, "E12", true);
      message.AddParameter("row", "7");
      message.BackReferenceRectangles.Rectangles.Add(BackReferenceRectangle.ConstructWithPointAndWidth(10, 20, 5, 3));
      var schema = new StorageSchema();
      schema.LoadLatestSchema();

      var loaded = new EvidenceMessageData();
      Assert.True(loaded.Load(YElement.Parse(message.Save(schema, new YElement("EvidenceMessage")).ToString())));

      Assert.Equal("row=7", loaded.GetParametersForUri());
      Assert.Equal("10 20 5 3", string.Join(" ", loaded.BackReferenceRectangles.Rectangles.Select(r => $"{r.X} {r.Y} {r.Width} {r.Height}")));
    }
  }
}
