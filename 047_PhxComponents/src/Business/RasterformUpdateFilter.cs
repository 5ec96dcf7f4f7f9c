using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Business;

/// <summary>
/// Beschreibt einen Filter, für die Aktualisierung der ausgehend vom aktuellen Filter.
/// Die Eigenschaften werden als "null" markiert, um die RasterformUpdate zu kontrollieren.
/// Das heißt, nur Eigenschaften die != null sind, werden in RasterformUpdate als Filter verwendet.
/// </summary>
public class RasterformUpdateFilter
{
    /// <summary>
    /// Filters the specified border color key.
    /// </summary>
    public Key16? BorderColorKey = null;

    /// <summary>
    /// Gibt an, ob die bestehende Kantenfarbe anhand der aktuellen Musterdaten bestimmt werden soll.
    /// </summary>
    public bool IsRecognizeSelection = false;

    /// <summary>
    /// Die kantenfarbe "initiale" Kantenfarbe auch Filter genannt.
    /// </summary>
    public DirectionType? BorderColorDirection = null;

    /// <summary>
    /// The current function width
    /// Aktuelle Breite, davon kann Filter abgeleitet sein = null.
    /// </summary>
    public int? CurrentFunctionWidth = null;

    /// <summary>
    /// The current knit elements key
    /// Aktueller Filter der knitelements-Key.
    /// </summary>
    public KeKey16? CurrentKeKey = null;

    /// <summary>
    /// The current form piece
    /// Aktueller Filter der FormPiece-Key.
    /// </summary>
    public KeKey16? CurrentFormPieceKey = null;
}
