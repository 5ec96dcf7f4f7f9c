/*
 * Hosts the carriage speed tab of the setup editor as a container of one or two sub-containers.
 * The speed table is always present, and a behavior sub-container exists only when the project has
 * a pattern collection and the editor is not the template editor. A sorted, live-filtered
 * ListCollectionView over ContainerViewModels feeds the sub-tab strip. ActiveViewModel and
 * ActiveTakeDownSubTab keep each other in step, and the active sub-container receives the
 * forwarded key events, the DataContract query and the commit before close.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.Ribbon;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer
{
  public class CarriageSpeedContainerViewModel : ContainerViewModelBase<SetupEditorTab>
  {
    public CarriageSpeedContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.CarriageSpeed)
    {
      SetupEditorViewModel = setupEditorViewModel;

      CarriageSpeedSubContainerViewModel = new CarriageSpeedSubContainerViewModel(this);
      // The tab shows the same icon as the carriage speed table it wraps.
      IconResource = CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel.TableBaseViewModel.IconResource;

      // Both checks must pass for the behavior sub-container to exist; otherwise that property
      // stays null, which the collection setup below and Cleanup allow for.
      if (PatternProjectDataViewModel.PatternCollectionViewModel != null && !SetupEditorViewModel.IsUsedInTemplateEditor)
      {
        CarriageSpeedBehaviorSubContainerViewModel = new CarriageSpeedBehaviorSubContainerViewModel(this);
      }

      // Assigned to the field, not the property, so the setter's StoreActiveTableFilter call and
      // sub-tab sync do not run during construction; activeTakeDownSubTab keeps its default value
      // here.
      activeViewModel = CarriageSpeedSubContainerViewModel;

      ContainerViewModels = new ObservableCollection<ContainerViewModelBase<CarriageSpeedSubTab>> { CarriageSpeedSubContainerViewModel };
      if (CarriageSpeedBehaviorSubContainerViewModel != null)
      {
        ContainerViewModels.Add(CarriageSpeedBehaviorSubContainerViewModel);
      }

      // dummyItem is only there so the lambdas below can name the SortIndex and IsVisible
      // properties of the item type.
      ContainerViewModelBase<CarriageSpeedSubTab> dummyItem = null;
      ContainerListCollectionView = new ListCollectionView(ContainerViewModels) { Filter = VisibilityFilter };
      ContainerListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));
      // Live filtering makes the view re-run VisibilityFilter when an item's IsVisible changes,
      // without a manual Refresh; the capability check skips this for views that cannot do it.
      if (ContainerListCollectionView.CanChangeLiveFiltering)
      {
        ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
        ContainerListCollectionView.IsLiveFiltering = true;
      }
      if (ContainerListCollectionView.CanChangeLiveSorting)
      {
        ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
        ContainerListCollectionView.IsLiveSorting = true;
      }

      // Called last, after ContainerViewModels is filled, because ChangeLanguage walks that
      // collection.
      ChangeLanguage();
    }

    public sealed override void ChangeLanguage()
    {
      ContainerViewModels.ForEach(itm => itm.ChangeLanguage());

      Name = Translation["MSECTableTitle"].ToString();
      Name = Translation["SetupData_CarriageSpeedContainer"].ToString();
      // The tooltip joins the ribbon command text and the hotkey's translated text; for example,
      // text "A" and hotkey text "B" give "A (B)".
      Tooltip = $"{Translation["ShowTableCarriageSpeedRibbonCommand"].ToString()} ({HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTableCarriageSpeed, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText})";
    }

    /// <summary>
    /// Sort position among the editor's main tabs is the integer value of ContainerValue, with 0 as
    /// fallback.
    /// </summary>
    public override int SortIndex => (int?)ContainerValue ?? 0;

    public ListCollectionView ContainerListCollectionView { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel => SetupEditorViewModel.PatternProjectDataViewModel;

    public CarriageSpeedBehaviorSubContainerViewModel CarriageSpeedBehaviorSubContainerViewModel { get; }

    public CarriageSpeedSubContainerViewModel CarriageSpeedSubContainerViewModel { get; }

    private ContainerViewModelBase<CarriageSpeedSubTab> activeViewModel;
    /// <summary>
    /// Setting a new view model also sets ActiveTakeDownSubTab from its ContainerValue. That setter
    /// assigns ActiveViewModel back, which is then equal and returns at once, so the two stay in
    /// step without looping. For example, assigning the behavior sub-container stores the filter,
    /// sets the field, switches the sub-tab to Behavior, marks its data contract active, and raises
    /// change notices for both properties.
    /// </summary>
    public ContainerViewModelBase<CarriageSpeedSubTab> ActiveViewModel
    {
      get => activeViewModel;
      set
      {
        if (ActiveViewModel != value)
        {
          // Runs before the field changes, so it is called while the outgoing sub-container is
          // still active.
          SetupEditorViewModel.StoreActiveTableFilter();

          activeViewModel = value;
          if (value != null)
          {
            ActiveTakeDownSubTab = value.ContainerValue;
          }

          OnAutoPropertyChanged();
        }
      }
    }

    public ObservableCollection<ContainerViewModelBase<CarriageSpeedSubTab>> ContainerViewModels { get; }

    private CarriageSpeedSubTab activeTakeDownSubTab;
    public CarriageSpeedSubTab ActiveTakeDownSubTab
    {
      get => activeTakeDownSubTab;
      set
      {
        if (ActiveTakeDownSubTab != value)
        {
          activeTakeDownSubTab = value;

          // Duplicate editors read a separate stored filter from the general options; only the
          // carriage speed table receives it below.
          TableFilter tableFilter = SetupEditorViewModel.IsDuplicate ? Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate : Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;

          switch (value)
          {
            case CarriageSpeedSubTab.CarriageSpeed:
              ActiveViewModel = CarriageSpeedSubContainerViewModel;
              CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel.ActiveTableFilter = tableFilter;
              break;
            case CarriageSpeedSubTab.Behavior:
              ActiveViewModel = CarriageSpeedBehaviorSubContainerViewModel;
              break;
          }

          // Whichever sub-tab was chosen, its view model's data contract becomes the active one in
          // the transaction manager.
          ActiveViewModel.SetActiveDataContractInTransactionManager();
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Follows the active sub-container, so the result changes when the sub-tab changes.
    /// </summary>
    public override IDataContract DataContract => ActiveViewModel.DataContract;

    public SetupEditorViewModel SetupEditorViewModel { get; }

    public override void Cleanup()
    {
      CarriageSpeedSubContainerViewModel.Cleanup();
      // Null-conditional because the behavior sub-container is created only under the
      // constructor's conditions.
      CarriageSpeedBehaviorSubContainerViewModel?.Cleanup();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      return ActiveViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      ActiveViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      ActiveViewModel.HandlePreviewKeyDown(e);
    }

    internal override void CommitTableEditBeforeClose()
    {
      ActiveViewModel?.CommitTableEditBeforeClose();
    }
  }
}
