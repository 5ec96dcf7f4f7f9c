/*
 * Tracks which one project element (single shape, single pattern, pattern element, module, color
 * arrangement or module arrangement) is currently selected. From that selection and the reporting
 * scope, it builds the set of used-information objects that decides which table entries show as
 * used. Set...Active methods clear every selection before storing one. Set...Inactive and
 * HandleRemove... act only when handed the stored object. Each change ends in
 * UpdateUsedInformation, which does nothing until SetActive has run. It then pushes the gathered
 * array to UsedInformationViewModel and, when that call returns true, re-initialises the used
 * flags of the table, form and collection view models.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.Status;
public class StatusViewModel : BindingBase, IStatusViewModel
{
    #region fields
    /// <summary>
    /// Gate for all recalculation: false from construction until SetActive. While false,
    /// GetCurrentUsedInformation returns only the project's own entry and UpdateUsedInformation
    /// returns at once.
    /// </summary>
    private bool isActive;
    /// <summary>
    /// The six active... fields hold the current selection. Every Set...Active method calls
    /// ClearActiveElements first, so right after one of them at most one field is non-null.
    /// </summary>
    private IModuleData activeModuleData;
    private IColorArrangementData activeColorArrangeElementData;
    private IModuleArrangementData activeModuleArrangementData;
    private IPatternElementData activePatternElementData;
    private ISinglePatternData activeSinglePatternData;
    private ISingleShapeData activeSingleShapeData;
    /// <summary>
    /// Reporting scope read by GetCurrentUsedInformation: Project, Order or CurrentView.
    /// </summary>
    private ReportingState reportingState;
    #endregion fields

    #region properties

    /// <summary>
    /// Built once in the constructor from the project's used information; UpdateUsedInformation
    /// does not refresh it.
    /// </summary>
    public ReferencedInformationViewModel ReferencedInformationViewModel { get; }

    public PatternProjectDataViewModel ParentViewModel { get; }

    public IUsedInformationViewModel UsedInformationViewModel { get; }

    public ReportingState ReportingState
    {
        get => reportingState;
        set
        {
            // Guarding on equality keeps a repeated assignment from triggering a full used-flag
            // refresh and redundant change notifications.
            if (ReportingState != value)
            {
                reportingState = value;
                // The used information is recomputed for the new scope before bindings are told
                // the property changed, so listeners reading flags in response see the new scope.
                UpdateUsedInformation();
                OnAutoPropertyChanged();
                // The toggle has no backing field and is computed from ReportingState, so its
                // change must be raised explicitly here.
                OnPropertyChanged(() => ToggleReportingStateProjectAndOrder);
            }
        }
    }

    /// <summary>
    /// Two-state view of the three-valued scope: true means Project and false means Order.
    /// CurrentView also reads as false, and writing false while in CurrentView switches to Order.
    /// </summary>
    public bool ToggleReportingStateProjectAndOrder
    {
        get => ReportingState == ReportingState.Project;
        set => ReportingState = value ? ReportingState.Project : ReportingState.Order;
    }


    #endregion properties

    #region constructors

    /// <summary>
    /// ParentViewModel must be assigned before GetCurrentUsedInformation runs, because that method
    /// reads ParentViewModel.PatternProjectData. Because isActive is still false, the initial
    /// source array holds only the project's used information.
    /// </summary>
    public StatusViewModel(PatternProjectDataViewModel parentViewModel)
    {
        // Decoration projects (another version) start in CurrentView scope and all other kinds in Order
        // scope. The field is set directly, so the setter's refresh does not run while the parent
        // is still being wired up.
        reportingState = false /* parentViewModel.ProjectKind == PatternProjectKind.DecorationProject: other version */ ? ReportingState.CurrentView : ReportingState.Order;
        ParentViewModel = parentViewModel;
        UsedInformationViewModel = new UsedInformationViewModel(ParentViewModel, GetCurrentUsedInformation());
        ReferencedInformationViewModel = new ReferencedInformationViewModel(ParentViewModel, ParentViewModel.PatternProjectData.UsedInformation);
    }

    #endregion constructors

    #region methods

    /// <summary>
    /// Uses reference comparison, since == on interface types compares references. When it matches,
    /// all selections are cleared, not only the pattern, and the used information is recomputed.
    /// </summary>
    public void SetSinglePatternInactive(ISinglePatternData singlePatternData)
    {
        if (activeSinglePatternData != singlePatternData)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    /// <summary>
    /// The cast cannot fail because the get-only property is only assigned a
    /// UsedInformationViewModel in the constructor. The same holds for the casts in
    /// UpdateUsedInformation.
    /// </summary>
    public void Cleanup()
    {
        ClearActiveElements();

        ((UsedInformationViewModel)UsedInformationViewModel).Cleanup();
        ReferencedInformationViewModel.Cleanup();
    }

    /// <summary>
    /// Unlike SetSinglePatternActive this has no early return, so reselecting the same shape still
    /// clears and recalculates.
    /// </summary>
    public void SetSingleShapeActive(ISingleShapeData singleShapeData)
    {
        ClearActiveElements();
        activeSingleShapeData = singleShapeData;
        UpdateUsedInformation();
    }

    public void SetSingleShapeInactive(ISingleShapeData singleShape)
    {
        if (activeSingleShapeData != singleShape)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    /// <summary>
    /// Returns early when the same pattern is already active, skipping the refresh. Passing null
    /// while no pattern is active also returns early and leaves any other active selection in
    /// place.
    /// </summary>
    public void SetSinglePatternActive(ISinglePatternData singlePatternData)
    {
        if (activeSinglePatternData == singlePatternData)
        {
            return;
        }

        ClearActiveElements();
        activeSinglePatternData = singlePatternData;
        UpdateUsedInformation();
    }

    /// <summary>
    /// Same clear-store-refresh sequence as SetSingleShapeActive, with no check for the pattern
    /// element already being active.
    /// </summary>
    public void SetPatternElementActive(IPatternElementData patternElement)
    {
        ClearActiveElements();
        activePatternElementData = patternElement;
        UpdateUsedInformation();
    }

    /// <summary>
    /// Only the currently stored element deactivates; a stale deactivate for an element that was
    /// already replaced is ignored.
    /// </summary>
    public void SetPatternElementInactive(IPatternElementData patternElement)
    {
        if (activePatternElementData != patternElement)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    /// <summary>
    /// Clears every other selection first, so selecting a module drops, for example, an active
    /// pattern element.
    /// </summary>
    public void SetKnittingElementActive(IModuleData module)
    {
        ClearActiveElements();
        activeModuleData = module;
        UpdateUsedInformation();
    }

    public void SetKnittingElementInactive(IModuleData moduleData)
    {
        if (activeModuleData != moduleData)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    /// <summary>
    /// Overwrites any existing selection; the color arrangement's used information is then gathered
    /// in Order and CurrentView scopes.
    /// </summary>
    public void SetColorArrangeElementActive(IColorArrangementData colorArrangeElementData)
    {
        ClearActiveElements();
        activeColorArrangeElementData = colorArrangeElementData;
        UpdateUsedInformation();
    }

    /// <summary>
    /// Clears the other selections and stores the module arrangement. GetCurrentUsedInformation
    /// reads none of its data, so the gathered set has no element-specific entry afterwards.
    /// </summary>
    public void SetKnittingArrangeElementActive(IModuleArrangementData moduleArrangementData)
    {
        ClearActiveElements();
        activeModuleArrangementData = moduleArrangementData;
        UpdateUsedInformation();
    }

    public void SetKnittingArrangeElementInactive(IModuleArrangementData moduleArrangementData)
    {
        if (activeModuleArrangementData != moduleArrangementData)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    public void SetColorArrangeElementInactive(IColorArrangementData colorArrangementData)
    {
        if (activeColorArrangeElementData != colorArrangementData)
        {
            return;
        }

        ClearActiveElements();
        UpdateUsedInformation();
    }

    /// <summary>
    /// Pending forms only feed the gathered set through GetSinglePatternUsedInformation, so a
    /// refresh is requested only while a single pattern is the active selection.
    /// </summary>
    public void HandlePendingFormChange()
    {
        if (activeSinglePatternData != null)
        {
            UpdateUsedInformation();
        }
    }

    /// <summary>
    /// Only opens the gate; nothing is recalculated until the next call that reaches
    /// UpdateUsedInformation.
    /// </summary>
    internal void SetActive()
    {
        isActive = true;
    }


    /// <summary>
    /// Unlike SetSingleShapeInactive, only the matching field is nulled and the other selections
    /// are kept.
    /// </summary>
    internal void HandleRemoveSingleShape(ISingleShapeData removedData)
    {
        if (activeSingleShapeData == removedData)
        {
            activeSingleShapeData = null;
            UpdateUsedInformation();
        }
    }

    internal void HandleRemoveSinglePattern(ISinglePatternData removedData)
    {
        if (activeSinglePatternData == removedData)
        {
            activeSinglePatternData = null;
            UpdateUsedInformation();
        }
    }

    internal void HandleRemovePatternElement(IPatternElementData removedData)
    {
        if (activePatternElementData == removedData)
        {
            activePatternElementData = null;
            UpdateUsedInformation();
        }
    }

    internal void HandleRemoveKnittingElement(IModuleData removedData)
    {
        if (activeModuleData == removedData)
        {
            activeModuleData = null;
            UpdateUsedInformation();
        }
    }

    internal void HandleRemoveColorArrangement(IColorArrangementData removedData)
    {
        if (activeColorArrangeElementData == removedData)
        {
            activeColorArrangeElementData = null;
            UpdateUsedInformation();
        }
    }

    internal void HandleRemoveKnittingArrangeElement(IModuleArrangementData removedData)
    {
        if (activeModuleArrangementData == removedData)
        {
            activeModuleArrangementData = null;
            UpdateUsedInformation();
        }
    }

    /// <summary>
    /// Unconditional refresh, needed because Order scope reads the parent's current single pattern
    /// rather than a stored field.
    /// </summary>
    internal void UpdateAfterCurrentSinglePatternChanged()
    {
        UpdateUsedInformation();
    }

    /// <summary>
    /// Builds the array handed to UsedInformationViewModel. For example, in Order scope with a
    /// current pattern whose order holds one pattern, and a selected module, the result is the
    /// order entry, the pattern entry and the module entry. The project entry is discarded.
    /// </summary>
    private IUsedInformation[] GetCurrentUsedInformation()
    {
        // Project scope, project kinds other than Pattern, and the inactive case all return this
        // single project entry.
        var resultList = new List<IUsedInformation>(new[] {ParentViewModel.PatternProjectData.UsedInformation});
        if (!isActive)
        {
            // Die folgende Prüfung ist notwendig, wenn z.B. die SharpTableDB aktualisiert wird. In diesem Fall fehlen noch die Used Flags im StatusViewModel.
            return resultList.ToArray();
        }

        // Only PatternProjectKind.Pattern is handled. Any other kind leaves the switch and returns
        // just the project entry.
        switch (ParentViewModel.ProjectKind)
        {
            case PatternProjectKind.Pattern:
            // case PatternProjectKind.DecorationProject: (other version)
            // case PatternProjectKind.PatternProjectForBidirectionalControl: (other version)
                {
                    switch (ReportingState)
                    {
                        case ReportingState.Project:
                            {
                                return resultList.ToArray();
                            }
                        case ReportingState.Order:
                            {
                                // Order scope starts empty, so the project entry is not reported.
                                resultList.Clear();
                                // Without a current single pattern view model the list stays
                                // empty, and only the active selection's entries are added below.
                                if (ParentViewModel?.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel != null)
                                {
                                    var orderDataToBeReported = ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel.OrderData;
                                    resultList = GetOrderUsedInformation(orderDataToBeReported);
                                }

                                // Unlike CurrentView, Order scope adds the selection on top of the
                                // order's entries. An active single pattern is not added here; it
                                // only contributes when it belongs to the current order.
                                if (activeModuleData != null)
                                {
                                    resultList.Add(activeModuleData.UsedInformation);
                                }

                                if (activeColorArrangeElementData != null)
                                {
                                    resultList.Add(activeColorArrangeElementData.UsedInformation);
                                }

                                if (activeSingleShapeData != null)
                                {
                                    resultList.AddRange(GetSingleShapeInformation(activeSingleShapeData));
                                }

                                if (activePatternElementData != null)
                                {
                                    resultList.Add(activePatternElementData.UsedInformation);
                                }

                                // Distinct uses default equality and removes repeats. For example,
                                // it drops the grading defaults entry when both a shape and a
                                // pattern's pending form add it.
                                return resultList.Distinct().ToArray();
                            }
                    }
                    // Reached only for ReportingState.CurrentView, since Project and Order both
                    // return inside the switch above. Each non-null active element overwrites the
                    // list rather than adding to it, so the last check that matches wins.
                    // ClearActiveElements keeps at most one of these fields set in normal use.
                    resultList = new List<IUsedInformation>();
                    if (activeModuleData != null)
                    {
                        resultList = [activeModuleData.UsedInformation];
                    }

                    if (activeColorArrangeElementData != null)
                    {
                        resultList = [activeColorArrangeElementData.UsedInformation];
                    }

                    if (activeSingleShapeData != null)
                    {
                        resultList = GetSingleShapeInformation(activeSingleShapeData);
                    }

                    if (activeSinglePatternData != null)
                    {
                        resultList = GetSinglePatternUsedInformation(activeSinglePatternData);
                    }

                    if (activePatternElementData != null)
                    {
                        resultList = [activePatternElementData.UsedInformation];
                    }

                    break;
                }
        }

        return resultList.Distinct().ToArray();
    }

    /// <summary>
    /// Returns an empty list when there is no shape or fabric piece, so a shape without a fabric
    /// piece adds nothing. The grading default shape line values are appended only when grading
    /// properties exist.
    /// </summary>
    private List<IUsedInformation> GetSingleShapeInformation(ISingleShapeData singleShapeData)
    {
        if (singleShapeData?.TableItemFabricPiece == null)
        {
            return new List<IUsedInformation>();
        }

        var resultList = new List<IUsedInformation> {singleShapeData.TableItemFabricPiece.UsedInformation};
        if (ParentViewModel.ShapeCollectionViewModel?.GradingDataViewModel.GradingPropertiesDataViewModel != null)
        {
            resultList.Add(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues.UsedInformation);
        }

        return resultList;
    }

    /// <summary>
    /// Order entry first, then each single pattern's entries. For example, with grading present,
    /// patterns A (one pending form) and B (no forms) give order, A, A's fabric piece, grading, B:
    /// five entries. The final Distinct matters when several patterns each add the grading entry.
    /// </summary>
    private List<IUsedInformation> GetOrderUsedInformation(IOrderData orderData)
    {
        if (orderData == null)
        {
            return new List<IUsedInformation>();
        }

        var resultList = new List<IUsedInformation> {orderData.UsedInformation};
        foreach (var singlePatternData in orderData.SinglePatterns)
        {
            resultList.AddRange(GetSinglePatternUsedInformation(singlePatternData));
        }

        resultList = resultList.Distinct().ToList();
        return resultList;
    }

    /// <summary>
    /// Collects the pattern's own entry plus the fabric piece of each pending form that has one.
    /// Null forms, shapes and pieces are skipped.
    /// </summary>
    private List<IUsedInformation> GetSinglePatternUsedInformation(ISinglePatternData singlePatternData)
    {
        if (singlePatternData == null)
        {
            return new List<IUsedInformation>();
        }

        var resultList = new List<IUsedInformation> {singlePatternData.UsedInformation};
        foreach (var pendingForm in singlePatternData.PendingForms)
        {
            if (pendingForm?.SingleShape?.TableItemFabricPiece != null)
            {
                resultList.Add(pendingForm.SingleShape.TableItemFabricPiece.UsedInformation);
            }
        }
        // Count above one means at least one pending form contributed a fabric piece. Only then
        // are the grading defaults added, so a pattern with no usable forms yields just its own
        // entry.
        if (resultList.Count > 1)
        {
            if (ParentViewModel.ShapeCollectionViewModel?.GradingDataViewModel.GradingPropertiesDataViewModel != null)
            {
                resultList.Add(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues.UsedInformation);
            }

        }

        return resultList;
    }

    /// <summary>
    /// Only when the gate is open and the source update returns true are all dependent view models
    /// told to rebuild their used flags. The order is: tables, then form tables, then element
    /// collections.
    /// </summary>
    private void UpdateUsedInformation()
    {
        if (!isActive)
        {
            return;
        }

        // When UpdateUsedInformationSource returns false, none of the InitUsedFlags calls below
        // run.
        if (!((UsedInformationViewModel)UsedInformationViewModel).UpdateUsedInformationSource(GetCurrentUsedInformation()))
        {
            return;
        }

        ((TableCarriageSpeedViewModel)ParentViewModel.TableCarriageSpeedViewModel).InitUsedFlags();
        ((TableColorParameterViewModel)ParentViewModel.TableColorParameterViewModel).InitUsedFlags();
        ((TableColorViewModel)ParentViewModel.TableColorViewModel).InitUsedFlags();
        ((TableCycleViewModel)ParentViewModel.TableCycleViewModel).InitUsedFlags();
        ((TableColumnCycleViewModel)ParentViewModel.TableColumnCycleViewModel).InitUsedFlags();
        ((TableJacquardViewModel)ParentViewModel.TableJacquardViewModel).InitUsedFlags();
        ((TableMultiSystemColorViewModel)ParentViewModel.TableMultiSystemColorViewModel).InitUsedFlags();
        ((TablePlatingColorViewModel)ParentViewModel.TablePlatingColorViewModel).InitUsedFlags();
        ((TableRackingCorrectionViewModel)ParentViewModel.TableRackingCorrectionViewModel).InitUsedFlags();
        ((TableReclaimingViewModel)ParentViewModel.TableReclaimingViewModel).InitUsedFlags();
        ((TableRowSintralFunctionCallViewModel)ParentViewModel.TableRowSintralFunctionCallViewModel).InitUsedFlags();
        ((TableSintralPrintViewModel)ParentViewModel.TableSintralPrintViewModel).InitUsedFlags();
        ((TableStitchLengthSecondViewModel)ParentViewModel.TableStitchLengthSecondViewModel).InitUsedFlags();
        ((TableStitchLengthViewModel)ParentViewModel.TableStitchLengthViewModel).InitUsedFlags();
        ((TableTakeDownAuxiliaryViewModel)ParentViewModel.TableTakeDownAuxiliaryViewModel).InitUsedFlags();
        ((TableTakeDownMainViewModel)ParentViewModel.TableTakeDownMainViewModel).InitUsedFlags();
        ((TableYciViewModel)ParentViewModel.TableYciViewModel).InitUsedFlags();
        ((TableStitchLengthGroupViewModel)ParentViewModel.TableStitchLengthGroupViewModel).InitUsedFlags();
        ((TableYdiViewModel)ParentViewModel.TableYdiViewModel).InitUsedFlags();
        ((TableYpiViewModel)ParentViewModel.TableYpiViewModel).InitUsedFlags();
        ((TableSfoViewModel)ParentViewModel.TableSfoViewModel).InitUsedFlags();
        ((TableSfoInitViewModel)ParentViewModel.TableSfoInitViewModel).InitUsedFlags();

        // With no pattern element active, the form border color and form marks tables of the
        // current single pattern are refreshed. If neither a current pattern nor a pattern element
        // exists, no form tables are touched.
        if (ParentViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel != null && activePatternElementData == null)
        {
            var currentSinglePatternDataViewModel = ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
            ((TableFormBorderColorViewModel)currentSinglePatternDataViewModel.TableFormBorderColorViewModel).InitUsedFlags();
            ((TableFormMarksViewModel)currentSinglePatternDataViewModel.TableFormMarksViewModel).InitUsedFlags();
        }
        else if (activePatternElementData != null)
        {
            // A stand-alone element uses the first entry of the pattern element collection. If the
            // collection is empty, its form tables are skipped.
            if (activePatternElementData.IsStandAlone)
            {
                var standAlonePatternElement = ParentViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault();
                if (standAlonePatternElement != null)
                {
                    ((TableFormBorderColorViewModel)standAlonePatternElement.TableFormBorderColorViewModel).InitUsedFlags();
                    ((TableFormMarksViewModel)standAlonePatternElement.TableFormMarksViewModel).InitUsedFlags();
                }
            }
            else
            {
                // Finds the open views bound to the element's state data and takes the first one.
                // The null-conditionals skip the refresh when no view is open. Here the flags are
                // computed from the element's own used information instead of the shared source.
                var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetAllViews(activePatternElementData.StateData).FirstOrDefault();
                var formBorderColorViewModel = activeView?.PatternElementLocalInEditModeViewModel.TableFormBorderColorViewModel;
                var formMarksViewModel = activeView?.PatternElementLocalInEditModeViewModel.TableFormMarksViewModel;
                ((TableFormBorderColorViewModel)formBorderColorViewModel)?.InitUsedFlags(new[] {activePatternElementData.UsedInformation});
                ((TableFormMarksViewModel)formMarksViewModel)?.InitUsedFlags(new[] {activePatternElementData.UsedInformation});
            }
        }

        ((ModuleCollectionViewModel)ParentViewModel.ModuleCollectionViewModel)?.InitUsedFlags();
        ((ColorArrangementCollectionViewModel)ParentViewModel.ColorArrangementCollectionViewModel)?.InitUsedFlags();
        ((ModuleArrangementCollectionViewModel)ParentViewModel.ModuleArrangementCollectionViewModel)?.InitUsedFlags();
        ((PatternElementCollectionViewModel)ParentViewModel.PatternElementCollectionViewModel)?.InitUsedFlags();
    }

    /// <summary>
    /// Nulls all six selection fields. Every Set...Active and Set...Inactive path goes through
    /// here, which keeps the one-selection rule.
    /// </summary>
    private void ClearActiveElements()
    {
        activeSinglePatternData = null;
        activePatternElementData = null;
        activeModuleData = null;
        activeColorArrangeElementData = null;
        activeSingleShapeData = null;
        activeModuleArrangementData = null;
    }

    #endregion methods
}
