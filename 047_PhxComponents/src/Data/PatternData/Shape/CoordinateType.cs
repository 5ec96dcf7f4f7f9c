namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// These values are stored, so the numbers must not change. New types get new numbers.
    /// </summary>
    public enum CoordinateType
    {
        // Werte dürfen niemals entfernt, oder neu gereiht werden.
        Undefined = 0, //ohne Funktion
        /// <summary>
        /// Values 1 to 7 are stored as they are. StitchWidth and SteppingWidth stay only so old
        /// data can still be read.
        /// </summary>
        LineHeight = 1,
        LineWidth = 2,
        StitchHeight = 3,
        StitchWidth = 4, // soll nich mehr verwendet werden, notwendig für alte Daten
        SteppingHeight = 5,
        SteppingWidth = 6, // soll nich mehr verwendet werden, notwendig für alte Daten
        SteppingFactor = 7
    }
}
