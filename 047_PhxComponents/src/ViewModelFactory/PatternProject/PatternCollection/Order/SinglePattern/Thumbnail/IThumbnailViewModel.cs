/*
 * Declares a thumbnail view model that is a repository item, binds to repository data and reports
 * changes. It exposes a settable user-defined flag and several read-only thumbnail byte arrays.
 */
using System.ComponentModel;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

/// <summary>
///   Definiert die Schnittstelle für eine Miniaturbild-Datenansicht.
/// </summary>
public interface IThumbnailViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged
{
#region Properties

  /// <summary>
  ///   Zeigt an, dass Benutzerdaten besteht.
  /// </summary>
  bool IsUserDefined
  {
    get;
    set;
  }

  byte[] FabricThumbnailStream { get; }

  byte[] ThumbnailStream128X168 { get; }

  byte[] ThumbnailStream16X16 { get; }

  byte[] ThumbnailStream64X64 { get; }

  byte[] ThumbnailStream32X32 { get; }

#endregion

#region Events

  /// <summary>
  /// Carries a ThumbnailProperties value and is separate from the PropertyChanged event inherited
  /// from INotifyPropertyChanged.
  /// </summary>
  event EventHandler<EventArgs<ThumbnailProperties>> Changed;

#endregion
}
