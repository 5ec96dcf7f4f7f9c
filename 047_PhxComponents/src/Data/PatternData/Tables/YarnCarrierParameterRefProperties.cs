namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// The only property name of a yarn carrier parameter reference: Swing, with value 0.
  /// </summary>
  public enum YarnCarrierParameterRefProperties
  {
    Swing,
  }
}
