namespace Phx.Components.ViewModelFactory.Base;

using System.Collections.Generic;

/// <summary>
/// Static repository that can also hand out its items in an editable form.
/// </summary>
public interface IStaticRepository<TItem> : IRepository<TItem> where TItem : IRepositoryItem
{
  /// <summary>
  /// Creates all edit able items.
  /// </summary>
  IEnumerable<TItem> GetEditAbleItems();
}
