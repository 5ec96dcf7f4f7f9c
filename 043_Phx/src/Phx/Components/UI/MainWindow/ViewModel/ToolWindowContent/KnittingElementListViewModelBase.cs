/*
 * Provides the shared filtering for the color arrangement, knitting element and module arrangement
 * tool-window lists: a group filter and a single-pattern filter, at most one active at a time,
 * each toggled by a ribbon command. Choosing an item in either selection view model attaches the
 * list to that item's used-element information. It then marks each wrapper's IsVisibleByFilter by
 * whether its element is in the matching used collection, and switches the abstract
 * ListCollectionView to live filtering on that flag. Changes to the attached used collection
 * re-mark the wrappers, and each toggle of a mode is stored in InterProcessData for the three
 * concrete list types.
 */
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Pattern.GroupSelection;
using Phx.Components.UI.VmControls.Pattern.SinglePatternFilterSelection;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent;

/// <summary>
/// Behavior is chosen by pattern-matching this against three subclasses; any other subclass gets
/// both filter commands but no persistence, no used-collection subscription and no marking of
/// wrappers.
/// </summary>
public abstract class KnittingElementListViewModelBase : ToolWindowContentViewModelBase
                                                        ,IHotkeyConfigurationKnittingElementList {
    #region Constructors

    /// <summary>
    /// Both ribbon commands are always created, but the two selection view models and the
    /// collection-change subscription exist only when the project has a PatternCollectionViewModel;
    /// otherwise both filter commands report themselves invisible.
    /// </summary>
    protected KnittingElementListViewModelBase(IPatternProjectDataViewModel patternProjectDataViewModel) {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        KnitExplorerEntrySectionViewModel = new KnitExplorerEntrySectionViewModel(PatternProjectDataViewModel);
        FilterByGroupCommand = new ActionRibbonCommand(OnFilterByGroupCommandExecute) {
                                                                                         LabelTranslationKey = "ToolWindow_KnittingElement_FilterByGroup"
                                                                                     };

        FilterBySinglePatternCommand = new ActionRibbonCommand(OnFilterBySinglePatternCommandExecute) {
                                                                                                          LabelTranslationKey = "ToolWindow_KnittingElement_FilterBySinglePattern"
                                                                                                      };

        if (PatternProjectDataViewModel.PatternCollectionViewModel is not null) {
            GroupFilterSelectionViewModel = new GroupFilterSelectionViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
            GroupFilterSelectionViewModel.SelectedGroupChanged += OnGroupFilterItemChanged;

            SinglePatternFilterSelectionViewModel = new SinglePatternFilterSelectionViewModel(PatternProjectDataViewModel.PatternCollectionViewModel);
            SinglePatternFilterSelectionViewModel.SelectedItemChanged += OnSinglePatternFilterItemChanged;

            PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionChanged += PatternCollectionViewModelOnPatternCollectionChanged;
        }
    }

    #endregion

    #region Implementation Methods

    /// <summary>
    /// Re-raises only the visibility property tied to the reported collection property; other
    /// PatternCollectionProperties values are ignored.
    /// </summary>
    private void PatternCollectionViewModelOnPatternCollectionChanged(object sender, EventArgs<PatternCollectionProperties> e) {
        switch (e.Argument) {
            case PatternCollectionProperties.IsWorkingWithGroups:
                OnPropertyChanged(() => IsFilterByGroupCommandVisible);
                break;
            case PatternCollectionProperties.HasLocalPatternCollection:
                OnPropertyChanged(() => IsFilterBySinglePatternCommandVisible);
                break;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Resolved once from the factory when the instance is built, because property initializers run
    /// before the constructor body.
    /// </summary>
    public IGeneralOptionViewModel GeneralOptionViewModel { get; } = ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;

    [CanBeNull]
    public SinglePatternFilterSelectionViewModel SinglePatternFilterSelectionViewModel { get; }

    [CanBeNull]
    public GroupFilterSelectionViewModel GroupFilterSelectionViewModel { get; }

    /// <summary>
    /// False without a group selection view model or pattern collection; otherwise follows
    /// IsWorkingWithGroups, which the PatternCollectionChanged handler re-announces.
    /// </summary>
    public bool IsFilterByGroupCommandVisible {
        get {
            if (GroupFilterSelectionViewModel is null) {
                return false;
            }

            if (PatternProjectDataViewModel.PatternCollectionViewModel is null) {
                return false;
            }

            return PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithGroups;
        }
    }

    public bool IsFilterByGroupActive {
        get => isFilterByGroupActive;
        set {
            if (value == isFilterByGroupActive) {
                return;
            }

            // The field is stored before the other mode is reset, so the nested setter call
            // already sees this mode's new value.
            isFilterByGroupActive = value;

            // Turning this mode on switches the single-pattern mode off first, so that mode's
            // DeactivateFiltering runs before SelectAllItem is called on the group selection
            // rather than after it.
            if (value) {
                IsFilterBySinglePatternActive = false;
                GroupFilterSelectionViewModel?.SelectAllItem();
            }
            else {
                // Turning the mode off removes the view filter directly, whatever is still
                // selected in the group selection.
                DeactivateFiltering();
            }

            // Stores the new state under the entry for the concrete list type; other subclasses
            // are not persisted.
            switch (this) {
                case ColorArrangementList.ColorArrangementListViewModel:
                    InterProcessData.SetColorArrangementListToolWindowIsGroupFilterActive(IsFilterByGroupActive);
                    break;

                case KnittingElementList.KnittingElementListViewModel:
                    InterProcessData.SetKnittingElementListToolWindowIsGroupFilterActive(IsFilterByGroupActive);
                    break;

                case ModuleArrangementList.ModuleArrangementListViewModel:
                    InterProcessData.SetModuleArrangementListToolWindowIsGroupFilterActive(IsFilterByGroupActive);
                    break;
            }

            OnAutoPropertyChanged();
        }
    }


    public bool IsFilterBySinglePatternCommandVisible {
        get {
            if (SinglePatternFilterSelectionViewModel is null) {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Mirror of IsFilterByGroupActive with the two modes' roles swapped; returning early on an
    /// unchanged value keeps the mutual reset from running twice.
    /// </summary>
    public bool IsFilterBySinglePatternActive {
        get => isFilterBySinglePatternActive;
        set {
            if (value == isFilterBySinglePatternActive) {
                return;
            }

            isFilterBySinglePatternActive = value;

            if (value) {
                IsFilterByGroupActive = false;
                SinglePatternFilterSelectionViewModel?.SelectAllItem();
            }
            else {
                DeactivateFiltering();
            }

            switch (this) {
                case ColorArrangementList.ColorArrangementListViewModel:
                    InterProcessData.SetColorArrangementListToolWindowIsSinglePatternFilterActive(IsFilterBySinglePatternActive);
                    break;

                case KnittingElementList.KnittingElementListViewModel:
                    InterProcessData.SetKnittingElementListToolWindowIsSinglePatternFilterActive(IsFilterBySinglePatternActive);
                    break;

                case ModuleArrangementList.ModuleArrangementListViewModel:
                    InterProcessData.SetModuleArrangementListToolWindowIsSinglePatternFilterActive(IsFilterBySinglePatternActive);
                    break;
            }

            OnAutoPropertyChanged();
        }
    }
    /// <summary>
    /// Looked up from the container on every access rather than cached.
    /// </summary>
    internal IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

    internal IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    public KnitExplorerEntrySectionViewModel KnitExplorerEntrySectionViewModel { get; }

    /// <summary>
    /// Supplied by the subclass; ActivateFiltering and DeactivateFiltering install and remove the
    /// filter on this view.
    /// </summary>
    public abstract ListCollectionView KnittingElementListCollectionView { get; }
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    #endregion

    #region Implementation Methods

    /// <summary>
    /// A non-null selection rebuilds the visibility marks before filtering is switched on, so the
    /// first filter pass already sees them, and isFilteringActive stops a later selection from
    /// installing the live property again. A null selection removes filtering.
    /// </summary>
    private void OnGroupFilterItemChanged(object sender, EventArgs<GroupFilterItemViewModel> e) {
        if (GroupFilterSelectionViewModel?.SelectedGroupFilter is not null) {
            UpdateGroupFilter();
            if (!isFilteringActive) {
                ActivateFiltering();
            }
        }
        else {
            DeactivateFiltering();
        }
    }

    /// <summary>
    /// Same flow as the group handler, but attaches the selected single pattern's data instead of a
    /// group.
    /// </summary>
    private void OnSinglePatternFilterItemChanged(object sender, EventArgs<SinglePatternFilterItemViewModel> e) {
        if (SinglePatternFilterSelectionViewModel?.SelectedSinglePatternFilter is not null) {
            UpdateSinglePatternFilter();
            if (!isFilteringActive) {
                ActivateFiltering();
            }
        }
        else {
            DeactivateFiltering();
        }
    }
    /// <summary>
    /// Moves the CollectionChanged subscription from the previously attached information to the new
    /// one, picking the used collection that matches the concrete list type, so only the current
    /// selection's changes re-mark wrappers. Group and single-pattern selections share this one
    /// attachment, so the selection handled most recently decides the marks. The new information is
    /// dereferenced right after assignment, so it must not be null.
    /// </summary>
    private void UpdateAttachedKnittingElementInformation(IUsedKnittingElementInformation usedKnittingElementInformation) {
        if (attachedKnittingElementInformation is not null) {
            switch (this) {
                case ColorArrangementList.ColorArrangementListViewModel:
                    attachedKnittingElementInformation.UsedColorArrangementCollection.RemoveCollectionChanged(OnGroupUsedElementsCollectionChanged);
                    break;
                case KnittingElementList.KnittingElementListViewModel:
                    attachedKnittingElementInformation.UsedKnittingElementCollection.RemoveCollectionChanged(OnGroupUsedElementsCollectionChanged);
                    break;
                case ModuleArrangementList.ModuleArrangementListViewModel:
                    attachedKnittingElementInformation.UsedModuleArrangementCollection.RemoveCollectionChanged(OnGroupUsedElementsCollectionChanged);
                    break;
            }
        }

        attachedKnittingElementInformation = usedKnittingElementInformation;
        
        switch (this) {
            case ColorArrangementList.ColorArrangementListViewModel:
                attachedKnittingElementInformation.UsedColorArrangementCollection.AddCollectionChanged(OnGroupUsedElementsCollectionChanged);
                break;
            case KnittingElementList.KnittingElementListViewModel:
                attachedKnittingElementInformation.UsedKnittingElementCollection.AddCollectionChanged(OnGroupUsedElementsCollectionChanged);
                break;
            case ModuleArrangementList.ModuleArrangementListViewModel:
                attachedKnittingElementInformation.UsedModuleArrangementCollection.AddCollectionChanged(OnGroupUsedElementsCollectionChanged);
                break;
        }
    }

    /// <summary>
    /// Does nothing without a selection view model or a selected item; otherwise attaches that
    /// item's single-pattern data and re-marks the wrappers.
    /// </summary>
    private void UpdateSinglePatternFilter() {
        if (SinglePatternFilterSelectionViewModel is null) {
            return;
        }

        SinglePatternFilterItemViewModel? singlePatternFilterItemViewModel = SinglePatternFilterSelectionViewModel.SelectedSinglePatternFilter;

        if (singlePatternFilterItemViewModel is null) {
            return;
        }

        UpdateAttachedKnittingElementInformation(singlePatternFilterItemViewModel.SinglePatternDataViewModel);
        
        UpdateIsVisibleByGroupFilter();
    }
    
    /// <summary>
    /// GroupFilter is used in both modes. With live filtering, the view re-runs the filter for an
    /// item when its IsVisibleByFilter raises PropertyChanged, so re-marking hides or shows rows
    /// without a manual refresh; IsVisible is not registered as a live property.
    /// </summary>
    protected virtual void ActivateFiltering() {
        // Never dereferenced; it only gives the lambda passed to Property.NameOf a typed receiver.
        KnittingElementWrapperViewModelBase dummyItem = null!;
        KnittingElementListCollectionView.Filter = GroupFilter;
        KnittingElementListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisibleByFilter));
        KnittingElementListCollectionView.IsLiveFiltering = true;
        isFilteringActive = true;
    }

    /// <summary>
    /// Clears the flag first and then undoes ActivateFiltering step by step in reverse; with Filter
    /// set to null the view lets every item through again.
    /// </summary>
    protected virtual void DeactivateFiltering() {
        isFilteringActive = false;
        KnittingElementListCollectionView.IsLiveFiltering = false;
        KnittingElementListCollectionView.LiveFilteringProperties.Clear();
        KnittingElementListCollectionView.Filter = null;
    }

    /// <summary>
    /// Does nothing without a selection view model or a selected group; otherwise attaches that
    /// group's used-element information and re-marks the wrappers.
    /// </summary>
    private void UpdateGroupFilter() {
        if (GroupFilterSelectionViewModel is null) {
            return;
        }

        GroupFilterItemViewModel? groupFilterItemViewModel = GroupFilterSelectionViewModel.SelectedGroupFilter;

        if (groupFilterItemViewModel is null) {
            return;
        }

        UpdateAttachedKnittingElementInformation(groupFilterItemViewModel.TableItemSinglePatternGroupViewModel);
        
        UpdateIsVisibleByGroupFilter();
    }

    /// <summary>
    /// Keeps the marks current when elements are added to or removed from the attached group's or
    /// pattern's used collection.
    /// </summary>
    private void OnGroupUsedElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        UpdateIsVisibleByGroupFilter();
    }

    /// <summary>
    /// Sets each wrapper's IsVisibleByFilter to whether its element is in the attached used
    /// collection of the matching kind, so attachment must have happened first. Example: if the
    /// attached knitting-element collection holds A and B, the wrappers for A and B get true and
    /// the wrapper for C gets false, so live filtering hides C. For the knitting element list, only
    /// the wrappers in KnittingElementItemWrapperViewModelsInPattern are marked.
    /// </summary>
    private void UpdateIsVisibleByGroupFilter() {
        switch (this) {
            case ColorArrangementList.ColorArrangementListViewModel colorArrangementListViewModel: {
                IEnumerable<ColorArrangementList.ColorArrangementItemWrapperViewModel> allColorArrangementItemWrapperViewModels = colorArrangementListViewModel.ColorArrangementItemWrapperViewModels;
                foreach (ColorArrangementList.ColorArrangementItemWrapperViewModel colorArrangementItemWrapperViewModel in allColorArrangementItemWrapperViewModels) {
                    IColorArrangementLocalViewModel colorArrangementLocalViewModel = colorArrangementItemWrapperViewModel.ColorArrangementLocalViewModel;
                    colorArrangementItemWrapperViewModel.IsVisibleByFilter = attachedKnittingElementInformation.UsedColorArrangementCollection.Contains(colorArrangementLocalViewModel);
                }
                break;
            }

            case KnittingElementList.KnittingElementListViewModel knittingElementViewModel: {
                IEnumerable<KnittingElementList.KnittingElementItemWrapperViewModel> allKnittingActionItemWrapperViewModelsInPattern = knittingElementViewModel.KnittingElementItemWrapperViewModelsInPattern;
                foreach (KnittingElementList.KnittingElementItemWrapperViewModel knittingActionItemWrapperViewModel in allKnittingActionItemWrapperViewModelsInPattern) {
                    IModuleLocalViewModel knittingActionViewModelBase = knittingActionItemWrapperViewModel.ModuleViewModelBase;
                    knittingActionItemWrapperViewModel.IsVisibleByFilter = attachedKnittingElementInformation.UsedKnittingElementCollection.Contains(knittingActionViewModelBase);
                }
                break;
            }

            case ModuleArrangementList.ModuleArrangementListViewModel moduleArrangementListViewModel: {
                IEnumerable<ModuleArrangementList.ModuleArrangementItemWrapperViewModel> allModuleArrangementItemWrapperViewModels = moduleArrangementListViewModel.KnittingElementItemWrapperViewModelsInPattern;
                foreach (ModuleArrangementList.ModuleArrangementItemWrapperViewModel moduleArrangementItemWrapperViewModel in allModuleArrangementItemWrapperViewModels) {
                    IModuleArrangementViewModelBase moduleArrangementViewModel = moduleArrangementItemWrapperViewModel.ModuleArrangementViewModelBase;
                    moduleArrangementItemWrapperViewModel.IsVisibleByFilter = attachedKnittingElementInformation.UsedModuleArrangementCollection.Contains(moduleArrangementViewModel);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Keeps an item only if it is a wrapper with both IsVisibleByFilter and IsVisible true; a
    /// marked wrapper that is not IsVisible stays hidden, and any other object is rejected.
    /// </summary>
    private bool GroupFilter(object obj) {
        if(obj is KnittingElementWrapperViewModelBase{IsVisibleByFilter:true,IsVisible:true})
            return true;
        
        return false;
    }

    /// <summary>
    /// Toggles through the property setter so the other mode's reset, the persistence and the
    /// change notification all run.
    /// </summary>
    private void OnFilterByGroupCommandExecute() {
        IsFilterByGroupActive = !IsFilterByGroupActive;
    }
    
    private void OnFilterBySinglePatternCommandExecute() {
        IsFilterBySinglePatternActive = !IsFilterBySinglePatternActive;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Used-element information of the current group or single pattern, null until the first
    /// selection; it is the object whose used collection this list is subscribed to.
    /// </summary>
    private Phx.Components.ViewModelFactory.Base.IUsedKnittingElementInformation attachedKnittingElementInformation;

    /// <summary>
    /// True while GroupFilter and the live property are installed; guards ActivateFiltering against
    /// adding the live property a second time.
    /// </summary>
    private bool isFilteringActive;
    private bool isFilterByGroupActive;
    private bool isFilterBySinglePatternActive;
    
    #endregion

    public ActionRibbonCommand FilterBySinglePatternCommand { get; }
    public ActionRibbonCommand FilterByGroupCommand { get; }
}
