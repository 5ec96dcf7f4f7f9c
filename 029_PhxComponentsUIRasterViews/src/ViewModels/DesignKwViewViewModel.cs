/*
 * Keeps a selected layer filter type for a design raster view and rebuilds the displayed state
 * whenever that type changes. UpdateDesignFilterState resolves IKwFoldSleeve from the dependency
 * container to compute the design's filter state, draws either the plain design state or its
 * filter state, and then pushes filter-dependent element info into the drawing tool view models of
 * the Cd, Nd and NdBar areas. Mouse position updates go to a properties view model that is created
 * on first use. Mouse lookups translate filter-state rows and columns back to design-state columns
 * and row ids. A right split-view instance can be created that shares shapes, properties and layer
 * switcher flags with this one.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.ViewPortStyle.RasterImage;
using Phx.Components.Data.PatternData.ViewPortStyle.RasterImage.Enum;
using Phx.Components.Data.TechnicalData.States;
using Phx.Components.Data.TechnicalData.ViewPortStyles.RasterImages;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Components.UI.RasterViews.ViewModels.LayerSwitcher;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// While the filter state is folded or collapsed, CanChangeStateSizeKw returns false, so operations
/// that change the state size are refused. HandleHotKeyRemoveSelection is one such operation.
/// </summary>
public class DesignKwViewViewModel : DesignViewViewModel, IKwViewViewModel
{
    /// <summary>
    ///     The selected layer filter type of the kw design view
    /// </summary>
    private KwLayerFilterType currentSelectedKwLayerFilterType;

    /// <summary>
    ///     The displayed drawingKwPropertiesViewModel
    /// </summary>
    private DrawingKwPropertiesViewModel? drawingKwPropertiesViewModel;

    /// <summary>
    ///     Initializes a new instance of the <see cref="DesignKwViewViewModel" /> class.
    /// </summary>
    /// <param name="designStateViewModel">The used DesignState</param>
    /// <param name="vmfDesignKwViewBaseOptionViewModel">
    ///     The viewModel of the class that provides references to the viewOptions
    ///     to ini.
    /// </param>
    /// <param name="splitViewSide">The side where the instance should be shown in a wds-viewport</param>
    public DesignKwViewViewModel(IDesignStateViewModel designStateViewModel,
        IVmfRasterViewBaseOptionsViewModel? vmfDesignKwViewBaseOptionViewModel,
        SplitViewSides splitViewSide = SplitViewSides.LeftMaster)
        : base(designStateViewModel, vmfDesignKwViewBaseOptionViewModel, splitViewSide)
    {
    }

    /// <summary>
    ///     Gets the drawingKwProperties viewmodel.
    /// </summary>
    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel =>
        drawingKwPropertiesViewModel ?? (drawingKwPropertiesViewModel =
            new DrawingKwPropertiesDesignViewModel(this));

    /// <summary>
    ///     Gets or sets the selected layer filter type of the design.
    /// </summary>
    /// <value>The current selected layer filter type of the design.</value>
    public KwLayerFilterType CurrentSelectedKwLayerFilterType
    {
        get => currentSelectedKwLayerFilterType;
        set
        {
            // The equality guard stops a repeated assignment from recomputing the filter state.
            // Recomputing sets the wait cursor and refreshes every drawing tool. For example,
            // re-assigning the current value in ResetDesignFilterStateDependentProperties does
            // nothing.
            if (currentSelectedKwLayerFilterType == value) return;
            currentSelectedKwLayerFilterType = value;
            // The filter state is recomputed before the change notification is raised, so
            // listeners already see the updated raster image and drawing tool values.
            UpdateDesignFilterState();
            OnAutoPropertyChanged();
        }
    }


    /// <summary>
    ///     Gets or sets the viewmodel containing the data about this techdesign design  viewoptions.
    /// </summary>
    /// <value>A viewmodel containing the data about this techdesign design  viewoptions.</value>
    public DesignKwViewOptionsViewModel DesignKwViewOptionsViewModel
    {
        // The 'as' cast yields null when the base options view model is of another type. This
        // happens when InitViewOptionsViewModel did not receive Kw-specific options.
        get => RasterViewOptionsViewModelBase as DesignKwViewOptionsViewModel;
        set => RasterViewOptionsViewModelBase = value;
    }


    /// <inheritdoc />
    public IVmfDesignKwViewOptionsViewModel VmfDesignKwViewOptionsViewModel =>
        (IVmfDesignKwViewOptionsViewModel)VmfRasterViewOptionsBaseViewModel;


    /// <summary>
    /// Builds the Right-side instance of a split view from this view's options and design state,
    /// then copies this view's shape, filter and layer switcher settings onto it.
    /// </summary>
    protected internal override void CreatePatternViewModel_Right()
    {
        var NewPatternViewViewModel_Right = new DesignKwViewViewModel(DesignStateViewModel,
            VmfRasterViewOptionsBaseViewModel,
            SplitViewSides.Right);
        // The new instance's own collection is emptied and then replaced by this instance's
        // collection, so both sides hold the same collection object afterwards.
        NewPatternViewViewModel_Right.SingleShapeViewModels.Clear();
        NewPatternViewViewModel_Right.SingleShapeViewModels = SingleShapeViewModels;
        NewPatternViewViewModel_Right.CurrentSelectedSingleShapeViewModel = CurrentSelectedSingleShapeViewModel;
        NewPatternViewViewModel_Right.IsRasterFormFoldSleeveChecked = IsRasterFormFoldSleeveChecked;
        NewPatternViewViewModel_Right.IsRasterFormCollapseSleeveBodyChecked = IsRasterFormCollapseSleeveBodyChecked;
        // The fold and collapse flags are copied first because this assignment can run the new
        // instance's UpdateDesignFilterState, which reads them. The recompute happens only if the
        // value differs from the new instance's current field.
        NewPatternViewViewModel_Right.CurrentSelectedKwLayerFilterType = CurrentSelectedKwLayerFilterType;
        // The backing field is assigned directly, so both sides share one properties view model.
        // Reading the property here creates it on this instance if it does not exist yet.
        NewPatternViewViewModel_Right.drawingKwPropertiesViewModel = DrawingKwPropertiesViewModel;
        NewPatternViewViewModel_Right.RasterShapeViewModel = RasterShapeViewModel;
        NewPatternViewViewModel_Right.IsInRasterShapeEditMode = IsInRasterShapeEditMode;

        PatternViewViewModel_Right = NewPatternViewViewModel_Right;
        var newLayerSwitcherViewModel = NewPatternViewViewModel_Right.LayerSwitcherViewModel;
        var layerSwitcherViewModel = LayerSwitcherViewModel;
        // Selection flags are copied only when they are set here, which leaves the new switcher's
        // default selection alone when this side has nothing selected. Visibility, lock and
        // availability flags are copied unconditionally.
        if (layerSwitcherViewModel.IsBaseLayerSelected)
            newLayerSwitcherViewModel.IsBaseLayerSelected = layerSwitcherViewModel.IsBaseLayerSelected;

        newLayerSwitcherViewModel.IsBaseLayerVisible = layerSwitcherViewModel.IsBaseLayerVisible;
        if (layerSwitcherViewModel.IsShapeLayerSelected) newLayerSwitcherViewModel.IsShapeLayerSelected = true;

        newLayerSwitcherViewModel.IsShapeLayerVisible = layerSwitcherViewModel.IsShapeLayerVisible;
        newLayerSwitcherViewModel.IsBaseLayerLocked = layerSwitcherViewModel.IsBaseLayerLocked;
        newLayerSwitcherViewModel.IsFinishingLayerVisible = layerSwitcherViewModel.IsFinishingLayerVisible;
        newLayerSwitcherViewModel.IsFinishingLayerLocked = layerSwitcherViewModel.IsFinishingLayerLocked;
        newLayerSwitcherViewModel.IsFinishingLayerAvailable = layerSwitcherViewModel.IsFinishingLayerAvailable;
        if (layerSwitcherViewModel.IsFinishingLayerSelected)
            newLayerSwitcherViewModel.IsFinishingLayerSelected = layerSwitcherViewModel.IsFinishingLayerSelected;
    }

    /// <summary>
    ///     Initializes the view options view model.
    /// </summary>
    /// <param name="vmfRasterViewBaseOptionsViewModel">
    ///     The viewModel of the class that provides references to the viewOptions
    ///     to ini.
    /// </param>
    public override void InitViewOptionsViewModel(
        IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        // Only options that implement the Kw interface create a new DesignKwViewOptionsViewModel.
        // Otherwise the options property is left as it is, and base initialization runs in both
        // cases.
        if (vmfRasterViewBaseOptionsViewModel is IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel)
            DesignKwViewOptionsViewModel = new DesignKwViewOptionsViewModel(this, vmfDesignKwViewOptionsViewModel);
        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    /// <summary>
    ///     Updates the current mouse position in design view properties in cd area.
    /// </summary>
    /// <param name="currentMousePosition">The current mouse position.</param>
    public override void UpdateCurrentMousePositionPropertiesInCdArea(Point currentMousePosition)
    {
        // This override and the two that follow all forward to DrawingKwPropertiesViewModel. The
        // first mouse move therefore creates that view model if it does not exist yet.
        DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInCdAreaForKw(currentMousePosition);
    }

    /// <summary>
    ///     Updates the current mouse position in nd area.
    /// </summary>
    /// <param name="currentMousePositionRelativeToViewport">The current mouse position relative to viewport.</param>
    /// <param name="forceUpdate"> True: The StateEffectiveAreaChanged of properties will be fired.</param>
    public override void UpdateCurrentMousePositionPropertiesInNdArea(Point currentMousePositionRelativeToViewport,
        bool forceUpdate = false)
    {
        DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdAreaForKw(
            currentMousePositionRelativeToViewport,
            forceUpdate);
    }

    /// <inheritdoc />
    public override void UpdateCurrentMousePositionPropertiesInNdBarArea(Point currentMousePositionRelativeToViewport)
    {
        DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdBarAreaForKw(
            currentMousePositionRelativeToViewport);
    }

    /// <summary>
    ///     Updates the state of the design filter.
    /// </summary>
    public override void UpdateDesignFilterState()
    {
        // The wait cursor covers the whole recompute and is cleared by the last statement of this
        // method.
        Mouse.OverrideCursor = Cursors.Wait;
        // The computed filter state is assigned onto DesignStateData. The returned flag tells
        // whether that filter state, rather than the unfiltered design state, should be shown.
        var useFoldState = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>()
            .CalculateAndAssignDesignFilterState(
                DesignStateData, CurrentSelectedKwLayerFilterType,
                IsRasterFormFoldSleeveChecked, IsRasterFormCollapseSleeveBodyChecked);
        // Working states are updated before the raster image source is chosen.
        UpdateWorkingStates();
        // False draws the full design state. True draws DesignStateData.DesignFilterState, the
        // state just computed.
        if (useFoldState == false)
            SetRasterImageStateOrFilter(DesignStateData);
        else
            SetRasterImageStateOrFilter(DesignStateData.DesignFilterState);
        // Falls eine DrawingAttr nicht vollständig im sichtbaren Bereich des FilterState ist dann ist aktuell Px und Nr in ein minus und so muss der Wert rausgefiltert werden
        ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
        UpdateKwLayerFilterTypeDependentPropertiesOfDrawingTool(CurrentSelectedKwLayerFilterType);
        CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
        Mouse.OverrideCursor = null;
    }

    /// <summary>
    ///     Updates the design pattern dependent properties of the drawing tool.
    /// </summary>
    public override void UpdateViewDependentPropertiesOfDrawingTool()
    {
        base.UpdateViewDependentPropertiesOfDrawingTool();
        // Runs after the base update, using the currently selected filter type.
        UpdateKwLayerFilterTypeDependentPropertiesOfDrawingTool(CurrentSelectedKwLayerFilterType);
    }

    /// <inheritdoc />
    protected override void CreateCursorEchoViewModel()
    {
        if (CursorEchoViewModel == null)
            //Create the CursorEchoViewModel only once, because it stays in the componentsManager and the ViewModel injects all data itself
            // if the SomethingChanged event occures.
            CursorEchoViewModel = new CursorEchoDesignKwViewModel(this);
    }

    protected override void ResetDesignFilterStateDependentProperties()
    {
        // Resets to All before the base reset. Through the setter this recomputes the filter state
        // only when the previous value was not All.
        CurrentSelectedKwLayerFilterType = KwLayerFilterType.All;
        base.ResetDesignFilterStateDependentProperties();
    }

    /// <inheritdoc />
    protected override bool CanChangeStateSizeKw()
    {
        // The bit test is non-zero when the filter state kind has IsFolded or IsCollapsed set. For
        // example, a kind with only IsFolded gives a non-zero AND and blocks size changes. A
        // missing filter state falls through to the base check.
        if (DesignStateData?.DesignFilterState != null &&
            (DesignStateData.DesignFilterState
                .DesignFilterStateKind & (DesignFilterStateKind.IsFolded | DesignFilterStateKind.IsCollapsed)) != default)
        {
            return false;
        }

        return base.CanChangeStateSizeKw();
    }

    /// <inheritdoc />
    public override void StateDataOnPropertyChanged(EventArgs<string> e)
    {
        // The drawing tools controller is notified of the state data change before the base
        // handling runs.
        DrawingToolsControllerViewModel.DrawingViewModel_StateDataOnPropertyChanged(e);
        base.StateDataOnPropertyChanged(e);
    }

    /// <inheritdoc />
    public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
    {
        // When the mouse is over the right split view's Nd area, that view answers, so the
        // position comes from the side actually under the mouse.
        if (PatternViewViewModel_Right != null && PatternViewViewModel_Right.IsMouseOverNdArea)
        {
            return PatternViewViewModel_Right.GetMouseOverStatePosition(out columnIndex, out rowId);
        }


        var designFilterState = DesignStateData.DesignFilterState;
        if (designFilterState is { } && IsMouseOverNdArea)
        {
            // The validated row/column is a position inside the filter state. It is mapped back
            // through the row's per-column source data: the X index selects both a column uid and
            // a source row id.
            var rowColumn = CurrentMousePositionInStateRowColumnIndex_Validated;
            var row = designFilterState.GetRowByIndex(rowColumn.Y);
            // Rows lacking either source needle or source row data fall through to the base
            // lookup.
            if (row is not null &&
                !row.IsDefault(NeedleDataKind.SourceNeedle) && !row.IsDefault(NeedleDataKind.SourceRow))
            {
                var needleData = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                var sourceRowData = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
                var nu = needleData[rowColumn.X];
                // Example: for validated position X=3, Y=5, row 5 of the filter state is read. Its
                // source needle entry at 3 gives the column uid, and its source row entry at 3
                // becomes rowId.
                rowId = sourceRowData[rowColumn.X];

                // The uid is looked up in the underlying design state. If no column matches, the
                // column index becomes 0 while the method still returns true.
                columnIndex = designFilterState.DesignState.GetColumnByUid(nu)?.ColumnIndex ?? 0;
                return true;
            }
        }


        return base.GetMouseOverStatePosition(out columnIndex, out rowId);
    }

    public override void SyncMousePosition(int columnIndex, uint rowId)
    {
        // Each side is synced only if the mouse is not over its Nd area, since the side under the
        // mouse already tracks the position itself. The two checks are independent, so both sides
        // can be updated.
        if (!IsMouseOverNdArea)
        {
            base.SyncMousePosition(columnIndex, rowId);
        }

        if (PatternViewViewModel_Right is not null && !PatternViewViewModel_Right.IsMouseOverNdArea)
        {
            PatternViewViewModel_Right.SyncMousePosition(columnIndex, rowId);
        }
    }


    /// <inheritdoc />
    public override IReadOnlyList<EvidenceMessage> HandleHotKeyRemoveSelection()
    {
        // While the state is folded or collapsed, a translated error message is set and an empty
        // list is returned without removing anything.
        if (!CanChangeStateSizeKw())
        {
            ErrorMessage = Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
            return new List<EvidenceMessage>();
        }

        return OnRemoveSelectionKw();
    }

    /// <summary>
    ///     Validates the current mouse position rows and columns index.
    /// </summary>
    protected override void ValidateCurrentMousePositionInVirtualRowColumnIndex()
    {
        // Clamping uses the filter state's dimensions when a filter state exists, otherwise those
        // of the design state.
        IStateDataBase designState = (IStateDataBase?)DesignStateData.DesignFilterState ?? DesignStateData;
        // Without a raster image the validated position is left unchanged.
        if (RasterImage == null) return;
        var newValue = CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
        if (newValue.X < 0)
            newValue.X = 0;
        else
        {
            // The column limit includes the raster image's horizontal offset. For example, 100
            // needles with an offset of 4 give maxColumn 104, so X is clamped to at most 103.
            var maxColumn = designState.NrOfNeedles + RasterImage.HorizontalStateOffset;
            if (newValue.X >= maxColumn) newValue.X = maxColumn - 1;
        }

        if (newValue.Y < 0)
            newValue.Y = 0;
        // Y is clamped into 0 to NrOfRows - 1. With zero rows, Y is first set to 0 and then
        // becomes -1 here.
        if (newValue.Y >= designState.NrOfRows) newValue.Y = designState.NrOfRows - 1;
        CurrentMousePositionInVirtualRowColumnIndex_Validated = newValue;
    }


    /// <summary>
    /// Reads the current drawing attributes from GlobalStatus, derives the element's layer info for
    /// the given filter type, and copies the same values into the properties view model and into
    /// the active drawing business view model of each of the three areas.
    /// </summary>
    protected void UpdateKwLayerFilterTypeDependentPropertiesOfDrawingTool(
        KwLayerFilterType kwLayerFilterType)
    {
        var hasAnyDrawingStateElement = false;
        // The PatternElement entry is checked first. KnittingElement is looked up only when no
        // PatternElement entry exists at all, even if an existing entry has a non-matching type.
        if (GlobalStatus.DrawingAttributes
                .TryGetValue<object>(DrawingAttributeKind.PatternElement,
                    out var patternElement))
        {
            if (patternElement is IDrawingAttribute.IDrawingAttributePatternElement)
                hasAnyDrawingStateElement = true;
        }
        else if (GlobalStatus.DrawingAttributes
                 .TryGetValue<object>(DrawingAttributeKind.KnittingElement,
                     out var complexKnittingElement))
        {
            if (complexKnittingElement is IDrawingAttribute.IDrawingAttributeKnittingElement)
                hasAnyDrawingStateElement = true;
        }

        // The layer info is derived whether or not a drawing element was found, so the tools are
        // always overwritten with values for the current filter type.
        var (kwLayerFilterSizeOfDrawingElement, kwLayersOfDrawingElement,
            kwLayerInfoOfFirstPositionOfDrawingElement,
            hasKwLayerInfoOfFirstPositionOfDrawingElement) =
            GlobalStatus.DrawingAttributes.GetKwInfosOfComplexElement(kwLayerFilterType);

        DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement =
            kwLayerInfoOfFirstPositionOfDrawingElement;
        DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement =
            hasKwLayerInfoOfFirstPositionOfDrawingElement;
        // Each of the three area business view models is cast to IKwDrawingViewModel. A view model
        // that does not implement it makes the cast throw an InvalidCastException.
        DrawingKwPropertiesViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerFilterSizeOfDrawingElement =
            kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerFilterSizeOfDrawingElement =
            kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayerFilterSizeOfDrawingElement =
            kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayersOfDrawingElement =
            kwLayersOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayersOfDrawingElement =
            kwLayersOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayersOfDrawingElement =
            kwLayersOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement =
            kwLayerInfoOfFirstPositionOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement =
            kwLayerInfoOfFirstPositionOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel)
            .KwLayerInfoOfFirstRowColumnOfDrawingElement =
            kwLayerInfoOfFirstPositionOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement =
            hasKwLayerInfoOfFirstPositionOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement =
            hasKwLayerInfoOfFirstPositionOfDrawingElement;
        ((IKwDrawingViewModel)ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel
            .CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel)
            .HasKwLayerInfoOfFirstRowColumnOfDrawingElement =
            hasKwLayerInfoOfFirstPositionOfDrawingElement;

        // Only update this if there is really a drawingElement
        if (hasAnyDrawingStateElement)
        {
            // When called from UpdateDesignFilterState, these two refreshes run in addition to the
            // ones that method performs itself.
            CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
            ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
        }
    }
}
