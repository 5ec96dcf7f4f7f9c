using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  /// <summary>
  /// Dieses Interface modelliert die Ausführung der Fadenführungsverhinderung per Fdf/BCH.
  /// </summary>
  [Description("Technikregel: Fdf Kollisionsverhinderung")]
  [Guid("EF1F2E93-8894-465F-8871-B7F07BEC73C9")]
  public interface IProcessUnitCollisionPrevention : IProcessUnitTechnicBase, IProcessUnitBase
  {
    /// <summary>
    /// Call this before the checks so that the YC state is in place.
    /// </summary>
    void Initialize();

    // Erkennung, ob sich die letzten Zeilen in der Musterlogik befinden
    /// <summary>
    /// Ermittelt, ob eine Zeile bereits in der Musterlogik geführt wird.
    /// </summary>
    bool GetRangeToCheck(IRowData row, Key16 colorId, YcStateContainer ycState, out CollisionRanges ranges);

    /// <summary>
    /// Führt die eigentliche Prüfung des Verhinderungsstatements durch, gibt aber auch Extraantworten zurück.
    /// </summary>
    /// <param name="row">Die Zeile, für die die Prüfung ausgeführt werden soll.</param>
    /// <param name="ranges">Liefert eine Rangeanfrage.</param>
    /// <param name="bindingPos">Die bindungserkennte Position.</param>
    /// <param name="needleCollisionPos">Die kollisionserkannte Position.</param>
    /// <param name="ignoreTuck">Kollidierende Punktreihen werden ignoriert.</param>
    /// <param name="currentBindingPos">Die derzeitige Bindungsposition.</param>
    /// <returns>Liefert true genau dann, ein Verhinderungserfordernis liegt vor.</returns>
    bool CheckNeedleRaise(IRowData row, CollisionRanges ranges, out int bindingPos, out int needleCollisionPos, bool ignoreTuck = true, int currentBindingPos = int.MinValue);

    // Überprüfung under Setzen der Kollision in den letzten Zeilen bzw. ob die Kollision in den
    // Trenntiteln liegt
    /// <summary>
    /// Kann, wenn auf true gesetzt, zum bloßen Überprüfen verwendet werden.
    /// </summary>
    bool CheckOnly { get; set; }

    /// <summary>
    /// Soll höchstgewaltig vom der Standardverfahren abgewichen und der Expandzustand komplett gespeichert werden?
    /// </summary>
    bool ForceSaveState { get; set; }

    /// <summary>
    /// Gibt an, ob die Prüfungen der Fdf-Verhinderung misslungen sind.
    /// </summary>
    bool Failed { get; }

    /// <summary>
    /// Stellt die YC-States für eine Zeile wieder her
    /// </summary>
    /// <param name="currentRowIndex">Zeilenindex, der wiederhergestellt werden soll</param>
    void RestoreYcState(int currentRowIndex);

    // Hier kann nach dem Durchlauf die YC-Daten aller YCs ermittelt werden, die zeitweise benutzt wurden.
    IEnumerable<Key16> GetCurrentlyActiveYc();

    /// <summary>
    /// Gibt die letzte Nummer der last bearbeiteten Zeile. Ggf. also auch der letzte, der ohne Problem durchlaufen wurde.
    /// </summary>
    int LastProcessedRowIndex { get; }
    /// <summary>
    /// Can lag behind LastProcessedRowIndex; RestoreYcState can only go back to rows whose state
    /// was saved.
    /// </summary>
    int LastSavedRowIndex { get; }
  }
}
