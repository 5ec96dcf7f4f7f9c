using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
///   Definiert die Schnittstelle für einen Yarn Carrier Eintrag.
/// </summary>
public interface ITableItemNodeYcViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
#region Properties

  /// <summary>
  ///   Zugriff auf den Garnträger-Node-Eintrag
  /// </summary>
  ITableItemRefNodeYc NodeItem { get; }

  /// <summary>
  ///   Die Beschreibung
  /// </summary>
  string Description
  {
    // Must never return null; an empty description is an empty string.
    [NotNull]
    get;
    set;
  }

  /// <summary>
  ///   Verweist auf den TableItemYcViewModel
  /// </summary>
  ITableItemYcViewModel ParentViewModel { get; }

  /// <summary>
  ///   Eine Festlegung der Garnträger-Node auf das linke Home.
  /// </summary>
  byte? LeftHomePosition
  {
    // Null means no left home position is fixed for this node.
    get;
    set;
  }

  /// <summary>
  ///   Eine Festlegung der Garnträger-Node auf das rechte Home.
  /// </summary>
  byte? RightHomePosition
  {
    // Null means no right home position is fixed for this node.
    get;
    set;
  }

#endregion

#region Events

  /// <summary>
  /// Raised with the node property that changed.
  /// </summary>
  event EventHandler<EventArgs<TableItemRefNodeYcProperties>>? NodeChanged;

#endregion
}
