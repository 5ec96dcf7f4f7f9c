/*
 * Property names of a plating yarn carrier table item, including a plating color key and eight
 * YcColor key slots.
 */
namespace Phx.Components.Data.PatternData.Tables
{
  public enum TableItemRefPlatingYarnCarrierProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Description,
    PlatingColorKey,
    YcColor1Key,
    YcColor2Key,
    YcColor3Key,
    YcColor4Key,
    YcColor5Key,
    YcColor6Key,
    YcColor7Key,
    YcColor8Key,
  }
}
