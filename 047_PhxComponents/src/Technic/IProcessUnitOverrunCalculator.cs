using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
    /// <summary>
    /// Dieses Interface modelliert die Berechnung des Anschlagens (der Klammern)
    /// </summary>
    [Description("Technikregel: TODO")]
    [Guid("FED95AB4-C063-4684-B1C0-CBEF613CBA18")]
	public interface IProcessUnitOverrunCalculator : IProcessUnitTechnicBase, IProcessUnitBase
	{
    /// <summary>
    /// In tenths of a millimetre, judging by the name suffix, unlike the NIC32 values elsewhere in
    /// this interface.
    /// </summary>
    int DefaultEngagingWidth10mm { get; }

    void Initialize();

    void InitMachineConfiguration();

    void InitPatternGlobalData();

    NeedlePositionConverter Converter { get; }

    /// <summary>
    /// ACHTUNG: nicht const! (Muss bewahrt bleiben, nach adresse gebunden ist.).
    /// </summary>
    ICollectedRowData CollectedRowData { get; }

    /// <summary>
    /// Im Normalfall true. Wenn false, dann wird bei bestimmten Ausweichrangen wie z.B. einem nicht definierten Bereich vor dem wirken einer brenneinsatzplatte gesprungen. 
    /// </summary>
    bool IsCompleteCalculation { get; set; }

    /// <summary>
    /// Enthaelt die ID der Zeile, die zuletzt unmitteilbar vor Erstellen des gespeicherten Zustandes berechnet wurde. Also die letzte Zeile in der der YC-Status
    /// zur Fortsetzung der Rechnung vorbereitet wird. 
    /// </summary>
    int LastProcessedRowIndex { get; set; }
    
    /// <summary>
    /// SaveState, RestoreState, ReleaseSavedState and GetSavedState share one index space; release
    /// the saved states to free their memory.
    /// </summary>
    void SaveState(int index);
    
    /// <summary>
    /// Returns false when no state is saved under this index.
    /// </summary>
    bool RestoreState(int index);
    
    void ReleaseSavedState(int index);
    
    void ReleaseAllSavedStates();
    
    /// <summary>
    /// Returns false when no state is saved under this index; the dictionary is then not to be
    /// used.
    /// </summary>
    bool GetSavedState(int index, out Dictionary<Key16, YcStateContainer> savedStateDict);

    /// <summary>
    /// Gibt an, ob die Anschlagsberechnung die Positionen in den Pppr-Zeilen angepasst werden sollen.
    /// </summary>
    bool IsUpdatePattern { get; set; }

    /// <summary>
    /// Gibt an ob die Fadenführerbewegungen berechnet werden sollen. Bei diesem Aufruf entfallen die
    /// Berechnung der neuen Anschlagspositionen.
    /// </summary>
    bool IsCalculateBindings { get; set; }

    void ReleaseMemory();

    /// <summary>
    /// Liefert die aktuellen Positionen der YC-Enden von Arbeits-YC und (falls vorhanden) MS-YC.
    /// </summary>
    Dictionary<Key16, YcStateContainer> GetCurrentYcState();

    /// <summary>
    /// Berechnet die Ende-YC-Position in Abhängigkeit von Bindung und insertMotionType. Die Berechnung
    /// betrifft derzeit nur Arbeits- und den Master-YC bei einer MS-Zeile
    /// </summary>
    void CalculateVirtualPosition(Key16 colorId);

    /// <summary>
    /// Prüft, ob die Fadenführer kollidieren. Liefert diese Funktion false, muss die Prüfung wiederholt
    /// werden, nachdem die Anzahl der Systeme korrigiert wurde.
    /// Ist die Ausgabe-Variable skipAdfMoveBackCheck true, dann erfolgt die Prüfung bis zum Ende der Zeile
    /// mit Ausnahmen bei ADF-Bewegungen, wenn insertMotionType nicht gesetzt ist, bei geparkten YCs und bei
    /// Zusatzfarben.
    /// </summary>
    /// <param name="colorIdMoved"></param>
    /// <param name="collisionInfo">Enthält im Fehlerfall alle relevanten Infos zur Kollision.</param>
    /// <param name="skipAdfMoveBackCheck"></param>
    /// <returns></returns>
    bool CheckYcCollision(Key16 colorIdMoved, out YarnCarrierCollisionInfo collisionInfo, bool skipAdfMoveBackCheck = false);

    /// <summary>
    /// Returns the minimum distance between the moved and the compared YC, using both states and
    /// both property sets.
    /// </summary>
    int GetMinimumYcDistance(YarnCarrierState ycStateMoved, YarnCarrierState ycStateComp, Data.PatternData.Tables.ITableItemRefYc ycPropsMoved, Data.PatternData.Tables.ITableItemRefYc ycPropsComp);

    /// <summary>
    /// Ändert den Fadenführertyp für einen YC.
    /// </summary>
    /// <param name="newYcType"></param>
    void ChangeYarnCarrierType(Key16 colorId, YcType newYcType);

    /// <summary>
    /// Liefert die unveränderten YC-Start-Positionen. Die Werte sind die (x) Position der Mitte der leftmost
    /// Nadel von key2Ny[KeyElement[0]]
    /// </summary>
    Dictionary<Key16, double> GetAbsoluteYcStartPositions();

    /// <summary>
    /// Aktueller Wert der internen Variable.
    /// </summary>
    int AdfSwivelOffsetNic32 { get; }

    /// <summary>
    /// Prüft, ob der übergebene YC im Bereich der Presserfüße in einer Arbeitsstelle liegt. Falls der YC inside ist,
    /// dann wird im letztübergebenen Parameter additionaleAbstand der Wert zurückgeben, um den der YC mindestens
    /// verschoben werden muss, damit die Kollision behoben wird.
    /// Die Funktion darf nicht für die Prüfung auf Kollisionen beim Anfahren der Arbeitsstelle verwendet werden.
    /// </summary>
    bool IsYcInsidePresserFootRange(Key16 colorIdMoved, Key16 colorIdComp, out int additionalDistance);

    /// <summary>
    /// Used together with IsNeedleRaisingAction to decide which needle actions affect the carrier
    /// check.
    /// </summary>
    bool IsKnittingAction(NeedleActionId needleAction);

    /// <summary>
    /// Prüft, ob der Nadelaktion auf einer Hauptstrickzeile ausgeführt wird.
    /// </summary>
    bool IsMainDeliverAction(NeedleActionId needleAction);

    /// <summary>
    /// Liefert die Minimaldistanz zwischen der angegebenen Position und der Anhaltung der Fadenführer sowie
    /// Klammern bei einem Anschlag.
    /// </summary>
    int GetMinimumBorderDistanceNic32(int trackIndex, int homePos, bool left);

    /// <summary>
    /// Liefert ein Dictionary mit dem Key = Nummer des Fadenführer und Value = Kollisionsbereich in NIC32 für einen
    /// evtl. durchzuführenden Anschlag.
    /// </summary>
    Dictionary<Key16, int> NeedleCollisionRangesNic32 { get; }

    /// <summary>
    /// Liefert ein Dictionary mit dem Key = Nummer des Fadenführer und Value = Kollisionsbereich in NIC32 für das
    /// Zünglebetrachten.
    /// </summary>
    Dictionary<Key16, int> StaggeringDistancesNic32 { get; }

    /// <summary>
    /// Liefert den linkesten Home-Position für den ExpandYc.
    /// <param name="ycState">Status des zu untersuchenden Fadenführers</param>
    /// <param name="trackGroup">Spurgruppe</param>
    /// <returns>Position in NIC32</returns>
    /// </summary>
    int GetLeftmostPresserFootPosNic32Moving(YarnCarrierState ycState, int trackGroup);

    /// <summary>
    /// Liefert den rechtesten Home-Position für den ExpandYc.
    /// <param name="ycState">Status des zu untersuchenden Fadenführers</param>
    /// <param name="trackGroup">Spurgruppe</param>
    /// <returns>Position in NIC32</returns>
    /// </summary>
    int GetRightmostPresserFootPosNic32Moving(YarnCarrierState ycState, int trackGroup);

    /// <summary>
    /// Liefert die linkeste Position der Presserfüße in der Parkphase.
    /// <param name="ycState">Status des zu untersuchenden Fadenführers</param>
    /// <param name="trackGroup">Spurgruppe</param>
    /// <returns>Position in NIC32</returns>
    /// </summary>
    int GetLeftmostPresserFootPosNic32Parking(YarnCarrierState ycState, int trackGroup);

    /// <summary>
    /// Liefert die rechtsteste Position der Presserfüße in der Parkphase.
    /// <param name="ycState">Status des zu untersuchenden Fadenführers</param>
    /// <param name="trackGroup">Spurgruppe</param>
    /// <returns>Position in NIC32</returns>
    /// </summary>
    int GetRightmostPresserFootPosNic32Parking(YarnCarrierState ycState, int trackGroup);

    /// <summary>
    /// Passt den Bereich für die Presserfüße auf Basis der YC-Bewegung und der Richtung an.
    /// </summary>
    /// <param name="pfr"></param>
    /// <param name="leftToRight"></param>
    /// <param name="type"></param>
    void AdjustPresserFootRanges(ref CombinedPresserFootRanges pfr, bool leftToRight, PresserFootTypeKind type);

    /// <summary>
    /// Liefert die Bereiche für die Presserfüße für eine Spurgruppe und ein Piece (WPresserfüße).
    /// </summary>
    /// <param name="trackGroup">Index der Spurgruppe</param>
    /// <param name="pieceIndex">Index der Arbeitsstelle</param>
    /// <returns>Presserfüße</returns>
    CombinedPresserFootRanges WPresserFootRanges(int trackGroup, int pieceIndex);

    /// <summary>
    /// Liefert die Bereiche für die Presserfüße für eine Spurgruppe und ein Piece (EPresserfüße).
    /// </summary>
    /// <param name="trackGroup">Index der Spurgruppe</param>
    /// <param name="pieceIndex">Index der Arbeitsstelle</param>
    /// <returns>Presserfüße</returns>
    CombinedPresserFootRanges EPresserFootRanges(int trackGroup, int pieceIndex);

    /// <summary>
    /// Überprüft für den geparkten Fadenführer, ob dieser in einer Anwesenexklusionszone eines Track-Presserfußbereichs liegt.
    /// Im Zweifelsfall ist inside==true.
    /// </summary>
    /// <param name="presserFootRange">Presserfußbereiche rechts und/oder links</param>
    /// <param name="ycComp">geparkter YarnCarrier eines Tracks bzw. einer Trackgroup</param>
    /// <param name="additionalDistance">falls inside==true, dann enthält der Wert die Distanz, die angerechnet werden muss,
    /// damit die Kollision behoben wird; falls clamp <=20, dann geschrieben in Button-Einheiten, ansonsten geschrieben bei NIC32</param> 
    /// <param name="isSameYc">Blockierender Yc ist der Arbeitsyc. Es wird auf minimalen Anstand geprüft.</param>
    /// <returns>wenn true, dann liegt Fadenführer in bestimmter Periode an exklusiver Zone der Brenneinsatzplatte oder im evtl üebergang einer Trackgroup</returns>
    bool IsParkingYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false);

    /// <summary>
    /// Prüft, ob der Strickfadenführer im Bereich der Presserfüße liegt.
    /// </summary>
    /// <param name="presserFootRange"></param>
    /// <param name="ycComp"></param>
    /// <param name="additionalDistance"></param>
    /// <param name="isSameYc">Falls der kollidierende YC der arbeitende ist. Dann muss auf min Abstand geprüft werden.</param>
    bool IsMovingYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false);

    /// <summary>
    /// Prüft, ob der Strickfadenführer im Bereich der Presserfüße liegt.
    /// </summary>
    /// <param name="presserFootRange"></param>
    /// <param name="ycComp"></param>
    /// <param name="additionalDistance"></param>
    /// <param name="isSameYc">Falls der kollidierende YC der arbeitende ist. Dann muss auf min Abstand geprüft werden.</param>
    bool IsMovingInlayYcInsidePresserFootRange(CombinedPresserFootRanges presserFootRange, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false);

    /// <summary>
    /// Overload on a single range, where the two flags say which side of the range is valid;
    /// additionalDistance is meaningful only when it returns true.
    /// </summary>
    bool IsYcInsidePresserFootRange(PresserFootRanges presserFootRange, bool leftPresserFootRangeValid, bool rightPresserFootRangeValid, YarnCarrierState ycComp, out int additionalDistance, bool isSameYc = false);

    bool IsNeedleRaisingAction(NeedleActionId na);
    bool AreClampsEnabled { get; }

    /// <summary>
    /// Wenn true, dann wird mit breitem Muster gearbeitet.
    /// </summary>
    bool HasShape { get; }

    /// <summary>
    /// Gibt an, ob es sich um eine ADF-Maschine handelt.
    /// </summary>
    bool IsAdfMachine { get; }

    /// <summary>
    /// Gibt an, ob in der aktuellen Zeile sich die Presserfüße überlappen. ACHTUNG. Wert nur für Prüfung lokal gültig!
    /// </summary>
    bool OverlappingPresserFootRangesInRow { get; }

    /// <summary>
    /// Gives the engaging widths on both sides as out values, and isQsInlayThread separates the
    /// inlay variant.
    /// </summary>
    bool IsInlayThread(IRowData row, Key16 designColor, Key16 ycColor, bool leftToRight, CollectedYC currentYC, out bool isQsInlayThread, out int engagingWidthLeft,
        out int engagingWidthRight);

    /// <summary>
    /// Position in NIC32 of the clamp for the given track and YC.
    /// </summary>
    int GetClampPosNIC32(int trackIndex, int ycIndex);

    /// <summary>
    /// Resets the row's shape borders from the metadata after they were changed during calculation.
    /// </summary>
    void RestoreNativeShapeBordersFromMetaData(IRowData row);
  }
}
