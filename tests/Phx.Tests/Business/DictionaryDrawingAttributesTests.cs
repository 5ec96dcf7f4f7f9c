using System;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Business
{
  // The global status's drawing attributes pair each table-backed attribute with its table, both
  // ways (a pick from a table becomes that attribute; removing by table finds it again).
  public class DictionaryDrawingAttributesTests
  {
    [Theory]
    [InlineData(DrawingAttributeKind.Cycle, TableKind.Cycle)]
    [InlineData(DrawingAttributeKind.ReclaimingFront, TableKind.Reclaiming)]
    [InlineData(DrawingAttributeKind.Ycli, TableKind.Ycli)]
    [InlineData(DrawingAttributeKind.JacquardTableItem, TableKind.Jacquard)]
    [InlineData(DrawingAttributeKind.FormMark, TableKind.FormMarks)]
    public void TableKind_AndAttribute_MapBothWays(DrawingAttributeKind attribute, TableKind table)
    {
      var type = typeof(IDictionaryDrawingAttributes).Assembly.GetType("Phx.Components.Business.DrawingAttribute.DictionaryDrawingAttributes")!;
      var attributes = (IDictionaryDrawingAttributes)Activator.CreateInstance(type)!;

      Assert.Equal(table, attributes.GetTableKind(attribute));
      Assert.Equal(attribute, attributes.GetDrawingAttributeKind(table));
    }
  }
}
