using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.DependencyInjection;
using Phx.Extensions.UI;
using Phx.Observer;
using Phx.Translation;
using System;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.ViewModelFactory;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Class DrawingToolRotate.
    /// Implements the <see cref="Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools.DrawingToolNdAreaBase" />
    /// </summary>
    /// <seealso cref="Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools.DrawingToolNdAreaBase" />
    public class DrawingToolRotate : DrawingToolNdAreaBase
    {
        #region Constructor / Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolRotate" /> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">The drawing view view model base.</param>
        public DrawingToolRotate(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRotateViewModel, Cursors.Cross)
        {
        }
        #endregion Constructor / Destructor

        #region Public Properties

        /// <summary>
        /// Gets the drawing business rotate view model.
        /// </summary>
        public IDrawingNdAreaRotateViewModel DrawingBusinessNdAreaRotateViewModel => (IDrawingNdAreaRotateViewModel)DrawingBusinessViewModel;

        /// <summary>
        /// Gets or sets the start position row column index.
        /// </summary>
        /// <value>The start position row column index.</value>
        public override Position<int> StartPositionRowColumnIndex
        {
            get => base.StartPositionRowColumnIndex;
            set
            {
                // Skips the base setter when the value is the same, so setting it again does
                // nothing.
                if (base.StartPositionRowColumnIndex == value)
                {
                    return;
                }
                base.StartPositionRowColumnIndex = value;
            }
        }

        #endregion Public Properties

        #region Public Methods (Eventhandler)

        /// <summary>
        /// Method that is called if the drawing attributes of the global status change.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Kind of the changed drawing attribute.</param>
        public override void OnGlobalStatusDrawingAttributes_HasChanged(object sender, EventArgs<Business.DrawingAttributeKind> e)
        {
            // When no element is in the globalstatus, reset
            if (!DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
            {
                Reset();
            }
        }

        /// <summary>
        /// Called just before a <see cref="E:System.Windows.FrameworkElement.MouseLeftButtonDown" /> event is sent from this <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <param name="visualHostBase"></param>
        /// <param name="sender">The object that is the source of the event.</param>
        /// <param name="mouseButtonEventArgs">Data about the event.</param>
        /// <returns></returns>
        /// <remarks>
        /// The possible use cases for is method include:
        /// - enabling signalling mechanism if the action if action state is modified.
        /// - disable standard processing of event
        /// </remarks>
        public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender,
            MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Filter out situations where the drawing tools is actived after a problematic change of process pharse.
            if (base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs))
            {
                return true;
            }

            if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
            {
                return false;
            }

            // A start position already set means an action is running, so a further click does not
            // start another.
            if (StartPositionRowColumnIndex != default)
            {
                return false;
            }

            if (WorkingMode == WorkingModeKind.Idle)
            {
                StartAction(visualHostBase, GetActionedRowColumnIndexWithoutHotspot(), false);
            }
            return false;
        }

        /// <summary>
        /// Called just before a <see cref="E:System.Windows.FrameworkElement.PreviewMouseMove" /> event is sent from this <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <param name="visualHostBase"></param>
        /// <param name="sender">The object that is the source of the event.</param>
        /// <param name="mouseEventArgs">Data about the event.</param>
        /// <returns></returns>
        /// <remarks>
        /// The possible use cases for is method include:
        /// - enabling signalling mechanism if the action if action state is modified.
        /// - disable standard processing of event
        /// </remarks>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // logic handling (bug 19429)
            if (WorkingMode != WorkingModeKind.Finalized)
            {
                // Left button active and working mode not set to rotate
                if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    // While not rotating, a left-button drag moves or resizes through the visual
                    // handling.
                    return HandleVisualUnderMouseMoveAction(visualHostBase);
                }

                // Left button not active and working mode not set to rotate and no blue rectangle is present.
                if (DrawingViewViewModelBase.GlobalStatus.IsPatternElementInGlobalStatus)
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolRotate_Header_Step2"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolRotate_Description_Step2"].ToString(); // 15613 
                }
                else
                {
                    DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolRotate_Header_Step1"].ToString();
                    DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolRotate_Description_Step1"].ToString(); // 15613
                }
                HandleHitTest(visualHostBase, mouseEventArgs);
                return true;
            }

            // Alternative orange infobox is for selection commando
            DrawingViewViewModelBase.DrawingToolInfoBoxHeader = TranslationManager.Translation["DrawingToolRotate_Header_Step3"].ToString();
            DrawingViewViewModelBase.DrawingToolInfoBoxDescription = TranslationManager.Translation["DrawingToolRotate_Description_Step3"].ToString(); // 15613
            return false;
        }

        #endregion Public Methods (Eventhandler)

        #region Public Methods

        /// <summary>
        /// Initialises drawing action. Main purpose of this method is to provide a callable action from the main process that sets the conditions for rotation.
        /// </summary>
        public void SetStartupConditions()
        {
            // Returns at once when an action is already running, so a second call does not restart
            // it.
            if (DrawingBusinessNdAreaRotateViewModel != null && DrawingBusinessNdAreaRotateViewModel.WorkingMode != WorkingModeKind.Idle)
            {
                return;
            }

            var documentWindowDrawingViewViewModelBase = DependencyInjectionFactory.GetInstance<Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

            if (documentWindowDrawingViewViewModelBase != null)
            {
                // Only the view whose options belong to the active document window is started.
                if (DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null &&
                    DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId ==
                    documentWindowDrawingViewViewModelBase.SerializationId)
                {
                    StartPositionRowColumnIndex = default(Position<int>);

                    if (DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel drawingNdAreaRotateViewModel)
                    {
                        if (drawingNdAreaRotateViewModel.ExternalStartPosition != null)
                        {
                            Position<int> startPos = drawingNdAreaRotateViewModel.ExternalStartPosition.Value;
                            // The external start position does not include the horizontal raster
                            // offset, so the offset is added before starting.
                            startPos.X += DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
                            StartAction(DrawingToolsControllerViewModel.NdAreaVisualHost, startPos, false);
                        }
                    }
                }
            }
        }

        #endregion Public Methods

        #region Methods (override)

        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            // Any end of an action applies the hit points while the tool is active.
            CallHitPointApply();
            return true;
        }

        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            if (DrawingBusinessNdAreaRotateViewModel == null)
            {
                return false;
            }

            // A start while rotating first applies the running rotation, so it is not lost.
            if (WorkingMode == WorkingModeKind.Finalized)
            {
                CallHitPointApply();
            }

            StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex, false);

            // Only the Initialised mode moves on to Rotate; other modes stay as they are after the
            // start.
            if (WorkingMode == WorkingModeKind.Active)
            {
                WorkingMode = WorkingModeKind.Finalized;
            }
            return true;
        }

        #endregion Methods (override)
    }
}
