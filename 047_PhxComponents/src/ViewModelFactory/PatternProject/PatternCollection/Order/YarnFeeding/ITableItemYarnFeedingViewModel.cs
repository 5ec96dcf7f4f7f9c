using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;

/// <summary>
///   Definiert die Schnittstelle für eine ablage.
/// </summary>
public interface ITableItemYarnFeedingViewModel :
  ITableItemRefBaseViewModel<ITableItemRefYarnFeeding>,
  IHighlightMouseOverInformation
{
#region Properties

  /// <summary>
  ///   Aufwindrad-Erstname
  /// </summary>
  string FeedWheelFirstName
  {
    get;
    set;
  }

  /// <summary>
  /// The direction in which the yarn is fed for this entry.
  /// </summary>
  YarnFeedingDirection Direction
  {
    get;
    set;
  }

  /// <summary>
  ///   ByPass
  /// </summary>
  string ByPass
  {
    get;
    set;
  }

  /// <summary>
  /// Kept as a string, so the value is passed through as entered without being parsed.
  /// </summary>
  string FKENumber
  {
    get;
    set;
  }

  string FKEBrake
  {
    get;
    set;
  }

  /// <summary>
  /// Null means no value has been set, as distinct from zero.
  /// </summary>
  short? FKEBackStrength
  {
    get;
    set;
  }

  string FeedWheelSecondName
  {
    get;
    set;
  }

  string BrakeValue
  {
    get;
    set;
  }

  /// <summary>
  /// Null means no back way has been set.
  /// </summary>
  short? BrakeBackWay
  {
    get;
    set;
  }

  double? BrakeBackStrength
  {
    get;
    set;
  }

  /// <summary>
  ///   Speicherung des Benutzerkommentars
  /// </summary>
  string Comment
  {
    get;
    set;
  }

  /// <summary>
  ///   Der Nylonfaden des Orders
  /// </summary>
  Key16 YarnKey
  {
    get;
    set;
  }

  /// <summary>
  ///   Die Farbe des Nylonfadens des Orders
  /// </summary>
  Key16 YarnColorKey
  {
    get;
    set;
  }

  /// <summary>
  /// Read-only; it is taken from SelectedYarnCarrier rather than set directly.
  /// </summary>
  Key16 YarnCarrierKey { get; }

  /// <summary>
  ///   Der ausgewählte Yarncarrier
  /// </summary>
  [CanBeNull]
  ITableItemRefYc? SelectedYarnCarrier
  {
    get;
    set;
  }

  /// <summary>
  /// The carriers that SelectedYarnCarrier may be chosen from.
  /// </summary>
  IEnumerable<ITableItemRefYc> YarnCarrierCollection { get; }

#endregion

#region Events

  /// <summary>
  /// Raised with the carrier-report property that changed on this row.
  /// </summary>
  event EventHandler<EventArgs<TableItemRefYcReportProperties>> ItemChanged;

#endregion
}
