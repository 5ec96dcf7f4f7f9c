namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a widening reference, valued 0 to 3, from overlap width to filling union key
  /// or id.
  /// </summary>
  public enum WideningRefProperties
  {
    ShapeOverlapWidthWidening,
    Width,
    Increase,
    FillingUnionKeyOrId
  }
}
