using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base.ToolWindow;
using System;
using System.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
  /// <summary>
  /// Class of this window.
  /// </summary>
  public abstract partial class MainWindowViewModelBase
  {
    #region FloatingToolWindow

    /// <summary>
    /// On change of the current layout, the ribbon selected layout is set.
    /// </summary>
    private void OnCurrentLayoutChanged(object sender, EventArgs e)
    {
      // The ribbon selection follows the layout only while IsLoadingLayout is set.
      if (Phx.Components.UI.MainWindow.View.MainWindow.MainWindowBaseView.IsLoadingLayout)
      {
        RibbonViewModel.SelectedToLayout(OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayout);
      }
    }

    /// <summary>
    /// Event handler for collection changed of ToolWindow items
    /// </summary>
    private void OnToolWindowItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
          if (e.NewItems != null)
          {
            // OfType skips entries that are not ToolWindowViewModelBase, so only those items get
            // the handler.
            foreach (var item in e.NewItems.OfType<ToolWindowViewModelBase>())
            {
              item.ToolWindowLayoutChanged += OnToolWindowLayoutChanged;
            }
          }
          break;

        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          if (e.OldItems != null)
          {
            // Unhooking removed windows keeps them from updating the ribbon layout after they are
            // gone.
            foreach (var item in e.OldItems.OfType<ToolWindowViewModelBase>())
            {
              item.ToolWindowLayoutChanged -= OnToolWindowLayoutChanged;
            }
          }

          break;

        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
          // Reset does not supply the old items, so every current item is unhooked and hooked
          // again. Removing before adding keeps each handler registered exactly once, even for
          // items that were already hooked. Items that were removed by the reset stay subscribed,
          // because they are no longer in the list.
          foreach (var item in ToolWindowItems)
          {
            item.ToolWindowLayoutChanged -= OnToolWindowLayoutChanged;
            item.ToolWindowLayoutChanged += OnToolWindowLayoutChanged;
          }

          break;

        default:
          break;
      }
    }

    private void OnToolWindowLayoutChanged(object sender, EventArgs e)
    {
      // Only while IsLoadingLayout is set, the ribbon first marks the layout as changed. It then
      // reselects the current configuration by id without loading it again, so the layout the user
      // has built up is not overwritten.
      if (Phx.Components.UI.MainWindow.View.MainWindow.MainWindowBaseView.IsLoadingLayout)
      {
        RibbonViewModel.SelectChangedLayout();

        RibbonViewModel.SelectLayoutWithoutLoadIt(OptionManagementViewModel.LayoutConfigurationViewModel.CurrentConfigurationViewModel.Id);
      }
    }
    #endregion FloatingToolWindow

    #region ToolWindowCommands

    /// <summary>
    /// color tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowColorViewModel ToolWindowColorViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// comment tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowCommentViewModel ToolWindowCommentViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// Debugging tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowDebuggingViewModel ToolWindowDebuggingViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ColorParameter tool window viewmodel
    /// </summary>
    public Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowColorParameterViewModel ToolWindowColorParameterViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// color combination tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowColorCombinationViewModel ToolWindowColorCombinationViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// YarnConfiguration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYciViewModel ToolWindowYciViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// yc tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYcViewModel ToolWindowYcViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// YarCarrierWidth tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYcWidthViewModel ToolWindowYcWidthViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// YarnDragIn tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYdiViewModel ToolWindowYdiViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ypi tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYpiViewModel ToolWindowYpiViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// rcp tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowRackingCorrectionViewModel ToolWindowRackingCorrectionViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ToolWindowPresserFootCorrectionViewModel tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowPresserFootCorrectionViewModel ToolWindowPresserFootCorrectionViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ToolWindowYarnCarrierConfigurationViewModel tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYarnCarrierConfigurationViewModel ToolWindowYarnCarrierConfigurationViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ToolWindowStitchLengthGroupViewModel tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowStitchLengthGroupViewModel ToolWindowStitchLengthGroupViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// knitting element overview viewmodel
    /// </summary>
    private Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.KnittingElementOverViewModel KnittingElementOverViewModel
    {
      get
      {
        // The overview view model is created lazily on first access and bound to the
        // PatternProjectDataViewModel of that moment. Later changes to that property are not
        // picked up.
        if (knittingElementOverViewModel == null)
        {
          knittingElementOverViewModel = new UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.KnittingElementOverViewModel(PatternProjectDataViewModel);
        }

        return knittingElementOverViewModel;
      }
    }

    /// <summary>
    /// ShapeAttributeSymbols Overview viewmodel
    /// </summary>
    public Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols.ShapeAttributeSymbolsViewModel ShapeAttributeSymbolsViewModel
    {
      // The view model is created lazily on first access and then cached. It keeps the project
      // data view model it was given then.
      get => shapeAttributeSymbolsViewModel ?? (shapeAttributeSymbolsViewModel = new(PatternProjectDataViewModel));
    }

    /// <summary>
    /// configuration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowConfigurationViewModel ToolWindowConfigurationViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// shapeconfiguration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeConfigurationViewModel ToolWindowShapeConfigurationViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// ShapeKw-Configuration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeKwConfigurationViewModel ToolWindowShapeKwConfigurationViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// MachineConfiguration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowMachineConfigurationViewModel ToolWindowMachineConfigurationViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// ShapeGradingConfiguration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeGradingConfigurationViewModel ToolWindowShapeGradingConfigurationViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// filereport tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFileReportViewModel ToolWindowFileReportViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ShapeAttribute tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeAttributeViewModel ToolWindowShapeAttributeViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// global status monitor tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowGlobalStatusMonitorViewModel ToolWindowGlobalStatusMonitorViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// jacquard tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowJacquardViewModel ToolWindowJacquardViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// help tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowHelpViewModel ToolWindowHelpViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// element tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowKnittingElementViewModel ToolWindowKnittingElementViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ca tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowCaViewModel ToolWindowCaViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ma tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowMaViewModel ToolWindowMaViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// KnittingRange tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowKnittingRangeViewModel ToolWindowKnittingRangeViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// measurement tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowMeasurementViewModel ToolWindowMeasurementViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// MultiSystemColor tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowMultiSystemColorViewModel ToolWindowMultiSystemColorViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// na tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowNeedleActionViewModel ToolWindowNeedleActionViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// overview tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowOverviewViewModel ToolWindowOverviewViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// patterncolor tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowPatternColorViewModel ToolWindowPatternColorViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// PatternElement tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowPatternElementViewModel ToolWindowPatternElementViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// YarnElement tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYarnElementViewModel ToolWindowYarnElementViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// PlatingColor tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowPlatingColorViewModel ToolWindowPlatingColorViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// order elements tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowOrderViewModel ToolWindowOrderViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// RowSintralFunctionCall tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowRowSintralFunctionCallViewModel ToolWindowRowSintralFunctionCallViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// shape line detail tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeLineDetailViewModel ToolWindowShapeLineDetailViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// shape line attributes tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeLineAttributesViewModel ToolWindowShapeLineAttributesViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// shape element properties tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeElementPropertyViewModel ToolWindowShapeElementPropertyViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// shape line properties tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeLinePropertyViewModel ToolWindowShapeLinePropertyViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// shape mark properties tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeMarkPropertyViewModel ToolWindowShapeMarkPropertyViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// ShapeOverview tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowShapeViewModel ToolWindowShapeViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// SintralPrint tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowSintralPrintViewModel ToolWindowSintralPrintViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// StitchDensity tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowStitchDensityViewModel ToolWindowStitchDensityViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// YarnConfig tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowTableYarnViewModel ToolWindowTableYarnViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// tp tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowTechnicalProcessingViewModel ToolWindowTechnicalProcessingViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// YarnConsumption tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYarnConsumptionViewModel ToolWindowYarnConsumptionViewModel
    {
      get;
      protected set;
    }

    /// <summary>
    /// yarn measure wheel tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYarnMeasureWheelViewModel ToolWindowYarnMeasureWheelViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// yarn to color assignment tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowYarnToColorAssignmentViewModel ToolWindowYarnToColorAssignmentViewModel
    {
      get;
      private set;
    }


    /// <summary>
    /// CarriageSpeedViewModel 
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowCarriageSpeedViewModel ToolWindowCarriageSpeedViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// take down configuration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowTakeDownConfigurationViewModel ToolWindowTakeDownConfigurationViewModel
    {
      get;
      private set;
    }

    /// <summary>
    /// stitch length configuration tool window viewmodel
    /// </summary>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowStitchLengthConfigurationViewModel
      ToolWindowStitchLengthConfigurationViewModel
    {
      get;
      private set;
    }

    #region RowRangeMark

    /// <summary>
    /// Creates a new tool window of type ToolWindowRowRangeMarkViewModel
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowRowRangeMarkViewModel GetOrCreateToolWindowRowRangeMarkViewModel(Phx.Components.Data.PatternData.KnittingElements.IModuleData moduleData)
    {
      // The factory is queried for the table view model on every call. The lookup below matches
      // windows by reference to that instance, so the factory has to return the same instance for
      // the same table, or a duplicate window is created.
      var vm = Phx.Components.ViewModelFactory.ViewModel.Factory.GetTableRowRangeMarkViewModel(moduleData.TableRowRangeMark);

      //Find or create tool window:
      var result = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowRowRangeMarkViewModel>().
        FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == vm);

      // When the factory returns no table view model, nothing is created and null is returned.
      // Without the vm check, a null vm could match an unrelated window through the equality test
      // above.
      if (result == null && vm != null)
      {
        // The content is passed as a factory delegate, so the table control view model is built
        // only when the window asks for it.
        result = new UI.MainWindow.ViewModel.ToolWindow.ToolWindowRowRangeMarkViewModel(this,
               () => new UI.VmControls.Common.Tables.RowRangeMark.TableRowRangeMarkControlViewModel(vm))
        {
          Icon16 = @"RowRangeMark16",
          Title = base.Translation["RowRangeMark_ToolWindowTitle"] + " - " + moduleData.MetaData.Name,
          DataContract = vm.DataTable,
          OpenFloating = true,
          InitialFloatingSize = new System.Windows.Size(825, 496),
          InitialFloatingPoint = new System.Windows.Point(611, 351),
        };

        // Adding the window raises the collection-changed Add event. That event hooks the window's
        // layout-changed event in OnToolWindowItemsChanged.
        ToolWindowItems.Add(result);
      }

      return result;
    }

    /// <summary>
    /// Returns true, if a tool window of type ToolWindowRowRangeMarkViewModel is open
    /// </summary>
    /// <returns></returns>
    public bool IsToolWindowRowRangeMarkViewModelOpen(Phx.Components.Data.PatternData.KnittingElements.IModuleData moduleData)
    {
      var vm = Phx.Components.ViewModelFactory.ViewModel.Factory.GetTableRowRangeMarkViewModel(moduleData.TableRowRangeMark);

      //Find tool window:
      var result = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowRowRangeMarkViewModel>().
        FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == vm);

      // A window found in the list but not open still returns false.
      return result != null && result.IsOpen;

    }

    #endregion RowRangeMark

    #region FormBorderColor

    /// <summary>
    /// Creates a new tool window of type ToolWindowFormBorderColorViewModel
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel GetOrCreateToolWindowFormBorderColorViewModel(
      Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel)
    {
      // Forwards with false. The meaning of this flag is decided by the overload that receives it.
      return GetOrCreateToolWindowFormBorderColorViewModel(singlePatternDataViewModel, false);
    }

    /// <summary>
    /// Returns true, if a tool window of type ToolWindowFormBorderColorViewModel is open
    /// </summary>
    /// <returns></returns>
    public bool IsToolWindowFormBorderColorViewModelOpen(
     Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel)
    {
      //Find tool window:
      var result = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowFormBorderColorViewModel>().
        FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == singlePatternDataViewModel.TableFormBorderColorViewModel);

      // This matches by reference against the table view model held by the single pattern. It
      // returns false if there is no match or the match is closed.
      return result != null && result.IsOpen;
    }

    /// <summary>
    /// Creates a new tool window of type ToolWindowFormBorderColorViewModel
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel GetOrCreateToolWindowFormBorderColorViewModel(
      Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel)
    {
      var toolWindow = GetToolWindowFormBorderColorViewModel(patternElementLocalViewModel.PatternElementData);

      // A window that already exists is reused, but its title is updated so it shows the current
      // element name.
      if (toolWindow != null)
      {
        (toolWindow as Phx.Components.UI.ApplicationService.Services.IToolWindowViewModel).Title = base.Translation["FormBorderColor_ToolWindowTitle"] + " - " + patternElementLocalViewModel.Name;
      }
      else if (patternElementLocalViewModel.TableFormBorderColorViewModel != null)
      {
        // A Guid formatted with ToString() is in "D" form, 36 characters with hyphens, so cutting
        // four characters never reaches a hyphen.
        var vm = patternElementLocalViewModel.Id.ToString();

        // Drops the last four characters of the id string and appends "0001", so the serialization
        // id keeps the pattern element id's leading part. Example: "…-000000000000" becomes
        // "…-000000000001". The id must stay in Guid form, 32 hex digits with hyphens, or the Guid
        // constructor below throws. A changed suffix gives a different id, so saved layouts would
        // no longer match this window.
        vm = vm.Substring(0, vm.Length - 4);
        vm = vm + "0001";
        var serializationId = new Guid(vm);

        toolWindow = new UI.MainWindow.ViewModel.ToolWindow.ToolWindowFormBorderColorViewModel(this, () =>
            new VmControls.Common.Tables.FormBorderColor.TableFormBorderColorControlViewModel(
            patternElementLocalViewModel.TableFormBorderColorViewModel,
            null,
            patternElementLocalViewModel))
        {
          Icon16 = @"FormBorderColors16",
          DataContract = patternElementLocalViewModel.TableFormBorderColorViewModel.DataTable,
          SerializationId = serializationId,
          OpenFloating = true,
          WindowGroupName = patternElementLocalViewModel.Id.ToString()
        };

        // The cast through the concrete type is needed because ToolWindowItems holds concrete tool
        // window view models. The window is added only when no window was found in the list or in
        // a view.
        ToolWindowItems.Add(toolWindow as ToolWindow.ToolWindowFormBorderColorViewModel);
      }

      return toolWindow;
    }

    /// <summary>
    /// Returns the tool window, which displays form border color data or null, if the tool window does not exist
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel GetToolWindowFormBorderColorViewModel(
      Phx.Components.Data.PatternData.KnittingElements.IPatternElementData patternElementData)
    {
      Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel toolWindow = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowFormBorderColorViewModel>().FirstOrDefault(itm =>
         itm.ToolWindowContentViewModel is
              VmControls.Common.Tables.FormBorderColor.TableFormBorderColorControlViewModel vm &&
              vm.SelectedPatternElementLocalViewModel?.PatternElementData == patternElementData);

      if (toolWindow != null)
      {
        return toolWindow;
      }

      // This fallback runs only when the main window's list holds no match. It takes the first
      // view of the element's state data and returns the form border color window embedded in that
      // view. If there is no view or no such inner window, the method returns null.
      var view = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetAllViews(patternElementData.StateData).FirstOrDefault();

      if (view != null)
      {
        toolWindow = view.InnerToolWindowViewModels.OfType<Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel>().FirstOrDefault();
      }


      return toolWindow;
    }

    /// <summary>
    /// Returns the tool window, which displays form marks data or null, if the tool window does not exist
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFormMarksViewModel GetToolWindowFormMarksViewModel(
      Phx.Components.Data.PatternData.KnittingElements.IPatternElementData patternElementData)
    {
      Phx.Components.UI.ApplicationService.Services.IToolWindowFormMarksViewModel toolWindow = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowFormMarksViewModel>().FirstOrDefault(itm =>
         itm.ToolWindowContentViewModel is
              VmControls.Common.Tables.FormMarks.TableFormMarksControlViewModel vm &&
              vm.SelectedPatternElementLocalViewModel?.PatternElementData == patternElementData);

      if (toolWindow != null)
      {
        return toolWindow;
      }

      // This fallback works the same way as the form border color lookup. It looks at the inner
      // tool windows of the first view that shows the element's state data. If nothing is found,
      // the method returns null.
      var view = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetAllViews(patternElementData.StateData).FirstOrDefault();

      if (view != null)
      {
        toolWindow = view.InnerToolWindowViewModels.OfType<Phx.Components.UI.ApplicationService.Services.IToolWindowFormMarksViewModel>().FirstOrDefault();
      }


      return toolWindow;
    }

    /// <summary>
    /// Returns true, if a tool window of type ToolWindowFormBorderColorViewModel is open
    /// </summary>
    /// <returns></returns>
    public bool IsToolWindowFormBorderColorViewModelOpen(
      Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel)
    {
      // This check looks only at the inner tool windows of the element's view. A floating window
      // held in ToolWindowItems is not counted here.
      var view = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetAllViews(patternElementLocalViewModel.PatternElementData.StateData).FirstOrDefault();

      if (view is null)
      {
        return false;
      }

      var toolWindow = view.InnerToolWindowViewModels.OfType<Phx.Components.UI.ApplicationService.Services.IToolWindowFormBorderColorViewModel>().FirstOrDefault();

      return toolWindow != null && toolWindow.IsOpen;
    }

    /// <summary>
    /// Creates a new tool window of type ToolWindowFormMarksViewModel
    /// </summary>
    /// <returns></returns>
    public Phx.Components.UI.ApplicationService.Services.IToolWindowFormMarksViewModel GetOrCreateToolWindowFormMarksViewModel(
      Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel)
    {
      // Forwards with false to the overload that takes the flag.
      return GetOrCreateToolWindowFormMarksViewModel(singlePatternDataViewModel, false);
    }

    /// <summary>
    /// Returns true, if a tool window of type ToolWindowFormMarksViewModel is open
    /// </summary>
    /// <returns></returns>
    public bool IsToolWindowFormMarksViewModelOpen(
      Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel)
    {
      //Find tool window:
      var result = ToolWindowItems.OfType<Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ToolWindowFormMarksViewModel>().
        FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == singlePatternDataViewModel.TableFormMarksViewModel);

      // This matches against the single pattern's form marks table view model by reference. A
      // window that exists but is closed counts as not open.
      return result != null && result.IsOpen;
    }

    #endregion FormBorderColor

    #endregion ToolWindowCommands
  }
}
