namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Defines enumeration for names of Yarn Carriers
  /// </summary>
  public enum YarnCarrierNames
  {
    /// <summary>
    /// Name of Yarn Carrier Y1A
    /// </summary>
    Y1A,

    /// <summary>
    /// Name of Yarn Carrier Y1B
    /// </summary>
    Y1B,

    /// <summary>
    /// Name of Yarn Carrier Y1C
    /// </summary>
    Y1C,

    /// <summary>
    /// Name of Yarn Carrier Y1D
    /// </summary>
    Y1D,

    /// <summary>
    /// Name of Yarn Carrier Y2A
    /// </summary>
    Y2A,

    /// <summary>
    /// Name of Yarn Carrier Y2B
    /// </summary>
    Y2B,

    /// <summary>
    /// Name of Yarn Carrier Y2C
    /// </summary>
    Y2C,

    /// <summary>
    /// Name of Yarn Carrier Y2D
    /// </summary>
    Y2D,

    /// <summary>
    /// Name of Yarn Carrier Y3A
    /// </summary>
    Y3A,

    /// <summary>
    /// Name of Yarn Carrier Y3B
    /// </summary>
    Y3B,

    /// <summary>
    /// Name of Yarn Carrier Y3C
    /// </summary>
    Y3C,

    /// <summary>
    /// Name of Yarn Carrier Y3D
    /// </summary>
    Y3D,

    /// <summary>
    /// Name of Yarn Carrier Y4A
    /// </summary>
    Y4A,

    /// <summary>
    /// Name of Yarn Carrier Y4B
    /// </summary>
    Y4B,

    /// <summary>
    /// Name of Yarn Carrier Y4C
    /// </summary>
    Y4C,

    /// <summary>
    /// Name of Yarn Carrier Y4D
    /// </summary>
    Y4D,

    /// <summary>
    /// Name of Yarn Carrier Y5A
    /// </summary>
    Y5A,

    /// <summary>
    /// Name of Yarn Carrier Y5B
    /// </summary>
    Y5B,

    /// <summary>
    /// Name of Yarn Carrier Y5C
    /// </summary>
    Y5C,

    /// <summary>
    /// Name of Yarn Carrier Y5D
    /// </summary>
    Y5D,

    /// <summary>
    /// Name of Yarn Carrier Y6A
    /// </summary>
    Y6A,

    /// <summary>
    /// Name of Yarn Carrier Y6B
    /// </summary>
    Y6B,

    /// <summary>
    /// Name of Yarn Carrier Y6C
    /// </summary>
    Y6C,

    /// <summary>
    /// Name of Yarn Carrier Y6D
    /// </summary>
    Y6D,

    /// <summary>
    /// Name of Yarn Carrier Y7A
    /// </summary>
    Y7A,

    /// <summary>
    /// Name of Yarn Carrier Y7B
    /// </summary>
    Y7B,

    /// <summary>
    /// Name of Yarn Carrier Y7C
    /// </summary>
    Y7C,

    /// <summary>
    /// Name of Yarn Carrier Y7D
    /// </summary>
    Y7D,

    /// <summary>
    /// Name of Yarn Carrier Y8A
    /// </summary>
    Y8A,

    /// <summary>
    /// Name of Yarn Carrier Y8B
    /// </summary>
    Y8B,

    /// <summary>
    /// Name of Yarn Carrier Y8C
    /// </summary>
    Y8C,

    /// <summary>
    /// Name of Yarn Carrier Y8D
    /// </summary>
    Y8D,

    /// <summary>
    /// Name of Yarn Carrier Y9A
    /// </summary>
    Y9A,

    /// <summary>
    /// Name of Yarn Carrier Y9B
    /// </summary>
    Y9B,

    /// <summary>
    /// Name of Yarn Carrier Y9C
    /// </summary>
    Y9C,

    /// <summary>
    /// Name of Yarn Carrier Y9D
    /// </summary>
    Y9D,

    /// <summary>
    /// Name of Yarn Carrier Y10A
    /// </summary>
    Y10A,

    /// <summary>
    /// Name of Yarn Carrier Y10B
    /// </summary>
    Y10B,

    /// <summary>
    /// Name of Yarn Carrier Y10C
    /// </summary>
    Y10C,

    /// <summary>
    /// Name of Yarn Carrier Y10D
    /// </summary>
    Y10D,

    /// <summary>
    /// Name of Yarn Carrier Y11A
    /// </summary>
    Y11A,

    /// <summary>
    /// Name of Yarn Carrier Y11B
    /// </summary>
    Y11B,

    /// <summary>
    /// Name of Yarn Carrier Y11C
    /// </summary>
    Y11C,

    /// <summary>
    /// Name of Yarn Carrier Y11D
    /// </summary>
    Y11D,

    /// <summary>
    /// Name of Yarn Carrier Y12A
    /// </summary>
    Y12A,

    /// <summary>
    /// Name of Yarn Carrier Y12B
    /// </summary>
    Y12B,

    /// <summary>
    /// Name of Yarn Carrier Y12C
    /// </summary>
    Y12C,

    /// <summary>
    /// Name of Yarn Carrier Y12D
    /// </summary>
    Y12D,

    /// <summary>
    /// Name of Yarn Carrier Y13A
    /// </summary>
    Y13A,

    /// <summary>
    /// Name of Yarn Carrier Y13B
    /// </summary>
    Y13B,

    /// <summary>
    /// Name of Yarn Carrier Y13C
    /// </summary>
    Y13C,

    /// <summary>
    /// Name of Yarn Carrier Y13D
    /// </summary>
    Y13D,

    /// <summary>
    /// Name of Yarn Carrier Y14A
    /// </summary>
    Y14A,

    /// <summary>
    /// Name of Yarn Carrier Y14B
    /// </summary>
    Y14B,

    /// <summary>
    /// Name of Yarn Carrier Y14C
    /// </summary>
    Y14C,

    /// <summary>
    /// Name of Yarn Carrier Y14D
    /// </summary>
    Y14D,

    /// <summary>
    /// Name of Yarn Carrier Y15A
    /// </summary>
    Y15A,

    /// <summary>
    /// Name of Yarn Carrier Y15B
    /// </summary>
    Y15B,

    /// <summary>
    /// Name of Yarn Carrier Y15C
    /// </summary>
    Y15C,

    /// <summary>
    /// Name of Yarn Carrier Y15D
    /// </summary>
    Y15D,

    /// <summary>
    /// Name of Yarn Carrier Y16A
    /// </summary>
    Y16A,

    /// <summary>
    /// Name of Yarn Carrier Y16B
    /// </summary>
    Y16B,

    /// <summary>
    /// Name of Yarn Carrier Y16C
    /// </summary>
    Y16C,

    /// <summary>
    /// Name of Yarn Carrier Y16D
    /// </summary>
    Y16D
  }
}
