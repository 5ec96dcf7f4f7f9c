/*
 * Builds a quick-access list from the favorite folder: each subfolder becomes a group, and each
 * element inside a group gets one wrapper item. Two WPF collection views sit on top of these
 * lists, one sorting the groups and one filtered and sorted to show only the selected group's
 * elements. The constructor reads the persisted display options, builds the groups and wrappers,
 * and subscribes to changes in folders, in the favorite folder's subfolders and in each group's
 * elements. Each of these handlers then rebuilds the lists, adjusts them or reapplies sorting,
 * ending in OnGroupChanged, which sets each wrapper's IsVisible flag and the view's sort. The
 * commands act on the wrappers whose IsSelected flag is set: they start a separate app process,
 * open a property dialog or show the item in the explorer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.QuickAccess;

/// <summary>
/// Implements the element-list interface, and the instance is handed to the global-status handler
/// created at the end of the constructor.
/// </summary>
public class QuickAccessKnittingActionListViewModel: BindingBase, IKnittingElementListInterface
{
    /// <summary>
    /// Wrapper matched to the global status; the setter raises a change notification only when the
    /// reference changes.
    /// </summary>
    private QuickAccessKnittingActionItemViewModel knittingElementInGlobalStatus;
    private KnittingElementGroupViewModel selectedGroup;
    private QuickAccessKnittingActionItemViewModel selectedKnittingElement;
    private bool showNameInToolTip;
    private bool showSmallVariant;
    private bool showTooltipPreview;
    /// <summary>
    /// Lock shared by WPF collection synchronization and OnElementsChanged, so the bound view and
    /// the element-change handler never touch the wrapper collection at the same time.
    /// </summary>
    private readonly object collectionLock = new ();
    
    public IGeneralOptionViewModel GeneralOptionViewModel { get; } = Factory.GetOptionManagementViewModel().GeneralOptionViewModel;
    /// <summary>
    /// One group per repository subfolder of the favorite folder, refilled by InitializeGroups.
    /// </summary>
    public ObservableCollection<KnittingElementGroupViewModel> KnittingElementGroupItems { get; } = new ();
    /// <summary>
    /// Flat list of wrappers for the elements of all groups, with at most one wrapper per element
    /// (checked by reference); the filtered view shows the selected group's part of it.
    /// </summary>
    public ObservableCollection<QuickAccessKnittingActionItemViewModel> KnittingElementItemWrapperViewModelsInPattern { get; } = new ();
    
    public QuickAccessKnittingActionListViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionFolderViewModelChanged += OnKnittingActionFolderViewModelChanged;
        // Registers the lock with WPF so that views bound to this collection take it while
        // reading, matching the lock held by OnElementsChanged while writing.
        BindingOperations.EnableCollectionSynchronization(KnittingElementItemWrapperViewModelsInPattern, collectionLock);
        // Display options come from inter-process storage, and each property setter writes its
        // value back there.
        showTooltipPreview = InterProcessData.GetQuickAccessListToolTipShowPreview();
        showNameInToolTip = InterProcessData.GetQuickAccessListToolTipShowName();
        showSmallVariant = InterProcessData.GetQuickAccessListToolWindowIsSmallVariant();
        // The filter hides wrappers that are hidden or have IsVisible false, so the IsVisible
        // flags set by OnGroupChanged decide which group's items appear.
        KnittingElementsOfSelectedGroupView = new ListCollectionView(KnittingElementItemWrapperViewModelsInPattern) { Filter = CollectionViewFilter };
        KnittingElementGroupView = new ListCollectionView(KnittingElementGroupItems);
        // The order matters: groups are built first, then wrappers, and OnGroupChanged runs again
        // afterwards because InitializeGroups sets the backing field and not the SelectedGroup
        // setter. The first OnGroupChanged runs while no wrappers exist, so it only applies the
        // group's sort.
        SetupSortDescriptionForGroups();
        InitializeGroups();
        OnGroupChanged();
        InitKnittingElementGroups();
        OnGroupChanged();
        PatternProjectDataViewModel.RepositoryCollectionViewModel.KnittingActionFolderViewModelChanged += OnKnittingActionFolderViewModelChanged;
        // Watching the favorite folder's subfolders lets the add or removal of a link folder
        // rebuild all groups.
        var favoritesViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders.FirstOrDefault(itm => itm.Id == ConstantId.FavoriteFolderId);
        if (favoritesViewModel != null)
            favoritesViewModel.SubFolders.AddCollectionChanged(OnFavoriteCollectionChanged);
        OpenNewKeCommand = new ActionCommand(OpenKnittingElement);
        SwitchViewCommand = new ActionCommand(OnSwitchViewCommandExecute);
        ShowInKnitExplorerCommand = new ActionRibbonCommand(OnShowInKnitExplorerCommandExecute, OnShowInKnitExplorerCommandCanExecute)
        {
            LabelTranslationKey = "VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer", ImageSourceSmallKey = "KnittingElementExplorerIcon"
        };
        OpenPropertyCommand = new ActionCommand(OnOpenPropertyCommandExecute, OnOpenPropertyCommandCanExecute);
        // Created last, so the handler receives a list whose collections, views and commands are
        // already set up.
        GlobalStatusHandler = new KnittingElementListGlobalStatusHandler(this);
    }

    /// <summary>
    /// Resolved from the dependency-injection container on each access; the instance is not stored.
    /// </summary>
    internal IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    internal KnittingElementListGlobalStatusHandler GlobalStatusHandler { get; }

    /// <summary>
    /// The tooltip is shown when either option is on, and both option setters raise a change
    /// notification for this property.
    /// </summary>
    public bool IsToolTipVisible => ShowNameInToolTip || ShowTooltipPreview;

    public ListCollectionView KnittingElementGroupView { get; }

    public QuickAccessKnittingActionItemViewModel KnittingElementInGlobalStatus
    {
        get => knittingElementInGlobalStatus;
        set
        {
            if (KnittingElementInGlobalStatus == value) return;
            knittingElementInGlobalStatus = value;
            OnAutoPropertyChanged();
        }
    }

    public ListCollectionView KnittingElementsOfSelectedGroupView { get; }
    public ActionCommand OpenNewKeCommand { get; }
    public ActionCommand OpenPropertyCommand { get; }
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    public KnittingElementGroupViewModel SelectedGroup
    {
        get => selectedGroup;
        // There is no equality check, so assigning the current group again still recomputes
        // visibility and reapplies the sort.
        set
        {
            selectedGroup = value;
            OnGroupChanged();
            OnAutoPropertyChanged();
        }
    }

    public QuickAccessKnittingActionItemViewModel SelectedKnittingElement
    {
        get => selectedKnittingElement;
        set
        {
            if (selectedKnittingElement == value) return;
            selectedKnittingElement = value;
            OnAutoPropertyChanged();
        }
    }

    public ActionRibbonCommand ShowInKnitExplorerCommand { get; }

    public bool ShowNameInToolTip
    {
        get => showNameInToolTip;
        set
        {
            if (ShowNameInToolTip == value) return;
            showNameInToolTip = value;
            InterProcessData.SetQuickAccessListToolTipShowName(value);
            OnAutoPropertyChanged();
            OnPropertyChanged(() => IsToolTipVisible);
        }
    }

    public bool ShowSmallVariant
    {
        get => showSmallVariant;
        // There is no equality check here, so every assignment persists the value and notifies,
        // even when the value is the same.
        set
        {
            showSmallVariant = value;
            InterProcessData.SetQuickAccessListToolWindowIsSmallVariant(value);
            OnAutoPropertyChanged();
        }
    }

    public bool ShowTooltipPreview
    {
        get => showTooltipPreview;
        set
        {
            if (ShowTooltipPreview == value) return;
            showTooltipPreview = value;
            InterProcessData.SetQuickAccessListToolTipShowPreview(value);
            OnAutoPropertyChanged();
            OnPropertyChanged(() => IsToolTipVisible);
        }
    }

    public ActionCommand SwitchViewCommand { get; }

    /// <summary>
    /// Linear search that returns the first wrapper whose repository id equals elementData.Id,
    /// skipping wrappers without an element; returns null when none matches.
    /// </summary>
    public KnittingElementWrapperViewModelBase GetKnittingElementForKeData(IRegionizedModuleData elementData)
    {
        QuickAccessKnittingActionItemViewModel result = null;
        foreach (var element in KnittingElementItemWrapperViewModelsInPattern)
        {
            if (element.KnittingElementBaseItemViewModelBase == null) continue;
            if (element.KnittingActionRepositoryViewModelBase.Id != elementData.Id) continue;
            result = element;
            break;
        }
        return result;
    }

    public void SwitchSelectedGroup(IKnittingElementViewModelBase elementData)
    {
    }

    /// <summary>
    /// Commands read each item's IsSelected flag and not SelectedKnittingElement, so both have to
    /// be cleared.
    /// </summary>
    private void ClearSelection()
    {
        SelectedKnittingElement = null;
        foreach (var element in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected)) element.IsSelected = false;
    }

    /// <summary>
    /// Static filter predicate: an element marked hidden stays out of the view even when it belongs
    /// to the selected group.
    /// </summary>
    private static bool CollectionViewFilter(object o)
    {
        return o is QuickAccessKnittingActionItemViewModel element && (!element.KnittingElementBaseItemViewModelBase.IsHidden && element.IsVisible);
    }

    /// <summary>
    /// Returns the live collection, so callers see later additions and removals.
    /// </summary>
    public IEnumerable<KnittingElementWrapperViewModelBase> GetKnittingElementWrapperViewModelItems()
    {
        return KnittingElementItemWrapperViewModelsInPattern;
    }

    /// <summary>
    /// Maps a sort option to the property name that the SortDescription and live sorting use. The
    /// null-typed variable only serves to name members of the wrapper type in each lambda. Any
    /// option not listed falls back to the element name.
    /// </summary>
    private string GetSortDescriptionProperty(SortPropertyType sortProperty)
    {
        var dummyItem = (QuickAccessKnittingActionItemViewModel)null;
        switch (sortProperty)
        {
            case SortPropertyType.Name:
                return Property.NameOf(() => dummyItem!.KnittingElementBaseItemViewModelBase.Name);
            case SortPropertyType.RepositoryType:
                return Property.NameOf(() => dummyItem!.RepositoryItemType);
            case SortPropertyType.LastModify:
                return Property.NameOf(() => dummyItem!.LastModifyDateTime);
            case SortPropertyType.DateCreated:
                return Property.NameOf(() => dummyItem!.DateCreated);
            case SortPropertyType.ModuleType:
                return Property.NameOf(() => dummyItem!.ModuleType);
            case SortPropertyType.ModuleSubType:
                return Property.NameOf(() => dummyItem!.ModuleSubType);
            case SortPropertyType.ObjectSize:
                return Property.NameOf(() => dummyItem!.ObjectSize);
            case SortPropertyType.Author:
                return Property.NameOf(() => dummyItem!.Author);
            case SortPropertyType.SortIndex: // other version: CustomIndex
            // case SortPropertyType.CustomFolderIndex: (other version)
                return Property.NameOf(() => dummyItem!.SortIndex);
            default:
                return Property.NameOf(() => dummyItem!.KnittingElementBaseItemViewModelBase.Name);
        }
    }

    
    /// <summary>
    /// Groups can sort by folder name or by SortIndex; every other option, including unknown ones,
    /// sorts by SortIndex.
    /// </summary>
    private string GetSortDescriptionPropertyForKnittingElementGroups(SortPropertyType sortProperty)
    {
        var defaultItem = (KnittingElementGroupViewModel)null;
        switch (sortProperty)
        {
            case SortPropertyType.Name:
                return Property.NameOf(() => defaultItem!.KnittingActionFolderViewModel.Name);
            case SortPropertyType.SortIndex: // other version: CustomIndex
            // case SortPropertyType.CustomFolderIndex: (other version)
                return Property.NameOf(() => defaultItem!.SortIndex);
            default:
                return Property.NameOf(() => defaultItem!.SortIndex);
        }
    }

    /// <summary>
    /// Rebuilds the group list from the repository subfolders of the favorite folder. Sort settings
    /// come from the directory link whose ItemId equals the subfolder's id, and a group without
    /// such a link keeps its default sort. Non-repository subfolders are skipped. When the favorite
    /// folder is missing, the list stays empty.
    /// </summary>
    private void InitializeGroups()
    {
        if (KnittingElementGroupItems.Any())
            KnittingElementGroupItems.Clear();
        var rootFolder = PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders.FirstOrDefault(itm => itm.Id == ConstantId.FavoriteFolderId) as IKnittingActionRepositoryFolderViewModel;
        if (rootFolder != null)
            foreach (var knittingElementFolderViewModel in rootFolder.SubFolders.OfType<IKnittingActionRepositoryFolderViewModel>())
            {
                var elem = new KnittingElementGroupViewModel(knittingElementFolderViewModel) { IconResource = "Folder16", IsAlwaysVisible = true };
                var repositoryItem = rootFolder.RepositoryDirectory.Links.FirstOrDefault(itm => itm.ItemId == knittingElementFolderViewModel.Id)?.TargetItem;
                if (repositoryItem != null)
                {
                    elem.SortDescriptionProperty = repositoryItem.SortDescription.SortProperty();
                    // Any direction other than Descending, including unknown values, becomes
                    // Ascending.
                    elem.SortDirection = repositoryItem.SortDescription.SortDirection() == SortDirectionType.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                KnittingElementGroupItems.Add(elem);
            }
        // Sets the backing field directly: no change notification and no OnGroupChanged, so
        // callers must call OnGroupChanged themselves. The selection resets to the first group, or
        // to null when there are no groups.
        selectedGroup = KnittingElementGroupItems.FirstOrDefault();
    }

    /// <summary>
    /// Discards all existing wrappers after cleaning each one up, then subscribes to every group's
    /// element collection and wraps each element that is not yet wrapped. An element listed in two
    /// groups therefore gets a single wrapper. Each call adds another subscription, which is why
    /// the favorites rebuild unsubscribes first.
    /// </summary>
    private void InitKnittingElementGroups()
    {
        KnittingElementItemWrapperViewModelsInPattern.ForEach(itm => itm.Cleanup());
        KnittingElementItemWrapperViewModelsInPattern.Clear();
        foreach (var groupFolder in KnittingElementGroupItems)
        {
            groupFolder.KnittingActionFolderViewModel.Elements.AddCollectionChanged(OnElementsChanged);
            foreach (var knittingElementItemViewModel in groupFolder.KnittingActionFolderViewModel.Elements.OfType<IKnittingElementViewModelBase>())
            {
                if (KnittingElementItemWrapperViewModelsInPattern.All(itm => itm.KnittingElementBaseItemViewModelBase != knittingElementItemViewModel))
                {
                    var newKnittingElement = new QuickAccessKnittingActionItemViewModel(this, knittingElementItemViewModel);
                    KnittingElementItemWrapperViewModelsInPattern.Add(newKnittingElement);
                }
            }
        }
        // First visibility pass, based on each element's parent folder; both callers then run
        // OnGroupChanged, which recomputes the flags by membership in the group's Elements.
        foreach (var elem in KnittingElementItemWrapperViewModelsInPattern) elem.IsVisible = elem.KnittingElementBaseItemViewModelBase.ParentFolder == SelectedGroup.KnittingActionFolderViewModel;
        // Raised so that bindings to the filtered view refresh after the wrapper collection was
        // replaced.
        OnPropertyChanged(() => KnittingElementsOfSelectedGroupView);
    }
    
    [UsedImplicitly]
    public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left) return;
        if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnittingElementList (no such project kind here) */) return;
        if (e.OriginalSource is not FrameworkElement {DataContext: IKnittingActionRepositoryViewModelBase}) return;
        OpenKnittingElement();
    }

    [UsedImplicitly]
    public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left) return;
        if (sender is not ListBox) return;
        if (e.OriginalSource is not FrameworkElement source) return;
        if (source.DataContext is not KnittingElementWrapperViewModelBase) ClearSelection();
    }

    /// <summary>
    /// Keeps the wrappers in step with a group's element collection while holding the shared lock.
    /// Add wraps each new element not already wrapped. Remove cleans up and drops the wrapper of
    /// each removed element. Other actions change no wrappers but still recompute visibility and
    /// sort.
    /// </summary>
    private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        lock (collectionLock)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (var newItem in e.NewItems.OfType<IKnittingElementViewModelBase>())
                            if (KnittingElementItemWrapperViewModelsInPattern.All(itm => itm.KnittingElementBaseItemViewModelBase != newItem))
                            {
                                var newKnittingElement = new QuickAccessKnittingActionItemViewModel(this, newItem);
                                KnittingElementItemWrapperViewModelsInPattern.Add(newKnittingElement);
                            }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                        foreach (var item in e.OldItems.OfType<IKnittingElementViewModelBase>())
                        {
                            var found = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm != null && itm.KnittingElementBaseItemViewModelBase == item);
                            if (found != null)
                            {
                                KnittingElementItemWrapperViewModelsInPattern.Remove(found);
                                // Cleanup runs after the wrapper has left the collection, so the
                                // view no longer shows it while it is torn down.
                                found.Cleanup();
                            }
                        }
                    break;
            }
            // Sets the visibility of the wrappers just added and clears the selection of any
            // wrapper now outside the selected group.
            OnGroupChanged();
        }
    }

    /// <summary>
    /// Rebuilds everything when link folders are added to or removed from the favorites; additions
    /// or removals without a link folder, and all other actions, are ignored.
    /// </summary>
    private void OnFavoriteCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
    {
        var favoritesChanged = false;
        switch (eventArgs.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (eventArgs.NewItems is {Count: > 0} && eventArgs.NewItems.OfType<IKnittingActionRepositoryLinkFolderViewModel>().ToArray().Any())
                    favoritesChanged = true;
                break;
            case NotifyCollectionChangedAction.Remove:
                if (eventArgs.OldItems is {Count: > 0} && eventArgs.OldItems.OfType<IKnittingActionRepositoryLinkFolderViewModel>().ToArray().Any())
                    favoritesChanged = true;
                break;
        }
        if (favoritesChanged)
        {
            // Unsubscribing before clearing keeps InitKnittingElementGroups from adding a second
            // handler to folders that are still present. The steps after it repeat the
            // constructor's order: groups, OnGroupChanged, wrappers, then OnGroupChanged again.
            KnittingElementGroupItems.ForEach(itm => itm.KnittingActionFolderViewModel.Elements.RemoveCollectionChanged(OnElementsChanged));
            KnittingElementGroupItems.ForEach(itm => itm.Cleanup());
            KnittingElementGroupItems.Clear();
            InitializeGroups();
            OnGroupChanged();
            InitKnittingElementGroups();
            OnGroupChanged();
        }
    }

    /// <summary>
    /// Does nothing without a selected group. Otherwise each wrapper is visible only when its
    /// element is in the selected group's Elements, and hidden wrappers are deselected so that
    /// commands cannot act on items the user cannot see. The group's sort is then applied only when
    /// both its direction and its property are set.
    /// </summary>
    private void OnGroupChanged()
    {
        if (selectedGroup == null) return;
        foreach (var itm in KnittingElementItemWrapperViewModelsInPattern)
        {
            itm.IsVisible = SelectedGroup.KnittingActionFolderViewModel.Elements.Contains(itm.KnittingElementBaseItemViewModelBase);
            if (itm.IsVisible == false) itm.IsSelected = false;
        }
        // If either sort setting is null, the view keeps the sort descriptions it had before.
        if (selectedGroup.SortDirection == null) return;
        if (selectedGroup.SortDescriptionProperty == null) return;
        var sortProperty = GetSortDescriptionProperty(selectedGroup.SortDescriptionProperty.Value);
        // Replaces any earlier sort with a single description. Live sorting on the same property
        // makes later value changes reorder the items without a refresh.
        KnittingElementsOfSelectedGroupView.SortDescriptions.Clear();
        KnittingElementsOfSelectedGroupView.SortDescriptions.Add(new SortDescription(sortProperty, selectedGroup.SortDirection.Value));
        if (KnittingElementsOfSelectedGroupView.CanChangeLiveSorting)
        {
            KnittingElementsOfSelectedGroupView.LiveSortingProperties.Clear();
            KnittingElementsOfSelectedGroupView.LiveSortingProperties.Add(sortProperty);
            KnittingElementsOfSelectedGroupView.IsLiveSorting = true;
        }
    }

    /// <summary>
    /// Handles a change to a repository folder in three separate steps. A group whose link folder
    /// points at the changed folder takes over its sort settings and, if that group is selected,
    /// reapplies the sort without touching visibility. A group whose own folder is the changed
    /// folder updates its sort index. A change to the favorite folder resorts the group view.
    /// </summary>
    private void OnKnittingActionFolderViewModelChanged(object sender, IKnittingActionFolderViewModel folderViewModel)
    {
        if (folderViewModel is IKnittingActionRepositoryFolderViewModel viewModel)
        {
            var axe = viewModel.RepositoryDirectory;
            var group = KnittingElementGroupItems.FirstOrDefault(itm => itm.KnittingActionFolderViewModel is IKnittingActionRepositoryLinkFolderViewModel repositoryLinkFolderViewModel && repositoryLinkFolderViewModel.SourceFolderViewModel == folderViewModel);
            // Without a matching group or a directory, the sort settings are left unchanged.
            if (group != null && axe != null)
            {
                group.SortDescriptionProperty = axe.SortDescription.SortProperty();
                group.SortDirection = axe.SortDescription.SortDirection() == SortDirectionType.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                if (selectedGroup == group)
                {
                    if (selectedGroup.SortDescriptionProperty != null)
                    {
                        if (selectedGroup.SortDirection != null)
                        {
                            var propertyName = GetSortDescriptionProperty(selectedGroup.SortDescriptionProperty.Value);
                            KnittingElementsOfSelectedGroupView.SortDescriptions.Clear();
                            KnittingElementsOfSelectedGroupView.SortDescriptions.Add(new SortDescription(propertyName, selectedGroup.SortDirection.Value));
                            if (KnittingElementsOfSelectedGroupView.CanChangeLiveSorting)
                            {
                                KnittingElementsOfSelectedGroupView.LiveSortingProperties.Clear();
                                KnittingElementsOfSelectedGroupView.LiveSortingProperties.Add(propertyName);
                                KnittingElementsOfSelectedGroupView.IsLiveSorting = true;
                            }
                        }
                    }
                }
            }
            // This second lookup matches the group whose own folder is the changed one, not a
            // group whose link folder points at it.
            group = KnittingElementGroupItems.FirstOrDefault(itm => itm.KnittingActionFolderViewModel is IKnittingActionRepositoryLinkFolderViewModel linkFolderViewModel && linkFolderViewModel == folderViewModel);
            group?.UpdateSortIndex();
            if (viewModel.Id == ConstantId.FavoriteFolderId) SetupSortDescriptionForGroups();
        }
    }

    /// <summary>
    /// Enabled whenever at least one wrapper is selected.
    /// </summary>
    private bool OnOpenPropertyCommandCanExecute(object param)
    {
        return KnittingElementItemWrapperViewModelsInPattern.Any(itm => itm.IsSelected);
    }

    /// <summary>
    /// Opens a properties dialog for each selected element that is not open in the raster view. The
    /// list is copied before the first dialog opens, and elements of other types are skipped. The
    /// first matching case decides which dialog opens.
    /// </summary>
    private void OnOpenPropertyCommandExecute()
    {
        var applicationService = DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>();
        foreach (var elementViewModel in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).Select(itm => itm.KnittingElementBaseItemViewModelBase).Where(itm => !itm.IsOpenInRasterView).ToList())
            switch (elementViewModel)
            {
                case IColorArrangementRepositoryViewModel arrangeElemByteInfo:
                    applicationService.DialogContainerService.ColorArrangementPropertiesDialogService.OpenDialog(arrangeElemByteInfo.ColorArrangementData);
                    break;
                case IModuleArrangementRepositoryViewModel moduleArrangementItemViewModel:
                    applicationService.DialogContainerService.ModuleArrangementPropertiesDialogService.OpenDialog(moduleArrangementItemViewModel.ModuleArrangementData);
                    break;
                case IModuleRepositoryViewModel knittingElementItemViewModel:
                    applicationService.DialogContainerService.KnittingElementPropertiesDialogService.OpenDialog(knittingElementItemViewModel.ModuleData);
                    break;
            }
    }

    /// <summary>
    /// Enabled when at least one wrapper is selected.
    /// </summary>
    private bool OnShowInKnitExplorerCommandCanExecute(object obj)
    {
        var selectedElement = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm.IsSelected);
        return selectedElement != null && true /* other version: selectedElement.KnittingElementBaseItemViewModelBase.KnittingElementType != KnittingElementTypes.ArrangeElement (no such element type here) */;
    }

    /// <summary>
    /// Starts the explorer with the project kind as its argument, then writes the id of the first
    /// selected wrapper to inter-process data so the explorer can select it. Any other selected
    /// wrappers are ignored.
    /// </summary>
    private void OnShowInKnitExplorerCommandExecute()
    {
        var selectedElement = KnittingElementItemWrapperViewModelsInPattern.FirstOrDefault(itm => itm.IsSelected);
        if (selectedElement == null) return;
        ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
        InterProcessData.SetSelectionInKnitExplorer(selectedElement.KnittingActionRepositoryViewModelBase.Id);
    }

    private void OnSwitchViewCommandExecute()
    {
        // The ShowSmallVariant setter persists the toggled value and notifies the view.
        ShowSmallVariant = !ShowSmallVariant;
    }

    /// <summary>
    /// Starts a separate app process for each selected element, with the argument "-" followed by
    /// the option for its type, ":" and the repository id. For example, a module repository element
    /// uses the KnittingElement option. Elements of other types start nothing. The selection is
    /// copied first.
    /// </summary>
    private void OpenKnittingElement()
    {
        foreach (var elementViewModel in KnittingElementItemWrapperViewModelsInPattern.Where(itm => itm.IsSelected).ToArray())
        {
            switch (elementViewModel.KnittingElementBaseItemViewModelBase)
            {
                case IColorArrangementRepositoryViewModel:
                    ProcessStarter.StartPhxApp("-" + StartOptions.DrawingArrangement + ":" + elementViewModel.KnittingActionRepositoryViewModelBase.Id);
                    break;
                case IModuleArrangementRepositoryViewModel:
                    ProcessStarter.StartPhxApp("-" + StartOptions.KnittingArrangement + ":" + elementViewModel.KnittingActionRepositoryViewModelBase.Id);
                    break;
                case IModuleRepositoryViewModel:
                    ProcessStarter.StartPhxApp("-" + StartOptions.KnittingElement + ":" + elementViewModel.KnittingActionRepositoryViewModelBase.Id);
                    break;
                case IPatternElementRepositoryViewModel:
                    ProcessStarter.StartPhxApp("-" + StartOptions.EmbroideryElement + ":" + elementViewModel.KnittingActionRepositoryViewModelBase.Id);
                    break;
            }
        }
        // The global status is reset unless a pattern-element drawing attribute is present and has
        // a transformed element.
        if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out Phx.Components.Business.IDrawingAttribute.IDrawingAttributePatternElement parentElement) == true && parentElement.HasTransformatedElement) return;
        GlobalStatus.Reset();
    }

    /// <summary>
    /// Sorts the group view using the favorite folder's sort property and its directory's sort
    /// direction, with live sorting where the view supports it; without a favorite folder the group
    /// view's sort stays unchanged.
    /// </summary>
    private void SetupSortDescriptionForGroups()
    {
        var folder = PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders.FirstOrDefault(itm => itm.Id == ConstantId.FavoriteFolderId) as IKnittingActionRepositoryFolderViewModel;
        if (folder != null)
        {
            var elem = GetSortDescriptionPropertyForKnittingElementGroups(folder.SortProperty);
            var sortDirection = folder.RepositoryDirectory.SortDescription.SortDirection() == SortDirectionType.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            KnittingElementGroupView.SortDescriptions.Clear();
            KnittingElementGroupView.SortDescriptions.Add(new SortDescription(elem, sortDirection));
            if (KnittingElementGroupView.CanChangeLiveSorting)
            {
                KnittingElementGroupView.LiveSortingProperties.Clear();
                KnittingElementGroupView.LiveSortingProperties.Add(elem);
                KnittingElementGroupView.IsLiveSorting = true;
            }
        }
    }
}
