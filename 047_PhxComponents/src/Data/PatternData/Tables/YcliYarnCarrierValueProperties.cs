namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Per-carrier Ycli values: horizontal and vertical corrections, swing corrections with laying
  /// start and end variants, and autarkic speed.
  /// </summary>
  public enum YcliYarnCarrierValueProperties
  {
    CorrectionValueHorizontalLeft,
    CorrectionValueHorizontalRight,
    CorrectionValueVertical,
    CorrectionValueVerticalLayingStart,
    CorrectionValueVerticalLayingEnd,
    CorrectionSwing,
    CorrectionSwingLayingStart,
    CorrectionSwingLayingEnd,
    AutarcicSpeed,
  }
}
