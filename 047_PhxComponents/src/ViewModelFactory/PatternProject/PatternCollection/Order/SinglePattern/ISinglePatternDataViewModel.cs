using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.KnitProgramm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

/// <summary>
///   Definiert die Schnittstelle für eine Musterdatenansicht.
/// </summary>
public interface ISinglePatternDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged, IDocumentContentInformation, IUsedKnittingElementInformation
{
#region Properties

  /// <summary>
  ///   Klebeband der Tuchgreifer.
  /// </summary>
  IStartData StartData { get; }

  /// <summary>
  ///   Konfigurationsdaten.
  /// </summary>
  IConfigurationData Configuration { get; }

  /// <summary>
  ///   <see cref="IConfigurationDataViewModel" />.
  /// </summary>
  IConfigurationDataViewModel ConfigurationDataViewModel { get; }

  /// <summary>
  ///   Bemerkung zu dem Muster.
  /// </summary>
  [NotNull]
  string Description { get; set; }

  /// <summary>
  ///   Zustandsinformationen.
  /// </summary>
  [NotNull]
  IDesignStateData DesignState { get; }

  /// <summary>
  ///   <see cref="IDesignStateViewModel" />.
  /// </summary>
  IDesignStateViewModel DesignStateViewModel { get; }

  /// <summary>
  ///   <see cref="IExpandedStateViewModel" />.
  /// </summary>
  [CanBeNull]
  IExpandedStateViewModel ExpandedStateViewModel { get; }

  /// <summary>
  ///   Delegiert das erstellen der <see cref="IExpandedStateViewModel" /> teilweise <seealso cref="IExpandedStateData" />
  /// </summary>
  IExpandedStateViewModel CreatePartlyExpandedStateDataViewModel(IExpandedStateData expandedStateData);

  /// <summary>
  ///   Zustandsinformationen.
  /// </summary>
  [CanBeNull]
  IExpandedStateData ExpandedState { get; }

  /// <summary>
  ///   <see cref="ITechnicStateViewModel" />.
  /// </summary>
  [CanBeNull]
  ITechnicStateViewModel TechnicStateViewModel { get; }

  /// <summary>
  ///   Zeigt an, ob für dieses Muster eine technische Ansicht vorhanden ist.
  /// </summary>
  bool HasTechnicState { get; }

  /// <summary>
  ///   Zeigt an, ob diese Musterdatenansicht ein Mastersetup ist.
  /// </summary>
  bool IsMasterSetup
  {
    // Set on a pattern that is not a master setup only when it is meant to join a master-setup
    // folder; the group key and the group sort index belong to that case.
    get;
    set;
  }

  /// <summary>
  ///   Schlüssel des Musters.
  /// </summary>
  Key16 Key { get; }

  /// <summary>
  ///   Strickprogramm.
  /// </summary>
  [NotNull]
  IKnitProgramData KnitProgram { get; }

  /// <summary>
  ///   Zustandsinformationen.
  /// </summary>
  IKnitProgramDataViewModel KnitProgramDataViewModel { get; }

  /// <summary>
  ///   Strickprogrammtechnologie.
  /// </summary>
  KnittingTechnology KnittingTechnology
  {
    // Changing the technology affects the knit program, so implementers raise Changed as well as
    // PropertyChanged when this value is set.
    get;
    set;
  }

  /// <summary>
  ///   Musterbezeichnung.
  /// </summary>
  /// <remarks>
  ///   Soll für das Strickprogramm gelten.
  /// </remarks>
  [NotNull]
  string Name
  {
    // Name feeds DisplayName and ShortenedName, so a change here has to be reported for those two
    // properties too, or bindings to them go stale.
    get;
    set;
  }

  /// <summary>
  ///   Verkürzter Name. (Für Mastersetup Ordner)
  /// </summary>
  string ShortenedName { get; }

  /// <summary>
  ///   Sintralbezeichnung.
  /// </summary>
  [NotNull]
  string SintralName
  {
    // Every assignment is checked by SintralNameValidation and by
    // SintralNameValidationForProperties, which can report different results for the same value.
    get;
    set;
  }

  /// <summary>
  ///   Gibt die Prüfung der Musterbezeichnung <see cref="Name" /> wieder.
  /// </summary>
  Validator NameValidation { get; }

  /// <summary>
  ///   Gibt die Prüfung der Sintral-Musterbezeichnung <see cref="SintralName" /> wieder.
  /// </summary>
  Validator SintralNameValidation { get; }

