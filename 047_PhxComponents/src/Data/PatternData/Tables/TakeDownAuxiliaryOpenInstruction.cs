namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Defines the opening in instruction
  /// </summary>
  public enum TakeDownAuxiliaryOpenInstruction
  {
    /// <summary>
    /// Open is 0 and so is the default value.
    /// </summary>
    Open,

    Close,
  }
}
