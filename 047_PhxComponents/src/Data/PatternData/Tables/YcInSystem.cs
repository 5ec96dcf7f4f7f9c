namespace Phx.Components.Data.PatternData.Tables
{
  [M1PlusImport]
  // M1 has coded: 2-255: 2 to 255, 0 or 1: depends on Order strategy
  public enum YcInSystem
  {
    /// <summary>
    /// Automatic is 0, so S1 to S6 have the values 1 to 6.
    /// </summary>
    Automatic,
    S1,
    S2,
    S3,
    S4,
    S5,
    S6
  }
}
