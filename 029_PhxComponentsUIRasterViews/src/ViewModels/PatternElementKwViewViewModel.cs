using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see href="ViewModels.PatternElementViewViewModel"/> with optional switch for RasterForm or KwForm view.
    /// </summary>
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementViewViewModel" />
    /// <seealso cref="Phx.Components.UI.RasterViews.Common.Interfaces.IKwViewViewModel" />
    public class PatternElementKwViewViewModel : PatternElementViewViewModel, IKwViewViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementKwViewViewModel"/> class.
        /// </summary>
        /// <param name="patternElementStateDataViewModel">The patternElement state data view model.</param>
        /// <param name="vmfPatternElementViewBaseOptionViewModel">The PatternElementViewview base option view model.</param>
        public PatternElementKwViewViewModel(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfPatternElementViewOptionsViewModel vmfPatternElementViewBaseOptionViewModel)
            : base(patternElementStateDataViewModel, vmfPatternElementViewBaseOptionViewModel)
        {
        }

        #region Properties

        /// <summary>
        /// Gets/sets the drawing kw properties view model.
        /// </summary>
        /// <value>
        /// The drawing kw properties view model.
        /// </value>
        public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel
        {
            // Created lazily on first access and kept for the life of this view model.
            get => this.drawingKwPropertiesViewModel ??= new DrawingKwPropertiesPatternElementViewModel(this);
        }
        /// <summary>
        /// Stores drawing and display related kw style properties manager.
        /// </summary>
        private DrawingKwPropertiesViewModel drawingKwPropertiesViewModel;

        #endregion

        #region Methods

        #region Protected methods

        /// <summary>
        /// Create the CursorEchoKw view model if not already done.
        /// </summary>
        protected override void CreateCursorEchoViewModel()
        {
            // check, if already has a view model
            if (this.CursorEchoViewModel == null)
            {
                // Only the first call creates the echo view model, so repeated calls keep the
                // existing instance.
                this.CursorEchoViewModel = new CursorEchoKwViewModel(this);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Updates the CurrentMousePosition properties of the this viewmodel if mouse on CdArea.
        /// </summary>
        /// <param name="currentMousePosition">The current mouse position relative to CdArea ControlData.</param>
        /// <remarks>
        /// Also it updates the properties of the global status and CursorEchoViewModel.
        /// </remarks>
        public override void UpdateCurrentMousePositionPropertiesInCdArea(Point currentMousePosition)
        {
            // Mouse handling for all three areas goes to the kw properties view model instead of
            // the base implementation.
            this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInCdAreaForKw(currentMousePosition);
        }

        /// <summary>
        /// Updates the CurrentMousePosition properties of the this viewmodel if mouse on Nd118Area.
        /// </summary>
        /// <param name="currentMousePositionRelativeToViewport">The current mouse position relative3 Viewport of Nd118Area.</param>
        /// <remarks>
        /// Also it updates the properties of the global status and CursorEchoViewModel.
        /// </remarks>
        public override void UpdateCurrentMousePositionPropertiesInNdArea(Point currentMousePositionRelativeToViewport, bool forceUpdate = false)
        {
            this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdAreaForKw(currentMousePositionRelativeToViewport, forceUpdate);
        }

        /// <summary>
        /// Updates the CurrentMousePosition properties of the this viewmodel if mouse on NdBarArea.
        /// </summary>
        /// <param name="currentMousePositionRelativeToViewport">The current mouse position relative3 Viewport of NdBarArea.</param>
        /// <remarks>
        /// Also it updates the properties of the global status and CursorEchoViewModel.
        /// </remarks>
        public override void UpdateCurrentMousePositionPropertiesInNdBarArea(Point currentMousePositionRelativeToViewport)
        {
            this.DrawingKwPropertiesViewModel.UpdateCurrentMousePositionPropertiesInNdBarAreaForKw(currentMousePositionRelativeToViewport);
        }

        /// <summary>
        /// Updates the view dependent properties of <see cref="Phx.Components.UI.RasterViews.Common.Main.DrawingToolsControllerViewModel"/>.
        /// </summary>
        public override void UpdateViewDependentPropertiesOfDrawingTool()
        {
            base.UpdateViewDependentPropertiesOfDrawingTool();
            // Runs after the base update so the kw layer values are set on top of the drawing tool
            // state the base prepared.
            this.UpdateKwLayerDependentPropertiesOfDrawingTool();
        }

        /// <summary>
        /// Updates the kw layer dependent properties of drawing tool.
        /// </summary>
        protected void UpdateKwLayerDependentPropertiesOfDrawingTool()
        {
            // The flag is set when the current pattern element is a pattern element attribute or,
            // only when no current element exists, the previous entry is a knitting element.
            bool isPatternElementDrawName = false;
            if (GlobalStatus.DrawingAttributes.TryGetValue<object>(Business.DrawingAttributeKind.PatternElement, out var currentlyUsedPatternElement))
            {
                if (currentlyUsedPatternElement is Business.IDrawingAttribute.IDrawingAttributePatternElement)
                {
                    isPatternElementDrawName = true;
                }
            }
            else if (GlobalStatus.DrawingAttributes.TryGetValue<object>(Business.DrawingAttributeKind.KnittingElement, out var previousColorsAndElements))
            {
                if (previousColorsAndElements is Business.IDrawingAttribute.IDrawingAttributeKnittingElement)
                {
                    isPatternElementDrawName = true;
                }
            }

            // Kw layer infos are read once, then given both to this view's kw properties and to
            // the active tool of each of the three areas.
            var (kwLayerFilterSize, kwLayers, kwLayerInfoFirstRowColumn, hasKwLayerInfoFirstRowColumnFilterInfo) = GlobalStatus.DrawingAttributes.GetKwInfosOfComplexElement(Business.KwLayerFilterType.District6FilterType);

            this.DrawingKwPropertiesViewModel.KwLayerInfoOfFirstPositionOfDrawingElement = kwLayerInfoFirstRowColumn;
            this.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement = hasKwLayerInfoFirstRowColumnFilterInfo;
            this.DrawingKwPropertiesViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSize;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSize;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSize;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayerFilterSizeOfDrawingElement = kwLayerFilterSize;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayersOfDrawingElement = kwLayers;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayersOfDrawingElement = kwLayers;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayersOfDrawingElement = kwLayers;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoFirstRowColumn;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoFirstRowColumn;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).KwLayerInfoOfFirstRowColumnOfDrawingElement = kwLayerInfoFirstRowColumn;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea.DrawingBusinessCdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoFirstRowColumnFilterInfo;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoFirstRowColumnFilterInfo;
            ((IKwDrawingViewModel)this.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea.DrawingBusinessNdBarAreaViewModel).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoFirstRowColumnFilterInfo;

            // The echo and the raster image echo are refreshed only when a pattern element takes
            // part in the drawing.
            if (isPatternElementDrawName)
            {
                // If info of complex element exists and the pattern element takes part in the drawing
                // than update CursorEchoViewModel and PatternElementAppliedDataViewModels
                this.CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
                this.ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
            }
        }
        #endregion

        #endregion
    }
}
