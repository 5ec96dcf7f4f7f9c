namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Two mark position properties: OriginPointAllSizes is 0, the jacquard flag is 1.
  /// </summary>
  public enum TableItemRefPositionInfoMarkBaseProperties
  {
    OriginPointAllSizes,
    IsPatternElementJacquardForYarnCalculation,
  }
}
