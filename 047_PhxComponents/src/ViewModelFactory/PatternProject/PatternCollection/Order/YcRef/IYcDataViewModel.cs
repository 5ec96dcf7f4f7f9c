using System.ComponentModel;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
///   Definiert das Schnittstelle für die Referenzdaten des Garnträgers (YC = Yarncarrier = Garnträger).
/// </summary>
public interface IYcDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
#region Properties

  /// <summary>
  /// The table row that this carrier data belongs to.
  /// </summary>
  ITableItemYcViewModel TableItemYcViewModel { get; }

#endregion

#region Events

  event EventHandler<EventArgs<YcProperties>>? ItemChanged;

#endregion

#region Properties

  /// <summary>
  /// The underlying carrier record that this view model wraps.
  /// </summary>
  IYcData YcData { get; }

  /// <summary>
  /// Tells whether the carrier colour is fixed or may be reassigned.
  /// </summary>
  FixedType YcColorStateFixed
  {
    get;
    set;
  }

  /// <summary>
  ///   Kennzeichnet die Farbe als Techniksfarbenkandidat. (nur Anzeige)
  /// </summary>
  /// <value>Kennzeichen als Speicherfarbe im Gegesatz zur Mustefarbe.</value>
  bool IsUsedByDesignColor
  {
    get;
    set;
  }

  /// <summary>
  /// True when the carrier is used by the pattern.
  /// </summary>
  bool IsUsed { get; }

  /// <summary>
  /// Marks an entry as set by a Sintral function rather than chosen by the user.
  /// </summary>
  bool IsFromSintralFunction
  {
    get;
    set;
  }

#endregion
}
