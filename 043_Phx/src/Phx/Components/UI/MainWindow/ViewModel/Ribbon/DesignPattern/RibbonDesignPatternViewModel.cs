/*
 * Holds the ribbon commands for the design-pattern main window and the handlers that act on the
 * parent's pattern project data. The constructor builds each command with its translation keys,
 * image keys, an optional hotkey and an optional can-execute predicate. Most predicates and
 * handlers read the current single pattern through SelectedSinglePatternDataViewModel, which
 * forwards to the pattern collection, so a command's enabled state follows whichever pattern the
 * collection marks as current. Handlers open views through the view manager service, show dialogs
 * resolved from DependencyInjectionFactory, run design-pattern checks, or pass work to application
 * services for saving, importing and exporting. InitSinglePatternManagement has to run after the
 * parent's order tool window exists: it wires the management view models and turns the
 * collection's current-pattern change into a property change notification.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.DesignPattern
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Threading.Tasks;
  using System.Windows;

  using ActiproSoftware.Windows.Controls.Docking;

  using Microsoft.WindowsAPICodePack.Dialogs;
  using Microsoft.WindowsAPICodePack.Shell;

  using Phx.Business;
  using Phx.Common.Constant;
  using Phx.Components.Business;
  using Phx.Components.Business.ApplicationStatistics;
  using Phx.Components.Business.DeviceAttributes;
  using Phx.Components.Business.IDrawingAttribute;
  using Phx.Components.Business.Import;
  using Phx.Components.Business.Import.Steps;
  using Phx.Components.Business.IRhopo;
  using Phx.Components.Business.Localizing;
  using Phx.Components.ColorPallette;
  using Phx.Components.Data;
  using Phx.Components.Infrastructure;
  using Phx.Components.ViewModelFactory.PatternProject;
  using Phx.Components.ViewModelFactory.PatternProject.Status;
  using Phx.Components.ViewModelFactory.PatternProject.ToolWindow;
  using Phx.Components.ViewModelFactory.VmControls.Button;
  using Phx.ColorComponents;
  using Phx.ColorComponents.ColorPallet.Presenter;
  using Phx.DependencyInjection;
  using Phx.YarnColorScheme.Business.Presenter;
  using Phx.Components.Data.PatternData;
  using Phx.Components.Data.PatternData.KnittingElements;
  using Phx.Components.Data.PatternData.PatternProject;
  using Phx.Components.Data.PatternData.State;
  using Phx.Components.Infrastructure.ErrorManagement;
  using Phx.Components.Technic;
  using Phx.Components.UI.ApplicationService;
  using Phx.Components.UI.ApplicationService.Services;
  using Phx.Components.UI.BasicControls.ActionCommands;
  using Phx.Components.UI.BasicControls.BaseClasses;
  using Phx.Components.UI.FabricView.Common;
  using Phx.Components.ViewModelFactory;
  using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
  using Phx.Components.UI.Dialogs;
  using Phx.Components.UI.Dialogs.Common.ProgressBar;
  using Phx.Components.UI.Dialogs.Pattern.CreatePatternFromDesign;
  using Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImages;
  using Phx.Components.UI.Dialogs.Pattern.ResizePattern;
  using Phx.Components.UI.Dialogs.Shape.ExportShape;
  using Phx.Components.UI.Dialogs.Shape.EditShape;
  using Phx.Components.UI.MainWindow.ViewModel.MainWindow.DesignPattern;
  using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
  using Phx.Components.UI.VmControls.Pattern.PatternManagement;
  using Phx.Components.UI.VmControls.Pattern.PatternProperties;
  using Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement;
  using Phx.Components.UI.VmControls.Pattern.SinglePatternManagement;
  using Phx.Components.BusinessServices.Shape;
  using Phx.Common;
  using System.IO;
  using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
  using Phx.Components.UI.MainWindow.ViewModel.Ribbon;
  using Phx.Serializer.Technic.Kit;
  using Phx.Components.UI.Dialogs.Common;
  using Phx.Translation;
  using Phx.Components.ViewModelFactory.Option;
  using Phx.Components.UI.MainWindow.View.Resources;
  using Phx.Extensions;
  using Phx.Components.ViewModelFactory.Elements;
  using Phx.Components.BusinessServices.YC_New.SectorInversion;
  using Phx.Components.UI.Dialogs.Shape.MatchSize;
  using Phx.Components.Business.RasterSearch;
  using Phx.Serializer.Technic.Ilb;
  using Phx.Components.Data.PatternData.Pattern;

  /// <summary>
  /// Gets ParentViewModel from the base constructor and binds the two tool-window commands to the
  /// inherited OnToggleToolWindowCommandExecute. Save and save-as are overridden here to go through
  /// the project service.
  /// </summary>
  public class RibbonDesignPatternViewModel : RibbonViewModelBase
  {
    #region Constructor

    /// <summary>
    /// The base constructor runs first and stores parentViewModel, so ParentViewModel can already
    /// be used when PatternPropertiesViewModel is built from its PatternProjectDataViewModel. Each
    /// command pairs a handler with an optional can-execute predicate. The object initializers then
    /// set translation keys for label and screen tip, small and large image keys, and for some
    /// commands a hotkey read from the main-window hotkey configuration.
    /// </summary>
    public RibbonDesignPatternViewModel(MainWindowDesignPatternViewModel parentViewModel)
      : base(parentViewModel)
    {
      PatternPropertiesViewModel = new PatternPropertiesViewModel(ParentViewModel.PatternProjectDataViewModel);

      // This is a generic command, so the tool window view model comes in as the command parameter
      // and is passed to OnToggleToolWindowCommandExecute. ShowYcReportCommand uses the same
      // handler, and only the parameter decides which window toggles.
      ShowPatternConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
      {
        LabelTranslationKey = "ShowPatternConfigurationRibbonCommand",
        ScreenTipDescriptionTranslationKey = "ShowPatternConfigurationRibbonCommandTooltip",
        ScreenTipHeaderTranslationKey = "ShowPatternConfigurationRibbonCommandTooltipHeader",
        ImageSourceSmallKey = "Configuration16",
        ImageSourceLargeKey = "Configuration32",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ConfigurationToolWindow, typeof(IHotkeyConfigurationMainWindowViewModel)),
      };

      // Enabled only while the collection has a current single pattern, through
      // HasSelectedSinglePattern. Its hotkey is taken from the import pattern menu action.
      ImportSetupCommand = new ActionRibbonCommand(OnImportSetupCommandExecute, HasSelectedSinglePattern)
      {
        LabelTranslationKey = "ImportSetup",
        ScreenTipDescriptionTranslationKey = "ImportSetupTooltip",
        ScreenTipHeaderTranslationKey = "ImportSetupTooltipHeader",
        ImageSourceSmallKey = "ImportSetup16",
        ImageSourceLargeKey = "ImportSetup32",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ImportPatternMenu, typeof(IHotkeyConfigurationMainWindowViewModel)),
        
      };

      // Has no can-execute predicate, so importing is offered even when no single pattern is
      // selected. The handler works on the whole project.
      ImportPatternCommand = new ActionRibbonCommand(OnImportPatternCommandExecute)
      {
        ScreenTipDescriptionTranslationKey = "BackstageTab_ImportDesignPatternCommand_ScreenTip",
        ScreenTipHeaderTranslationKey = "ImportPatternTooltipHeader",
        LabelTranslationKey = "BackstageTab_ImportDesignPatternCommand_Label",
        ImageSourceSmallKey = "ImportSpfM1_V216",
        ImageSourceLargeKey = "ImportSpfM1_V216",
      };

      // Has no predicate. The handler itself checks the collection and its Sintral files before
      // asking for a target file.
      CreatePatternReportCommand = new ActionRibbonCommand(OnCreatePatternReportCommandExecute)
      {
        LabelTranslationKey = "CreatePatternReport",
        ScreenTipDescriptionTranslationKey = "CreatePatternReportTooltip",
        ScreenTipHeaderTranslationKey = "CreatePatternReportTooltipHeader",
        ImageSourceSmallKey = "ExportReport16",
        ImageSourceLargeKey = "ExportReport32",
      };

      // Needs a current single pattern. The handler registers the expanded state before it opens
      // the raster view on it.
      ShowSymbolViewExpandedStateCommand = new ActionRibbonCommand(OnShowSymbolViewExpandedStateCommandExecute, HasSelectedSinglePattern)
      {
        LabelTranslationKey = "OpenSymbolViewRibbonCommand",
        ScreenTipDescriptionTranslationKey = "OpenSymbolViewRibbonCommandTooltip",
        ScreenTipHeaderTranslationKey = "OpenSymbolViewRibbonCommandTooltipHeader",
        ImageSourceSmallKey = "SymbolViewExp16",
        ImageSourceLargeKey = "SymbolViewExp32",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSymbolView, typeof(IHotkeyConfigurationMainWindowViewModel)),
      };

      // Has no predicate. OnShowRasterViewDesignStateCommandExecute does its own null check on the
      // selection instead.
      ShowRasterViewDesignStateCommand = new ActionRibbonCommand(OnShowRasterViewDesignStateCommandExecute)
      {
        LabelTranslationKey = "ShowBaseStateViewRibbonCommand",
        ScreenTipDescriptionTranslationKey = "ShowBaseStateViewRibbonCommandTooltip",
        ImageSourceSmallKey = "BaseState16",
        ImageSourceLargeKey = "BaseState32",
      };

      // Sets a fixed Label instead of a LabelTranslationKey, so its caption does not come from the
      // translation keys the other commands use.
      ShowFabricViewExpandedStateCommand = new ActionRibbonCommand(OnShowFabricViewExpandedStateCommandExecute, HasSelectedSinglePattern)
      {
        ScreenTipDescriptionTranslationKey = "OpenFabricViewRibbonCommandTooltip",
        ScreenTipHeaderTranslationKey = "OpenFabricViewRibbonCommandTooltipHeader",
        ImageSourceSmallKey = "FabricViewColExp16",
        ImageSourceLargeKey = "FabricViewColExp32",
        Label = "Alte FabricView",
      };

      // Its predicate simply forwards to HasSelectedSinglePattern, so it is enabled under the same
      // condition as the older fabric view command. Its handler opens the view behind a progress
      // dialog.
      ShowFabricView2ExpandedStateCommand = new ActionRibbonCommand(OnShowFabricView2ExpandedStateCommandExecute, OnShowFabricView2ExpandedStateCommandCanExecute)
      {
        LabelTranslationKey = "OpenFabricViewRibbonCommand",
        ScreenTipDescriptionTranslationKey = "OpenFabricViewRibbonCommandTooltip",
        ScreenTipHeaderTranslationKey = "OpenFabricViewRibbonCommandTooltipHeader",
        ImageSourceSmallKey = "FabricViewColExp16",
        ImageSourceLargeKey = "FabricViewColExp32",
        HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenFabricView, typeof(IHotkeyConfigurationMainWindowViewModel)),
      };

      // Requires a current single pattern whose knit program reports an existing Sintral file. See
      // OnCreateSintralJacquardSetupFilesCommandCanExecute.
      CreateSintralJacquardSetupFilesCommand = new ActionRibbonCommand(OnCreateSintralJacquardSetupFilesCommandExecute, OnCreateSintralJacquardSetupFilesCommandCanExecute)
      {
        LabelTranslationKey = "CreateSinJacSetFile_M1ComponentGroup",
        ScreenTipDescriptionTranslationKey = "CreateSinJacSetFile_M1ComponentGroupTooltip",
        ScreenTipHeaderTranslationKey = "CreateSinJacSetFile_M1ComponentGroupTooltipHeader",
        ImageSourceSmallKey= "FileSaveToMachineColored16",
        ImageSourceLargeKey = "FileSaveToMachine32",
      };

      ShowYcReportCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
      {
        LabelTranslationKey = "MainWindowPattern_ShowYcReport",

        ScreenTipDescriptionTranslationKey = "YcReportToolWindowTitle_ToolTip",

        ImageSourceSmallKey = "YcReport2_16",
        ImageSourceLargeKey = "YcReport2_16",
      };

      // The next four check and estimation commands all use HasSelectedSinglePattern, because
      // their handlers read SelectedSinglePatternDataViewModel.SinglePattern directly.
      CheckFlottJacquardForLongDistancesCommand = new ActionRibbonCommand(OnCheckFlottJacquardForLongDistancesCommandExecute,
        HasSelectedSinglePattern)
      {
        LabelTranslationKey = "MainWindowPattern_CheckFlottJacquard",
        ScreenTipDescriptionTranslationKey = "MainWindowPattern_CheckFlottJacquard",

        ImageSourceSmallKey = "CheckJacFlott16",
        ImageSourceLargeKey = "CheckJacFlott16",
      };

      CheckIkatPlatingForLongDistancesCommand = new ActionRibbonCommand(OnCheckIkatPlatingForLongDistancesCommandExecute, HasSelectedSinglePattern)
      {
        LabelTranslationKey = "MainWindowPattern_CheckIkatPlating",
        ScreenTipDescriptionTranslationKey = "MainWindowPattern_CheckIkatPlating",
        ImageSourceSmallKey = "CheckiKat16",
        ImageSourceLargeKey = "CheckiKat16",
      };

      CheckNoOfRequiredYarnCarriersCommand = new ActionRibbonCommand(OnCheckNoOfRequiredYarnCarriersCommandExecute, HasSelectedSinglePattern)
      {
        LabelTranslationKey = "MainWindowPatternCommand_CheckNoOfRequiredYarnCarriers",
        ScreenTipDescriptionTranslationKey = "MainWindowPatternCommand_CheckNoOfRequiredYarnCarriersTooltip",
        ImageSourceSmallKey = "CheckFdfCounts16",
        ImageSourceLargeKey = "CheckFdfCounts16",
      };

      KnittingTimeEstimationCommand = new ActionRibbonCommand(
        OnKnittingTimeEstimationCommandExecute,
        HasSelectedSinglePattern)
      {
        LabelTranslationKey = "MainWindowPatternCommand_KnittingTimeEstimation",
        ScreenTipDescriptionTranslationKey = "MainWindowPatternCommand_KnittingTimeEstimationTooltip",
        ImageSourceSmallKey = "KnitTiming16",
        ImageSourceLargeKey = "KnitTiming16",
      };

      // Has no predicate. The handler saves a temporary copy of the collection and starts a second
      // application process on it.
      CreateNewPatternProjectCommand = new ActionRibbonCommand(OnCreateNewPatternProjectCommandExecute)
      {
        LabelTranslationKey = "CreateNewPattern",
        ScreenTipDescriptionTranslationKey = "MainWindowDesign_CreatePatternFromDesignTooltip",
        ScreenTipHeaderTranslationKey = "MainWindowDesign_CreatePatternFromDesignHeaderTooltip",
        ImageSourceSmallKey = "GradingShapeToPattern16",
        ImageSourceLargeKey = "GradingShapeToPattern32",
      };

      // The three reporting commands only switch StatusViewModel.ReportingState. The order command
      // sets no LabelTranslationKey.
      SetReportingStateCurrentViewCommand = new ActionRibbonCommand(OnSetReportingStateCurrentViewCommandExecute)
      {
        LabelTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView",
        ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView_ToolTipContent",
        ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView_ToolTipHeader",
      };

      SetReportingStateOrderCommand = new ActionRibbonCommand(OnSetReportingStateOrderCommandExecute)
      {
        ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipContent",
        ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipHeader",
      };

      SetReportingStateProjectCommand = new ActionRibbonCommand(OnSetReportingStateProjectCommandExecute)
      {
        LabelTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project",
        ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project_ToolTipContent",
        ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project_ToolTipHeader",
      };

      // Enabled only while the shape collection yields at least one single shape view model.
      ExportShapesCommand = new ActionRibbonCommand(OnExportShapesCommandExecute, OnExportShapesCommandCanExecute)
      {
        LabelTranslationKey = "MainWindow_ExportShape_DXF",
        ImageSourceSmallKey = "ExportDxf16",
        ImageSourceLargeKey = "ExportDxf16",
        ScreenTipHeaderTranslationKey = "ExportShapesCommand_ScreenTipHeader",
        ScreenTipDescriptionTranslationKey = "ExportShapesCommand_ScreenTip",
      };

      // Its predicate checks both the collection view model and its current single pattern for
      // null.
      RenderPatternCommand = new ActionRibbonCommand(OnRenderPatternCommandExecute, OnRenderPatternCommandCanExecute)
      {
        LabelTranslationKey = "RenderPatternCommand_Label",
        ImageSourceSmallKey = "FabricViewRender_V3_16",
        ImageSourceLargeKey = "FabricViewRender_V3_16",
        ScreenTipHeaderTranslationKey = "RenderPatternCommand_ScreenTipHeader",
        ScreenTipDescriptionTranslationKey = "RenderPatternCommand_ScreenTip",
      };

      // Target-typed new builds an ActionRibbonCommand<IToolWindowViewModel> from the property
      // type. The handler checks FabricView2Check before it toggles the tool window.
      ShowColorCombinationCommand = new(OnShowColorCombinationCommandExecute)
      {
        LabelTranslationKey = "ToolWindowColorCombinationTitle",
        ScreenTipDescriptionTranslationKey = "ToolWindowColorCombinationTitle",
        ImageSourceSmallKey = "YarnColorScheme3_16",
        ImageSourceLargeKey = "YarnColorScheme3_16",
      };

      // The test commands are plain ActionCommand instances. They have no predicate, so they are
      // always executable, and no captions, images or hotkeys.
      TestMethodPattern1Command = new ActionCommand(OnTestMethodPattern1CommandExecute);
      TestMethodPattern2Command = new ActionCommand(OnTestMethodPattern2CommandExecute);
      TestMethodPattern3Command = new ActionCommand(OnTestMethodPattern3CommandExecute);
      TestMethodPattern4Command = new ActionCommand(OnTestMethodPattern4CommandExecute);
      TestMethodPattern5Command = new ActionCommand(OnTestMethodPattern5CommandExecute);
      TestMethodPattern6Command = new ActionCommand(OnTestMethodPattern6CommandExecute);
      TestMethodPattern7Command = new ActionCommand(OnTestMethodPattern7CommandExecute);
      TestMethodPattern8Command = new ActionCommand(OnTestMethodPattern8CommandExecute);
      TestMethodPattern9Command = new ActionCommand(OnTestMethodPattern9CommandExecute);
      TestMethodPattern10Command = new ActionCommand(OnTestMethodPattern10CommandExecute);
    }

    public ActionRibbonCommand<IToolWindowViewModel> ShowColorCombinationCommand { get; private set; }

    #endregion Constructor

    public ActionRibbonCommand ExportShapesCommand { get; }

    public ActionRibbonCommand RenderPatternCommand { get; private set; }

    #region Command

    public ActionRibbonCommand SetReportingStateCurrentViewCommand { get; }

    public ActionRibbonCommand SetReportingStateOrderCommand { get; }

    public ActionRibbonCommand SetReportingStateProjectCommand { get; }

    public ActionRibbonCommand CreateSintralJacquardSetupFilesCommand { get; }

    #endregion Command

    #region Command

    public ActionRibbonCommand ImportSetupCommand { get; }
    public ActionRibbonCommand ImportPatternCommand { get; }

    public ActionRibbonCommand CreatePatternReportCommand { get; }

    #endregion Command

    #region Command

    public ActionRibbonCommand ShowFabricViewExpandedStateCommand { get; }

    public ActionRibbonCommand CheckFlottJacquardForLongDistancesCommand { get; }

    public ActionRibbonCommand CreateNewPatternProjectCommand { get; }
    public ActionRibbonCommand CheckIkatPlatingForLongDistancesCommand { get; }

    public ActionRibbonCommand CheckNoOfRequiredYarnCarriersCommand { get; }
    public ActionRibbonCommand KnittingTimeEstimationCommand { get; }
    public ActionRibbonCommand ShowFabricView2ExpandedStateCommand { get; }

    public ActionRibbonCommand<IToolWindowViewModel> ShowPatternConfigurationCommand { get; }
    public ActionRibbonCommand ShowRasterViewDesignStateCommand { get; }

    public ActionRibbonCommand ShowSymbolViewExpandedStateCommand { get; }
    public ActionRibbonCommand<IToolWindowViewModel> ShowYcReportCommand { get; }


    #endregion Command

    public ActionCommand TestMethodPattern10Command { get; }

    public ActionCommand TestMethodPattern1Command { get; }

    public ActionCommand TestMethodPattern2Command { get; }

    public ActionCommand TestMethodPattern3Command { get; }

    public ActionCommand TestMethodPattern4Command { get; }

    public ActionCommand TestMethodPattern5Command { get; }
    public ActionCommand TestMethodPattern6Command { get; }

    public ActionCommand TestMethodPattern7Command { get; }
    public ActionCommand TestMethodPattern8Command { get; }

    public ActionCommand TestMethodPattern9Command { get; }

    /// <summary>
    /// Returns false for an empty shape collection, which disables DXF export. Any single shape
    /// view model is enough to enable it.
    /// </summary>
    private bool OnExportShapesCommandCanExecute(object obj)
    {
      return ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().Any();
    }

    /// <summary>
    /// When VerifyAndFailMessage returns false, the handler returns without toggling anything.
    /// Otherwise it behaves exactly like the other tool-window toggles.
    /// </summary>
    private void OnShowColorCombinationCommandExecute(IToolWindowViewModel toolWindowViewModel)
    {
      if(!FabricView2Check.VerifyAndFailMessage())
      {
        return;
      }
      OnToggleToolWindowCommandExecute(toolWindowViewModel);
    }

    /// <summary>
    /// Checks each link of the chain separately. The command is disabled both when no pattern
    /// collection view model exists and when the collection has no current single pattern.
    /// </summary>
    private bool OnRenderPatternCommandCanExecute(object obj)
    {
      return ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null && ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null;
    }

    /// <summary>
    /// A new dialog instance is resolved on each execution, initialised with the whole shape
    /// collection and shown modally over the application's main window.
    /// </summary>
    private void OnExportShapesCommandExecute()
    {
      IExportShapeDialog dialog = DependencyInjectionFactory.GetInstance<IExportShapeDialog>();

      dialog.Init(ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);

      dialog.DoModal(Application.Current.MainWindow, false);
    }

    /// <summary>
    /// The image export dialog receives the entire project data view model, not only the current
    /// pattern. It is shown modally over the main window.
    /// </summary>
    private void OnRenderPatternCommandExecute()
    {
      IExportSinglePatternImagesDialog dialog = DependencyInjectionFactory.GetInstance<IExportSinglePatternImagesDialog>();
      dialog.Init(ParentViewModel.PatternProjectDataViewModel);
      dialog.DoModal(Application.Current.MainWindow, false);
    }

    /// <summary>
    /// Ignores obj apart from passing it on. The result is the same as HasSelectedSinglePattern.
    /// </summary>
    private bool OnShowFabricView2ExpandedStateCommandCanExecute(object obj)
    {
      return HasSelectedSinglePattern(obj);
    }

    /// <summary>
    /// Sets the project-wide reporting scope. The order and current-view handlers below differ only
    /// in the enum value they assign.
    /// </summary>
    private void OnSetReportingStateProjectCommandExecute()
    {
      PatternProjectDataViewModel.StatusViewModel.ReportingState = ReportingState.Project;
    }

    private void OnSetReportingStateOrderCommandExecute()
    {
      PatternProjectDataViewModel.StatusViewModel.ReportingState = ReportingState.Order;
    }

    private void OnSetReportingStateCurrentViewCommandExecute()
    {
      PatternProjectDataViewModel.StatusViewModel.ReportingState = ReportingState.CurrentView;
    }

    #region Execute

    /// <summary>
    ///   Check for long flotts of jacquard pixels
    /// </summary>
    private void OnCheckFlottJacquardForLongDistancesCommandExecute()
    {
      // The checks service is resolved on each run. The check runs between creating a
      // TransactionUnit with its own transaction id and calling Close on it.
      IDesignPatternChecks checks = DependencyInjectionFactory.GetInstance<IDesignPatternChecks>();

      TransactionUnit transactionUnit = new TransactionUnit(TransactionId.DesignPattern_CheckFlottJacquardForLongDistances);
      // The jacquard default float width from the configuration page is passed with an explicit
      // int cast, which drops any fractional part.
      checks.CheckFlottJacquardForLongDistances(SelectedSinglePatternDataViewModel.SinglePattern, (int)MainWindowDesignPatternViewModel.ConfigurationViewModel.JacquardPageViewModel.JacquardDefaultFloatWidth);
      transactionUnit.Close();
    }

    /// <summary>
    ///   Check for long plating of ikat pixels
    /// </summary>
    private void OnCheckIkatPlatingForLongDistancesCommandExecute()
    {
      IDesignPatternChecks checks = DependencyInjectionFactory.GetInstance<IDesignPatternChecks>();
      // Same pattern as the jacquard check: open a transaction unit with its own id, run the check
      // on the current single pattern, then close the unit.
      TransactionUnit transactionUnit = new TransactionUnit(TransactionId.DesignPattern_CheckIkatPlatingForLongDistances);
      checks.CheckIkatPlatingForLongDistances(SelectedSinglePatternDataViewModel.SinglePattern);
      transactionUnit.Close();
    }

    /// <summary>
    /// Unlike the two checks above, this check and the knitting time estimation run without a
    /// TransactionUnit around them.
    /// </summary>
    private void OnCheckNoOfRequiredYarnCarriersCommandExecute()
    {
      IDesignPatternChecks checks = DependencyInjectionFactory.GetInstance<IDesignPatternChecks>();

      checks.CheckNumberOfYarnCarriers(SelectedSinglePatternDataViewModel.SinglePattern);
    }

    private void OnKnittingTimeEstimationCommandExecute()
    {
      IDesignPatternChecks checks = DependencyInjectionFactory.GetInstance<IDesignPatternChecks>();

      checks.KnittingTimeEstimation(SelectedSinglePatternDataViewModel.SinglePattern);
    }

    private void OnCreateNewPatternProjectCommandExecute()
    {
      // The modified flag is captured before the temporary save, so it can be restored afterwards.
      bool isModified = PatternProjectDataViewModel.IsModified;
      // Path.GetTempPath returns a path ending in a directory separator, so plain concatenation
      // puts the file directly in the temp folder. Every run uses the same file name.
      string tempFile = Path.GetTempPath() + "temp.sdpf";
      IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
      // Loads the latest storage schema before saving, so the temporary copy is written with that
      // schema.
      storageSchema.LoadLatestSchema();
      // Records the collection's current file path as OriginalFilePath before the save. The copy
      // then still carries the path of the project it came from.
      PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionMetaDataViewModel.OriginalFilePath = PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.MetaData.FilePath;

      // If SaveFile returns false, an error box is shown and the method returns. No process is
      // started and the modified flag is left unchanged.
      if (PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.SaveFile(tempFile, storageSchema) == false)
      {
        string msg = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
        string caption = Translation["Error"].ToString();
        PhxMessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }
      // Starts another application instance. Its argument string is the temp file path, a space, a
      // dash and the OpenPatternWithEmptyShapeCollection start option.
      ProcessStarter.StartPhxApp(tempFile + " -" + StartOptions.OpenPatternWithEmptyShapeCollection);
      // If the project had unsaved changes before the temporary save, it is marked modified again.
      // That way the copy does not change the project's modified state.
      if(isModified)
      {
        PatternProjectDataViewModel.PatternProjectData.SetModified();
      }
    }

    /// <summary>
    /// This is an async void handler. The pattern is captured into a local before awaiting
    /// registration of its expanded state, so the state check and StateData below use that same
    /// pattern object.
    /// </summary>
    private async void OnShowSymbolViewExpandedStateCommandExecute()
    {
      ISinglePatternData singlePatternToShow = SelectedSinglePatternDataViewModel.SinglePattern;
      IUpdateExpandedStateRegisterToken updateExpandedStateRegisterToken = await DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>().RegisterExpandedState(singlePatternToShow);

      // If the expanded state is still null after registration, the method returns without opening
      // a view. In that case the token it received is not passed on.
      if (singlePatternToShow.ExpandedState == null)
        return;

      IViewManagerService viewManagerService = ApplicationService.ViewManagerService;

      // The view parameter carries the selection's view model, the expanded state data and the
      // registration token together.
      viewManagerService.OpenView(new OpenRasterViewSinglePatternExpandedViewParameter()
      {
        SinglePatternDataViewModel = SelectedSinglePatternDataViewModel,
        StateData = singlePatternToShow.ExpandedState,
        UpdateExpandedStateRegisterToken = updateExpandedStateRegisterToken,
      });
    }

    /// <summary>
    /// The parameter is ignored. The result depends only on whether the pattern collection
    /// currently has a single pattern.
    /// </summary>
    private bool HasSelectedSinglePattern(object obj)
    {
      return SelectedSinglePatternDataViewModel != null;
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so KnitProgramDataViewModel is only read when a current
    /// single pattern exists.
    /// </summary>
    private bool OnCreateSintralJacquardSetupFilesCommandCanExecute(object arg)
    {
      return SelectedSinglePatternDataViewModel != null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
    }

    private void OnCreateSintralJacquardSetupFilesCommandExecute()
    {
      // Machine data export is handed to the single pattern service for the current single
      // pattern.
      ApplicationService.SinglePatternService.ExportMachineData(SelectedSinglePatternDataViewModel);
    }

    private void OnImportSetupCommandExecute()
    {
      IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

      // Resolves IApplicationService from the container and hands the setup import for the current
      // single pattern to its SinglePatternService.
      applicationService.SinglePatternService.ImportSetup(SelectedSinglePatternDataViewModel);
    }

    private void OnImportPatternCommandExecute()
    {
      // Imports into the whole project through the order service. No selection is needed.
      ApplicationService.OrderService.ImportPatterns(PatternProjectDataViewModel);
    }

    /// <summary>
    /// Checks that a report can be built, asks for a PDF path, writes the report for every order
    /// and opens the result. Any failure along the way ends in an error message box instead.
    /// </summary>
    private void OnCreatePatternReportCommandExecute()
    {
      // The null-conditional gives null when there is no collection view model. The check below
      // catches that case before anything else is read.
      IPatternCollection patternCollection = PatternProjectDataViewModel.PatternCollectionViewModel?.PatternCollection;

      //Check if operating instructions need to be created for all single patterns in the order.
      if (patternCollection == null || patternCollection.Orders.Any(d => d.SinglePatterns.Any(__ => __.KnitProgram.IsSintralFileExist == false)))
      {
        // Reached when there is no collection or when any single pattern in any order lacks a
        // Sintral file. For example, two orders holding three patterns, one of them with
        // IsSintralFileExist false, stops the report here.
        PhxMessageBox.Show(TranslationManager.Translation["MainWindow_CreateReportWithoutTechnic_MsgBox"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      CommonSaveFileDialog saveFileDlg = new CommonSaveFileDialog();
      // PDF is the only filter offered. DefaultExtension adds .pdf when the user types a name
      // without one.
      saveFileDlg.Filters.Add(new CommonFileDialogFilter("PDF", "*.pdf"));

      saveFileDlg.DefaultExtension = ".pdf";
      // The dialog starts in the last directory stored in InterProcessData. Setting both
      // DefaultDirectory and InitialDirectory makes it open there.
      saveFileDlg.DefaultDirectory = InterProcessData.GetLastDirectory();
      saveFileDlg.InitialDirectory = saveFileDlg.DefaultDirectory;

      // The user's patterns folder is added as a quick-access place at the top, but only when that
      // folder exists on disk.
      if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
      {
        ShellContainer myPatternsDir = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
        saveFileDlg.AddPlace(myPatternsDir, FileDialogAddPlaceLocation.Top);
      }

      // When the collection already has a file path, that path overrides the start folder and the
      // name. For example, D:\Work\shirt.spf gives the folder D:\Work and the default name
      // D:\Work\shirt.pdf. Replace changes every occurrence of .spf in the path, not only the
      // extension.
      if (string.IsNullOrEmpty(patternCollection.MetaData.FilePath) == false)
      {
        saveFileDlg.DefaultDirectory = Path.GetDirectoryName(patternCollection.MetaData.FilePath);
        saveFileDlg.InitialDirectory = saveFileDlg.DefaultDirectory;
        saveFileDlg.DefaultFileName = patternCollection.MetaData.FilePath.Replace(".spf", ".pdf");
      }

      // Show save file dialog box 
      CommonFileDialogResult result = saveFileDlg.ShowDialog();

      // Process save file dialog box results 
      if (result == CommonFileDialogResult.Cancel)
      {
        // Only Cancel stops here. Any other result goes on to create the report.
        return;
      }

      // Save Document 
      string fileName = saveFileDlg.FileName.Replace("*.", string.Empty);

      // add PDF extension if user has not done that already
      if (fileName == Path.GetFileNameWithoutExtension(fileName))
      {
        // The name is extended only when it equals its own extensionless file name. For example,
        // report becomes report.pdf, while report.pdf is left as it is.
        fileName += ".pdf";
      }

      // The report is built from an array of every order in the collection. CreateReport returns a
      // bool instead of throwing on failure.
      bool createReportSuccessful = DependencyInjectionFactory.GetInstance<ICreateYcReport>().CreateReport(PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.Orders.ToArray(), 
                                                                                                           fileName);
      if (createReportSuccessful)
      {
        // UseShellExecute set to true opens the written PDF with whatever program the shell has
        // associated with that file type.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fileName) { UseShellExecute = true });
      }
      else
      {
        // Failure reuses the generic save-failed message and the Error caption.
        PhxMessageBox.Show(TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    protected override void OnSaveAsCommandExecute()
    {
      // Save-as is handed to the project service with the whole project data view model.
      ApplicationService.ProjectService.SaveFileAs(PatternProjectDataViewModel);
    }

    protected override void OnSaveCommandExecute()
    {
      // Plain save goes through the project service in the same way as save-as.
      ApplicationService.ProjectService.SaveFile(PatternProjectDataViewModel);
    }

    /// <summary>
    /// Older fabric view. It awaits registration like the symbol view, but then opens the view
    /// without checking whether ExpandedState is null.
    /// </summary>
    private async void OnShowFabricViewExpandedStateCommandExecute()
    {
      ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel.SinglePattern;
      IUpdateExpandedStateRegisterToken updateExpandedStateRegisterToken = await DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>().RegisterExpandedState(singlePattern);

      ApplicationService.ViewManagerService.OpenView(new OpenFabricViewExpandedStateParameter() { StateData = singlePattern.ExpandedState, UpdateExpandedStateRegisterToken = updateExpandedStateRegisterToken });
    }

    /// <summary>
    /// Opens the newer fabric view behind a progress dialog. The dialog is initialised with the
    /// three-step process descriptor, the expanded state is registered as the Expand step, and the
    /// view opens only once a registration token has been received.
    /// </summary>
    private void OnShowFabricView2ExpandedStateCommandExecute()
    {
      Process process = GetOpenFabricViewExpandedProcess();
      IProcessProgressBarDialog progressBarDialog = ApplicationService.DialogContainerService.ProcessProgressBarDialogService.OpenDialog();
      progressBarDialog.Init(process);

      ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel.SinglePattern;

      // The modal progress dialog is shown only when no Fabric2 view is open yet for this
      // pattern's expanded state.
      if (ApplicationService.ViewManagerService.GetAllFabric2Views(singlePattern.ExpandedState).Any() == false)
      {
        progressBarDialog.DoModal(Application.Current.MainWindow);
      }
      
      // Starts as null and is assigned inside the action through the closure. That null start is
      // what the check below tests.
      IUpdateExpandedStateRegisterToken updateExpandedStateRegisterToken = null;

      Action action = () =>
      {
        // registerTask.Wait blocks the thread that runs the action until registration completes.
        // Result then yields the token without waiting again.
        Task<IUpdateExpandedStateRegisterToken> registerTask = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>().RegisterExpandedState(singlePattern);
        registerTask.Wait();
        updateExpandedStateRegisterToken = registerTask.Result;
      };
      //Wait until IUpdateExpandedStateRegisterToken is finished
      ApplicationService.ProcessProgressBarService.StartProgress(ProcessName.OpenFabricViewExpandedProcess,
                                                                 SubProcesses_OpenFabricView.Expand,
                                                                 action,
                                                                 null);

      // The token is read right after StartProgress returns. If the action has not assigned it by
      // then, it is still null and no view is opened.
      if (updateExpandedStateRegisterToken != null)
      {
        IViewManagerService viewManagerService = ApplicationService.ViewManagerService;
        viewManagerService.OpenView(new OpenFabricView2ExpandedStateParameter()
                                      { SinglePatternDataViewModel = SelectedSinglePatternDataViewModel, StateData = singlePattern.ExpandedState, UpdateExpandedStateRegisterToken = updateExpandedStateRegisterToken }
                                   );
      }
    }

    private Process GetOpenFabricViewExpandedProcess()
    {
      // Describes the fabric view opening process with a translated display name and three
      // subprocesses in order: Expand, InitAndReadData, StartDisplay. The list capacity of 3
      // matches that count. In this class, StartProgress drives only the Expand step.
      Process token = new Process(ProcessName.OpenFabricViewExpandedProcess)
      {
        DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_OpenFabricViewProcess"].ToString(), SubProcesses = new List<SubProcess>(3)
        {
          new SubProcess(SubProcesses_OpenFabricView.Expand)
          { DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_ExpandProcess"].ToString() },
          new SubProcess(SubProcesses_OpenFabricView.InitAndReadData)
          { DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_InitAndReadDataProcess"].ToString() },
          new SubProcess(SubProcesses_OpenFabricView.StartDisplay)
          { DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_StartDisplayProcess"].ToString() }
        }
      };
      return token;
    }

    private void OnShowRasterViewDesignStateCommandExecute()
    {
      // This command has no can-execute predicate, so the null check here makes it do nothing when
      // no pattern is selected. It opens the design state, not the expanded state.
      if (SelectedSinglePatternDataViewModel != null)
      {
        ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel.SinglePattern;
        IViewManagerService viewManagerService = ApplicationService.ViewManagerService;
        viewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter()
                                      { SinglePatternDataViewModel = SelectedSinglePatternDataViewModel, StateData = singlePattern.DesignState });
      }
    }

    private void OnTestMethodPattern1CommandExecute()
    {
      // Writes the current tool window layout to ToolWindowLayout.xml. The path is built by
      // joining the application directory and the file name with plain string concatenation.
      ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
    }

    private void OnTestMethodPattern2CommandExecute()
    {
      // Sets IsOpen to true on every tool window item of the parent.
      ParentViewModel.ToolWindowItems.ForEach(itm => { itm.IsOpen = true; });
    }

    private void OnTestMethodPattern3CommandExecute()
    {
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      IDrawingAttributeNdTransparency valueHandler = DependencyInjectionFactory.GetInstance<IDrawingAttributeNdTransparency>();

      // Resolves an NdTransparency drawing attribute handler and adds it to the global status
      // drawing attributes under that kind.
      globalStatus.DrawingAttributes.Add(DrawingAttributeKind.NdTransparency, valueHandler);
    }

    private void OnTestMethodPattern4CommandExecute()
    {
      DateTime timeBeforeStart = DateTime.Now;
      // A demonstration process that sleeps for 60 seconds while reporting progress as a value and
      // a maximum of 60.
      Process process = new Process(ProcessName.OpenFabricViewExpandedProcess)
      {
        ToDo = () => System.Threading.Thread.Sleep(60000),
        ProgressBarUpdate = () => ((DateTime.Now - timeBeforeStart).Seconds, 60),
      };
      IProcessProgressBarDialog progressBarDialog = ApplicationService.DialogContainerService.ProcessProgressBarDialogService.OpenDialog();
      progressBarDialog.Init(process);
      progressBarDialog.DoModal(Application.Current.MainWindow, false);
    }

    private void OnTestMethodPattern5CommandExecute()
    {
    }

    private void OnTestMethodPattern6CommandExecute()
    {
    }

    private void OnTestMethodPattern7CommandExecute()
    {
      // Each link of the chain is null-checked, so designState is null when there is no project,
      // collection or current pattern.
      IDesignStateData designState = PatternProjectDataViewModel?.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.DesignState;
      // The resize dialog is offered only for design projects that have a design state.
      if (designState != null && PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Design)
      {
        IResizeDesignPatternDialog dialog = DependencyInjectionFactory.GetInstance<IResizeDesignPatternDialog>();
        dialog.Init(designState);
        dialog.DoModal(Application.Current.MainWindow, false);
        // Cleanup is called once the modal dialog has returned.
        dialog.Cleanup();
      }
    }

    private void OnTestMethodPattern8CommandExecute()
    {
      // The cast gives null when the active document window is not a module view, and the
      // null-conditional then makes moduleData null.
      IModuleData moduleData = (ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowModuleViewViewModel)?.ModuleViewModelBase.ModuleData;
      IRepeatSegments repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
      // Initialises the repeat segments for the standard left region of that module and then
      // enumerates Segments.
      repeatSegments.Init(moduleData, ModuleRegionKind.RegionStandardLeft);
      foreach (IRepeatSegment segment in repeatSegments.Segments)
      {
      }
    }

    private void OnTestMethodPattern9CommandExecute()
    {
      // Takes the state data of the active document window. The method returns when that window
      // has none.
      IStateDataBase stateData = (ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowStateDataViewModelBase)?.StateData;
      if (stateData == null)
      {
        return;
      }

      // Builds a rectangle search query by id from the four unsigned arguments. The query is then
      // run against the rows below.
      string query = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleById(1u, 1u, 5u, 5u);
      ISearchQueryParser parser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
      // The rows are copied into an array once. The same array is passed to Select later, so the
      // search result and the rows line up.
      parser.SourceRows = stateData.Rows.ToArray();
      BitArray[] searchResult = parser.SearchNd(query);

      using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined);
      // The using declaration keeps the transaction unit open until the method ends. Clearing the
      // selection and applying the search hits therefore fall into one unit.
      stateData.ClearSelection();
      DependencyInjectionFactory.GetInstance<IStateSelection>().Select(parser.SourceRows, searchResult, false);
    }

    private void OnTestMethodPattern10CommandExecute()
    {
      // This fixed GUID is used only when no knitting-element drawing attribute is registered. It
      // serves as the key for the repository lookup below.
      Guid moduleGuid = new Guid("3D77B1BE-153C-11D4-801D-00A0C9ED0767");
      NeedleDataKind needleDataKinds = default(NeedleDataKind); // other version: NeedleDataKind.None
      // other version (no such needle data kinds here; the insert carries the knitting element keys):
      // needleDataKinds |= NeedleDataKind.AllTechnic;
      // needleDataKinds |= NeedleDataKind.Transfers;
      // needleDataKinds &= ~NeedleDataKind.Knitting;
      // needleDataKinds |= NeedleDataKind.YarnCarrier;
      needleDataKinds |= NeedleDataKind.KeKey;
      // Default insert target when nothing is selected: needle 3 in row 3.
      int selectedNeedle = 3;
      int selectedRow = 3;

      IStateDataBase stateData = (ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowStateDataViewModelBase)?.StateData;
      if (stateData == null)
      {
        return;
      }

      // Finds the last row whose selection needle data is not default. Its first selected needle
      // index and its row number replace the defaults.
      IRowData lastSelectedRow = stateData.Rows.Where(rowData => !rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).IsDefault).LastOrDefault();
      if (lastSelectedRow != null)
      {
        selectedNeedle = lastSelectedRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).IndexOf(SelectionKind.Selection);
        selectedRow = lastSelectedRow.RowNumber;
      }

      IModuleCollection modules = stateData.FindModulesDataPresenter();
      IModuleData moduleData = null;

      // A module held by the knitting-element drawing attribute takes priority over the repository
      // fallback.
      if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out IDrawingAttributeKnittingElement drawingAttribute))
      {
        moduleData = drawingAttribute.ModuleRegionHost.Module;
      }
      else
      {
        // The as-cast gives null when the repository item is missing or is not a module. In either
        // case nothing is inserted.
        IRepositoryModule repositoryModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(moduleGuid) as IRepositoryModule;
        if (repositoryModule == null)
        {
          return;
        }
        moduleData = repositoryModule.ModuleData;
      }

      IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
      // Technic mode is switched on before localizing and inserting.
      keInsert.IsTechnicMode = true;
      // Localizes the module against the modules found in the target state data. The out host then
      // provides the standard left region, whose state data is the insert source.
      DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(moduleData, modules, out IModuleRegionHost moduleRegionHost);
      IRegionizedModuleData regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionStandardLeft);

      IKEIPositions positions = DependencyInjectionFactory.GetInstance<IKEIPositions>();
      // The insert position starts at 0,0, ends at -1,-1, and has a span length equal to the
      // source region's needle count.
      positions.XYFrom = new Position<int>(0, 0);
      positions.XYTo = new Position<int>(-1, -1);
      positions.SpanLength = regionizedModule.StateData.NrOfNeedles;

      IKEIStruct keiStruct = DependencyInjectionFactory.GetInstance<IKEIStruct>();
      keiStruct.DestStateData = stateData;
      keiStruct.KEStateData = regionizedModule.StateData;
      // The collection expression builds a single-element list holding the one insert position.
      // The default insert positions stay empty.
      keiStruct.KEIPosInsert = [positions];
      keiStruct.DefKEIPosInsert = new List<IKEIPositions>();
      // The destination is the selected needle and row, or 3,3 when nothing was selected.
      keiStruct.XYTo = new Position<int>(selectedNeedle, selectedRow);

      using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.Undefined))
      {
        // Inserts once with only the KeKey needle data kind set, inside a transaction unit that is
        // disposed when the using block ends.
        keInsert.InsertTo(keiStruct, 1, needleDataKinds, false /*, EdgingType.Standard - other version: no such edging here */);
      }
    }

    #endregion Execute

    /// <summary>
    /// The as-cast gives null if the parent is not a MainWindowDesignPatternViewModel. The jacquard
    /// check and InitSinglePatternManagement read through it.
    /// </summary>
    public MainWindowDesignPatternViewModel MainWindowDesignPatternViewModel => ParentViewModel as MainWindowDesignPatternViewModel;

    /// <summary>
    /// Shortcut to the parent's project data. It is read again on each access, so it always
    /// reflects the parent's current project.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;

    public PatternPropertiesViewModel PatternPropertiesViewModel { get; }

    #region cleanup

    /// <summary>
    /// Releases the owned properties view model first and then lets the base class clean up.
    /// </summary>
    public override void Cleanup()
    {
      PatternPropertiesViewModel.Cleanup();
      base.Cleanup();
    }

    #endregion

    #region languages

    public override void OnLanguageChanged()
    {
      // Changes the properties view model's language before the base class handles the language
      // change.
      PatternPropertiesViewModel.ChangeLanguage();
      base.OnLanguageChanged();
    }

    #endregion

    #region SinglePatternManagement

    public SinglePatternManagementViewModel SinglePatternManagementViewModel { get; private set; }

    public SinglePatternGroupManagementViewModel SinglePatternGroupManagementViewModel { get; private set; }

    public PatternManagementViewModel PatternManagementViewModel { get; private set; }

    /// <summary>
    /// The getter reads the collection's current single pattern and stores nothing itself. The
    /// setter makes value current, opens its design state in a raster view, and raises the property
    /// change.
    /// </summary>
    public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel
    {
      get
      {
        return PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
      }
      set
      {
        PatternProjectDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(value);
        // value is dereferenced here, so the setter does not accept null.
        ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter()
          { StateData = value.DesignState, SinglePatternDataViewModel = value });
        OnAutoPropertyChanged();
      }
    }

    public OrderManagementLauncherControl OrderManagementLauncherControl { get; set; }

    /// <summary>
    /// Has to be called once the parent's order tool window exists. It takes the pattern, single
    /// pattern and group management view models from that window's content and announces them.
    /// </summary>
    internal void InitSinglePatternManagement()
    {
      // Hard cast: if the order tool window view model is not a ToolWindowOrderViewModel, this
      // throws InvalidCastException.
      PatternManagementViewModel = ((ToolWindowOrderViewModel)MainWindowDesignPatternViewModel.ToolWindowOrderViewModel).ToolWindowContentViewModel;
      SinglePatternManagementViewModel = PatternManagementViewModel.SinglePatternManagementViewModel;
      SinglePatternGroupManagementViewModel = PatternManagementViewModel.SinglePatternGroupManagementViewModel;
      OnPropertyChanged(() => SinglePatternGroupManagementViewModel);
      OnPropertyChanged(() => SinglePatternManagementViewModel);

      // Each call adds another handler, so calling this method twice raises the selection
      // notification twice for every change.
      PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged+=OnCurrentSinglePatternChanged;

      // Raised once straight away, so bindings pick up the pattern that is already current.
      OnPropertyChanged(() => SelectedSinglePatternDataViewModel);
    }

    /// <summary>
    /// Turns the collection's current-pattern event into a property change for
    /// SelectedSinglePatternDataViewModel, so bindings and predicates that depend on it are
    /// re-evaluated.
    /// </summary>
    private void OnCurrentSinglePatternChanged(object sender, System.EventArgs<ISinglePatternDataViewModel> e)
    {
      OnPropertyChanged(() => SelectedSinglePatternDataViewModel);
    }

    #endregion SinglePatternManagement
  }
}