  /// <summary>
  ///   Gibt die Prüfung der Sintral-Musterbezeichnung <see cref="SintralName" /> zur Ausanzeige in den Eigenschaften
  ///   <see cref="SinglePatternPropertiesView" /> wieder.
  /// </summary>
  Validator SintralNameValidationForProperties { get; }

  /// <summary>
  ///   Soll Stückzahl für einen Auftrag.
  /// </summary>
  int NumberOfPiecesToKnit
  {
    // A count of pieces for the order; being an int, it places no limit of its own against zero or
    // negative values.
    get;
    set;
  }

  /// <summary>
  ///   Soll-Ausstoß für einen Auftrag bezogen auf die Anzahl aktiver Tücher.
  /// </summary>
  IOrderDataViewModel OrderDataViewModel { get; }

  /// <summary>
  ///   Formenspeicher. (Nur Anzeige).
  /// </summary>
  ReadOnlyObservableCollection<IPendingFormDataViewModel> PendingFormCollection { get; }

  /// <summary>
  ///   Anzahl der eindeutigen PendingForm Tabelleneinträge
  /// </summary>
  Dictionary<IPendingFormDataViewModel, int> DistinctPendingFormCollection { get; }

  /// <summary>
  ///   Zeigt an, das Formeinträge vorhanden sind.
  /// </summary>
  bool HasPendingForms { get; }

  /// <summary>
  ///   Liste der verschiedenen Fomen aus welchen ein Muster zusammengesetzt ist.
  /// </summary>
  IEnumerable<IPendingFormData> PendingForms { get; }

  /// <summary>
  ///   Aufnahmeelement.
  /// </summary>
  UnionKeKeyOrId PickingUpElementKeyOrId
  {
    // Holds either a knitting-element key or an id, whichever form the union carries.
    get;
    set;
  }

  /// <summary>
  ///   Laufzeit berechnet in h
  /// </summary>
  [CanBeNull]
  TimeSpan? Runtime
  {
    // Null means no runtime has been calculated yet, which is a different state from a zero
    // TimeSpan.
    get;
    set;
  }

  /// <summary>
  ///   Einfaches Strickmuster.
  /// </summary>
  ISinglePatternData SinglePattern { get; }

  /// <summary>
  ///   Sortierindex.
  /// </summary>
  ushort SortIndexInOrder
  {
    // A ushort, so the order position runs from 0 to 65535 and can never be negative.
    get;
    set;
  }

  /// <summary>
  ///   Startzeileneintrage.
  /// </summary>
  IStartDataRefViewModel StartDataViewModel { get; }

  /// <summary>
  ///   Technischer Arbeitsablauf-XML-Struktur.
  /// </summary>
  [CanBeNull]
  XElement TechnicalProcessingWorkflow
  {
    // Null when no technical workflow has been stored for this pattern.
    get;
    set;
  }

  /// <summary>
  ///   Aktueller Arbeitsablauf.
  /// </summary>
  [CanBeNull]
  string TechnicalProcessingWorkflowCurrentPUName
  {
    // Null when no step of the workflow is the current one.
    get;
    set;
  }

  /// <summary>
  ///   Technische Zustand.
  /// </summary>
  [CanBeNull]
  ITechnicStateData TechnicState { get; }

  /// <summary>
  ///   Garnverbrauch.
  /// </summary>
  [NotNull]
  IYarnConsumptionData YarnConsumption { get; }

  /// <summary>
  ///   Information des Gesamtverbrauch.
  /// </summary>
  IYcStateData YcState { get; }

  /// <summary>
  ///   Gibt zurück ob das Muster als aktuelles Muster verwendet wird.
  /// </summary>
  bool IsCurrent { get; }

  /// <summary>
  ///   <see cref="IDesignThumbnailViewModel" />.
  /// </summary>
  IThumbnailViewModel DesignThumbnail { get; }

  /// <summary>
  ///   <see cref="ITechnicThumbnailViewModel" />.
  /// </summary>
  IThumbnailViewModel TechnicThumbnail { get; }

  /// <summary>
  ///   <see cref="IKnittingTechnologyItemViewModel" />.
  /// </summary>
  IKnittingTechnologyItemViewModel KnittingTechnologyViewModel { get; }

  /// <summary>
  ///   <see cref="ISinglePatternDataViewModel.Name" />.
  /// </summary>
  string DisplayName { get; }

