namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Phx.Components.Business;
    using Phx.Components.Business.IDrawingAttribute;
    using Phx.Components.Business.Localizing;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.FormAttributes;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Native;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
    using Phx.Components.ViewModelFactory.Drawing;

    /// <summary>
    /// This class handles the Drawing in the ND-drawing area in MA
    /// </summary>
    public class DrawingToolInsertModuleInMa : DrawingToolNdAreaBase
    {
        #region Fieldvariables

        /// <summary>
        /// This field is static, so the alternating echo position is shared by all instances of the
        /// tool, not kept per view.
        /// </summary>
        private static bool isSwitchEchoPosition;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolInsertModuleInMa"/> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">
        /// The view model that contains the drawing area.
        /// </param>
        public DrawingToolInsertModuleInMa(DrawingViewViewModelBase drawingViewViewModelBase)
            : base(
                drawingViewViewModelBase,
                Phx.Components.ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel()
                    .DrawingNdAreaInsertModuleInMaViewModel,
                Cursors.Arrow)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the insert refers to after.
        /// </summary>
        public bool DoInsertModuleAfter { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the MaViewViewModel from the DrawingViewvm property
        /// </summary>
        private MaViewViewModel MaViewViewModel => this.DrawingViewViewModelBase as MaViewViewModel;

        #endregion

        #region Public functions

        /// <summary>
        /// This method performs the required actions for the left mouse button action.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="sender">The sending object.</param>
        /// <param name="mouseButtonEventArgs">The mouse event args.</param>
        /// <returns>True</returns>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // When the base class has already handled the click, nothing more is done.
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // Only WithOutEcho starts the insert right on the click. In echo mode the insert is
            // started elsewhere.
            if (this.WorkingMode == WorkingModeKind.WithOutEcho &&
                this.StartAction(visualHostBase, this.GetActionedRowColumnIndexWithoutHotspot()))
            {
                // After a successful click insert, the tool is reset to drop its per-gesture
                // state.
                this.Reset();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called from ND-drawing area when preview mouse move is called / the mouse has moved over the drawing area.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="sender">The sender.</param>
        /// <param name="mouseEventArgs">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        /// <returns>True</returns>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            var result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

            // check for insertion before or after the selected needle
            var actionedPosition = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;
            // X is read once, before the loop changes actionedPosition.X, so every segment test
            // uses the real mouse column.
            var currMousePosX = this.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;

            foreach (var maSegmentModel in this.MaViewViewModel.MaSegmentModels)
            {
                if (currMousePosX >= maSegmentModel.MaSegment.StartPosition &&
                    currMousePosX <= maSegmentModel.MaSegment.EndPosition)
                {
                    // A one-needle segment has no middle, so the side is picked by whichever
                    // neighbour column is closer to the mouse.
                    if (maSegmentModel.MaSegment.Count == 1)
                    {
                        this.DoInsertModuleAfter = this.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevColumn;
                        if (this.DoInsertModuleAfter)
                        {
                            actionedPosition.X = maSegmentModel.MaSegment.EndPosition;
                        }
                        else
                        {
                            // Inserting before is marked on the column just left of the segment.
                            // StartModuleArrangementBusiness adds 1 to it back.
                            actionedPosition.X = maSegmentModel.MaSegment.StartPosition - 1;
                        }
                    }
                    else
                    {
                        // The middle rounds down. For Start 10 and Count 4 it is 11, so columns 10
                        // and 11 insert before and columns 12 and 13 insert after.
                        var middle = maSegmentModel.MaSegment.StartPosition +
                                     (maSegmentModel.MaSegment.Count - 1) / 2;
                        if (currMousePosX <= middle)
                        {
                            this.DoInsertModuleAfter = false;
                            actionedPosition.X = maSegmentModel.MaSegment.StartPosition - 1;
                        }
                        else
                        {
                            this.DoInsertModuleAfter = true;
                            actionedPosition.X = maSegmentModel.MaSegment.EndPosition;
                        }
                    }

                    // Segments are assumed not to overlap; the first one that matches wins.
                    break;
                }
            }

            // With automatic shape stepping, the echo jumps between the first and the last needle
            // on each mouse move, and any segment-based X is ignored.
            if (this.MaViewViewModel.IsGlobalStatusShapeElement() &&
                this.MaViewViewModel.IsShapeFlagsSteppingAutomatic())
            {
                if (!isSwitchEchoPosition)
                {
                    actionedPosition.X = 0;
                    isSwitchEchoPosition = true;
                }
                else
                {
                    actionedPosition.X = this.MaViewViewModel.StateData.NrOfNeedles - 1;
                    isSwitchEchoPosition = false;
                }
            }

            this.MaViewViewModel.CurrentActionedRowColumnIndexPosition = actionedPosition;
            return result;
        }

        #endregion

        /// <summary>
        /// Starts the left mouse button action.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="startPositionRowColumnIndex">The start position.</param>
        /// <param name="isExternalTriggeringAllowed">
        /// Python Node Processing triggers this method if needed
        /// </param>
        /// <returns>True if the action was started; otherwise, false.</returns>
        internal override bool StartAction(
            VisualHostBase visualHostBase,
            Position<int> startPositionRowColumnIndex,
            bool isExternalTriggeringAllowed = false)
        {
            // Clicks over the ND bar never insert a module.
            if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                return false;
            }

            if (this.WorkingMode == WorkingModeKind.WithEcho)
            {
                this.CallHitPointApply();
            }

            if (this.DrawingViewViewModelBase is CaMaViewViewModel caMaViewModel)
            {
                if (caMaViewModel.IsMouseOverNdSearchArea)
                {
                    // if mouse is over ND search area, we have to ignore drawing command
                    return false;
                }
            }

            this.StartModuleArrangementBusiness(startPositionRowColumnIndex);
            return true;
        }

        #region Private functions

        /// <summary>
        /// Calls start actions for determination of drawing tools.
        /// If functionality wasn't found, use a fallback to determine the drawing tool.
        /// </summary>
        /// <param name="startPositionRowColumnIndex">The start position of drawing.</param>
        private void StartModuleArrangementBusiness(Position<int> startPositionRowColumnIndex)
        {
            // If no KnittingElement attribute is set, the LocalizedPatternElement attribute is
            // used. If that is not a knitting element either, the cast gives null and nothing is
            // inserted.
            if (!this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.TryGetValue(
                    DrawingAttributeKind.KnittingElement,
                    out IDrawingAttributeKnittingElement drawingAttributeKnittingElement))
            {
                // is there a valid pattern element within it? old path as fallback
                // (other version: DrawingAttributeKind holds no LocalizedPatternElement)
                // this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.TryGetValue(
                //     DrawingAttributeKind.LocalizedPatternElement,
                //     out object oldDrawingAttribute);

                // drawingAttributeKnittingElement = oldDrawingAttribute as IDrawingAttributeKnittingElement;
            }

            var module = drawingAttributeKnittingElement?.ModuleRegionHost?.Module;

            // InsertModule:
            // Is a module set in global status (module of module selector)
            if (module != null)
            {
                // Plain modules are inserted only when the echo business exists, a raster image is
                // present, and an echo is produced. Otherwise the click does nothing, but it still
                // counts as handled.
                if (false /* ModuleTypes.Module == module.ModuleType (other version) */)
                {
                    IRegionizedModuleData activeRegionizedModule = drawingAttributeKnittingElement.ModuleRegionHost.GetActiveRegionizedModule();

                    var rasterImageEchoForBusiness = this.DrawingViewViewModelBase
                        .ExternalDrawingComponentsManagementViewModel
                        .GetDrawingToolDependentRasterImageEchoBusiness(this);

                    if (rasterImageEchoForBusiness != null)
                    {
                        InsertExtensionMode insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();
                        var rasterImage = this.DrawingViewViewModelBase.RasterImage;
                        if (rasterImage != null)
                        {
                            using IRasterImageEchoProxy? rasterImageEcho = rasterImageEchoForBusiness
                                .CalculateEchoForRasterImage(insertExtensionMode, this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributeInsertMode, rasterImage.HorizontalStateOffset);

                            if (rasterImageEcho != null)
                            {
                                // TU set on drawing module with pre-declared old action id
                                using var tu = new TransactionUnit(
                                    TransactionId.DrawingModule_StructureChange,
                                    true,
                                    this.DrawingViewViewModelBase.TransactionGroupId);
                                var startPosition = startPositionRowColumnIndex;
                                // The hover position is one column left of the segment for an
                                // insert before, so +1 turns it back into the segment's start
                                // column. For an insert after, it stays on the segment's end
                                // column.
                                if (!this.DoInsertModuleAfter)
                                {
                                    startPosition.X++;
                                }

                                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
                                    module,
                                    this.MaViewViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel
                                        .ModuleCollection,
                                    out IModuleRegionHost? moduleRegionHost);

                                DependencyInjectionFactory.GetInstance<IMASegments>().InsertKeElementIntoMa(
                                    this.MaViewViewModel.ModuleArrangementStateData.ModuleArrangement,
                                    activeRegionizedModule,
                                    startPosition,
                                    this.DoInsertModuleAfter);
                            }
                        }
                    }
                }

                // This is a separate if and not an else, so form and echo modules are handled here
                // without the echo gate used for plain modules.
                if (false /* ModuleTypes.FormNdNeedle == module.ModuleType ||
                    ModuleTypes.FormNdRow == module.ModuleType ||
                    ModuleTypes.EchoLeftRight == module.ModuleType (other version) */)
                {
                    if (drawingAttributeKnittingElement is IDrawingAttributeFormNeedleData
                        {
                            ModuleRegionHost:
                            { } formNdModement
                        } formNeedleData)
                    {
                        IRegionizedModuleData regionizedModuleData = formNdModement.GetActiveRegionizedModule();
                        FormFlags formFlags = formNeedleData.FormFlags;

                        // TU set on drawing module with pre-declared old action id
                        using var tu = new TransactionUnit(
                            TransactionId.DrawingModule_StructureChange,
                            true,
                            this.DrawingViewViewModelBase.TransactionGroupId);

                        var startPosition = startPositionRowColumnIndex;
                        if (!this.DoInsertModuleAfter)
                        {
                            startPosition.X++;
                        }

                        // -1 overrides the computed position under automatic shape stepping. Its
                        // handling is left to InsertFormKeElementIntoMa.
                        if (this.MaViewViewModel.IsShapeFlagsSteppingAutomatic())
                        {
                            startPosition.X = -1;
                        }

                        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
                            module,
                            this.MaViewViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection,
                            out IModuleRegionHost? moduleRegionHost);

                        DependencyInjectionFactory.GetInstance<IMASegments>().InsertFormKeElementIntoMa(
                            this.MaViewViewModel.ModuleArrangementStateData.ModuleArrangement,
                            regionizedModuleData,
                            startPosition,
                            this.DoInsertModuleAfter,
                            formFlags);
                    }
                }
            }
        }
        #endregion
    }
}
