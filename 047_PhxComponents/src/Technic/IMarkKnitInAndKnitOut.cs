using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
  /// <summary>
  /// Call SetStateData before Run or RecalculateDuringRecolor uses the state.
  /// </summary>
  [Guid("A1E951C8-A2A2-4E6B-A88F-662D8BDCB7C9")]
  public interface IMarkKnitInAndKnitOut
  {
    /// <summary>
    /// Set die Daten und Parameter fuer die Funktion.
    /// </summary>
    void SetStateData(IStateDataBase stateData, ISinglePatternData singlePattern);

    /// <summary>
    /// Berechnet das Einstricken und Ausstricken und markiert die Zeilen entsprechend. Wurde bereits einmal von einem anderen Prozess
    /// berechnet und markiert, so wird ein AbsolutLoadSubRoom (bisher eine Recursive Invoce des eigenen States) zum wiederholten
    /// Berechnen angestossen.
    /// </summary>
    /// <returns>Liefert true wenn keine Fahler aufgetreten sind, ansonsten false.</returns>
    bool Run();

    /// <summary>
    /// Liefert die Fehlermeldungen bis zum letzten Durchlauf von Run
    /// </summary>
    IEnumerable<EvidenceMessage> GetMessages();

    /// <summary>
    /// Fuehrt nach einer Umfaerbung im Mustereditor wieder eine komplettte Auswertung zum Berechnen des Einstrick-, Stehstrick- und
    /// Ausstrickverhaltens sowie der Ears durch.<para></para>
    /// ACHTUNG: Es darf hier keine Patternveraenderung mehr erfolgen!
    /// </summary>
    /// <param name="pattern">Die Daten und Referenzen zum Muster.</param>
    /// <returns>Liefert true wenn ein Fehler aufgetreten ist, ansonsten false.</returns>
    bool RecalculateDuringRecolor(ISinglePatternData pattern);
  }
}
