/*
 * Contract of the setup data tool window, grouped into SFS, SFG and MS regions. Each table is
 * offered through some of four Show forms: parameterless, keyed by a Key16[] selection, MainItems,
 * and IfVisible. The tool window manager declares a Show method with the same signature for each
 * Show method here. The two UpdateTable methods are the only members declared here without such a
 * counterpart.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

/// <summary>
/// Tool Window ViewModel which provides Setup Data from Order (Setup.O)
/// </summary>
public interface IToolWindowSetupDataViewModel : IToolWindowViewModel
{
   #region SFS

   /// <summary>
   /// The parameterless carriage speed form sits in the SFS region, while its keyed forms are under
   /// SFG. A change to carriage speed handling therefore touches both regions.
   /// </summary>
   void ShowCarriageSpeed();
   void ShowStitchLength(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLengthMainItems(Phx.Components.Data.Key16[] stitchLengthKeys);
   void ShowStitchLength();
   void ShowStitchDensity();
   void ShowStitchLengthIfVisible(Phx.Components.Data.Key16[] stitchLengthKeys);

   #endregion

   #region SFG

   #region Carriage Speed

   void ShowCarriageSpeed(Phx.Components.Data.Key16[] carriageSpeedKeys);
   void ShowCarriageSpeedMainItems(Phx.Components.Data.Key16[] carriageSpeedKeys);
   void ShowCarriageSpeedIfVisible(Phx.Components.Data.Key16[] carriageSpeedKeys);

   #endregion

   #region Cycle

   void ShowCycle();
   void ShowCycle(Phx.Components.Data.Key16[] cycleKeys);
   void ShowCycleMainItems(Phx.Components.Data.Key16[] cycleKeys);
   void ShowCycleIfVisible(Phx.Components.Data.Key16[] cycleKeys);

   #endregion

   #region Column Cycle

   void ShowColumnCycle();
   /// <summary>
   /// Key16 here, via the using directive, is the same type as the fully qualified
   /// Phx.Components.Data.Key16 in the earlier signatures.
   /// </summary>
   void ShowColumnCycle(Key16[] cycleKeys);
   void ShowColumnCycleMainItems(Key16[] cycleKeys);
   void ShowColumnCycleIfVisible(Key16[] cycleKeys);

   #endregion

   #region Fournisseur

   /// <summary>
   /// Fournisseur has just the parameterless and keyed forms.
   /// </summary>
   void ShowFournisseur();
   void ShowFournisseur(Key16[] fournisseurKeys);

   #endregion

   #region Presser Foot Correction

   void ShowPresserFootCorrection();
   void ShowPresserFootCorrection(Key16[] presserFootCorrectionKeys);
   void ShowPresserFootCorrectionMainItems(Key16[] presserFootCorrectionKeys);
   void ShowPresserFootCorrectionIfVisible(Key16[] presserFootCorrectionKeys);

   #endregion

   #region Racking Correction

   void ShowRackingCorrection();
   void ShowRackingCorrection(Key16[] rackingCorrectionKeys);
   void ShowRackingCorrectionMainItems(Key16[] rackingCorrectionKeys);
   void ShowRackingCorrectionIfVisible(Key16[] rackingCorrectionKeys);

   #endregion

   #region Reclaiming

   /// <summary>
   /// Reclaiming has no IfVisible form, unlike cycle, column cycle, presser foot correction and
   /// racking correction.
   /// </summary>
   void ShowReclaiming();
   void ShowReclaiming(Key16[] reclaimingKeys);
   void ShowReclaimingMainItems(Key16[] reclaimingKeys);

   #endregion

   #region Sintral Global Function

   void ShowSintralGlobalFunction();

   #endregion

   #region Sintral Row Function Call

   void ShowRowSintralFunctionCall();
   void ShowRowSintralFunctionCall(Key16[] keys);
   /// <summary>
   /// Both UpdateTable methods sit in the row Sintral function call region, take no arguments and
   /// return nothing. From the manager they are reachable only through its
   /// ToolWindowSetupEditorViewModel property.
   /// </summary>
   void UpdateTableSfo();
   void UpdateTableYarnMeasureWheel();

   #endregion

   #region Sintral Print

   void ShowSintralPrint();
   void ShowSintralPrint(Key16[] keys);

   #endregion

   #region Stitch Length Correction

   /// <summary>
   /// Stitch length correction and take-down correction exist only in parameterless form.
   /// </summary>
   void ShowStitchLengthCorrection();

   #endregion

   #region Stitch Length Group

   void ShowStitchLengthGroup();
   void ShowStitchLengthGroup(Key16[] stitchLengthGroupKeys);
   void ShowStitchLengthGroupMainItems(Key16[] stitchLengthGroupKeys);

   #endregion

   #region Stitch Length Second

   /// <summary>
   /// Stitch length second has all four forms, like cycle and column cycle.
   /// </summary>
   void ShowStitchLengthSecond();
   void ShowStitchLengthSecond(Key16[] stitchLengthSecondKeys);
   void ShowStitchLengthSecondMainItems(Key16[] stitchLengthSecondKeys);
   void ShowStitchLengthSecondIfVisible(Key16[] stitchLengthSecondKeys);

   #endregion

   #endregion

   #region MS

   #region Take Down Auxiliary

   void ShowTakeDownAuxiliary();
   void ShowTakeDownAuxiliary(Key16[] takeDownAuxiliaryKeys);
   void ShowTakeDownAuxiliaryMainItems(Key16[] takeDownAuxiliaryKeys);
   void ShowTakeDownAuxiliaryIfVisible(Key16[] takeDownAuxiliaryKeys);

   #endregion

   #region Take Down Correction

   void ShowTakeDownCorrection();

   #endregion

   #region Take Down

   void ShowTakeDownMain();
   void ShowTakeDownMain(Key16[] takeDownMainKeys);
   void ShowTakeDownMainMainItems(Key16[] takeDownMainKeys);
   void ShowTakeDownMainIfVisible(Key16[] takeDownMainKeys);

   #endregion 

   #region YCI

   /// <summary>
   /// The YCI region also carries the Ycli pair and the IfVisible form of needle bed distance. The
   /// other needle bed distance methods sit in their own region.
   /// </summary>
   void ShowYci();
   void ShowYci(Key16[] yciKeys);
   void ShowYciMainItems(Key16[] yciKeys);
   void ShowYcli();
   void ShowYcli(Key16[] yciKeys);
   void ShowYciIfVisible(Key16[] yciKeys);
   void ShowYcliIfVisible(Key16[] yciKeys);
   void ShowNeedleBedDistanceIfVisible(Key16[] needleBedDistanceKeys);

   #endregion

   #region YDI

   void ShowYdi();
   void ShowYdi(Key16[] ydiKeys);
   void ShowYdiMainItems(Key16[] ydiKeys);
   void ShowYdiIfVisible(Key16[] ydiKeys);

   #endregion

   #region YPI

   /// <summary>
   /// YPI has no IfVisible form, unlike YDI.
   /// </summary>
   void ShowYpi();
   void ShowYpi(Key16[] ypiKeys);
   void ShowYpiMainItems(Key16[] ypiKeys);

   #endregion 

   #region Needle Bed Distance

   void ShowNeedleBedDistance();
   /// <summary>
   /// The keyed needle bed distance method is named ShowNeedleBedDistanceItem, not a
   /// ShowNeedleBedDistance overload.
   /// </summary>
   void ShowNeedleBedDistanceItem(Key16[] needleBedDistanceKeys);

   #endregion

   #endregion

}