  /// <summary>
  /// Identifies the expanded state, which can itself be null, so this id may point at no existing
  /// state.
  /// </summary>
  Guid ExpandedStateId { get; }

  /// <summary>
  /// Identifies the technic state; check HasTechnicState before resolving it, because TechnicState
  /// can be null.
  /// </summary>
  Guid TechnicStateId { get; }

  /// <summary>
  ///   Der Zugehörige SinglePattern-Group Schlüssel
  /// </summary>
  Key16 GroupKey { get; }

  /// <summary>
  ///   Der Sortierindex im Mastersetup
  /// </summary>
  int SortIndexInGroup { get; set; }

  /// <summary>
  ///   Der absolute Sortierindex, orientierend an den Folderindizes (Gruppenindizes und Musterindizes)
  /// </summary>
  decimal AllSinglePatternSortIndex { get; }

  /// <summary>
  ///   Der Zugehörige SinglePattern-Group Eintrag
  /// </summary>
  ITableItemRefSinglePatternGroup GroupItem { get; }

  /// <summary>
  ///   Die Darstellung der  <see cref="ITableItemRefColorCombination" /> Daten.
  /// </summary>
  ITableColorCombinationViewModel TableColorCombinationViewModel { get; }

  /// <summary>
  ///   Die Darstellung der  <see cref="ITableFormBorderColorRef" /> Daten.
  /// </summary>
  ITableFormBorderColorViewModel TableFormBorderColorViewModel { get; }

  /// <summary>
  ///   Die Darstellung der <see cref="ITableFormMarksRef" /> Daten.
  /// </summary>
  ITableFormMarksViewModel TableFormMarksViewModel { get; }

  /// <summary>
  ///   Die Darstellung der <see cref="ITableFormPieceRef" /> Daten.
  /// </summary>
  ITableFormPieceViewModel TableFormPieceViewModel { get; }

  /// <summary>
  ///   <see cref="Key16" />.
  /// </summary>
  Key16 StitchDensityKey
  {
    // Changing this key changes which stitch density the pattern uses.
    get;
    set;
  }

  /// <summary>
  ///   Gibt die maximal Anzahl an ausgesuchten Shapes wieder, die im Einzelmuster platziert werden können.
  /// </summary>
  ushort MaxNumberOfShapesOnPattern { get; }

  /// <summary>
  ///   Zeigt an ob ein Shape hinzufügt werden kann.
  /// </summary>
  bool CanPlaceSingleShapeOnSinglePattern { get; }

  /// <summary>
  /// Null when the pattern belongs to no single-pattern group.
  /// </summary>
  ITableItemSinglePatternGroupViewModel? TableItemSinglePatternGroupViewModel { get; }

#endregion

#region Events

  /// <summary>
  ///   Kann ausgelöst werden wenn sich eine Eigenschaft geändert hat.
  /// </summary>
  event EventHandler<EventArgs<SinglePatternProperties>> Changed;

#endregion

#region Commands

  /// <summary>
  ///   Kommando zum anzeigen <see cref="ITechnicStateViewModel" />.
  /// </summary>
  ActionRibbonCommand ShowSymbolViewTechnicCommand { get; }

  /// <summary>
  ///   Kommando zum erzeugen <see cref="ITechnicStateViewModel" />.
  /// </summary>
  ActionRibbonCommand CreateSymbolViewTechnicCommand { get; }

  /// <summary>
  ///   Kommando zum entfernen <see cref="ISinglePatternDataViewModel.TechnicState" />.
  /// </summary>
  ActionRibbonCommand RemoveTechnicStateCommand { get; }

  /// <summary>
  /// Works on all technic states in the folder, whereas RemoveTechnicStateCommand removes only this
  /// pattern's one.
  /// </summary>
  ActionRibbonCommand RemoveAllTechnicStatesCommand { get; }

  /// <summary>
  ///   Kommando zum anzeigen <see cref="IDesignStateViewModel" />.
  /// </summary>
  ActionRibbonCommand ShowDesignViewCommand { get; }

  /// <summary>
  ///   Kommando um die Größe eines Musters anzupassen.
  /// </summary>
  ActionRibbonCommand OpenResizePatternDialogCommand { get; }

  /// <summary>
  ///   Kommando um ein Einzelmuster unter gleichen Parametern neu zu erstellen.
  /// </summary>
  ActionRibbonCommand DuplicateSinglePatternWithoutShapeCommand { get; }

