using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;

/// <summary>
///   Definiert die Schnittstelle für die Tabelle für YarnFeeding
/// </summary>
public interface ITableYarnFeedingViewModel :
  ITableRefBaseViewModel<ITableRefYarnFeeding, ITableItemRefYarnFeeding, ITableItemYarnFeedingViewModel>
{
#region Properties

  /// <summary>
  ///   Zugriff auf die Farben der Ordner
  /// </summary>
  IOrderDataViewModel OrderDataViewModel { get; }

  /// <summary>
  /// The recolour state used when the feeding table is reloaded and its colours resolved.
  /// </summary>
  IRecolorSlimStateViewModel RecolorSlimStateViewModel
  {
    get;
    set;
  }

#endregion

#region Methods

  /// <summary>
  ///   Lädt die Daten neu neu.
  /// </summary>
  void ReloadYcData();
#endregion

#region Events

  /// <summary>
  /// Forwards a row's ItemChanged together with the row that raised it, so handlers can tell which
  /// row changed.
  /// </summary>
  event EventHandler<EventArgs<ITableItemYarnFeedingViewModel, TableItemRefYcReportProperties>>? ItemChanged;

#endregion
}
