/*
 * Names the four properties of a Yc reference node, valued 0 to 3.
 */
namespace Phx.Components.Data.PatternData.Tables
{
  public enum TableItemRefNodeYcProperties
  {
    SinglePatternKey,
    Description,
    LeftHomePosition,
    RightHomePosition
  }
}
