using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  [Guid("EA474D2E-5126-4620-9AA3-3FDA32B4EAAD")]
  public interface INeedleAllocationCalculator
  {
    /// <summary>
    /// This overload recalculates the whole pattern; the other one takes an inclusive-looking row
    /// range and returns an int.
    /// </summary>
    void Calculate(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors);
    /// <summary>
    /// With calcOnlyNeighbors true only the neighbour data is recalculated for the given rows.
    /// </summary>
    int Calculate(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors, int startRowIndex, int endRowIndex, bool calcOnlyNeighbors = false);

    /// <summary>
    /// Wird zum speichern der NA beim beenden der naNa-Bearbeitung verwendet. Die Ausgewählte sowie alle nachfolgenden Zeilen
    /// bis zurZeile endRowIndex (der Wert muss größer, als die Anzahl der Moduleinstriche sein) werden hierbei zwingend neu berechnet.
    /// </summary>
    void CalculateForcedToEndRow(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors, int startRowIndex, int endRowIndex, bool calcOnlyNeighbors = false);
  }
}
