/*
 * Keeps the group filter entries for a pattern project: one per single pattern group in the
 * project table, plus a synthetic "All" entry. The entries follow that table's Add and Remove
 * notifications. They are shown through a view sorted by each group's SortIndex, which re-sorts
 * live where the view supports it. Choosing an entry by command or through SelectAllItem makes it
 * the only active entry and raises SelectedGroupChanged with it.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.GroupSelection;

public class GroupFilterSelectionViewModel : BindingBase
{
  private readonly UiWeakEvent selectedGroupChangedWeakEvent = new UiWeakEvent();

  private readonly ObservableCollection<GroupFilterItemViewModel> groupItems = [];

  public GroupFilterSelectionViewModel(
    IPatternCollectionViewModel patternCollectionViewModel)
  {
    this.PatternCollectionViewModel = patternCollectionViewModel;
    // Groups already in the table are passed through a synthetic Add notification so the same
    // handler wraps them. The handler is then subscribed for later changes.
    this.OnGroupCollectionChanged((object) this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList) ((ITableRefBaseViewModel<ITableRefSinglePatternGroup, ITableItemRefSinglePatternGroup, ITableItemSinglePatternGroupViewModel>) this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel).Items));
    ((ITableRefBaseViewModel<ITableRefSinglePatternGroup, ITableItemRefSinglePatternGroup, ITableItemSinglePatternGroupViewModel>) this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel).Items.AddCollectionChanged<ITableItemSinglePatternGroupViewModel>(new NotifyCollectionChangedEventHandler(this.OnGroupCollectionChanged));
    // The "All" entry has an empty key and a translated name, and it uses the project-wide color
    // arrangement, module arrangement and module collections.
    DefaultTableItemSinglePatternGroupViewModel allGroupItem = new DefaultTableItemSinglePatternGroupViewModel();
    ((DefaultTableItemRefBaseViewModel) allGroupItem).Key = Key16.Empty;
    allGroupItem.Name = this.Translation["ToolWindow_KnittingElement_Filter_All"].ToString();
    // A SortIndex of -1 puts this entry ahead of every group with a higher index.
    allGroupItem.SortIndex = -1;
    allGroupItem.UsedColorArrangementCollection = this.PatternCollectionViewModel.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection;
    allGroupItem.UsedModuleArrangementCollection = this.PatternCollectionViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection;
    allGroupItem.UsedKnittingElementCollection = this.PatternCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection;
    DefaultTableItemSinglePatternGroupViewModel singlePatternGroupViewModel = allGroupItem;
    this.groupItems.Add(new GroupFilterItemViewModel(this, (ITableItemSinglePatternGroupViewModel) singlePatternGroupViewModel));
    // dummyItem is never dereferenced. It appears only inside the expressions that supply the
    // SortIndex property path.
    GroupFilterItemViewModel dummyItem = (GroupFilterItemViewModel) null;
    ListCollectionView collectionView = new ListCollectionView((IList) this.groupItems);
    collectionView.SortDescriptions.Add(new SortDescription(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<int>((Expression<Func<int>>) (() => dummyItem.TableItemSinglePatternGroupViewModel.SortIndex)), ListSortDirection.Ascending));
    // Live sorting is added only where the view supports it, so that a later SortIndex change
    // moves an entry.
    if (collectionView.CanChangeLiveSorting)
    {
      collectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf<int>((Expression<Func<int>>) (() => dummyItem.TableItemSinglePatternGroupViewModel.SortIndex)));
      collectionView.IsLiveSorting = new bool?(true);
    }
    this.GroupListCollectionView = collectionView;
    this.SetGroupActiveCommand = new ActionCommand<GroupFilterItemViewModel>(new Action<GroupFilterItemViewModel>(this.OnSetGroupActiveCommandExecute));
  }

  /// <summary>
  /// Returns null until an entry has been made active, because no entry starts active.
  /// </summary>
  [CanBeNull]
  public GroupFilterItemViewModel SelectedGroupFilter => this.groupItems.FirstOrDefault<GroupFilterItemViewModel>((Func<GroupFilterItemViewModel, bool>) (itm => itm.IsActive));

  public event EventHandler<EventArgs<GroupFilterItemViewModel>> SelectedGroupChanged
  {
    add => this.selectedGroupChangedWeakEvent.Add((Delegate) value);
    remove => this.selectedGroupChangedWeakEvent.Remove((Delegate) value);
  }

  public ActionCommand<GroupFilterItemViewModel> SetGroupActiveCommand { get; }

  public ListCollectionView GroupListCollectionView { get; }

  public IPatternCollectionViewModel PatternCollectionViewModel { get; }

  /// <summary>
  /// Ignores null. Otherwise it activates the given entry, deactivates all the others and raises
  /// the event even if the entry was already active.
  /// </summary>
  private void OnSetGroupActiveCommandExecute(GroupFilterItemViewModel groupFilter)
  {
    if (groupFilter == null)
      return;
    groupFilter.IsActive = true;
    if (groupFilter.IsActive)
      this.groupItems.Where<GroupFilterItemViewModel>((Func<GroupFilterItemViewModel, bool>) (itm => itm != groupFilter)).ForEach<GroupFilterItemViewModel>((Action<GroupFilterItemViewModel>) (itm => itm.IsActive = false));
    this.selectedGroupChangedWeakEvent.FireEvent((object) this, (object) new EventArgs<GroupFilterItemViewModel>(groupFilter));
  }

  /// <summary>
  /// Add wraps each new group, and Remove drops the wrapper whose group is the same instance.
  /// Replace, Move and Reset notifications are ignored.
  /// </summary>
  private void OnGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        if (e.NewItems == null)
          break;
        foreach (ITableItemSinglePatternGroupViewModel newItem in e.NewItems.OfType<ITableItemSinglePatternGroupViewModel>())
          this.groupItems.Add(new GroupFilterItemViewModel(this, newItem));
        break;
      case NotifyCollectionChangedAction.Remove:
        if (e.OldItems == null)
          break;
        foreach (ITableItemSinglePatternGroupViewModel removedItem in e.OldItems.OfType<ITableItemSinglePatternGroupViewModel>())
        {
          ITableItemSinglePatternGroupViewModel oldItem = removedItem;
          GroupFilterItemViewModel groupFilterItem = this.groupItems.FirstOrDefault<GroupFilterItemViewModel>((Func<GroupFilterItemViewModel, bool>) (itm => itm.TableItemSinglePatternGroupViewModel == oldItem));
          if (groupFilterItem != null)
            this.groupItems.Remove(groupFilterItem);
        }
        break;
    }
  }

  /// <summary>
  /// Picks the first entry whose group is a DefaultTableItemSinglePatternGroupViewModel, such as
  /// the "All" entry built in the constructor. If there is none, nothing happens.
  /// </summary>
  public void SelectAllItem()
  {
    GroupFilterItemViewModel groupFilter = this.groupItems.FirstOrDefault<GroupFilterItemViewModel>((Func<GroupFilterItemViewModel, bool>) (itm => itm.TableItemSinglePatternGroupViewModel is DefaultTableItemSinglePatternGroupViewModel));
    this.OnSetGroupActiveCommandExecute(groupFilter);
  }
}
