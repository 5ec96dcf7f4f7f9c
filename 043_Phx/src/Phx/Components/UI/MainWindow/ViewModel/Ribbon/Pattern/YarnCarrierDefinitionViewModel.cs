/*
 * Runs the ribbon side of a yarn carrier definition session for one order. The constructor builds
 * the ribbon commands, hooks table events and computes the magazine flag, then Init creates the
 * plating, multi-system, yarn-feeding and yarn carrier tool windows and wires the shared update
 * service into the main window's colour parameter window. The allocation commands change the
 * recolor slim state through that service, copy its evidence messages into the state, clear the
 * track table and the global selection, and fire the finish-changes event. Apply, apply-and-close
 * and cancel end the session, with SaveLayout storing tool window positions first. Cleanup undoes
 * Init's wiring and nulls the references, so it must come last.
 */
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.Common;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.VmControls.Common.Tables.MultiSystemYarnCarrier;
using Phx.Components.UI.VmControls.Common.Tables.PlatingYarnCarrier;
using Phx.Components.UI.VmControls.Common.Tables.YarnFeeding;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;
using Phx.Components.ViewModelFactory.StaticRepositories.FancyStitchMode;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern
{
  /// <summary>
  /// Ties ribbon commands and tool windows to one recolor slim state; the instance is not usable
  /// after Cleanup because Cleanup nulls the service and tool window references that the command
  /// handlers read.
  /// </summary>
  public class YarnCarrierDefinitionViewModel : BindingBase
  {
    #region Fields

    /// <summary>
    /// Element and attribute names in the docking layout XML returned by GetToolWindowLayout;
    /// TryGetSizeFromDocking uses them to find a tool window's floating location.
    /// </summary>
    private const string ActiProLayoutRaftingHostContainerElementName = "RaftingHosts";
    private const string ActiProLayoutRaftingHostElementName          = "RaftingHost";
    private const string ActiProLayoutToolWindowContainerElementName  = "ToolWindows";
    private const string ActiProLayoutToolWindowElementName           = "ToolWindow";
    private const string ActiProLayoutUiElementElementName            = "UIElement";
    private const string ActiProLayoutLocationAttribute               = "Location";
    private const string ActiProLayoutSizeAttribute                   = "Size";
    private const string ActiProLayoutUniqueIdAttribute               = "UniqueId";
    private const string ActiProLayoutSerializationIdAttribute        = "SerializationId";
    
    /// <summary>
    /// Written only through the IsMagazineUsed setter so that bindings get a change notification.
    /// </summary>
    private bool isMagazineUsed;

    #endregion
    #region Constructor

    /// <summary>
    /// All three arguments must be non-null; mainWindowPatternViewModel.FileOptionViewModel and the
    /// state's TableYcViewModel are dereferenced at once.
    /// </summary>
    public YarnCarrierDefinitionViewModel([NotNull] MainWindowPatternViewModelBase         mainWindowPatternViewModel,
                                          [NotNull] IRecolorSlimStateViewModel            recolorSlimStateViewModel,
                                          [NotNull] IUpdateRecolorSlimStateService      updateRecolorSlimStateService)
    {
      MainWindowPatternViewModel = mainWindowPatternViewModel;
      YarnCarrierDefinitionOption = mainWindowPatternViewModel.FileOptionViewModel.YarnCarrierDefinitionOption;

      RecolorSlimStateViewModel = recolorSlimStateViewModel;
      UpdateRecolorSlimStateService = updateRecolorSlimStateService;

      // Both handlers are removed again in Cleanup; while subscribed, yarn carrier number or
      // colour edits recompute IsMagazineUsed.
      RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged += OnTableYcChangedSubNodeYarnCarrier;
      RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged += OnTableYcChangedSubNodeTechnicYarn;

      // Unlike the other show commands, this one shows or hides the window itself instead of going
      // through MainWindowPatternViewModel.Toggle.
      ShowYarnCarrierCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleInnerDocumentWindowCommandExecute)
        {
          ImageSourceSmallKey = "Yarncarriers16",
          ImageSourceLargeKey = "Yarncarriers16",
          LabelTranslationKey = "ShowYarnCarrierToolWindow_Title",
          ScreenTipDescriptionTranslationKey = "ShowYarnCarrierToolWindow_Tooltip",
          ScreenTipHeaderTranslationKey = "ShowYarnCarrierToolWindow_TooltipTitle"
        };

      // The command parameter is the tool window view model supplied by the ribbon binding; a null
      // parameter is ignored by the handler.
      ShowColorParameterCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
        {
          LabelTranslationKey = "ColorParameterToolWindowTitle",
          ScreenTipDescriptionTranslationKey = "ColorParameterToolWindowTitle_ToolTip",
          ImageSourceSmallKey = "ColorParameter16",
          ImageSourceLargeKey = "ColorParameter16"
        };

      ShowYarnFeedingCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
        {
          LabelTranslationKey = "MainWindowPattern_ShowYcReport",
          ScreenTipDescriptionTranslationKey = "YcReportToolWindowTitle_ToolTip",
          ImageSourceSmallKey = "YcReport2_16",
          ImageSourceLargeKey = "YcReport2_16"
        };

      ShowTablePlatingYarnCarrierCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
        {
          LabelTranslationKey = "PlatingYarnCarrierRelationToolWindowTitle",
          ScreenTipDescriptionTranslationKey = "PlatingYarnCarrierRelationToolWindowTitle_ToolTip",
          ImageSourceSmallKey = "PlatingColorsToYcColors16",
          ImageSourceLargeKey = "PlatingColorsToYcColors16"
        };

      ShowTableMultiSystemYarnCarrierCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
        {
          LabelTranslationKey = "MultiSystemYarnCarrierRelationToolWindowTitle",
          ScreenTipDescriptionTranslationKey = "MultiSystemYarnCarrierRelationToolWindowTitle_ToolTip",
          ImageSourceSmallKey = "MultipleSystemColorsToYcColors16",
        };

      // These four allocation commands share CanExecuteYarnCarrierCommands, so they are enabled
      // only while the recolor slim state is not out of date.
      ShiftYcToMagazineCommand = new ActionRibbonCommand(OnShiftYcToMagazineCommandExecute, CanExecuteYarnCarrierCommands)
                                {
                                    ImageSourceSmallKey = "RecolorYarnCarrierToMagazine16",
                                    ImageSourceLargeKey = "RecolorYarnCarrierToMagazine32",
                                    LabelTranslationKey = "MainWindowRecolorPattern_ShiftYcToMagazineCommand_Label",
                                    ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_ShiftYcToMagazineCommand_Tooltip",
                                };

      ReallocateTechnicYarnPresetCommand = new ActionRibbonCommand(OnReallocateTechnicYarnPresetCommandExecute, CanExecuteYarnCarrierCommands)
                                           {
                                             ImageSourceSmallKey = "YcLoadTechnicPresettings16",
                                             ImageSourceLargeKey = "YcLoadTechnicPresettings16",
                                             LabelTranslationKey = "MainWindowRecolorPattern_ReallocateTechnicYarnPresetCommand_Label",
                                             ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_ReallocateTechnicYarnPresetCommand_Tooltip"
                                           };
      AllocateYarnCarrierToTrackCommand = new ActionRibbonCommand(OnAllocateYarnCarrierToTrackCommandExecute, CanExecuteYarnCarrierCommands)
                                          {
                                            LabelTranslationKey = "AllocateYcToTrack",
                                            ScreenTipDescriptionTranslationKey = "AllocateYcToTrackTooltip",
                                            ScreenTipHeaderTranslationKey = "AllocateYcToTrackTooltipHeader",
                                            ImageSourceSmallKey = "AllocateYcToTrack16",
                                            ImageSourceLargeKey = "AllocateYcToTrack16"
                                          };
      StartYarnCarrierDefinitionViewCommand = new ActionRibbonCommand(OnStartYarnCarrierDefinitionViewCommandExecute, CanExecuteYarnCarrierCommands)
                                              {
                                                ImageSourceSmallKey = "Recalculate16",
                                                ImageSourceLargeKey = "Recalculate16",
                                                LabelTranslationKey = "MainWindowRecolorPattern_RecolorInitialize",
                                                ScreenTipDescriptionTranslationKey = "MainWindowRecolorPattern_RecolorInitialize_ToolTip"
                                              };
      // Enabled exactly when the state is out of date, the opposite of the allocation commands, so
      // the view has to be refreshed before allocations run again.
      RefreshYcViewCommand = new ActionRibbonCommand(OnRefreshYcViewCommandExecute, OnRefreshYcViewCommandCanExecute)
                             {
                               LabelTranslationKey = "MainWindowPattern_RefreshYcView",
                               ScreenTipDescriptionTranslationKey = "MainWindowPattern_RefreshYcView_ToolTip",
                               ImageSourceSmallKey = "YcViewSynchronize16",
                               ImageSourceLargeKey = "YcViewSynchronize32"
                             };
      // Apply and apply-and-close share one check: the state must be current and modified, and
      // applying resets the modified flag, which disables both again.
      ApplyYcViewCommand = new ActionRibbonCommand(OnApplyYcViewCommandExecute, OnApplyYcViewCommandCanExecute)
                           {
                             LabelTranslationKey = "ApplyRecolorYarnAreas",
                             ScreenTipDescriptionTranslationKey = "ApplyRecolorYarnAreasTooltip",
                             ScreenTipHeaderTranslationKey = "ApplyRecolorYarnAreasTooltipHeader",
                             ImageSourceSmallKey = "Apply16",
                             ImageSourceLargeKey = "Apply16"
                           };
      ApplyAndCloseYcViewCommand = new ActionRibbonCommand(OnApplyAndCloseYcViewCommandExecute, OnApplyYcViewCommandCanExecute)
                                   {
                                     LabelTranslationKey = "RecolorYarnAreaToYcColor",
                                     ScreenTipDescriptionTranslationKey = "RecolorYarnAreaToYcColorTooltip",
                                     ScreenTipHeaderTranslationKey = "RecolorYarnAreaToYcColorTooltipHeader",
                                     ImageSourceSmallKey = "ApplyAndClose16",
                                     ImageSourceLargeKey = "ApplyAndClose16"
                                   };
      // No can-execute delegate, so cancelling is always possible.
      CancelYarnCarrierDefinitionViewCommand = new ActionRibbonCommand(OnCancelYarnCarrierDefinitionViewCommandExecute)
                                               {
                                                 LabelTranslationKey = "CloseRecolorView",
                                                 ScreenTipDescriptionTranslationKey = "CloseRecolorViewTooltip",
                                                 ScreenTipHeaderTranslationKey = "CloseRecolorViewTooltipHeader",
                                                 ImageSourceSmallKey = "CancelRed16",
                                                 ImageSourceLargeKey = "CancelRed32"
                                               };
      // Enabled only while the update service has an AllRegionsRecolor object; executing it only
      // shows a message box.
      OpenYcDebugViewCommand = new ActionRibbonCommand(OnOpenYcDebugViewCommandExecute, this.OnOpenYcDebugViewCommandCanExecute)
                               {
                                 Label = "Debug Yc View",
                                 ImageSourceSmallKey = "Dummy16",
                                 ImageSourceLargeKey = "Dummy16"
                               };
      // Must follow the assignments above because it reads the colour table and
      // RecolorSlimStateViewModel; Init then creates the tool windows that LoadLayoutSettings
      // needs.
      UpdateMagazineUsage();
      Init();
    }

    #endregion
    #region Properties

    /// <summary>
    /// Resolved from the container on each read, not cached.
    /// </summary>
    public IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

    public ActionRibbonCommand OpenYcDebugViewCommand { get; }

    public ActionRibbonCommand CancelYarnCarrierDefinitionViewCommand { get; }
    public ActionRibbonCommand ApplyYcViewCommand { get; }
    public ActionRibbonCommand ApplyAndCloseYcViewCommand { get; }
    public ActionRibbonCommand RefreshYcViewCommand { get; }
    public ActionRibbonCommand AllocateYarnCarrierToTrackCommand { get; }
    public ActionRibbonCommand StartYarnCarrierDefinitionViewCommand { get; }
    public ActionRibbonCommand ReallocateTechnicYarnPresetCommand { get; }
    public ActionRibbonCommand ShiftYcToMagazineCommand { get; }
    public ActionRibbonCommand<IToolWindowViewModel> ShowTableMultiSystemYarnCarrierCommand { get; private set; }
    public ActionRibbonCommand<IToolWindowViewModel> ShowTablePlatingYarnCarrierCommand { get; private set; }
    
    public ActionRibbonCommand<IToolWindowViewModel> ShowYarnFeedingCommand { get; }
    public ActionRibbonCommand<IToolWindowViewModel> ShowColorParameterCommand { get; }
    public ActionRibbonCommand<IToolWindowViewModel> ShowYarnCarrierCommand { get; }
    
    public IYarnCarrierDefinitionOption YarnCarrierDefinitionOption { get; }

    #endregion
    #region Methods

    /// <summary>
    /// Clears the three selection collections of the shared global status; the allocation commands
    /// call it last so no selection points at carriers or areas they have just changed.
    /// </summary>
    public static void ClearYarnCarrierSelectedElements()
    {
      var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      globalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.Clear();
      globalStatus.YarnCarrierSelectionService.SelectedYarnAreas.Clear();
      globalStatus.YarnCarrierSelectionService.SelectedYarnCarrierViewModels.Clear();
    }

    public void CloseYcViews()
    {
      // The windows are copied with ToList so that closing one cannot change the sequence being
      // enumerated; only yarn carrier view windows bound to this session's order are closed.
      foreach (var documentWindow in MainWindowPatternViewModel.DocumentWindowItems.OfType<DocumentWindowYcViewViewModel>().ToList())
      {
        if ((documentWindow.OrderDataViewModel != null) && documentWindow.OrderDataViewModel.Equals(OrderDataViewModel))
        {
          // Set before IsOpen is cleared so the window closes without asking the user.
          documentWindow.CloseHandlingCloseWithoutRequest = true;
          documentWindow.IsOpen                           = false;
        }
      }
    }

    /// <summary>
    /// SaveLayout runs first because TryGetSizeFromDocking only reads windows that are still open;
    /// then the recolor slim state is removed from the order, selections are cleared and the main
    /// window stops pointing at this view model. Cleanup is not called here.
    /// </summary>
    public void CleanupYarnCarrierDefinitionState()
    {
      SaveLayout();
      OrderDataViewModel.OrderData.RemoveRecolorSlimState();
      ClearYarnCarrierSelectedElements();

      MainWindowPatternViewModel.CurrentYarnCarrierDefinitionViewModel = null;
    }
    
    /// <summary>
    /// Returns false only when the user picks Cancel, which is possible only when showCancelButton
    /// is true. With no assignment messages the definition is applied at once. With messages, Yes
    /// applies, and No returns true without applying, so apply-and-close still closes in that case.
    /// </summary>
    internal bool ApplyYarnCarrierDefinition(bool showCancelButton)
    {
      var usedService = UpdateRecolorSlimStateService;
      // A null result from CheckYcAssignment counts as no messages, so the definition is applied
      // without asking.
      var evidenceMessages = usedService.AllRegionsRecolor.CheckYcAssignment()?.ToList();

      if ((evidenceMessages != null) && evidenceMessages.Any())
      {
        var checkResult = false;

        if (OrderDataViewModel.RecolorSlimState != null)
        {
          // The messages are stored before the dialog appears, so they stay in the state whatever
          // the user answers.
          OrderDataViewModel.RecolorSlimState.EvidenceMessages = evidenceMessages.Select(evidenceMessage => evidenceMessage.Data).ToArray();
        }

        var caption = Translation["RegionManagementDialog_RemoveAllRegionsMessageHeadline"].ToString();
        var message = Translation["MainWindow_ApplyYarnCarrierDataError"].ToString();
        // Yes/No by default; Cancel is added only when the caller can stay in the view.
        var messageBoxButton = MessageBoxButton.YesNo;
        if (showCancelButton)
        {
          messageBoxButton = MessageBoxButton.YesNoCancel;
        }

        var messageBoxResult = PhxMessageBox.Show(message, caption, messageBoxButton, MessageBoxImage.Warning);
        if (messageBoxResult == MessageBoxResult.Yes)
        {
          checkResult = true;
        }
        else
        {
          if (messageBoxResult == MessageBoxResult.Cancel)
          {
            return false;
          }
        }

        if (!checkResult)
        {
          return true;
        }
      }

      // Creates the yarn carrier states for every region of the order from the recolor data, which
      // is the actual apply step.
      usedService.AllRegionsRecolor.CreateYcStatesForAllRegionsOfOrder();

      // Clears the modified flag, which disables the apply commands until the next change.
      RecolorSlimStateViewModel.RecolorSlimState.ResetModify();

      // Technic states built from the old yarn carrier data are marked out of date; single
      // patterns without a technic state are skipped.
      foreach (var singlePattern in usedService.AllRegionsRecolor.Order.SinglePatterns)
      {
        if (singlePattern.IsTechnicStateExisting)
        {
          singlePattern.TechnicState.IsOutOfDate = true;
        }
      }
      return true;
    }

    /// <summary>
    /// Set in the constructor and nulled by Cleanup; Init, the command handlers and the tool window
    /// content delegates all read it.
    /// </summary>
    public IUpdateRecolorSlimStateService UpdateRecolorSlimStateService { get; private set; }

    /// <summary>
    /// Fetched from the factory on every read.
    /// </summary>
    public IFancyStitchModeViewModel FancyStitchModeViewModel => ViewModelFactory.ViewModel.Factory.GetFancyStitchModeViewModel();

    /// <summary>
    /// Builds a new list on each read. Whichever way IsRecolorSecureYarnInsertion is set, each item
    /// reaches exactly one of the two Add calls, so the list holds all fancy stitch mode items in
    /// their original order.
    /// </summary>
    public List<IFancyStitchModeItemViewModel> PossibleFancyStitchModeItemViewModels
    {
      get
      {
        var islist = new List<IFancyStitchModeItemViewModel>();
        foreach (var item in FancyStitchModeViewModel.Items)
        {
          if (true /* other version: (item.Value != FancyStitchMode.FancyStitchOrSecureYarnInsertion) (no such mode here) */ && OrderDataViewModel.IsRecolorSecureYarnInsertion)
          {
            islist.Add(item);
          }
          else
          {
            if (!OrderDataViewModel.IsRecolorSecureYarnInsertion)
            {
              islist.Add(item);
            }
          }
        }
        return islist;
      }
    }

    /// <summary>
    /// Raises the notification only when the value really changes.
    /// </summary>
    public bool IsMagazineUsed
    {
      get
      {
        return isMagazineUsed;
      }

      set
      {
        if (IsMagazineUsed != value)
        {
          isMagazineUsed = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// True while a single pattern for technic recolor is held.
    /// </summary>
    public bool IsTechnicStateVisible
    {
      get
      {
        return SinglePatternDataViewModelForTechnicRecolor != null;
      }
    }

    public MainWindowPatternViewModelBase MainWindowPatternViewModel { get; }

    public ISinglePatternDataViewModel SinglePatternDataViewModelForTechnicRecolor { get; private set; }
    /// <summary>
    /// Follows whatever order the recolor state view model points at, so it is not stored here.
    /// </summary>
    public IOrderDataViewModel OrderDataViewModel => RecolorSlimStateViewModel.OrderDataViewModel;


    [NotNull]
    public IRecolorSlimStateViewModel RecolorSlimStateViewModel { get; }

    public ToolWindowMultiSystemYarnCarrierViewModel ToolWindowMultiSystemYarnCarrierViewModel { get; private set; }

    public ToolWindowPlatingYarnCarrierViewModel ToolWindowPlatingYarnCarrierViewModel { get; private set; }

    /// <summary>
    /// Created in InitToolWindows but, unlike the other three tool windows, not added to
    /// ToolWindowItems there.
    /// </summary>
    public ToolWindowYarnCarrierViewModel ToolWindowYarnCarrierViewModel { get; set; }

    public ToolWindowYarnFeedingViewModel ToolWindowYarnFeedingViewModel { get; private set; }

    /// <summary>
    /// Assigned from outside; Cleanup and the refresh command dereference it without a null check.
    /// </summary>
    public DocumentWindowYcViewViewModel DocumentWindowYarnCarrierViewViewModel { get; set; }


    /// <summary>
    /// Must run after Init, since the tool window properties it reads are created there. The colour
    /// parameter window belongs to the main window and is shared with other views.
    /// </summary>
    public void LoadLayoutSettings()
    {
      var toolWindowColorParameterViewModel = MainWindowPatternViewModel.ToolWindowColorParameterViewModel;
      LoadLayoutForToolWindow(toolWindowColorParameterViewModel, 
                              YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo);
      
      var toolWindowMultiSystemYarnCarrierViewModel = ToolWindowMultiSystemYarnCarrierViewModel;
      LoadLayoutForToolWindow(toolWindowMultiSystemYarnCarrierViewModel, 
                              YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo);

      var toolWindowPlatingYarnCarrierViewModel = ToolWindowPlatingYarnCarrierViewModel;
      LoadLayoutForToolWindow(toolWindowPlatingYarnCarrierViewModel,
                              YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo);

     // The yarn carrier window uses the variant that restores position and size but never sets
     // IsOpen.
     LoadLayoutForYcToolWindow(ToolWindowYarnCarrierViewModel,
                              YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo);

      // Only applied once a position or size has been saved; the default (0,0) for both leaves the
      // window at its defaults.
      if ((YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.Position != new Point(0, 0)) || (YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.Size != new Size(0,0)))
      {
        var size = YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.Size;
        // Size is a struct, so this changes a copy, not the stored option. Example: a saved 300 x
        // 200 becomes 304 x 227 for the floating window.
        size.Height += 27;
        size.Width += 4;
        ToolWindowYarnCarrierViewModel.InitialFloatingSize = size;
        ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.IsColorParameterExpanded = YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.WasTableColorParameterExpanded;
        ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.IsYarnMeasureWheelVisible = YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.WasYarnMeasureWheelVisible;
      }

      // A height of 0 means none was saved, so the control keeps its default height.
      if (YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.YcControlHeight != 0)
      {
        ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.YcControlHeight = YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.YcControlHeight;
      }

      var toolWindowYarnFeedingViewModel = ToolWindowYarnFeedingViewModel;
      LoadLayoutForToolWindow(toolWindowYarnFeedingViewModel, 
                              YarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo);
    }

    public void SaveLayout()
    {
      // The layout XML is fetched once and used for every window, so all positions come from the
      // same snapshot.
      var currentLayout = MainWindowPatternViewModel.GetToolWindowLayout();
      
      var toolWindowColorParameterViewModel = MainWindowPatternViewModel.ToolWindowColorParameterViewModel;
      SaveLayoutForToolWindow(currentLayout,
                              toolWindowColorParameterViewModel, 
                              YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo);
      
      var toolWindowMultiSystemYarnCarrierViewModel = ToolWindowMultiSystemYarnCarrierViewModel;
      SaveLayoutForToolWindow(currentLayout,
                              toolWindowMultiSystemYarnCarrierViewModel, 
                              YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo);

      var toolWindowPlatingYarnCarrierViewModel = ToolWindowPlatingYarnCarrierViewModel;
      SaveLayoutForToolWindow(currentLayout,
                              toolWindowPlatingYarnCarrierViewModel,
                              YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo);

      var toolWindowYarnCarrierViewModel = ToolWindowYarnCarrierViewModel;
      // The expander and measure wheel flags are stored whether or not the window is open.
      YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.WasTableColorParameterExpanded =
        ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.IsColorParameterExpanded;
      YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.WasYarnMeasureWheelVisible =
        ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.IsYarnMeasureWheelVisible;
      // The control height is stored only while the properties panel is shown; otherwise the
      // previously saved height is kept.
      if (ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.YarnCarrierPropertiesViewModel.ShowProperties)
      {
        YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.YcControlHeight = ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.YcControlHeight;
      }
      SaveLayoutForToolWindow(currentLayout,
                              toolWindowYarnCarrierViewModel, 
                              YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo);

      var toolWindowYarnFeedingViewModel = ToolWindowYarnFeedingViewModel;
      SaveLayoutForToolWindow(currentLayout,
                              toolWindowYarnFeedingViewModel, 
                              YarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo);
    }

    /// <summary>
    /// Must be called at most once, and only after DocumentWindowYarnCarrierViewViewModel and all
    /// four tool windows exist, since each is dereferenced. The document window is cleaned up
    /// first, then the service and the colour parameter window, then the tool windows and event
    /// handlers.
    /// </summary>
    public void Cleanup()
    {
      DocumentWindowYarnCarrierViewViewModel.Cleanup();
      DocumentWindowYarnCarrierViewViewModel = null;

      UpdateRecolorSlimStateService.Cleanup();

      // The colour parameter window outlives this session, so it is detached from the service and
      // closed instead of being cleaned up.
      MainWindowPatternViewModel.ToolWindowColorParameterViewModel.SetUpdateRecolorSlimStateService(null);
      MainWindowPatternViewModel.ToolWindowColorParameterViewModel.IsOpen = false;

      CleanupYarnCarrierToolWindows();
      MainWindowPatternViewModel.PatternProjectDataViewModel.TableColorViewModel.IsReferencedChanged -= OnTableColorViewModelChanged;

      // Undoes the subscriptions made in the constructor and in Init, so the tables and the order
      // no longer reach this instance.
      RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged -= OnTableYcChangedSubNodeYarnCarrier;
      RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged -= OnTableYcChangedSubNodeTechnicYarn;
      OrderDataViewModel.Changed -= OrderDataViewModelOnChanged;

      ToolWindowPlatingYarnCarrierViewModel    = null;
      ToolWindowMultiSystemYarnCarrierViewModel = null;
      ToolWindowYarnFeedingViewModel = null;
      ToolWindowYarnCarrierViewModel = null;

      UpdateRecolorSlimStateService.Cleanup();
      UpdateRecolorSlimStateService = null;

      SinglePatternDataViewModelForTechnicRecolor = null;
    }

    #endregion
    #region Events

    /// <summary>
    /// Only carrier number and colour changes can change which magazine colours are used; all other
    /// properties are ignored.
    /// </summary>
    void OnTableYcChangedSubNodeYarnCarrier(object sender, EventArgs<IYcDataViewModel, YcProperties> e)
    {
      var argument = e.SecondArgument;

      switch (argument)
      {
        case YcProperties.YarnCarrierNumber:
        case YcProperties.YcColor:
          UpdateMagazineUsage();
          break;
      }
    }
    
    void OnTableYcChangedSubNodeTechnicYarn(object sender, EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties> e)
    {
      var argument = e.SecondArgument;

      switch (argument)
      {
        // other version (no such technic colour properties here):
        // case TableItemRefTechnicColorProperties.BobbinCount:
        // case TableItemRefTechnicColorProperties.SharedByLastRotation:
        //   UpdateMagazineUsage();
        //   break;
      }
    }

    /// <summary>
    /// Sets IsMagazineUsed to true if any yarn carrier colour of the colour table has a Yc table
    /// item with the same key whose technic yarn or carrier is used. Example: colours A and B; A's
    /// item is unused, so false, then B's carrier is used, so true and the loop stops. A colour
    /// with no matching item keeps the previous false, and an empty table gives false.
    /// </summary>
    private void UpdateMagazineUsage()
    {
      var colors = MainWindowPatternViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.Where(itm => itm.ColorType == TableColorTypes.YarnCarrierColor);

      var magUsed = false;
      foreach (var tableItemColor in colors)
      {
        // Matched by key equality; the Yc table holds at most one relevant item per colour key
        // here because FirstOrDefault takes the first.
        var checkColor = RecolorSlimStateViewModel.TableYcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(tableItemColor.Key));
        if (checkColor != null)
        {
          magUsed = checkColor.TechnicYarnDataViewModel.IsUsed || checkColor.YcDataViewModel.IsUsed;
        }

        // Any true result ends the search, so a later unused colour cannot reset the flag.
        if (magUsed)
        {
          break;
        }
      }

      IsMagazineUsed = magUsed;
    }
    
    #endregion
    #region Methods

    /// <summary>
    /// All four tool window properties must be non-null, because each is cleaned up after being
    /// removed from the main window's list.
    /// </summary>
    private void CleanupYarnCarrierToolWindows()
    {
      MainWindowPatternViewModel.ToolWindowItems.Remove(ToolWindowPlatingYarnCarrierViewModel);
      MainWindowPatternViewModel.ToolWindowItems.Remove(ToolWindowMultiSystemYarnCarrierViewModel);
      MainWindowPatternViewModel.ToolWindowItems.Remove(ToolWindowYarnFeedingViewModel);
      MainWindowPatternViewModel.ToolWindowItems.Remove(ToolWindowYarnCarrierViewModel);

      ToolWindowPlatingYarnCarrierViewModel.Cleanup();
      ToolWindowMultiSystemYarnCarrierViewModel.Cleanup();
      ToolWindowYarnFeedingViewModel.Cleanup();
      ToolWindowYarnCarrierViewModel.Cleanup();
    }

    /// <summary>
    /// Each tool window gets a delegate instead of a ready content view model. The plating and
    /// multi-system tables are captured into locals here, while
    /// UpdateRecolorSlimStateService.YcViewBusiness is read through this instance when a delegate
    /// runs, so a delegate run after Cleanup would find no service.
    /// </summary>
    private void InitToolWindows()
    {
      // The SerializationId is the key that TryGetSizeFromDocking compares with the layout XML, so
      // changing it loses saved positions for this window.
      var toolWindowYarnCarrierViewModel = new ToolWindowYarnCarrierViewModel(MainWindowPatternViewModel, () => new YarnCarrierControlViewModel(RecolorSlimStateViewModel, UpdateRecolorSlimStateService))
                                           {
                                             Icon16               = "Yarncarriers16",
                                             TitleTranslationKey  = "TitleYarnCarrier2TrackDialog",
                                             SerializationId      = new Guid("61909246DFC74C6FA6BC5C4BC5665B88")
                                           };

      ToolWindowYarnCarrierViewModel = toolWindowYarnCarrierViewModel;

      // Plating and multi-system tables come from the recolor slim state, not from the order's own
      // tables.
      var platingYarnCarrierTable = RecolorSlimStateViewModel.TablePlatingYarnCarrierViewModel;
      var toolWindowPlatingYarnCarrierViewModel = new ToolWindowPlatingYarnCarrierViewModel(MainWindowPatternViewModel,
                                                                                            () => new TablePlatingYarnCarrierControlViewModel(RecolorSlimStateViewModel.OrderDataViewModel,
                                                                                                                                              platingYarnCarrierTable,
                                                                                                                                              UpdateRecolorSlimStateService.YcViewBusiness))
                                                  {
                                                    Icon16                  = "YarnCarrierPlating16",
                                                    TitleTranslationKey     = "PlatingYarnCarrierRelationToolWindowTitle",
                                                    SerializationId         = new Guid("61909246DFC74C6FA6BC5C4BC5665B84"),
                                                    IsFloating              = true,
                                                    ContainerDockedSize     = new Size(328, 248),
                                                  };

      ToolWindowPlatingYarnCarrierViewModel = toolWindowPlatingYarnCarrierViewModel;

      MainWindowPatternViewModel.ToolWindowItems.Add(toolWindowPlatingYarnCarrierViewModel);

      var multisystemTable = RecolorSlimStateViewModel.TableMultiSystemYarnCarrierViewModel;
      var toolWindowMultiSystemYarnCarrierViewModel = new ToolWindowMultiSystemYarnCarrierViewModel(MainWindowPatternViewModel,
                                                                                           () => new TableMultiSystemYarnCarrierControlViewModel(RecolorSlimStateViewModel.OrderDataViewModel,
                                                                                                                                              multisystemTable, 
                                                                                                                                              UpdateRecolorSlimStateService.YcViewBusiness))
                                                  {
                                                    Icon16 = "MultiSystemColorBase16_Checked",
                                                    TitleTranslationKey = "MultiSystemYarnCarrierRelationToolWindowTitle",
                                                    SerializationId = new Guid("61909246DFC74C6FA6BC5C4BC5665B82"),
                                                    IsFloating = true,
                                                    ContainerDockedSize = new Size(328, 248),
                                                  };

      ToolWindowMultiSystemYarnCarrierViewModel = toolWindowMultiSystemYarnCarrierViewModel;

      MainWindowPatternViewModel.ToolWindowItems.Add(toolWindowMultiSystemYarnCarrierViewModel);

      // The yarn feeding table is taken from the order data view model, unlike the two tables
      // above.
      var yarnFeedingTable = OrderDataViewModel.TableYarnFeedingViewModel;
      var toolWindowYarnFeedingViewModel = new ToolWindowYarnFeedingViewModel(MainWindowPatternViewModel, () => new TableYarnFeedingControlViewModel(yarnFeedingTable, 
                                                                                                                                                  RecolorSlimStateViewModel.OrderDataViewModel))
                                           {
                                             Icon16 = "Dummy16",
                                             TitleTranslationKey = "YcReportToolWindowTitle",
                                             SerializationId = new Guid("61909246DFC74C6FA6BC5C4BC5665B86"),
                                             IsFloating = true,
                                             ContainerDockedSize = new Size(605, 248)
                                           };

      ToolWindowYarnFeedingViewModel = toolWindowYarnFeedingViewModel;

      MainWindowPatternViewModel.ToolWindowItems.Add(toolWindowYarnFeedingViewModel);
    }
    
    private void Init()
    {
      // Tool windows are created before the event hooks so the handlers never see them missing.
      InitToolWindows();

      // Colour reference changes only re-raise IsMagazineUsed; see OnTableColorViewModelChanged.
      MainWindowPatternViewModel.PatternProjectDataViewModel.TableColorViewModel.IsReferencedChanged += OnTableColorViewModelChanged;

      // Gives the shared colour parameter window this session's service; Cleanup passes null
      // again.
      MainWindowPatternViewModel.ToolWindowColorParameterViewModel.SetUpdateRecolorSlimStateService(UpdateRecolorSlimStateService);
      OrderDataViewModel.Changed += OrderDataViewModelOnChanged;
    }

    /// <summary>
    /// Only a change of the recolor fancy mode refreshes the fancy stitch mode list; other order
    /// changes are ignored.
    /// </summary>
    private void OrderDataViewModelOnChanged(object sender, EventArgs<OrderDataProperties> e)
    {
      if (e.Argument == OrderDataProperties.RecolorFancyMode)
      {
        OnPropertyChanged(() => PossibleFancyStitchModeItemViewModels);
      }
    }

    /// <summary>
    /// Raises a notification for the stored IsMagazineUsed value; the value itself is recomputed
    /// only in UpdateMagazineUsage.
    /// </summary>
    void OnTableColorViewModelChanged(object sender, EventArgs<ITableItemColorViewModel, bool> e)
    {
      OnPropertyChanged(() => IsMagazineUsed);
    }

    /// <summary>
    /// Restores floating mode, position and size only when a size was saved and both coordinates
    /// are strictly positive; for example, a saved position of (0, 150) keeps the defaults. IsOpen
    /// is restored in every case.
    /// </summary>
    private void LoadLayoutForToolWindow(ToolWindowViewModelBase  toolWindowViewModel,
                                         IToolWindowLayoutInfo    toolWindowLayoutInfo)
    {
      // Size.IsEmpty is true only for Size.Empty, so a saved 0 x 0 size still passes this check.
      if (!toolWindowLayoutInfo.Size.IsEmpty)
      {
        if ((toolWindowLayoutInfo.Position.X > 0) && (toolWindowLayoutInfo.Position.Y > 0))
        {
          toolWindowViewModel.OpenFloating         = toolWindowLayoutInfo.IsFloating;
          toolWindowViewModel.InitialFloatingPoint = toolWindowLayoutInfo.Position;
          toolWindowViewModel.InitialFloatingSize  = toolWindowLayoutInfo.Size;
        }
      }
      toolWindowViewModel.IsOpen = toolWindowLayoutInfo.IsOpen;
    }

    /// <summary>
    /// Same restore rules as LoadLayoutForToolWindow but leaves IsOpen untouched, so opening the
    /// yarn carrier window is left to other code.
    /// </summary>
    private void LoadLayoutForYcToolWindow(ToolWindowViewModelBase toolWindowViewModel,
                                         IToolWindowLayoutInfo toolWindowLayoutInfo)
    {
      if (!toolWindowLayoutInfo.Size.IsEmpty)
      {
        if ((toolWindowLayoutInfo.Position.X > 0) && (toolWindowLayoutInfo.Position.Y > 0))
        {
          toolWindowViewModel.OpenFloating = toolWindowLayoutInfo.IsFloating;
          toolWindowViewModel.InitialFloatingPoint = toolWindowLayoutInfo.Position;
          toolWindowViewModel.InitialFloatingSize = toolWindowLayoutInfo.Size;
        }
      }
    }

    /// <summary>
    /// Position, size and floating flag are updated only when the window is found in a floating
    /// layout host; IsOpen is always stored, so a closed window keeps its last position and size.
    /// </summary>
    private void SaveLayoutForToolWindow(XElement                 currentLayout,
                                         ToolWindowViewModelBase  toolWindowViewModel,
                                         IToolWindowLayoutInfo    toolWindowLayoutInfo)
    {
      if (TryGetSizeFromDocking(currentLayout, toolWindowViewModel, out var dockingSize, out var dockingPoint))
      {
        toolWindowLayoutInfo.Position = dockingPoint;

        // The size parsed from the layout is not used; the stored size is the view model's actual
        // width and height.
        var size = new Size(toolWindowViewModel.ActualWidth, toolWindowViewModel.ActualHeight);
        toolWindowLayoutInfo.Size = size;
        toolWindowLayoutInfo.IsFloating = toolWindowViewModel.IsFloating;
      }

      toolWindowLayoutInfo.IsOpen = toolWindowViewModel.IsOpen;
    }

    /// <summary>
    /// Finds a window's floating location in two steps. First, the ToolWindow element whose
    /// SerializationId equals the view model's SerializationString gives a UniqueId. Second, a
    /// RaftingHost with a UIElement of that UniqueId in one of its children gives the host's
    /// Location and Size. Example: a host with Location "10,20" and Size "300,200" yields (10,20)
    /// and 300 x 200.
    /// </summary>
    private bool TryGetSizeFromDocking(XElement                 currentLayout, 
                                       DockingViewModelBase     dockingViewModelBase,
                                       out Size                 dockingSize,
                                       out Point                dockingPoint)
    {
      dockingSize  = Size.Empty;
      dockingPoint = new Point();

      // A missing view model or layout gives false with the default outputs, so callers skip the
      // position update.
      if ((dockingViewModelBase == null) || (currentLayout == null))
      {
        return false;
      }

      // Closed windows are not looked up, so their saved layout stays as it was.
      if (!dockingViewModelBase.IsOpen)
      {
        return false;
      }

      var uniqueId = Guid.Empty.ToString();

      var uniqueIdFound = false;
      // A layout without a ToolWindows element gives null here, and the lookup ends with false.
      var toolWindowElements = currentLayout.Element(ActiProLayoutToolWindowContainerElementName)?.Elements(ActiProLayoutToolWindowElementName);
      if (toolWindowElements != null)
      {
        foreach (var element in toolWindowElements)
        {
          var serializationIdAttribute = element.Attribute(ActiProLayoutSerializationIdAttribute);
          if (serializationIdAttribute != null)
          {
            // The first matching element with a UniqueId wins; a match without one is skipped and
            // the search goes on.
            if (serializationIdAttribute.Value == dockingViewModelBase.SerializationString)
            {
              var uniqueIdAttribute = element.Attribute(ActiProLayoutUniqueIdAttribute);
              if (uniqueIdAttribute != null)
              {
                uniqueId      = uniqueIdAttribute.Value;
                uniqueIdFound = true;
                break;
              }
            }
          }
        }
      }

      if (!uniqueIdFound)
      {
        return false;
      }

      // Without rafting hosts the window has no floating location to read.
      var raftingHosts = currentLayout.Element( ActiProLayoutRaftingHostContainerElementName)?.Elements(ActiProLayoutRaftingHostElementName);
      if (raftingHosts == null)
      {
        return false;
      }

      foreach (var element1 in raftingHosts)
      {
        foreach (var element2 in element1.Elements())
        {
          foreach (var element3 in element2.Elements(ActiProLayoutUiElementElementName))
          {
            var uniqueIdAttribute = element3.Attribute(ActiProLayoutUniqueIdAttribute);
            if (uniqueIdAttribute != null && (uniqueIdAttribute.Value == uniqueId))
            {
              // Location and Size are read from the outer host, not from the UIElement that
              // matched.
              var locationAttribute = element1.Attribute(ActiProLayoutLocationAttribute);
              var sizeAttribute = element1.Attribute(ActiProLayoutSizeAttribute);
              // This break only leaves the innermost loop, so other children and hosts are still
              // searched.
              if ((locationAttribute == null) || (sizeAttribute == null))
              {
                break;
              }

              // Both attributes are parsed by the WPF Parse methods and returned only after both
              // succeed.
              dockingSize  = Size.Parse(sizeAttribute.Value);
              dockingPoint = Point.Parse(locationAttribute.Value);
              return true;
            }
          }
        }
      }

      return false;
    }

    private bool OnOpenYcDebugViewCommandCanExecute(object obj)
    {
      if (UpdateRecolorSlimStateService?.AllRegionsRecolor != null)
      {
        return true;
      }
      return false;
    }

    private void OnOpenYcDebugViewCommandExecute()
    {
      MessageBox.Show("TestYcViewNativeConsole.exe is only in the debug build available", "OnOpenYcDebugViewCommandExecute()");
    }

    private void OnApplyAndCloseYcViewCommandExecute()
    {
      // Cancel in the dialog returns false here, which keeps the view open.
      var sucess = ApplyYarnCarrierDefinition(showCancelButton:true);
      // Runs even when the apply step was cancelled, because both results are computed before they
      // are tested.
      var check    = CheckTrackAssignmentForErrors();

      // The view closes only when the apply step was not cancelled and the track assignment check
      // passed.
      if (sucess && check)
      {
        CleanupYarnCarrierDefinitionState();
        CloseYcViews();
      }
    }
    
    /// <summary>
    /// Closes without applying; CleanupYarnCarrierDefinitionState removes the recolor slim state,
    /// so the unapplied changes are dropped.
    /// </summary>
    private void OnCancelYarnCarrierDefinitionViewCommandExecute()
    {
      CleanupYarnCarrierDefinitionState();
      CloseYcViews();
    }

    private bool OnApplyYcViewCommandCanExecute(object obj)
    {
      return RecolorSlimStateViewModel.IsOutOfDate == false
             && RecolorSlimStateViewModel.RecolorSlimState.IsModified
             && (true /* other version: RecolorSlimStateViewModel.StateInformation != RecolorSlimStateInformation.NotAllYarnCarriersHaveTracks (no such state information here) */);
    }

    /// <summary>
    /// Checks the track assignment against the first single pattern's design state. The order must
    /// have at least one single pattern, because First throws on an empty sequence. Returns the
    /// check result and stores error messages in the state when the check fails.
    /// </summary>
    private bool CheckTrackAssignmentForErrors()
    {
      var domainService = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

      domainService.State = OrderDataViewModel.SinglePatterns.First().DesignState;

      IList<EvidenceMessage> evidenceErrorMessages = new List<EvidenceMessage>();
      // Only the result and the collected messages are used; the out values are ignored.
      var checkResult = domainService.CheckTrackAssignment(out var checkTrackAssignmentErrorKind,
                                                           out var addinfo,
                                                           out var possibleIncorrectItem,
                                                           out var possibleCorrectItem,
                                                           evidenceErrorMessages);

      // Evidence messages are replaced only on a failed check that produced messages, so a passing
      // check leaves earlier messages in place.
      if ((checkResult == false) && (OrderDataViewModel.RecolorSlimState != null) && evidenceErrorMessages.Any())
      {
        OrderDataViewModel.RecolorSlimState.EvidenceMessages = evidenceErrorMessages.Select(evidenceMessage => evidenceMessage.Data).ToArray();
      }

      return checkResult;
    }

    /// <summary>
    /// Both results are ignored because the view stays open either way; the check only refreshes
    /// the evidence messages.
    /// </summary>
    private void OnApplyYcViewCommandExecute()
    {
      ApplyYarnCarrierDefinition(showCancelButton: false);
      CheckTrackAssignmentForErrors();
    }

    private bool OnRefreshYcViewCommandCanExecute(object obj)
    {
      return RecolorSlimStateViewModel.IsOutOfDate;
    }

    private void OnRefreshYcViewCommandExecute()
    {
      // If the document window has no Yc view, nothing is synchronized, but the selection is still
      // cleared.
      DocumentWindowYarnCarrierViewViewModel.YcViewViewModel?.SynchronizeWithDesignStateCommand.Execute();
      ClearYarnCarrierSelectedElements();
    }
    
    /// <summary>
    /// Rebuilds the allocation from scratch. The service is reinitialized, its messages are copied
    /// into the state and the transaction client is updated before FireFinishChangesEvent, so
    /// listeners see the new messages; then the track table and selections are emptied.
    /// </summary>
    private void OnStartYarnCarrierDefinitionViewCommandExecute()
    {
     var service = UpdateRecolorSlimStateService;
     service.AllRegionsRecolor.ReInit();
     service.UpdateMessages();

     if (OrderDataViewModel.RecolorSlimState != null)
     {
      // A null message sequence leaves the existing evidence messages unchanged.
      var _messages = service.Messages?.ToList();
      if (_messages != null)
      {
       OrderDataViewModel.RecolorSlimState.EvidenceMessages = _messages.Select(evidenceMessage => evidenceMessage.Data).ToArray();
      }
      OrderDataViewModel.RecolorSlimState?.UpdateTransactionClient();
     }

     // Fired before the track table is cleared, as in the allocate and shift commands.
     service.FireFinishChangesEvent();

     var toolWindowContentViewModel = ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel;
     toolWindowContentViewModel.YarnCarriersDataViewModel.YcDomainViewModel.ResetSenInformation();

     // The items are copied first so that RemoveItem does not change the sequence being
     // enumerated.
     var removeTrackedItems = OrderDataViewModel.TableYcTrackViewModel.Items.ToList();
     foreach (var itemYcTrackViewModel in removeTrackedItems)
     {
      OrderDataViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrackViewModel);
     }

     ClearYarnCarrierSelectedElements();
    }
    
    /// <summary>
    /// Reassigns carriers and then follows the same sequence as the start command: store messages,
    /// fire the event, reset the control information, empty the track table and clear selections.
    /// </summary>
    private void OnAllocateYarnCarrierToTrackCommandExecute()
    {
     var service = UpdateRecolorSlimStateService;

     service.AllRegionsRecolor.ReassignYarnCarriers();

     if (OrderDataViewModel.RecolorSlimState != null)
     {
      // Messages() is copied even when empty, so earlier evidence messages are always replaced.
      OrderDataViewModel.RecolorSlimState.EvidenceMessages = service.AllRegionsRecolor.Messages().Select(evidenceMessage => evidenceMessage.Data).ToArray();
      OrderDataViewModel.RecolorSlimState?.UpdateTransactionClient();
     }

     service.FireFinishChangesEvent();

     var toolWindowContentViewModel = ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel;
     toolWindowContentViewModel.YarnCarriersDataViewModel.YcDomainViewModel.ResetSenInformation();

     var removeTrackedItems = OrderDataViewModel.TableYcTrackViewModel.Items.ToList();
     foreach (var itemYcTrackViewModel in removeTrackedItems)
     {
      OrderDataViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrackViewModel);
     }

     ClearYarnCarrierSelectedElements();
    }
    
    private void OnReallocateTechnicYarnPresetCommandExecute()
    {
      var orderDataViewModel = OrderDataViewModel;

      // Two paths. With an AllRegionsRecolor object the preset is applied there and
      // evidenceMessages stays null, so the stored messages are not touched. Without one, a
      // resolved IApplyTechnicPreset runs on the order's recolor slim state and its messages are
      // stored.
      var allRegionsService = UpdateRecolorSlimStateService.AllRegionsRecolor;
      IEnumerable<EvidenceMessage> evidenceMessages = null;
      if (allRegionsService != null)
      {
        allRegionsService.ApplyTechnicPreset();
      }
      else
      {
        // This path needs OrderDataViewModel.RecolorSlimState to be set, since the preset runs on
        // it.
        var applyTechnicPreset = DependencyInjectionFactory.GetInstance<IApplyTechnicPreset>();
        applyTechnicPreset.SetStateData(orderDataViewModel.RecolorSlimState);
        applyTechnicPreset.Run(/* cleanUp: false - other version: no clean-up option here */);
        evidenceMessages = applyTechnicPreset.GetMessages();
      }

      if ((OrderDataViewModel.RecolorSlimState != null) && (evidenceMessages != null))
        {
        OrderDataViewModel.RecolorSlimState.EvidenceMessages = evidenceMessages.Select(evidenceMessage => evidenceMessage.Data).ToArray();
      }

      // Reset before the track table is cleared and, unlike the other allocation commands, before
      // the finish event is fired at the very end.
      ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel.YarnCarriersDataViewModel.YcDomainViewModel.ResetSenInformation();

      // Delete everying from the Tracking-View
      var tracks = OrderDataViewModel.TableYcTrackViewModel.Items.ToList();
      foreach (var trackGridItemModel in tracks)
      {
        OrderDataViewModel.TableYcTrackViewModel.RemoveItem(trackGridItemModel);
      }

      // Fired last here, after the track table is emptied, while the start, allocate and shift
      // commands fire it before.
      UpdateRecolorSlimStateService.FireFinishChangesEvent();
    }
    /// <summary>
    /// Only the out-of-date flag is checked; the command parameter is ignored.
    /// </summary>
    private bool CanExecuteYarnCarrierCommands(object obj)
    {
      return RecolorSlimStateViewModel.IsOutOfDate == false
             && (true /* other version: RecolorSlimStateViewModel.StateInformation != RecolorSlimStateInformation.NotAllYarnCarriersHaveTracks (no such state information here) */);
    }

    private void OnShiftYcToMagazineCommandExecute()
    {
      var allRegionsRecolor = UpdateRecolorSlimStateService.AllRegionsRecolor;
      // Without an AllRegionsRecolor object nothing is recolored, but the selection is still
      // cleared.
      if (allRegionsRecolor != null)
      {
        allRegionsRecolor.RecolorYarnCarriersToMagazine();
        // Messages are written only when there are some, so a successful shift keeps earlier
        // messages.
        if (allRegionsRecolor.Messages().Any())
        {
          // The messages go to the recolor slim state of the service's own order, not the one
          // reached through OrderDataViewModel.
          if (allRegionsRecolor.Order.RecolorSlimState != null)
          {
            allRegionsRecolor.Order.RecolorSlimState.EvidenceMessages = allRegionsRecolor.Messages().Select(evidenceMessage => evidenceMessage.Data).ToArray();
          }
        }

        UpdateRecolorSlimStateService.FireFinishChangesEvent();

        var toolWindowContentViewModel = ToolWindowYarnCarrierViewModel.ToolWindowContentViewModel;
        toolWindowContentViewModel.YarnCarriersDataViewModel.YcDomainViewModel.ResetSenInformation();

        var removeTrackedItems = OrderDataViewModel.TableYcTrackViewModel.Items.ToList();
        foreach (var itemYcTrackViewModel in removeTrackedItems)
        {
          OrderDataViewModel.TableYcTrackViewModel.RemoveItem(itemYcTrackViewModel);
        }
      }

      ClearYarnCarrierSelectedElements();
    }

    /// <summary>
    /// Opening and closing are left to the main window's Toggle; a null parameter does nothing.
    /// </summary>
    private void OnToggleToolWindowCommandExecute(IToolWindowViewModel toolWindowViewModel)
    {
      if (toolWindowViewModel != null)
      {
        MainWindowPatternViewModel.Toggle(toolWindowViewModel);
      }
    }

    private void OnToggleInnerDocumentWindowCommandExecute(IToolWindowViewModel toolWindowViewModel)
    {
      // Parameters that are not ToolWindowViewModelBase are ignored.
      if (toolWindowViewModel is not ToolWindowViewModelBase toolWindowModelBase)
      {
        return;
      }

      // An open window is hidden; a closed one is shown.
      if (toolWindowModelBase.IsOpen /* other version: State != ToolItemState.Hidden; a hidden tool window is closed here */)
      {
        toolWindowModelBase.Hide();
      }
      else
      {
        // After Show, the floating state is set from IsAlwaysFloatingAutoHideBehavior, so showing
        // can override a docked state.
        toolWindowModelBase.Show();
        toolWindowModelBase.IsFloating = toolWindowModelBase.IsAlwaysFloatingAutoHideBehavior;
      }
    }

    #endregion
  }
}
