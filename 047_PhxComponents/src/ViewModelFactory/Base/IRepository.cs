namespace Phx.Components.ViewModelFactory.Base;

using System.Collections.ObjectModel;

/// <summary>
/// The read only repository interface definition with collections.
/// </summary>
public interface IRepository<TItem> : IRepositoryBase where TItem : IRepositoryItem
{
  /// <summary>
  /// Gets the all items of this repository.
  /// </summary>
  /// <value>The items.</value>
  // ReSharper disable once UnusedMember.Global
  ReadOnlyObservableCollection<TItem> Items { get; }
}
