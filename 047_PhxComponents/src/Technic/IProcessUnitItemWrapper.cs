using System;
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
  /// <summary>
  /// Dieses Interface repräsentiert im Muster-Berechnen-Button eine Verfahrensstufe, einerlei, ob einem Ablauf
  /// oder einer Technikregel entsprechend.
  /// </summary>
  public interface IProcessUnitItemWrapper : INotifyPropertyChanged
  {
    string UnitName { get; }
    int Index { get; }
    string BinaryFilename { get; }
    string InterfaceName { get; }
    bool IsFirstUnitOfSection { get; }
    string UnitTooltip { get; }
    /// <summary>
    /// When set, the run stops before this unit executes.
    /// </summary>
    bool IsPauseBeforeRule { get; set; }
    bool IsExpand { get; }
    bool IsTechnic { get; }
    /// <summary>
    /// Reflects the unit's progress; RunTime stays null until the unit has run.
    /// </summary>
    ProcessUnitStates CurrentState { get; }
    TimeSpan? RunTime { get; }
    bool IsSkipped { get; set; }
    public IEnumerable<EvidenceMessage> Messages { get; }

    bool IsUnitActive { get; set; }
    bool IsUnitInactive { get; set; }
    bool IsUnitRun { get; set; }
    bool IsUnitRunTempData { get; set; }
    void Start();

    /// <summary>
    /// Ein Test hat anders als der Aufruf mit Start zu warten, bis die Abarbeitung erfolgt ist und
    /// die erstandene Beurteilung abzugeben.
    /// </summary>
    bool StartAndWait();

    /// <summary>
    /// Stops a run that was begun with Start; StartAndWait blocks the caller instead.
    /// </summary>
    void Cancel();
  }
}
