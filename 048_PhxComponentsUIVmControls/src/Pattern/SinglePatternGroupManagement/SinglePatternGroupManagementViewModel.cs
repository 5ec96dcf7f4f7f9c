/*
 * Backs a WPF tool window that lists single-pattern groups and the single patterns inside them. It
 * keeps one GroupWrapperViewModel per group table item in GroupItems, plus a live-sorted view of
 * them ordered by SortIndex. Changes arrive from the project's group table, the shape-size and
 * single-shape collections, and an inter-process setting; the handlers for these rebuild wrappers
 * or raise property changes for bound flags. User actions arrive as ribbon commands, hotkeys and
 * drag operations. They toggle the group and order modes, create, duplicate, rename and remove
 * groups and patterns through the order management and application services, and adjust selection
 * across groups and patterns. Subscriptions made in the constructor are released in Cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.Dialogs.Pattern.NewSinglePattern;
using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
using Phx.Components.UI.VmControls.Pattern.PatternManagement;
using Phx.Components.UI.VmControls.Pattern.SinglePatternManagement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement
{
  /// <summary>
  /// Holds no group data of its own: the group table and order collection reached through
  /// PatternCollectionViewModel are the source, and GroupItems mirrors them. The IDragSource
  /// members forward to a DefaultDragHandler, except that CanStartDrag vetoes a drag while any
  /// pattern's order view is open.
  /// </summary>
  [HelpTopic(HelpTopicId.PatStomaExtpatNewSinglepattern)]
  public class SinglePatternGroupManagementViewModel :
    ToolWindowContentViewModelBase, IHotkeyConfigurationOrderManagementViewModel, IDragSource
  {
    /// <summary>
    /// Backing field for ShowSelection; OnActivated sets it and OnDeactivated clears it.
    /// </summary>
    private bool showSelection;

    /// <summary>
    /// Holds one wrapper per group table item and is kept in step by OnGroupCollectionChanged. Its
    /// own CollectionChanged event drives the SortIndex renumbering after a drag-and-drop reorder.
    /// </summary>
    public ObservableCollection<GroupWrapperViewModel> GroupItems { get; } = new ObservableCollection<GroupWrapperViewModel>();

    /// <summary>
    /// Sorted view over GroupItems, created in the constructor and ordered ascending by SortIndex;
    /// it re-sorts on SortIndex changes only when live sorting could be enabled.
    /// </summary>
    public System.Windows.Data.ListCollectionView GroupListCollectionView { get; }

    /// <summary>
    /// Computed afresh on every read, so nothing is cached; OnGroupCollectionChanged raises a
    /// change for it after each added or removed wrapper so that bindings re-read it.
    /// </summary>
    public IOrderedEnumerable<GroupWrapperViewModel> GroupItemsSorted => this.GroupItems.OrderBy(x => x.TableItemSinglePatternGroupViewModel.SortIndex);

    public SinglePatternGroupManagementViewModel(
      IPatternCollectionViewModel patternCollectionViewModel,
      PatternManagementViewModel parentViewModel)
    {
      this.ParentViewModel = parentViewModel;
      this.PatternCollectionViewModel = patternCollectionViewModel;
      this.ShapeCollectionViewModel = patternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;
      this.InitializeCommands();
      // Replays the table's current items as an Add, so a wrapper exists for every group already
      // in the project, then subscribes for later changes. The handler on GroupItems is attached
      // only afterwards, so this initial filling never reaches OnMyGroupCollectionChanged.
      this.OnGroupCollectionChanged((object) this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList) this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items));
      this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items.AddCollectionChanged<ITableItemSinglePatternGroupViewModel>(new NotifyCollectionChangedEventHandler(this.OnGroupCollectionChanged));
      // dummyItem is never assigned; it only gives the expressions below a typed path to
      // SortIndex, from which Property.NameOf takes the property name.
      GroupWrapperViewModel dummyItem = null;
      this.GroupItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnMyGroupCollectionChanged);
      this.GroupListCollectionView = new System.Windows.Data.ListCollectionView((IList) this.GroupItems);
      this.GroupListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf((Expression<Func<int>>) (() => dummyItem.TableItemSinglePatternGroupViewModel.SortIndex)), ListSortDirection.Ascending));
      // Live sorting is turned on only when the view supports it; without it, a changed SortIndex
      // does not reposition an item in the view by itself.
      if (this.GroupListCollectionView.CanChangeLiveSorting)
      {
        this.GroupListCollectionView.LiveSortingProperties.Add(Property.NameOf((Expression<Func<int>>) (() => dummyItem.TableItemSinglePatternGroupViewModel.SortIndex)));
        this.GroupListCollectionView.IsLiveSorting = new bool?(true);
      }
      // Subscribes to the shape-size collection first and then replays its current members as an
      // Add. Every existing size thereby gets a handler on its SingleShapeCollection, and sizes
      // added later are caught by the subscription.
      this.ShapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged<IShapeSizeDataViewModel>(new NotifyCollectionChangedEventHandler(this.OnShapeSizeCollectionChanged));
      this.OnShapeSizeCollectionChanged((object) this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList) this.ShapeCollectionViewModel.ShapeSizeCollection));
      // Cleanup unregisters with a new delegate to the same instance method, which compares equal
      // to this one under delegate equality.
      InterProcessData.RegisterNotifyUseMcJacquardMode(new Action<InterProcessDataKey>(this.OnUseMcJacquardChanged));
    }

    public override void OnActivated() => this.ShowSelection = true;

    public override void OnDeactivated() => this.ShowSelection = false;

    /// <summary>
    /// Raises a change only when the value actually differs; OnActivated and OnDeactivated toggle
    /// it as the tool window is activated or deactivated.
    /// </summary>
    public bool ShowSelection
    {
      get => this.showSelection;
      set
      {
        if (this.ShowSelection == value)
          return;
        this.showSelection = value;
        this.OnAutoPropertyChanged();
      }
    }

    public IEnumerable<ISingleShapeDataViewModel> AllSingleShapes => this.ShapeCollectionViewModel.GetAllSingleShapeViewModels();

    public bool IsDuplicatingGroup { get; set; }

    /// <summary>
    /// True when orders are off, or when both orders and groups are on. For example, orders on with
    /// groups off gives false, while orders off gives true whatever the groups flag is.
    /// </summary>
    public bool IsGroupManagementVisible => this.IsWorkingWithGroups && this.IsWorkingWithOrders || !this.IsWorkingWithOrders;

    public bool IsGridSplitterVisible => this.IsWorkingWithGroups && this.IsWorkingWithOrders;

    public bool IsNewPatternPossible
    {
      // A new pattern can be made directly unless orders are on and two or more orders exist. With
      // orders on and three orders this is false, which in turn lets OrderSelectionPossible or
      // OrderSelectionKwPossible become true, depending on the project kind.
      get => !this.IsWorkingWithOrders || this.ParentViewModel.PatternCollectionViewModel.OrderCollection.Count == 1 || !this.ParentViewModel.PatternCollectionViewModel.OrderCollection.Any();
    }

    public bool IsWorkingWithoutGroupsAndOrders => !this.IsWorkingWithOrders && !this.IsWorkingWithGroups;

    public bool IsWorkingWithGroupsAndOrders => this.IsWorkingWithOrders && this.IsWorkingWithGroups;

    public bool IsWorkingWithGroups
    {
      // Reads go straight to the pattern collection's flag, and writes change it only through
      // IOrderManagement.ChangeProjectSettingGroups.
      get => this.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups;
      set
      {
        if (this.IsWorkingWithGroups == value)
          return;
        // Switching groups off needs a Yes in the confirmation box. On No, the else branch returns
        // at once because value is false, so nothing changes and nothing is announced. Switching
        // groups on needs no confirmation.
        if (!value && this.ShowDeactivateGroupMessageBox() == MessageBoxResult.Yes)
        {
          DependencyInjectionFactory.GetInstance<IOrderManagement>().ChangeProjectSettingGroups(this.PatternCollectionViewModel.PatternCollection, false);
          // Each wrapper refreshes its own visibility first; then this property and the derived
          // flags in SynchronizeVisibility are announced.
          this.UpdateGroupItems();
          this.OnAutoPropertyChanged();
          this.SynchronizeVisibility();
        }
        else
        {
          if (!value)
            return;
          DependencyInjectionFactory.GetInstance<IOrderManagement>().ChangeProjectSettingGroups(this.PatternCollectionViewModel.PatternCollection, true);
          this.UpdateGroupItems();
          this.OnAutoPropertyChanged();
          this.SynchronizeVisibility();
        }
      }
    }

    public bool IsWorkingWithOrders
    {
      get => this.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders;
      set
      {
        if (this.IsWorkingWithOrders == value)
          return;
        // Uses the same confirmation rule as IsWorkingWithGroups. Beyond the local update, the
        // parent's PatternCollectionViewModel flag is set and the parent re-announces its
        // visibility. When switching off, the parent is synchronized before its flag is cleared;
        // when switching on, the flag is set before the parent is synchronized.
        if (!value && this.ShowDeactivateOrderMessageBox() == MessageBoxResult.Yes)
        {
          DependencyInjectionFactory.GetInstance<IOrderManagement>().ChangeProjectSettingOrders(this.PatternCollectionViewModel.PatternCollection, false);
          this.OnAutoPropertyChanged();
          this.SynchronizeVisibility();
          this.UpdateGroupItems();
          this.ParentViewModel.SynchronizeVisibility();
          this.ParentViewModel.PatternCollectionViewModel.IsWorkingWithOrders = false;
        }
        else
        {
          if (!value)
            return;
          DependencyInjectionFactory.GetInstance<IOrderManagement>().ChangeProjectSettingOrders(this.PatternCollectionViewModel.PatternCollection, true);
          this.OnAutoPropertyChanged();
          this.SynchronizeVisibility();
          this.UpdateGroupItems();
          this.ParentViewModel.PatternCollectionViewModel.IsWorkingWithOrders = true;
          this.ParentViewModel.SynchronizeVisibility();
        }
      }
    }

    /// <summary>
    /// Both selection flags need orders on and IsNewPatternPossible false, meaning two or more
    /// orders. They then split on whether the project kind is PatternKw, so at most one of them is
    /// true.
    /// </summary>
    public bool OrderSelectionPossible => this.IsWorkingWithOrders && !this.IsNewPatternPossible && this.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.PatternKw;

    public bool OrderSelectionKwPossible => this.IsWorkingWithOrders && !this.IsNewPatternPossible && this.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw;

    /// <summary>
    /// These raised names cover the derived flags that depend on the group and order modes.
    /// OrderSelectionKwPossible is among them.
    /// </summary>
    public void SynchronizeVisibility()
    {
      // The derived flags have no setters, so after either mode changes this is the only way
      // bindings learn their new values.
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsGroupManagementVisible));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsWorkingWithoutGroupsAndOrders));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsGridSplitterVisible));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsNewPatternPossible));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.OrderSelectionPossible));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.OrderSelectionKwPossible));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsWorkingWithGroupsAndOrders));
    }

    /// <summary>
    /// Enumerates all single shapes on each read and stops at the first one.
    /// OnSingleShapeCollectionChanged announces it together with AllSingleShapes.
    /// </summary>
    public bool AnySingleShape => this.AllSingleShapes.Any();

    /// <summary>
    /// Resolved from the dependency container on every access rather than being stored.
    /// </summary>
    public static IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

    public IPatternCollectionViewModel PatternCollectionViewModel { get; }

    public PatternManagementViewModel ParentViewModel { get; }

    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// MC jacquard mode comes from the shared inter-process setting (the Md exception is another
    /// product line's project kind).
    /// </summary>
    public bool UseMcJacquardMode => this.InterProcessData.GetUseMcJacquardMode() && true /* this.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Md - other product line: no Md projects here */;

    public bool MultipleSinglePatternsSelected
    {
      get
      {
        // Stops as soon as a second selected pattern is found, across groups: one selected pattern
        // in one group and another in a second group return true without any further scanning.
        int selectedCount = 0;
        foreach (GroupWrapperViewModel groupItem in this.GroupItems)
        {
          foreach (SinglePatternGroupWrapperViewModel managementItem in groupItem.SinglePatternManagementItems)
          {
            if (managementItem.IsSelected)
              ++selectedCount;
            if (selectedCount > 1)
              return true;
          }
        }
        return false;
      }
    }

    public override void Cleanup()
    {
      // Teardown mirrors the constructor. The group table handler is detached, and every wrapper
      // is cleaned up before GroupItems is cleared. The shape-size handler is removed, and a
      // Remove replay detaches the per-size single-shape handlers. The inter-process registration
      // is dropped before the base cleanup runs.
      this.OnGroupCollectionChanged((object) this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList) this.PatternCollectionViewModel.OrderCollection));
      this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items.RemoveCollectionChanged<ITableItemSinglePatternGroupViewModel>(new NotifyCollectionChangedEventHandler(this.OnGroupCollectionChanged));
      this.GroupItems.ForEach<GroupWrapperViewModel>((Action<GroupWrapperViewModel>) (x => x.Cleanup()));
      this.GroupItems.Clear();
      this.ShapeCollectionViewModel.ShapeSizeCollection.RemoveCollectionChanged<IShapeSizeDataViewModel>(new NotifyCollectionChangedEventHandler(this.OnShapeSizeCollectionChanged));
      this.OnShapeSizeCollectionChanged((object) this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList) this.ShapeCollectionViewModel.ShapeSizeCollection));
      InterProcessData.UnregisterNotifyUseMcJacquardMode(new Action<InterProcessDataKey>(this.OnUseMcJacquardChanged));
      base.Cleanup();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      // The key is mapped to an action for this view model's hotkey configuration; keys without a
      // matching case go to the base handler.
      switch (HotkeyConfiguration.GetHotKeyAction((object) this, e))
      {
        case HotkeyActions.RenameSinglePattern:
          // A selected group takes precedence over selected patterns. The group whose key equals
          // Key16.Empty is never renamed, and when it is the selected group no pattern is renamed
          // either; every branch reports the key as handled.
          GroupWrapperViewModel wrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (itm => itm.IsSelected));
          if (wrapperViewModel != null)
          {
            if (wrapperViewModel.TableItemSinglePatternGroupViewModel.Key.Key != Key16.Empty.Key)
            {
              wrapperViewModel.IsRenamingActive = true;
              wrapperViewModel.IsSelected = false;
              return true;
            }
          }
          else
          {
            SinglePatternGroupWrapperViewModel managementViewModel = this.GetAllSinglePatternItems().FirstOrDefault<SinglePatternGroupWrapperViewModel>((Func<SinglePatternGroupWrapperViewModel, bool>) (itm => itm.IsSelected));
            if (managementViewModel != null)
            {
              managementViewModel.SinglePatternDataViewModel.IsRenamingActive = true;
              return true;
            }
          }
          return true;
        case HotkeyActions.RemoveSinglePattern:
          // A selected group is removed through RemoveGroupCommand only if its key differs from
          // Key16.Empty and CanExecute allows it. Without a selected group, a single selected
          // pattern goes through its own RemoveSinglePatternCommand, while two or more go through
          // RemoveMultipleSinglePatternCommand, which asks for confirmation itself.
          GroupWrapperViewModel groupWrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (itm => itm.IsSelected));
          if (groupWrapperViewModel != null)
          {
            if (groupWrapperViewModel.TableItemSinglePatternGroupViewModel.Key.Key != Key16.Empty.Key)
            {
              if (this.RemoveGroupCommand.CanExecute((object) groupWrapperViewModel))
              {
                this.RemoveGroupCommand.Execute((object) groupWrapperViewModel);
                return true;
              }
            }
          }
          else
          {
            List<SinglePatternGroupWrapperViewModel> selectedPatterns = this.GetAllSinglePatternItems().Where<SinglePatternGroupWrapperViewModel>((Func<SinglePatternGroupWrapperViewModel, bool>) (itm => itm.IsSelected)).ToList<SinglePatternGroupWrapperViewModel>();
            if (selectedPatterns.Any<SinglePatternGroupWrapperViewModel>() && selectedPatterns.Count == 1)
            {
              if (selectedPatterns.First<SinglePatternGroupWrapperViewModel>().SinglePatternDataViewModel.RemoveSinglePatternCommand.CanExecute())
              {
                selectedPatterns.First<SinglePatternGroupWrapperViewModel>().SinglePatternDataViewModel.RemoveSinglePatternCommand.Execute();
                return true;
              }
            }
            else if (selectedPatterns.Any<SinglePatternGroupWrapperViewModel>() && selectedPatterns.Count > 1)
            {
              this.RemoveMultipleSinglePatternCommand.Execute();
            }
          }
          return false;
        case HotkeyActions.DeleteSinglePattern:
          // Clears the selection of every group and every pattern, and reports the key as handled.
          this.GroupItems.ForEach<GroupWrapperViewModel>((Action<GroupWrapperViewModel>) (itm => itm.IsSelected = false));
          this.GetAllSinglePatternItems().ForEach<SinglePatternGroupWrapperViewModel>((Action<SinglePatternGroupWrapperViewModel>) (itm => itm.IsSelected = false));
          return true;
        default:
          return base.HandleHotKey(e);
      }
    }

    /// <summary>
    /// Selects selectableItem and clears the others. Without Ctrl or Shift, all groups and patterns
    /// are cleared. With either key held, only groups are cleared, so patterns selected earlier
    /// stay selected and a multi-selection builds up. selectableItem is skipped while clearing and
    /// set at the end, so it ends up selected.
    /// </summary>
    public void SetIsSelected(ISelectable selectableItem)
    {
      List<ISelectable> selectableList = new List<ISelectable>();
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
      {
        selectableList.Add((ISelectable) groupItem);
        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.None && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.None)
        {
          foreach (SinglePatternGroupWrapperViewModel managementItem in groupItem.SinglePatternManagementItems)
            selectableList.Add((ISelectable) managementItem);
        }
      }
      foreach (ISelectable selectable in selectableList)
      {
        if (selectable != selectableItem)
          selectable.IsSelected = false;
      }
      selectableItem.IsSelected = true;
    }

    /// <summary>
    /// MultipleSinglePatternsSelected is computed rather than stored, so a change in pattern
    /// selection has to be announced explicitly through this method.
    /// </summary>
    public void UpdateMultipleSinglePatternsSelected() => this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.MultipleSinglePatternsSelected));

    internal void SetGroupsUnselected()
    {
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
        groupItem.IsSelected = false;
    }

    /// <summary>
    /// Unlike SetIsSelected, this ignores modifier keys: every group and every pattern ends up
    /// unselected.
    /// </summary>
    public void SetIsUnselected()
    {
      List<ISelectable> selectableList = new List<ISelectable>();
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
      {
        selectableList.Add((ISelectable) groupItem);
        foreach (SinglePatternGroupWrapperViewModel managementItem in groupItem.SinglePatternManagementItems)
          selectableList.Add((ISelectable) managementItem);
      }
      foreach (ISelectable selectable in selectableList)
        selectable.IsSelected = false;
    }

    public void CreateGroup() => this.OnCreateGroupCommandExecute();

    /// <summary>
    /// Returns a new flat list of every pattern wrapper across all groups, in GroupItems order, so
    /// callers can enumerate it while they change selection.
    /// </summary>
    private IEnumerable<SinglePatternGroupWrapperViewModel> GetAllSinglePatternItems()
    {
      List<SinglePatternGroupWrapperViewModel> managementViewModelList = new List<SinglePatternGroupWrapperViewModel>();
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
        managementViewModelList.AddRange((IEnumerable<SinglePatternGroupWrapperViewModel>) groupItem.SinglePatternManagementItems);
      return (IEnumerable<SinglePatternGroupWrapperViewModel>) managementViewModelList;
    }

    private void InitializeCommands()
    {
      // The execute method is static; it receives the pending form as the command parameter and
      // does nothing when that parameter is null.
      this.OpenSingleShapePropertiesCommand = new ActionRibbonCommand<IPendingFormDataViewModel>(new Action<IPendingFormDataViewModel>(SinglePatternGroupManagementViewModel.OnOpenSingleShapePropertiesCommandExecute))
      {
        LabelTranslationKey = "SingleShapeBox_OpenLineProperties"
      };
      this.InitializeSinglePatternCommands();
      this.InitializeTechnicCommands();
      this.InitializeMachineCommands();
      this.InitializeOrderCommands();
    }

    /// <summary>
    /// Asks each wrapper to re-evaluate its visibility; both mode setters call this after changing
    /// their flag.
    /// </summary>
    private void UpdateGroupItems()
    {
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
        groupItem.GroupVisibilityChanged();
    }

    private static void OnOpenSingleShapePropertiesCommandExecute(
      IPendingFormDataViewModel pendingFormDataViewModel)
    {
      if (pendingFormDataViewModel == null)
        return;
      SinglePatternGroupManagementViewModel.ApplicationService.DialogContainerService.SingleShapePropertiesDialogService.OpenDialog(pendingFormDataViewModel.SingleShapeDataViewModel);
    }

    public ActionRibbonCommand<IPendingFormDataViewModel> OpenSingleShapePropertiesCommand { get; private set; }

    private void OnMyGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Renumbering runs only while the drag-and-drop library reports that it is modifying a
      // collection during a drop. Other changes to GroupItems, such as the adds and removes from
      // OnGroupCollectionChanged, leave SortIndex alone.
      if (!GongSolutions.Wpf.DragDrop.DragDrop.IsModifyCollectionWhileDrop)
        return;
      // All SortIndex writes are grouped in one transaction unit. Indices are rewritten from 1 in
      // the current GroupItems order: after a drop that leaves groups C, A, B, they receive 1, 2
      // and 3 respectively, and the sorted view follows.
      using (TransactionUnit transactionUnit = new TransactionUnit((TransactionId) 90001, true))
      {
        ushort nextSortIndex = 1;
        foreach (GroupWrapperViewModel groupItem in this.GroupItems)
        {
          groupItem.TableItemSinglePatternGroupViewModel.SortIndex = (int) nextSortIndex;
          ++nextSortIndex;
        }
      }
    }

    private void OnGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only Add and Remove are handled; any other action leaves GroupItems unchanged.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          if (e.NewItems == null)
            break;
          foreach (ITableItemSinglePatternGroupViewModel tableitemRef in e.NewItems.OfType<ITableItemSinglePatternGroupViewModel>())
          {
            // A SortIndex of -1 is replaced by the current wrapper count before the wrapper is
            // added; with three wrappers present it becomes 3.
            if (tableitemRef.SortIndex == -1)
              tableitemRef.SortIndex = this.GroupItems.Count;
            this.GroupItems.Add(new GroupWrapperViewModel(this, tableitemRef));
            this.OnPropertyChanged<IOrderedEnumerable<GroupWrapperViewModel>>((Expression<Func<IOrderedEnumerable<GroupWrapperViewModel>>>) (() => this.GroupItemsSorted));
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          if (e.OldItems == null)
            break;
          foreach (ITableItemSinglePatternGroupViewModel oldItem in e.OldItems.OfType<ITableItemSinglePatternGroupViewModel>())
          {
            // Wrappers are matched to table items by reference, and a removed item that has no
            // wrapper is skipped.
            GroupWrapperViewModel wrapperViewModel = this.GroupItems.FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (itm => itm.TableItemSinglePatternGroupViewModel == oldItem));
            if (wrapperViewModel != null)
            {
              this.GroupItems.Remove(wrapperViewModel);
              this.OnPropertyChanged<IOrderedEnumerable<GroupWrapperViewModel>>((Expression<Func<IOrderedEnumerable<GroupWrapperViewModel>>>) (() => this.GroupItemsSorted));
            }
          }
          break;
      }
    }

    /// <summary>
    /// Yes/No box with translated text; the group setter proceeds only on Yes.
    /// </summary>
    private MessageBoxResult ShowDeactivateGroupMessageBox() => PhxMessageBox.Show(this.Translation["Group_Deactivate_MessageText"].ToString(), this.Translation["Group_Deactivate_MessageTitle"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Information);

    private MessageBoxResult ShowDeactivateOrderMessageBox() => PhxMessageBox.Show(this.Translation["Order_Deactivate_MessageText"].ToString(), this.Translation["Order_Deactivate_MessageTitle"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Information);

    private void OnShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Attaches or detaches OnSingleShapeCollectionChanged on each shape size's single-shape
      // collection as sizes come and go; Replace, Move and Reset are not handled.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          if (e.NewItems == null)
            break;
          foreach (IShapeSizeDataViewModel shapeSizeDataViewModel in e.NewItems.OfType<IShapeSizeDataViewModel>())
            shapeSizeDataViewModel.SingleShapeCollection.AddCollectionChanged<ISingleShapeDataViewModel>(new NotifyCollectionChangedEventHandler(this.OnSingleShapeCollectionChanged));
          break;
        case NotifyCollectionChangedAction.Remove:
          if (e.OldItems == null)
            break;
          foreach (IShapeSizeDataViewModel shapeSizeDataViewModel in e.OldItems.OfType<IShapeSizeDataViewModel>())
            shapeSizeDataViewModel.SingleShapeCollection.RemoveCollectionChanged<ISingleShapeDataViewModel>(new NotifyCollectionChangedEventHandler(this.OnSingleShapeCollectionChanged));
          break;
      }
    }

    private void OnSingleShapeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Both properties are computed from the shapes, so any change to the shapes of any size
      // re-announces both of them.
      this.OnPropertyChanged<IEnumerable<ISingleShapeDataViewModel>>((Expression<Func<IEnumerable<ISingleShapeDataViewModel>>>) (() => this.AllSingleShapes));
      this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.AnySingleShape));
    }

    /// <summary>
    /// The key argument is not inspected; every notification re-announces UseMcJacquardMode.
    /// </summary>
    private void OnUseMcJacquardChanged(InterProcessDataKey key) => this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.UseMcJacquardMode));

    public void StartDrag(IDragInfo dragInfo) => this.defaultDragHandler.StartDrag(dragInfo);

    public bool CanStartDrag(IDragInfo dragInfo)
    {
      // A drag cannot start while any pattern in any group has its order's YC view open; otherwise
      // the default handler decides.
      if (this.GroupItems.Any<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.SinglePatternManagementItems.Any<SinglePatternGroupWrapperViewModel>((Func<SinglePatternGroupWrapperViewModel, bool>) (itm => itm.SinglePatternDataViewModel.OrderDataViewModel.IsYcViewOpen)))))
        return false;
      return this.defaultDragHandler.CanStartDrag(dragInfo);
    }

    public void Dropped(IDropInfo dropInfo) => this.defaultDragHandler.Dropped(dropInfo);

    public void DragCancelled() => this.defaultDragHandler.DragCancelled();

    public bool TryCatchOccurredException(Exception exception) => this.defaultDragHandler.TryCatchOccurredException(exception);

    /// <summary>
    /// Created by a field initializer, so it exists before the constructor body runs.
    /// </summary>
    private readonly IDragSource defaultDragHandler = (IDragSource) new DefaultDragHandler();

    public ActionRibbonCommand CollapseAllGroupsCommand { get; private set; }

    public ActionRibbonCommand CreateGroupCommand { get; private set; }

    public ActionRibbonCommand<GroupWrapperViewModel> DuplicateGroupCommand { get; private set; }

    public ActionRibbonCommand ExpandAllGroupsCommand { get; private set; }

    public ActionRibbonCommand<GroupWrapperViewModel> RemoveGroupCommand { get; private set; }

    public ActionRibbonCommand<GroupWrapperViewModel> RenameGroupCommand { get; private set; }

    /// <summary>
    /// Always appends a numeric suffix starting at 1, so it never returns originalName unchanged.
    /// For "Group" with "Group 1" already in nameList, 1 is rejected and "Group 2" is returned;
    /// with an empty list the result is "Group 1". Matching uses the list's exact, case-sensitive
    /// string comparison.
    /// </summary>
    private static string CreateUniqueName(string originalName, List<string> nameList)
    {
      int suffixNumber = 0;
      string candidateName;
      do
      {
        ++suffixNumber;
        candidateName = originalName + " " + suffixNumber.ToString();
      }
      while (nameList.Contains(candidateName));
      return candidateName;
    }

    private void InitializeOrderCommands()
    {
      this.CreateGroupCommand = new ActionRibbonCommand((Action) (() => this.OnCreateGroupCommandExecute()))
      {
        LabelTranslationKey = "SinglePatternGroupManagementDialog_CreateGroup",
        ImageSourceSmallKey = "NewGroup16"
      };
      // Group removal and group rename share their hotkeys with the single-pattern actions;
      // HandleHotKey decides between a group and a pattern from what is selected.
      this.RemoveGroupCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnRemoveGroupCommandExecute), new Predicate<GroupWrapperViewModel>(this.OnRemoveGroupCommandCanExecute))
      {
        LabelTranslationKey = "SinglePatternGroupManagementDialog_RemoveGroup",
        ImageSourceSmallKey = "Delete16",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RemoveSinglePattern, typeof (IHotkeyConfigurationOrderManagementViewModel))
      };
      this.RenameGroupCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnRenameGroupCommandExecute))
      {
        LabelTranslationKey = "SinglePatternGroupManagementDialog_RenameGroup",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameSinglePattern, typeof (IHotkeyConfigurationOrderManagementViewModel))
      };
      this.CollapseAllGroupsCommand = new ActionRibbonCommand((Action) (() => this.OnCollapseAllGroupsCommandExecute()))
      {
        LabelTranslationKey = "ShapeListControl_CollapseAllSizes"
      };
      this.ExpandAllGroupsCommand = new ActionRibbonCommand((Action) (() => this.OnExpandAllGroupsCommandExecute()))
      {
        LabelTranslationKey = "ShapeListControl_ExpandAllSizes"
      };
      this.DuplicateGroupCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnDuplicateGroupCommandExecute), new Predicate<GroupWrapperViewModel>(this.OnDuplicateGroupCommandCanExecute))
      {
        LabelTranslationKey = "SinglePatternGroupManagementDialog_ContextMenu_DuplicateGroup"
      };
    }

    private void OnCollapseAllGroupsCommandExecute() => this.GroupItems.ForEach<GroupWrapperViewModel>((Action<GroupWrapperViewModel>) (itm => itm.IsExpanded = false));

    private void OnCreateGroupCommandExecute()
    {
      // The group is created through IOrderManagement, and then the wrapper whose key sorts last
      // is selected. Last throws if GroupItems is still empty at that point.
      DependencyInjectionFactory.GetInstance<IOrderManagement>().CreateNewGroup(this.PatternCollectionViewModel.PatternCollection);
      this.GroupItems.OrderBy<GroupWrapperViewModel, Key16>((Func<GroupWrapperViewModel, Key16>) (x => x.TableItemSinglePatternGroupViewModel.Key)).Last<GroupWrapperViewModel>().IsSelected = true;
    }

    private bool OnDuplicateGroupCommandCanExecute(GroupWrapperViewModel groupWrapperViewModel)
    {
      // Duplication is enabled only when groups are on and orders are off, read directly from the
      // pattern collection.
      return !this.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders && this.PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups;
    }

    private void OnDuplicateGroupCommandExecute(GroupWrapperViewModel groupWrapperViewModel)
    {
      this.IsDuplicatingGroup = true;
      // The existing group names feed both the proposed name and the dialog's AlreadyUsedNames;
      // duplicating "Red" while "Red 1" exists proposes "Red 2".
      List<string> groupNames = this.PatternCollectionViewModel.PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items.Select<ITableItemSinglePatternGroupViewModel, string>((Func<ITableItemSinglePatternGroupViewModel, string>) (itm => itm.Name)).ToList<string>();
      string name = SinglePatternGroupManagementViewModel.CreateUniqueName(groupWrapperViewModel.TableItemSinglePatternGroupViewModel.Name, groupNames);
      IChangeNameBeforeCreationDialog dialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
      dialog.DialogHeader = this.Translation["SinglePatternGroupManagementDialog_ContextMenu_DuplicateGroup"].ToString();
      dialog.NameForCreation = name;
      dialog.AlreadyUsedNames = (IEnumerable<string>) groupNames;
      (dialog as IDialogBase).Topmost = true;
      (dialog as IDialogBase).DoModal((Window) null, true);
      // The modal dialog has no owner window and is kept topmost; any exit state other than OK
      // leaves the project unchanged.
      if ((dialog as IDialogBase).ExitState != DialogExitState.OK)
        return;
      // The copy is made from the source group's key. It then gets the name confirmed in the
      // dialog and a SortIndex equal to the current wrapper count, for example 4 when four
      // wrappers exist.
      ITableItemRefSinglePatternGroup duplicateGroup = DependencyInjectionFactory.GetInstance<IOrderManagement>().DuplicateGroup(this.PatternCollectionViewModel.PatternCollection, groupWrapperViewModel.TableItemSinglePatternGroupViewModel.Key);
      duplicateGroup.Name = dialog.NameForCreation;
      duplicateGroup.SortIndex = this.GroupItems.Count;
    }

    private void OnExpandAllGroupsCommandExecute() => this.GroupItems.ForEach<GroupWrapperViewModel>((Action<GroupWrapperViewModel>) (itm => itm.IsExpanded = true));

    /// <summary>
    /// Removal is blocked while the group is being renamed, or while any of its patterns has its
    /// order's YC view open.
    /// </summary>
    private bool OnRemoveGroupCommandCanExecute(GroupWrapperViewModel groupWrapperViewModel) => !groupWrapperViewModel.IsRenamingActive && !groupWrapperViewModel.SinglePatternManagementItems.Any<SinglePatternGroupWrapperViewModel>((Func<SinglePatternGroupWrapperViewModel, bool>) (x => x.SinglePatternDataViewModel.OrderDataViewModel.IsYcViewOpen));

    private void OnRemoveGroupCommandExecute(GroupWrapperViewModel groupWrapperViewModel)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // The confirmation text is two translated lines followed by "- " and the group name;
      // answering No keeps everything.
      stringBuilder.AppendLine(this.Translation["Group_Remove_MessageText"].ToString());
      stringBuilder.AppendLine(this.Translation["SinglePattern_Remove_ActionCannotBeUndone"].ToString());
      stringBuilder.Append("- ");
      stringBuilder.Append(groupWrapperViewModel.TableItemSinglePatternGroupViewModel.Name);
      if (PhxMessageBox.Show(stringBuilder.ToString(), this.Translation["Group_Remove_MessageTitle"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
        return;
      // Patterns are removed from an array snapshot, so the loop is unaffected if removing a
      // pattern changes SinglePatternManagementItems. After that the group itself is removed and
      // the transaction manager is reset.
      foreach (SinglePatternGroupWrapperViewModel managementItem in groupWrapperViewModel.SinglePatternManagementItems.ToArray<SinglePatternGroupWrapperViewModel>())
      {
        ISinglePatternDataViewModel patternDataViewModel = managementItem.SinglePatternDataViewModel;
        SinglePatternManagementViewModel.ApplicationService.SinglePatternService.RemoveSinglePattern(patternDataViewModel, false);
      }
      DependencyInjectionFactory.GetInstance<IOrderManagement>().RemoveGroup(this.PatternCollectionViewModel.PatternCollection, groupWrapperViewModel.TableItemSinglePatternGroupViewModel.Key);
      DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
    }

    private void OnRenameGroupCommandExecute(GroupWrapperViewModel groupWrapperViewModel)
    {
      // A null wrapper is ignored; otherwise the group switches into inline rename mode.
      if (groupWrapperViewModel == null)
        return;
      groupWrapperViewModel.IsRenamingActive = true;
    }

    private void InitializeMachineCommands()
    {
    }

    public ActionRibbonCommand<GroupWrapperViewModel> CreateNewSinglePatternCommand { get; private set; }

    public ActionRibbonCommand<GroupWrapperViewModel> CreateNewDesignSinglePatternCommand { get; private set; }

    public ActionRibbonCommand<GroupWrapperViewModel> CreateNewSingleKwPatternCommand { get; private set; }

    public ActionRibbonCommand<IOrderDataViewModel> CreateNewSinglePatternWithOrderCommand { get; private set; }

    public ActionRibbonCommand<IOrderDataViewModel> CreateNewSingleKwPatternWithOrderCommand { get; private set; }

    public ActionRibbonCommand<SinglePatternGroupWrapperViewModel> RenameSinglePatternCommand { get; private set; }

    public ActionRibbonCommand RemoveMultipleSinglePatternCommand { get; private set; }

    public ActionRibbonCommand ImportSinglePatternCommand { get; private set; }

    private void InitializeSinglePatternCommands()
    {
      // The group-based create commands may create an order themselves, while the WithOrder
      // variants receive an existing order as their parameter.
      this.CreateNewSinglePatternCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnCreateNewSinglePatternCommandExecute))
      {
        LabelTranslationKey = "NewRmContextMenu",
        ImageSourceSmallKey = "NewPattern16"
      };
      this.CreateNewDesignSinglePatternCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnCreateNewDesignSinglePatternCommandExecute))
      {
        LabelTranslationKey = "NewDesignSinglePatternCommand_Label",
        ImageSourceSmallKey = "NewPattern16"
      };
      this.CreateNewSingleKwPatternCommand = new ActionRibbonCommand<GroupWrapperViewModel>(new Action<GroupWrapperViewModel>(this.OnCreateNewKwSinglePatternCommandExecute))
      {
        LabelTranslationKey = "NewSingleKwPatternDialog_Title",
        ImageSourceSmallKey = "NewPattern16"
      };
      this.CreateNewSinglePatternWithOrderCommand = new ActionRibbonCommand<IOrderDataViewModel>(new Action<IOrderDataViewModel>(this.OnCreateNewSinglePatternWithOrderCommandExecute))
      {
        LabelTranslationKey = "NewRmContextMenu",
        ImageSourceSmallKey = "NewPattern16"
      };
      this.CreateNewSingleKwPatternWithOrderCommand = new ActionRibbonCommand<IOrderDataViewModel>(new Action<IOrderDataViewModel>(this.OnCreateNewSingleKwPatternWithOrderCommandExecute))
      {
        LabelTranslationKey = "NewSingleKwPatternDialog_Title",
        ImageSourceSmallKey = "NewPattern16"
      };
      this.RenameSinglePatternCommand = new ActionRibbonCommand<SinglePatternGroupWrapperViewModel>(new Action<SinglePatternGroupWrapperViewModel>(this.OnRenameSinglePatternCommandExecute))
      {
        LabelTranslationKey = "RenamePatternToolwinMenuItem",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameSinglePattern, typeof (IHotkeyConfigurationOrderManagementViewModel))
      };
      this.ImportSinglePatternCommand = new ActionRibbonCommand((Action) (() => this.OnImportSinglePatternCommandExecute()))
      {
        LabelTranslationKey = "ImportPattern",
        ScreenTipDescriptionTranslationKey = "ImportPatternTooltip",
        ScreenTipHeaderTranslationKey = "ImportPatternTooltipHeader",
        ImageSourceSmallKey = "ImportSpfM1_V216",
        ImageSourceLargeKey = "ImportSpfM1_V216"
      };
      // Its hotkey is looked up for the shape list configuration type, not the order management
      // type used by the group commands.
      this.RemoveMultipleSinglePatternCommand = new ActionRibbonCommand((Action) (() => this.OnRemoveMultipleSinglePatternCommandExecute()))
      {
        ImageSourceSmallKey = "Delete16",
        LabelTranslationKey = "SinglePatternControl_DeleteSinglePatterns",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RemoveSinglePattern, typeof (IHotkeyConfigurationShapeListViewModel))
      };
    }

    /// <summary>
    /// Imports into the current project through the order service, passing false as the second
    /// argument.
    /// </summary>
    private void OnImportSinglePatternCommandExecute() => SinglePatternGroupManagementViewModel.ApplicationService.OrderService.ImportPatterns(this.PatternCollectionViewModel.PatternProjectDataViewModel, false);

    private void OnCreateNewSinglePatternCommandExecute(GroupWrapperViewModel parentOrderWrapperViewModel)
    {
      bool isNewOrderCreated = false;
      // When orders are off or none exist, a new order is created first and remembered, so it can
      // be removed if the dialog is canceled. The dialog always works on the last order in the
      // collection, which is the single existing one when orders are on.
      if (!this.IsWorkingWithOrders || !this.PatternCollectionViewModel.OrderCollection.Any<IOrderDataViewModel>())
      {
        isNewOrderCreated = true;
        SinglePatternGroupManagementViewModel.ApplicationService.OrderService.CreateNewOrder(this.PatternCollectionViewModel);
      }
      IOrderDataViewModel orderDataViewModel = this.PatternCollectionViewModel.OrderCollection.Last<IOrderDataViewModel>();
      // Without a target group, the wrapper whose key equals Key16.Empty is used. Init
      // dereferences the result, so such a wrapper has to exist in GroupItems.
      if (parentOrderWrapperViewModel == null)
        parentOrderWrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.TableItemSinglePatternGroupViewModel.Key.Key == Key16.Empty.Key));
      INewSinglePatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSinglePatternDialog>();
      dialog.Init(orderDataViewModel, parentOrderWrapperViewModel.TableItemSinglePatternGroupViewModel.Key);
      dialog.DoModal(Application.Current.MainWindow);
      // Canceling removes only an order that this method created, and an order that existed
      // beforehand is kept. The dialog is cleaned up on every exit state.
      if (dialog.ExitState == DialogExitState.Canceled & isNewOrderCreated)
        this.ParentViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(orderDataViewModel.OrderData);
      dialog.Cleanup();
    }

    private void OnCreateNewDesignSinglePatternCommandExecute(GroupWrapperViewModel parentOrderWrapperViewModel)
    {
      bool isNewOrderCreated = false;
      // Same order and group handling as OnCreateNewSinglePatternCommandExecute, but with the
      // design single pattern dialog.
      if (!this.IsWorkingWithOrders || !this.PatternCollectionViewModel.OrderCollection.Any<IOrderDataViewModel>())
      {
        isNewOrderCreated = true;
        SinglePatternGroupManagementViewModel.ApplicationService.OrderService.CreateNewOrder(this.PatternCollectionViewModel);
      }
      IOrderDataViewModel orderDataViewModel = this.PatternCollectionViewModel.OrderCollection.Last<IOrderDataViewModel>();
      if (parentOrderWrapperViewModel == null)
        parentOrderWrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.TableItemSinglePatternGroupViewModel.Key.Key == Key16.Empty.Key));
      INewDesignSinglePatternDialog dialog = DependencyInjectionFactory.GetInstance<INewDesignSinglePatternDialog>();
      dialog.Init(orderDataViewModel, parentOrderWrapperViewModel.TableItemSinglePatternGroupViewModel.Key);
      dialog.DoModal(Application.Current.MainWindow);
      if (dialog.ExitState == DialogExitState.Canceled & isNewOrderCreated)
        this.ParentViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(orderDataViewModel.OrderData);
      dialog.Cleanup();
    }

    private void OnCreateNewKwSinglePatternCommandExecute(GroupWrapperViewModel parentOrderWrapperViewModel)
    {
      bool isNewOrderCreated = false;
      // Same flow again with the KW single pattern dialog, including removing a freshly created
      // order when the dialog is canceled.
      if (!this.IsWorkingWithOrders || !this.PatternCollectionViewModel.OrderCollection.Any<IOrderDataViewModel>())
      {
        isNewOrderCreated = true;
        SinglePatternGroupManagementViewModel.ApplicationService.OrderService.CreateNewOrder(this.PatternCollectionViewModel);
      }
      IOrderDataViewModel orderDataViewModel = this.PatternCollectionViewModel.OrderCollection.Last<IOrderDataViewModel>();
      if (parentOrderWrapperViewModel == null)
        parentOrderWrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.TableItemSinglePatternGroupViewModel.Key.Key == Key16.Empty.Key));
      INewSingleKwPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSingleKwPatternDialog>();
      dialog.Init(orderDataViewModel, parentOrderWrapperViewModel.TableItemSinglePatternGroupViewModel.Key);
      dialog.DoModal(Application.Current.MainWindow);
      if (dialog.ExitState == DialogExitState.Canceled & isNewOrderCreated)
        this.ParentViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(orderDataViewModel.OrderData);
      dialog.Cleanup();
    }

    private void OnCreateNewSinglePatternWithOrderCommandExecute(
      IOrderDataViewModel orderDataViewModel)
    {
      // The order comes from the command parameter, and no order is created or removed here. The
      // first selected group supplies the key, or Key16.Empty is used when no group is selected.
      GroupWrapperViewModel wrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.IsSelected));
      INewSinglePatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSinglePatternDialog>();
      dialog.Init(orderDataViewModel, wrapperViewModel?.TableItemSinglePatternGroupViewModel.Key ?? Key16.Empty);
      dialog.DoModal(Application.Current.MainWindow);
      dialog.Cleanup();
    }

    private void OnCreateNewSingleKwPatternWithOrderCommandExecute(
      IOrderDataViewModel orderDataViewModel)
    {
      // KW variant of the method above, with the same choice of group key.
      GroupWrapperViewModel wrapperViewModel = ((IEnumerable<GroupWrapperViewModel>) this.GroupItems).FirstOrDefault<GroupWrapperViewModel>((Func<GroupWrapperViewModel, bool>) (x => x.IsSelected));
      INewSingleKwPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSingleKwPatternDialog>();
      dialog.Init(orderDataViewModel, wrapperViewModel?.TableItemSinglePatternGroupViewModel.Key ?? Key16.Empty);
      dialog.DoModal(Application.Current.MainWindow);
      dialog.Cleanup();
    }

    private void OnRenameSinglePatternCommandExecute(
      SinglePatternGroupWrapperViewModel singlePatternWrapperViewModel)
    {
      // A null wrapper is ignored; otherwise the pattern switches into inline rename mode.
      if (singlePatternWrapperViewModel == null)
        return;
      singlePatternWrapperViewModel.SinglePatternDataViewModel.IsRenamingActive = true;
    }

    private void OnRemoveMultipleSinglePatternCommandExecute()
    {
      // Collects the selected patterns from all groups, lists their display names in the
      // confirmation, and removes them only on Yes.
      List<SinglePatternGroupWrapperViewModel> managementViewModelList = new List<SinglePatternGroupWrapperViewModel>();
      foreach (GroupWrapperViewModel groupItem in this.GroupItems)
      {
        foreach (SinglePatternGroupWrapperViewModel managementItem in groupItem.SinglePatternManagementItems)
        {
          if (managementItem.IsSelected)
            managementViewModelList.Add(managementItem);
        }
      }
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(this.Translation["SinglePatterns_Remove_MessageText"].ToString());
      stringBuilder.AppendLine(this.Translation["SinglePattern_Remove_ActionCannotBeUndone"].ToString());
      // Every name except the last ends with a line break: three names give two AppendLine calls
      // and a final Append, leaving no trailing newline.
      for (int index = 0; index < managementViewModelList.Count; ++index)
      {
        if (managementViewModelList.Count == index + 1)
          stringBuilder.Append("- " + managementViewModelList[index].SinglePatternDataViewModel.DisplayName);
        else
          stringBuilder.AppendLine("- " + managementViewModelList[index].SinglePatternDataViewModel.DisplayName);
      }
      if (PhxMessageBox.Show(stringBuilder.ToString(), this.Translation["SinglePatternControl_DeleteSinglePatterns"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
        return;
      foreach (SinglePatternGroupWrapperViewModel managementViewModel in managementViewModelList)
      {
        SinglePatternGroupManagementViewModel.ApplicationService.SinglePatternService.RemoveSinglePattern(managementViewModel.SinglePatternDataViewModel, false);
        // After each removal, an order left with no single patterns is removed as well; for two
        // selected patterns of the same order, the order goes once, after the second.
        if (!managementViewModel.SinglePatternDataViewModel.OrderDataViewModel.SinglePatternCollection.Any<ISinglePatternDataViewModel>())
          this.PatternCollectionViewModel.PatternCollection.RemoveOrder(managementViewModel.SinglePatternDataViewModel.OrderDataViewModel.OrderData);
      }
      // The reset happens once, after all removals, rather than once per pattern.
      DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
    }

    public ActionCommand<SinglePatternGroupWrapperViewModel> OpenQuickSinglePatternActionPopupCommand { get; private set; }

    /// <summary>
    /// Creates the only command in this group; it has no CanExecute predicate.
    /// </summary>
    private void InitializeTechnicCommands() => this.OpenQuickSinglePatternActionPopupCommand = new ActionCommand<SinglePatternGroupWrapperViewModel>(new Action<SinglePatternGroupWrapperViewModel>(this.OnOpenQuickSinglePatternActionPopupCommandExecute));

    private void OnOpenQuickSinglePatternActionPopupCommandExecute(
      SinglePatternGroupWrapperViewModel singlePatternWrapperViewModel)
    {
      // Opens the quick action dialog for the pattern data held by the wrapper.
      SinglePatternGroupManagementViewModel.ApplicationService.DialogContainerService.QuickSinglePatternActionDialogService.OpenDialog(singlePatternWrapperViewModel.SinglePatternDataViewModel);
    }
  }
}
