/*
 * Central access point for the application's tool windows. Each fixed tool window view model is a
 * get-only property. Form border color, form marks and row range mark windows are instead
 * requested for an owning pattern, pattern element or module object. Every Show method here has a
 * same-signature counterpart on IToolWindowSetupDataViewModel, which is itself reachable through
 * the ToolWindowSetupEditorViewModel property. The table methods follow one naming scheme: a
 * parameterless form, a form taking a Key16[] selection, a MainItems form and an IfVisible form.
 * Some tables offer only part of that set.
 */
namespace Phx.Components.UI.ApplicationService.Services;

public interface IToolWindowManagerService
{
   /// <summary>
   /// Every property is get-only, so callers cannot swap the instance behind a window through this
   /// interface. They can only use the one the implementation hands out.
   /// </summary>
   IToolWindowConfigurationViewModel ToolWindowConfigurationViewModel { get; }
   IToolWindowFileReportViewModel ToolWindowFileReportViewModel { get; }
   IToolWindowGlobalStatusMonitorViewModel ToolWindowGlobalStatusMonitorViewModel { get; }
   IToolWindowJacquardViewModel ToolWindowJacquardViewModel { get; }
   IToolWindowHelpViewModel ToolWindowHelpViewModel { get; }
   IToolWindowKnittingElementViewModel ToolWindowKnittingElementViewModel { get; }
   IToolWindowKnittingRangeViewModel ToolWindowKnittingRangeViewModel { get; }
   IToolWindowMeasurementViewModel ToolWindowMeasurementViewModel { get; }
   IToolWindowMultiSystemColorViewModel ToolWindowMultiSystemColorViewModel { get; }
   IToolWindowNeedleActionViewModel ToolWindowNeedleActionViewModel { get; }
   IToolWindowOverviewViewModel ToolWindowOverviewViewModel { get; }
   IToolWindowOrderViewModel ToolWindowOrderViewModel { get; }
   IToolWindowPatternColorViewModel ToolWindowPatternColorViewModel { get; }
   IToolWindowPatternElementViewModel ToolWindowPatternElementViewModel { get; }
   IToolWindowYarnElementViewModel ToolWindowYarnElementViewModel { get; }
   IToolWindowPlatingColorViewModel ToolWindowPlatingColorViewModel { get; }
   /// <summary>
   /// Its type extends ITableToolWindowViewModel over row Sintral function call items rather than
   /// IToolWindowViewModel directly. The same holds for the Sintral print property.
   /// </summary>
   IToolWindowRowSintralFunctionCallViewModel ToolWindowRowSintralFunctionCallViewModel { get; }
   IToolWindowShapeElementPropertyViewModel ToolWindowShapeElementPropertyViewModel { get; }
   IToolWindowShapeLineDetailViewModel ToolWindowShapeLineDetailViewModel { get; }
   IToolWindowShapeLinePropertyViewModel ToolWindowShapeLinePropertyViewModel { get; }
   IToolWindowShapeLineAttributesViewModel ToolWindowShapeLineAttributesViewModel { get; }
   /// <summary>
   /// The property is named SetupEditor but typed IToolWindowSetupDataViewModel, the window whose
   /// Show signatures the manager's own Show methods repeat. Trace it by its type, not by its name.
   /// </summary>
   IToolWindowSetupDataViewModel ToolWindowSetupEditorViewModel { get; }
   IToolWindowStitchLengthViewModel ToolWindowStitchLengthViewModel { get; }
   IToolWindowStitchLengthConfigurationViewModel ToolWindowStitchLengthConfigurationViewModel { get; }
   IToolWindowTakeDownConfigurationViewModel ToolWindowTakeDownConfigurationViewModel { get; }
   IToolWindowCarriageSpeedViewModel ToolWindowCarriageSpeedViewModel { get; }
   IToolWindowShapeConfigurationViewModel ToolWindowShapeConfigurationViewModel { get; }
   IToolWindowMachineConfigurationViewModel ToolWindowMachineConfigurationViewModel { get; }
   IToolWindowShapeGradingConfigurationViewModel ToolWindowShapeGradingConfigurationViewModel { get; }
   IToolWindowShapeMarkPropertyViewModel ToolWindowShapeMarkPropertyViewModel { get; }
   IToolWindowShapeViewModel ToolWindowShapeViewModel { get; }
   IToolWindowSintralPrintViewModel ToolWindowSintralPrintViewModel { get; }
   IToolWindowStitchDensityViewModel ToolWindowStitchDensityViewModel { get; }
   IToolWindowTableYarnViewModel ToolWindowTableYarnViewModel { get; }
   IToolWindowTechnicalProcessingViewModel ToolWindowTechnicalProcessingViewModel { get; }
   IToolWindowYarnConsumptionViewModel ToolWindowYarnConsumptionViewModel { get; }
   IToolWindowYarnMeasureWheelViewModel ToolWindowYarnMeasureWheelViewModel { get; }
   IToolWindowYarnToColorAssignmentViewModel ToolWindowYarnToColorAssignmentViewModel { get; }
   IToolWindowCaViewModel ToolWindowCaViewModel { get; }
   IToolWindowMaViewModel ToolWindowMaViewModel { get; }
   IToolWindowShapeAttributeViewModel ToolWindowShapeAttributeViewModel { get; }
   /// <summary>
   /// Form border color windows are requested for an owner. A single pattern data view model and a
   /// local pattern element view model each have their own overload, and both return
   /// IToolWindowFormBorderColorViewModel.
   /// </summary>
   IToolWindowFormBorderColorViewModel GetOrCreateToolWindowFormBorderColorViewModel (Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel);
   IToolWindowFormBorderColorViewModel GetOrCreateToolWindowFormBorderColorViewModel (Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel);
   /// <summary>
   /// This overload is keyed by the underlying IPatternElementData instead of a view model. Unlike
   /// its neighbours, it is named Get rather than GetOrCreate.
   /// </summary>
   IToolWindowFormBorderColorViewModel GetToolWindowFormBorderColorViewModel (Phx.Components.Data.PatternData.KnittingElements.IPatternElementData patternElementData);
   /// <summary>
   /// Form marks follow the same three-method shape as form border color: two GetOrCreate overloads
   /// by view model, then a Get by pattern element data.
   /// </summary>
   IToolWindowFormMarksViewModel GetOrCreateToolWindowFormMarksViewModel (Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel);
   IToolWindowFormMarksViewModel GetOrCreateToolWindowFormMarksViewModel (Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel);
   IToolWindowFormMarksViewModel GetToolWindowFormMarksViewModel (Phx.Components.Data.PatternData.KnittingElements.IPatternElementData patternElementData);
   /// <summary>
   /// Row range mark windows are keyed by module data. They have only a GetOrCreate and an IsOpen
   /// method, with no separate Get.
   /// </summary>
   IToolWindowRowRangeMarkViewModel GetOrCreateToolWindowRowRangeMarkViewModel (Phx.Components.Data.PatternData.KnittingElements.IModuleData moduleData);
   /// <summary>
   /// The IsOpen checks take the same owner types as the matching GetOrCreate overloads. A caller
   /// can therefore test for an owner's window using the object it would create that window from.
   /// </summary>
   bool IsToolWindowFormBorderColorViewModelOpen (Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel);
   bool IsToolWindowFormBorderColorViewModelOpen (Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel);
   bool IsToolWindowFormMarksViewModelOpen (Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel);
   bool IsToolWindowFormMarksViewModelOpen (Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel patternElementLocalViewModel);
   bool IsToolWindowRowRangeMarkViewModelOpen (Phx.Components.Data.PatternData.KnittingElements.IModuleData moduleData);
   /// <summary>
   /// These four IfVisible methods are kept apart from their tables' other forms, which appear
   /// further down. Each takes the same Key16[] shape as the plain keyed overload.
   /// </summary>
   void ShowCarriageSpeedIfVisible(Phx.Components.Data.Key16[] keys);
   void ShowStitchLengthIfVisible(Phx.Components.Data.Key16[] keys);
   void ShowTakeDownMainIfVisible(Phx.Components.Data.Key16[] keys);
   void ShowTakeDownAuxiliaryIfVisible(Phx.Components.Data.Key16[] keys);
   void ShowTakeDownMain();
   void ShowTakeDownMain(Phx.Components.Data.Key16[] keys);
   /// <summary>
   /// ShowTakeDownMainMainItems is the MainItems form of ShowTakeDownMain, using the suffix the
   /// other tables use, hence the doubled Main.
   /// </summary>
   void ShowTakeDownMainMainItems(Phx.Components.Data.Key16[] keys);
   void ShowTakeDownAuxiliary();
   void ShowTakeDownAuxiliary(Phx.Components.Data.Key16[] keys);
   void ShowTakeDownAuxiliaryMainItems(Phx.Components.Data.Key16[] keys);
   void ShowCarriageSpeed();
   void ShowStitchLength(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLengthMainItems(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLength();
   /// <summary>
   /// Stitch density has only a parameterless form here and on the setup data window. No keyed
   /// overload exists.
   /// </summary>
   void ShowStitchDensity();
   void ShowCarriageSpeed(Phx.Components.Data.Key16[] carriageSpeedKeys);
   void ShowCarriageSpeedMainItems(Phx.Components.Data.Key16[] carriageSpeedKeys);
   void ShowCycle();
   void ShowColumnCycle();
   void ShowCycle(Phx.Components.Data.Key16[] cycleKeys);
   void ShowCycleMainItems(Phx.Components.Data.Key16[] cycleKeys);
   void ShowColumnCycle(Phx.Components.Data.Key16[] cycleKeys);
   void ShowColumnCycleMainItems(Phx.Components.Data.Key16[] cycleKeys);
   void ShowCycleIfVisible(Phx.Components.Data.Key16[] cycleKeys);
   void ShowColumnCycleIfVisible(Phx.Components.Data.Key16[] cycleKeys);
   /// <summary>
   /// Fournisseur offers only the parameterless and keyed forms, without MainItems or IfVisible.
   /// </summary>
   void ShowFournisseur();
   void ShowFournisseur(Phx.Components.Data.Key16[] fournisseurKeys);
   void ShowPresserFootCorrection();
   void ShowPresserFootCorrection(Phx.Components.Data.Key16[] presserFootCorrectionKeys);
   void ShowPresserFootCorrectionMainItems(Phx.Components.Data.Key16[] presserFootCorrectionKeys);
   void ShowPresserFootCorrectionIfVisible(Phx.Components.Data.Key16[] presserFootCorrectionKeys);
   void ShowRackingCorrection();
   void ShowRackingCorrection(Phx.Components.Data.Key16[] rackingCorrectionKeys);
   void ShowRackingCorrectionMainItems(Phx.Components.Data.Key16[] rackingCorrectionKeys);
   void ShowRackingCorrectionIfVisible(Phx.Components.Data.Key16[] rackingCorrectionKeys);
   void ShowReclaiming();
   void ShowReclaiming(Phx.Components.Data.Key16[] reclaimingKeys);
   void ShowReclaimingMainItems(Phx.Components.Data.Key16[] reclaimingKeys);
   /// <summary>
   /// Sintral global function, stitch length correction and take-down correction exist only in
   /// parameterless form.
   /// </summary>
   void ShowSintralGlobalFunction();
   void ShowRowSintralFunctionCall();
   void ShowRowSintralFunctionCall(Phx.Components.Data.Key16[] keys);
   void ShowSintralPrint();
   void ShowSintralPrint(Phx.Components.Data.Key16[] keys);
   void ShowStitchLengthCorrection();
   void ShowStitchLengthGroup();
   void ShowStitchLengthGroup(Phx.Components.Data.Key16[] stitchLengthGroupKeys);
   void ShowStitchLengthGroupMainItems(Phx.Components.Data.Key16[] stitchLengthGroupKeys);
   void ShowStitchLengthSecond();
   void ShowStitchLengthSecond(Phx.Components.Data.Key16[] stitchLengthSecondKeys);
   void ShowStitchLengthSecondMainItems(Phx.Components.Data.Key16[] stitchLengthSecondKeys);
   void ShowStitchLengthSecondIfVisible(Phx.Components.Data.Key16[] stitchLengthSecondKeys);
   void ShowTakeDownCorrection();
   void ShowYci();
   void ShowYci(Phx.Components.Data.Key16[] yciKeys);
   void ShowYciMainItems(Phx.Components.Data.Key16[] yciKeys);
   void ShowYcli();
   /// <summary>
   /// The Ycli overloads reuse the parameter name yciKeys and have no MainItems form.
   /// </summary>
   void ShowYcli(Phx.Components.Data.Key16[] yciKeys);
   void ShowYciIfVisible(Phx.Components.Data.Key16[] yciKeys);
   void ShowYcliIfVisible(Phx.Components.Data.Key16[] yciKeys);
   /// <summary>
   /// Needle bed distance has its IfVisible variant grouped with the Yci methods. Its keyed form is
   /// named ShowNeedleBedDistanceItem rather than being a ShowNeedleBedDistance overload.
   /// </summary>
   void ShowNeedleBedDistanceIfVisible(Phx.Components.Data.Key16[] needleBedDistanceKeys);
   void ShowYdi();
   void ShowYdi(Phx.Components.Data.Key16[] ydiKeys);
   void ShowYdiMainItems(Phx.Components.Data.Key16[] ydiKeys);
   void ShowYdiIfVisible(Phx.Components.Data.Key16[] ydiKeys);
   void ShowYpi();
   void ShowYpi(Phx.Components.Data.Key16[] ypiKeys);
   void ShowYpiMainItems(Phx.Components.Data.Key16[] ypiKeys);
   void ShowNeedleBedDistance();
   void ShowNeedleBedDistanceItem(Phx.Components.Data.Key16[] needleBedDistanceKeys);
}
