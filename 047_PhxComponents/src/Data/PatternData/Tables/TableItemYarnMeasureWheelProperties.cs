namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Lists base properties within <see cref="ITableItemYarnMeasureWheel"/>.
  /// </summary>
  public enum TableItemYarnMeasureWheelProperties
  {
    /// <summary>
    /// Empty string representation
    /// </summary>
    Empty = 0,

    /// <summary>
    /// For string representation as <see cref="ITableItemYarnCarrier"/>
    /// </summary>
    YarnCarrier = 1,

    /// <summary>
    /// For string representation as <see cref="ITableItemYarnToColorAssignment"/>
    /// </summary>
    YarnToColorAssignment = 2,

    /// <summary>
    /// For string representation as <see cref="ITableItemCorrection"/>
    /// </summary>
    Correction = 8,
  }
}
