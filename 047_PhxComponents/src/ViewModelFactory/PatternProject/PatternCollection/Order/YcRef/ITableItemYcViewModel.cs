using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.Data.PatternData;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
///   Definiert die Schnittstelle für einen Yarn Carrier Eintrag.
/// </summary>
public interface ITableItemYcViewModel :
  ITableItemRefBaseViewModel<ITableItemRefYc>,
  IHighlightMouseOverInformation
{
#region Properties

  /// <summary>
  ///   Referenz zu den Garnträgerdaten.
  /// </summary>
  IYcDataViewModel YcDataViewModel { get; }

  /// <summary>
  ///   Zugriff auf die Bordelemente des Garnträger.
  /// </summary>
  IKnittingActionIdentifierViewModel BorderFixationKnittingElementIdentifierViewModel { get; }

  /// <summary>
  ///   Zugriff auf die Bordelemente des Garnträger auf der linken Seite.
  /// </summary>
  IKnittingActionIdentifierViewModel BorderFixationLeftKnittingElementIdentifierViewModel { get; }

  /// <summary>
  ///   Die dem Garnträger zugeordnete Nodeeigenschaften.
  /// </summary>
  ITableItemNodeYcViewModel MainNodeViewModel { get; }

  /// <summary>
  ///   Gibt das Bordelement auf der rechten Seite an.
  /// </summary>
  UnionKeKeyOrId BorderFixationRightKnittingElement
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt das Bordelement auf der linken Seite an.
  /// </summary>
  UnionKeKeyOrId BorderFixationLeftKnittingElement
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt den Abstnad vom Rand, auf welchen das Bordelement zu platzieren ist.
  /// </summary>
  /// <remarks>
  ///   Hier muss jeweils noch gesagt werden ob es für Beide oder einzalne Seiten gilt.
  /// </remarks>
  ushort BorderFixationDistance
  {
    // Must stay within ValueRangeMinimumBorderFixationDistance and
    // ValueRangeMaximumBorderFixationDistance.
    get;
    set;
  }

  /// <summary>
  ///   Gibt die Zuordnung von Techniksfarben zu dieser Nr an.
  /// </summary>
  /// <remarks>
  ///   Zeigt an das dieser dem C das D platzieren.
  /// </remarks>
  /// <example>
  ///   Eine Zahl pro Paar.
  /// </example>
  ITechnicYarnDataViewModel TechnicYarnDataViewModel { get; }

  /// <summary>
  ///   Gibt den Schlüssel der dem Garnträger zugeordneten Garnfarbe an.
  /// </summary>
  Key16 AssignedYarnColor
  {
    get;
    set;
  }

  /// <summary>
  ///   Der Verweiss auf die zugeordnete Farbe.
  /// </summary>
  ITableItemColorViewModel AssignedYarnColorViewModel { get; }

  /// <summary>
  ///   Garnlieferant, festlegung für den Garnkorb.
  /// </summary>
  /// <remarks>
  ///   Kann auch nicht vorhanden sein (in c# => null).
  /// </remarks>
  Key16? FournisseurGroup
  {
    // Null means no supplier group is assigned, which differs from pointing at an empty key.
    get;
    set;
  }

  /// <summary>
  /// A byte, so the wheel number runs from 0 to 255.
  /// </summary>
  byte YarnMeasureWheelNumber
  {
    get;
    set;
  }

  /// <summary>
  ///   Garnlieferant-Gruppenwert.
  /// </summary>
  [CanBeNull]
  ITableItemFournisseurGroupViewModel FournisseurGroupViewModel
  {
    get;
    set;
  }

  IEnumerable<ITableItemFournisseurGroupViewModel> SelectableFournisseurGroups { get; }

  /// <summary>
  /// Base position for the main system; the SEN2 to SEN4 variants hold the same setting for the
  /// further systems.
  /// </summary>
  BasePosition BasePosition
  {
    get;
    set;
  }

  BasePosition BasePositionSEN2
  {
    get;
    set;
  }

  BasePosition BasePositionSEN3
  {
    get;
    set;
  }

  BasePosition BasePositionSEN4
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt die Kabinenbreite des Garnträgers bezogen auf die 32 Naddeln des ChineNic wieder.
  /// </summary>
  int CabinetWidth { get; }

  /// <summary>
  ///   Gibt die Kabinenbreite in Millimeter des Garnträgers wieder.
  /// </summary>
  int CabinetWidthInMm
  {
    // Limited by GetMinCabinetWidthInMM and GetMaxCabinetWidthInMM of the table for the current
    // YarnCarrierType; edits only take effect while IsCabinetWidthEnabled is true.
    get;
    set;
  }

  /// <summary>
  /// Given in needle units, while EngagingWidthLeftInMM gives the same width in millimetres; the
  /// two are paired, so change them together.
  /// </summary>
  short EngagingWidthLeft
  {
    get;
    set;
  }

  /// <summary>
  /// Bounded by GetMinEngagingWidthInMM and GetMaxEngagingWidthInMM for the carrier type, and
  /// editable only while CanEditEngagingWidth is true.
  /// </summary>
  double EngagingWidthLeftInMM
  {
    get;
    set;
  }

  short EngagingWidthRight
  {
    get;
    set;
  }

  double EngagingWidthRightInMM
  {
    get;
    set;
  }

  bool IsFloatFFTransition
  {
    get;
    set;
  }

  /// <summary>
  ///   Zeigt an ob der Garnträger auch im Einzelexemplar in einen Einzelmusterauftrag verwendet werden muss.
  /// </summary>
  bool IsForceUseForMachine
  {
    get;
    set;
  }

  /// <summary>
  ///   Voll 10 Fadenlegung bei Einkam.
  /// </summary>
  bool IsFullyFashionBasePosition
  {
    get;
    set;
  }

  /// <summary>
  ///   Schon 4 Umschläge stricken.
  /// </summary>
  bool IsKnitInBeforeStart
  {
    get;
    set;
  }

  /// <summary>
  ///   Entgegen der normalen Fadenseite einstricken.
  /// </summary>
  bool IsKnitInOppositeSide
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt an dass der Garnträger auf der gegebenen Maschine existiert.
  /// </summary>
  bool IsValidForCurrentMachine
  {
    // Set to false when the carrier type is missing from the attributes of the current machine.
    get;
    set;
  }

  /// <summary>
  /// Chooses how the carrier knits in, alongside the IsKnitIn flags.
  /// </summary>
  KnitInSetting KnitInSetting
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt den Übertritt für den Garnträger an.
  /// </summary>
  short NCCValue
  {
    get;
    set;
  }

  bool IsYRall
  {
    get;
    set;
  }

  bool IsExcludingYcForClamping
  {
    get;
    set;
  }

  /// <summary>
  /// Rail used on system SEN2; SEN3 and SEN4 follow the same rule.
  /// </summary>
  byte RailInSEN2
  {
    get;
    set;
  }

  byte RailInSEN3
  {
    get;
    set;
  }

  byte RailInSEN4
  {
    get;
    set;
  }

  /// <summary>
  /// Read-only track of the carrier, derived from its table entry.
  /// </summary>
  byte Track { get; }

  ITableItemColorViewModel? YarnCarrierColorViewModel { get; }

  YcType YarnCarrierType { get; }

  /// <summary>
  /// Null means no yarn type letter is set.
  /// </summary>
  char? YarnType
  {
    get;
    set;
  }

  IYcTypeItemViewModel? YarnCarrierTypeViewModel { get; }

  CollectionClampUnit ClampUnit
  {
    get;
    set;
  }

  string YarnCarrierSintralName
  {
    get;
    set;
  }

  /// <summary>
  /// Derived from the carrier name; GetYarnCarrierName also returns the number.
  /// </summary>
  string YarnCarrierName { get; }
  ushort ValueRangeMinimumBorderFixationDistance { get; }
  ushort ValueRangeMaximumBorderFixationDistance { get; }

  /// <summary>
  /// False when the carrier type gives no editable engaging width.
  /// </summary>
  bool CanEditEngagingWidth { get; }

  bool IsCabinetWidthEnabled { get; }

  int EngagingWidthInMM { get; }

#endregion

#region Methods

  /// <summary>
  ///   Ruft den Namen des Garnträgers anhand des unvollständigen Namen ab.
  /// </summary>
  /// <param name="number">
  ///   Ergebnis Nummer des Garnträgers.
  /// </param>
  /// <returns>
  ///   Ergebnis Name des Garnträgers.
  /// </returns>
  string GetYarnCarrierName(out byte number);

  /// <summary>
  ///   Setzt den Garnträgertyp und die Kaninettweite für den Garnträger.
  /// </summary>
  /// <param name="type">
  ///   Der neue Garnträgertyp.
  /// </param>
  /// <param name="cabWidthInNic32">
  ///   Die Kabinenbreite des Garnträgers bezogen auf die Nic32 Naddeln des ChineNic der Maschine.
  /// </param>
  void SetTypeAndCabinetWidth(YcType type, int cabWidthInNic32);

  /// <summary>
  ///   Stricke zwischen den Garnträgern einstricken.
  /// </summary>
  bool IsKnitToInterspace
  {
    get;
    set;
  }

#endregion

#region Events

  /// <summary>
  /// Raised with the carrier property that changed; the table forwards it with the row that raised
  /// it.
  /// </summary>
  event EventHandler<EventArgs<TableItemRefYcProperties>>? ItemChanged;

#endregion
}
