namespace Phx.Components.UI.RasterViews.ViewModels;

using System.Collections.Generic;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using static Phx.Components.ViewModelFactory.ViewModel;

/// <summary>
/// ViewModel of the RasterView
/// </summary>
public class ModuleKwViewViewModel : ModuleViewViewModel, IKwViewViewModel
{
    /// <summary>
    /// The drawing kw properties view model, created on first access.
    /// </summary>
    private DrawingKwPropertiesViewModel drawingKwPropertiesViewModel;

    public ModuleKwViewViewModel(IKnittingElementStateViewModel knittingElementStateDataViewModel, IVmfKnittingElementViewOptionsViewModel rasterViewBaseOptionViewModel)
        : base(knittingElementStateDataViewModel, rasterViewBaseOptionViewModel)
    {
    }

    /// <summary>
    /// Created on first use; every mouse-position update below goes through this instance.
    /// </summary>
    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel => this.drawingKwPropertiesViewModel ??= new DrawingKwPropertiesModuleViewModel(this);

    protected override void CreateCursorEchoViewModel()
    {
        if (this.CursorEchoViewModel == null)
        {
            // Only the first call creates the KW cursor echo; later calls keep the existing one.
            CursorEchoKwViewModel cursorEchoKwViewModel = new CursorEchoKwViewModel(this);
            this.CursorEchoViewModel = cursorEchoKwViewModel;
        }
    }

    public override IReadOnlyList<EvidenceMessage> HandleHotKeyRemoveSelection()
    {
        // Magic modules use the KW-specific removal; every other module type uses the generic one.
        if (false /* other version: this.ModuleStateData.Module.ModuleType == ModuleTypes.Magic (no such module type here) */)
        {
            return this.OnRemoveSelectionKw();
        }
        else
        {
            return this.OnRemoveSelection();
        }
    }

    /// <summary>
    ///  Updates all properties, that are dependent on the current position of the mouse, when the mouse is over cd area or the  current state of the app, if forced.
    /// </summary>
    /// <param name="currentMousePosition">The current position of the mouse relative to cd area control.</param>
    public override void UpdateCurrentMousePositionPropertiesInCdArea(Point currentMousePosition)
    {
        // Mouse handling for all three areas is passed entirely to the KW properties view model,
        // and the base implementations are not called.
        this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInCdAreaForKw(currentMousePosition);
    }

    /// <summary>
    /// Updates all properties, that are dependent on the current position of the mouse when the mouse is over nd area or the  current state of the app, if forced.
    /// </summary>
    /// <param name="currentMousePositionRelativeToViewport">The current mouse position relative to viewport control.</param>
    /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
    public override void UpdateCurrentMousePositionPropertiesInNdArea(Point currentMousePositionRelativeToViewport, bool forceUpdate = false)
    {
        this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdAreaForKw(currentMousePositionRelativeToViewport, forceUpdate);
    }

    /// <summary>
    /// Updates all properties, that are dependent on the current position of the mouse when the mouse is over nd bar area or the  current state of the app, if forced.
    /// </summary>
    /// <param name="currentMousePositionRelativeToViewport">The current mouse position relative to viewport control.</param>
    public override void UpdateCurrentMousePositionPropertiesInNdBarArea(Point currentMousePositionRelativeToViewport)
    {
        this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdBarAreaForKw(currentMousePositionRelativeToViewport);
    }

    public override void UpdateViewDependentPropertiesOfDrawingTool()
    {
        // Base view-dependent properties are updated first, and the KW layer values are pushed to
        // the tools afterwards.
        base.UpdateViewDependentPropertiesOfDrawingTool();

        this.UpdateKwLayerDependentPropertiesOfDrawingTool();
    }

    protected void UpdateKwLayerDependentPropertiesOfDrawingTool()
    {
        // short circuit the fallback case, if a pattern tool start condition was created automatically and the global status reacts on this
        // The global status is not a rasterview instance of the current module
        bool isUpdateCursorEchoViewModel = false;
        // Only a pattern-element attribute triggers the cursor echo and global status refresh at
        // the end; the tools receive the KW values in every case.
        if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out object drawingAttribute)
            && drawingAttribute is IDrawingAttributePatternElement)
        {
            isUpdateCursorEchoViewModel = true;
        }

        // Reads only visible knit/weave layers, so hidden layers never reach the drawing tools.
        var kwInfosOfComplexElement = GlobalStatus.DrawingAttributes.GetKwInfosOfComplexElement(KwLayerFilterType.VisibleKnitWeaveFilter);
        var kwLayerFilterSizeOfDrawingElement = kwInfosOfComplexElement.Dimension;
        var kwLayersOfDrawingElement = kwInfosOfComplexElement.KwLayersWithoutMin;
        var kwLayerInfoOfFirstRowColumnOfDrawingElement = kwInfosOfComplexElement.MinValueKwLayer;
        var hasKwLayerInfoOfFirstRowColumnOfDrawingElement = kwInfosOfComplexElement.IsInterpretedOnComplexElementLength;

        // update all the drawing tools
        this.DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement = kwLayerInfoOfFirstRowColumnOfDrawingElement;
        // The flag travels with the layer info so consumers can tell a missing first-position
        // layer from a default value.
        this.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        this.DrawingKwPropertiesViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfDrawingElement;

        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfDrawingElement;


        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayersOfDrawingElement = kwLayersOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayersOfDrawingElement = kwLayersOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayersOfDrawingElement = kwLayersOfDrawingElement;


        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoOfFirstRowColumnOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoOfFirstRowColumnOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoOfFirstRowColumnOfDrawingElement;


        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;

        // if pattern tool start condition was created, set the global status values
        if (isUpdateCursorEchoViewModel)
        {
            // The cursor echo is updated before the echo business reads the drawing attributes, so
            // both work from the same global status.
            this.CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
            this.ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
        }
    }
}
