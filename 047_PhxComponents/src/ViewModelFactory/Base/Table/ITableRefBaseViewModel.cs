namespace Phx.Components.ViewModelFactory.Base.Table;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;

/// <summary>
/// The table reference base ViewModel interface.
/// </summary>
public interface ITableRefBaseViewModel : IRepositoryBase
{
  /// <summary>
  /// Gets the pattern project data ViewModel.
  /// </summary>
  /// <value>The pattern project data ViewModel.</value>
  IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
}

/// <summary>
/// The table reference base ViewModel interface.
/// </summary>
[SuppressMessage(
  "Style",
  "IDE1006:Naming Styles",
  Justification =
    "Paradigma Extension starts with small letter. It will be fixed once throughout the whole VisionLive.")]
public interface ITableRefBaseViewModel<out TDataTable, TDataTableItem, TItemViewModel> : ITableRefBaseViewModel
  where TDataTable : ITableRefBase<TDataTableItem> where TDataTableItem : ITableItemRefBase
  where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
{
  /// <summary>
  /// Occurs when the IsUsed property of an item was changed.
  /// </summary>
  event EventHandler<EventArgs<TItemViewModel, bool>> IsUsedChanged;

  /// <summary>
  /// Occurs when the IsReferenced property of an item was changed.
  /// </summary>
  event EventHandler<EventArgs<TItemViewModel, bool>> IsReferencedChanged;

  /// <summary>
  /// Gets the table kind.
  /// </summary>
  /// <value>The table kind.</value>
  TableKind TableKind { get; }

  /// <summary>
  /// Gets the data table.
  /// </summary>
  /// <value>The data table.</value>
  TDataTable DataTable { get; }

  /// <summary>
  /// Gets the items.
  /// </summary>
  /// <value>The items.</value>
  ReadOnlyObservableCollection<TItemViewModel> Items { get; }

  /// <summary>
  /// Creates an item.
  /// </summary>
  /// <returns>The item.</returns>
  TDataTableItem CreateItem();

  /// <summary>
  /// Adds an item for the specified data.
  /// </summary>
  /// <param name="newItem">The new item.</param>
  /// <returns>The ViewModel</returns>
  TItemViewModel AddItem(TDataTableItem newItem);

  /// <summary>
  /// Removes an item if the reference count is zero.
  /// </summary>
  /// <param name="itemToRemove">The item to remove.</param>
  /// <returns><c>true</c> if the item wad removed; otherwise, <c>false</c>.</returns>
  bool RemoveItem(TItemViewModel itemToRemove);

  /// <summary>
  /// Determines whether an item can be removed.
  /// </summary>
  /// <param name="item">The item.</param>
  /// <returns><c>true</c> if this item can be removed; otherwise, <c>false</c>.</returns>
  bool CanRemoveItem(TItemViewModel item);
}

public interface ITableRefParameterBaseViewModel<out TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel> : ITableRefNodeBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
  where TDataTable : ITableRefBase<TDataTableItem> where TDataTableItem : ITableItemRefParameterBase<TDataNode>
  where TItemViewModel : ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
  where TDataNode : ITableItemRefNodeBase where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
{
  /// <summary>
  /// Gets the dynamic collection of pointer items without the empty item.
  /// </summary>
  /// <value>The dynamic collection.</value>
  /// <remarks>This collection reflects the original items collection and respects filtering and sorting. Changes to
  /// items properties trigger the sorting and filtering.</remarks>
  ListCollectionView DynamicListCollectionView { get; }

  /// <summary>
  /// Gets the dynamic collection of pointer items.
  /// </summary>
  /// <value>The dynamic collection.</value>
  /// <remarks><inheritdoc cref="DynamicListCollectionView"/></remarks>
  ListCollectionView DynamicListCollectionViewWithEmptyItem { get; }

  /// <summary>
  /// Gets the dynamic collection view filter.
  /// </summary>
  /// <value>The dynamic collection view filter.</value>
  /// <remarks>The default behaviour of a list collection view is to filter by including all items of the source
  /// collection. The mandatory gradings usually have the property value <code>IsUsedInSintralFunction = false</code>
  /// and must not be removed from the project in a constrained project with a scenario. This filter is used to exclude
  /// these items for the predicate <code>IsUsedInSintralFunction = true</code>.</remarks>
  Predicate<object>? DynamicListCollectionViewFilter { get; }

  /// <summary>
  /// Creates the list collection view with empty item.
  /// </summary>
  /// <returns>The created <see cref="ListCollectionView"/> with empty item.</returns>
  /// <remarks>This method creates a new ListCollectionView containing an empty item and the items of all references.
  /// The parameter table item kind (<see cref="ITableRefBase.TableKind"/>) of an item reference table does not have to match the property
  /// of this instance.</remarks>
  ListCollectionView CreateListCollectionViewWithEmptyItem();

  /// <summary>
  /// Sets the list collection view live sorting properties and live filtering properties.
  /// </summary>
  /// <param name="listCollectionView">The list collection view.</param>
  /// <param name="prefix">The prefix.</param>
  void SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
    ListCollectionView listCollectionView,
    string prefix = "");
}