  /// <summary>
  ///   Kommando zum entfernen eines Musters.
  /// </summary>
  ActionRibbonCommand RemoveSinglePatternCommand { get; }

  /// <summary>
  ///   Kommando für die Anzeige der Eigenschaften eines Einzelmusters.
  /// </summary>
  ActionRibbonCommand OpenSinglePatternPropertiesCommand { get; }

  /// <summary>
  ///   Kommando um das Sintralprogramm zu erzeugen.
  /// </summary>
  /// <remarks>
  ///   Funktioniert nur wenn der Zustand Technik vorliegt.
  /// </remarks>
  ActionRibbonCommand CreateSintralCommand { get; }

  /// <summary>
  ///   Kommando um die Sintralansicht anzuzeigen.
  /// </summary>
  ActionRibbonCommand ShowSintralCommand { get; }

  /// <summary>
  ///   Kommando um die Jacquardansicht anzuzeigen.
  /// </summary>
  ActionRibbonCommand ShowJacquardCommand { get; }

  /// <summary>
  ///   Kommando um die Maschinen-Setupansicht anzuzeigen.
  /// </summary>
  ActionRibbonCommand ShowSetupCommand { get; }

  /// <summary>
  ///   Kommando um die Sintral Daten als Maschinen Datei zu exportieren.
  /// </summary>
  ActionRibbonCommand ExportMachineDataCommand { get; }

  /// <summary>
  ///   Kommando um das Sintralprogramm vom zugehöroge Muster zu entfernen.
  /// </summary>
  /// <remarks>
  ///   Funktioniert nur wenn die Daten eines Sintralprogramms vorliegen.
  /// </remarks>
  ActionRibbonCommand RemoveSintralCommand { get; }

  /// <summary>
  ///   Kommando um das Sintralprogramm vom zugehöroge ist Muster zu entfernen.
  /// </summary>
  /// <remarks>
  ///   Funktioniert nur wenn die Daten eines Sintralprogramms vorliegen.
  /// </remarks>
  ActionRibbonCommand CreateSintralFromTechnicStateCommand { get; }

  /// <summary>
  ///   Kommando um alle Sintrald aus dem Ordner zu entfernen.
  /// </summary>
  /// <remarks>
  ///   Funktioniert nur wenn die Daten eines Sintralprogramms vorliegen.
  /// </remarks>
  ActionRibbonCommand RemoveAllSintralCommand { get; }

  /// <summary>
  /// Opens the file named by WktFileName in the knit program view model.
  /// </summary>
  ActionRibbonCommand ShowWktCommand { get; }

  /// <summary>
  ///   Erzeugt eine Fehlerprotokoll zum Sintralprogramm.
  /// </summary>
  ActionRibbonCommand StartSintralCheckCommand { get; }

  /// <summary>
  ///   Kommando um eine ausgewählte Shape der Auswahl auf dem Einzelmuster zu speichern.
  /// </summary>
  ActionRibbonCommand<ISingleShapeDataViewModel> ShapeToSinglePatternCommand { get; }

  /// <summary>
  ///   Kommando um aus einem Einzelmuster heraus ein selbst erstelltes Einzelmuster für den Download
  ///   zu neutralisieren.
  /// </summary>
  /// <remarks>
  ///   Das orginal Einzelmuster wird an diesem Ort dupliziert und unter anderem gleich in STL konvertiert.
  /// </remarks>
  ActionRibbonCommand ExportSinglePatternCommand { get; }

  /// <summary>
  ///   Kommando um aus einem Einzelmuster heraus ein selbst erstelltes Einzelmuster für den Download
  ///   zu neutralisieren.
  /// </summary>
  /// <remarks>
  ///   Das orginal Einzelmuster wird an diesem Ort dupliziert und unter anderem gleich in STL konvertiert.
  /// </remarks>
  ActionRibbonCommand ExportMcJacquardCommand { get; }

  /// <summary>
  ///   Kommando um als Mastersetup ein Einzelmuster outzuwählen.
  /// </summary>
  /// <remarks>
  ///   Nach dem Aussuchen eines Mastersetups wird automatisch die Stückliste angewendet.
  /// </remarks>
  ActionCommand SelectSinglePatternCommand { get; }

  /// <summary>
  /// While this is true the name is being edited, so Name changes arrive as user input.
  /// </summary>
  bool IsRenamingActive { get; set; }

#endregion
}
