namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Indicates positioning instruction for positioning in border
  /// </summary>
  [M1PlusImport]
  public enum YcBorderPosInstruction
  {
    /// <summary>
    /// Automatic positioning in SEN or R position
    /// </summary>
    Automatic,

    /// <summary>
    /// No special action
    /// </summary>
    NoAction,

    /// <summary>
    /// Always in SEN-position out of border
    /// </summary>
    SenPos,

    /// <summary>
    /// Always R-position out of border
    /// </summary>
    WPos,

    /// <summary>
    /// Always return in clamp configuration
    /// </summary>
    ClampPos
  }
}
