using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Xunit;

namespace Phx.Tests.Business
{
  public class FormShapeLinesTests
  {
    [Fact]
    public void ExpandGroupingLines_RepeatsALaterGroupWithId1()
    {
      var lines = new FormShapeLines(null, LineLocation.LeftHalf, RotationType.Clockwise);
      var list = (List<FormShapeLine>)typeof(FormShapeLines)
        .GetField("formShapeLines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lines);
      // Not constructed: the group id and factor are set on the line itself, so no table line is read.
      foreach (ushort id in new ushort[] { 2, 1 })
      {
        var line = (FormShapeLine)RuntimeHelpers.GetUninitializedObject(typeof(FormShapeLine));
        line.GroupFactorId = id;
        line.GroupFactor = 2;
        list.Add(line);
      }

      typeof(FormShapeLines).GetMethod("ExpandGroupingLines", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(lines, new object[] { false });

      Assert.Equal(4, lines.Count); // each of the two groups twice
    }
  }
}
