using System.ComponentModel;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
///   Definiert das Schnittstelle für Techniksfarben für einen Garnträger.
/// </summary>
public interface ITechnicYarnDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
#region Properties

  /// <summary>
  ///   Verweiss auf die Instanz des Garnträger welchem diese Techniksfarben zugeordnet sind.
  /// </summary>
  ITableItemYcViewModel TableItemYcViewModel { get; }

  /// <summary>
  ///   Gibt alle zugewiesen Techniksfarben wieder.
  /// </summary>
  List<Key16>? AssignedTechnicColors { get; }

  /// <summary>
  /// The table that the assigned technic colour keys are looked up in.
  /// </summary>
  ITableRefTechnicColor TableTechnicColor { get; }

  /// <summary>
  ///   Gibt alle zugewiesen Techniksfarben zurück.
  /// </summary>
  List<ITableItemColorViewModel> AssignedTechnicColorsViewModels { get; }

  /// <summary>
  ///   Gibt alle fest zugewiesen Techniksfarben zurück.
  /// </summary>
  List<ITableItemColorViewModel> TechnicColorsPresetViewModels { get; }

  /// <summary>
  ///   Gibt den gewünschten Garnträgerfarbentyp für die Techniksfarben wieder.
  /// </summary>
  /// <remarks>
  ///   Diese Parameter Beeinflusst die Wiedergabe der <see cref="TechnicColorsPresetViewModels" />.
  /// </remarks>
  TableColorTypes TechnicColorPresetViewModelsColorType { get; }

  /// <summary>
  ///   Kennzeichnet die Farbe als vom Techniksfarbenspeicher kommend.
  /// </summary>
  /// <value>Kennzeichen als Speicherfarbe im Gegesatz zur Mustefarbe.</value>
  bool IsUsedByTechnicalColor
  {
    get;
    set;
  }

  /// <summary>
  ///   Kenzeichnung bei Verwendung.
  /// </summary>
  bool IsUsed { get; }

  /// <summary>
  /// Keys of the preset colours; the preset view models are built from these and filtered by
  /// TechnicColorPresetViewModelsColorType.
  /// </summary>
  List<Key16> TechnicColorPresets { get; }

  /// <summary>
  ///   Zeigt an ob die Eintrag bei aktiver Sintralfunktion von SINTRAL sein soll.
  /// </summary>
  bool IsFromSintralFunction
  {
    get;
    set;
  }

  /// <summary>
  ///   Gibt die Fixierung der Techniksfarben zurück.
  /// </summary>
  FixedType TechnicColorStateFixed
  {
    get;
    set;
  }

#endregion

#region Events

  /// <summary>
  ///   Wird ausgelöst wenn sich eine der Referenzeigenschaften geändert hat.
  /// </summary>
  event EventHandler<EventArgs<TableItemRefTechnicColorProperties>>? ItemChanged;

#endregion
}
