namespace Phx.Components.UI.RasterViews.Common.DrawingTools;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Data.Filters;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.Dialogs.Common.Notification;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;

/// <summary>
///   DrawingToolBase class. 
/// </summary>
public abstract class DrawingToolBase
{
    private static readonly Size HitTestRange = new(3, 3);

    /// <summary>
    ///   Initialises a new instance of the <see cref="DrawingToolBase" /> class.
    /// </summary>
    /// <param name="drawingViewViewModelBase">DrawingViewViewModelBase. </param>
    /// <param name="drawingBusinessViewModel">The drawing business view model.</param>
    /// <param name="cursor">Cursor.</param>
    protected DrawingToolBase(
        DrawingViewViewModelBase drawingViewViewModelBase,
        IDrawingBaseViewModel drawingBusinessViewModel,
        Cursor? cursor = null)
    {
        this.DrawingViewViewModelBase = drawingViewViewModelBase;
        this.DrawingBusinessViewModel = drawingBusinessViewModel;
        this.CustomHitTestResultList = [];
        // With no cursor given, the tool shows the standard arrow.
        this.Cursor = cursor ?? Cursors.Arrow;
    }

    /// <summary>
    ///   Gets or sets the current actioned visual host.
    /// </summary>
    public VisualHostBase? CurrentActionedVisualHost { get; set; }

    /// <summary>
    ///   Gets the current visual host under mouse.
    /// </summary>
    public VisualHostBase? CurrentVisualHostUnderMouse =>
        this.DrawingToolsControllerViewModel.CurrentVisualHostUnderMouse;

    /// <summary>
    ///   Gets or sets the cursor.
    /// </summary>
    public virtual Cursor Cursor { get; set; }

    /// <summary>
    ///   Gets or sets the list of hit test results.
    /// </summary>
    public IList<DependencyObject> CustomHitTestResultList { get; set; }

    /// <summary>
    ///   Gets or sets the drawing business view model.
    /// </summary>
    public IDrawingBaseViewModel DrawingBusinessViewModel { get; set; }

    /// <summary>
    /// Gets the drawing tools controller view model.
    /// </summary>
    public DrawingToolsControllerViewModel DrawingToolsControllerViewModel =>
        this.DrawingViewViewModelBase.DrawingToolsControllerViewModel;

    /// <summary>
    ///   Gets the drawing grid view model base.
    /// </summary>
    public DrawingViewViewModelBase DrawingViewViewModelBase { get; }

    /// <summary>
    /// Gets or sets the mode.
    /// </summary>
    /// <value>The mode.</value>
    public WorkingModeKind WorkingMode
    {
        get => this.DrawingBusinessViewModel.WorkingMode;
        set => this.DrawingBusinessViewModel.WorkingMode = value;
    }

    /// <summary>
    ///   Applies the drawing after drawing is finished.
    /// </summary>
    /// <returns><c>True</c> if can be drawn; otherwise, <c>false</c>.</returns>
    public virtual bool ApplyContinueDrawing()
    {
        return false;
    }

    /// <summary>
    ///   Applies the drawing after drawing is finished.
    /// </summary>
    /// <returns><c>True</c> if can be drawn; otherwise, <c>false</c>.</returns>
    public virtual bool ApplyDrawing(bool doCascadeEcho = true)
    {
        return false;
    }

    /// <summary>
    /// Calls the hit point apply.
    /// </summary>
    public virtual void CallHitPointApply()
    {
        this.DrawingViewViewModelBase.CallHitPointApply(this);

        // The "Pasted..." notice appears only in echo mode and is shown non-modal over the main
        // window, so drawing can go on while it is visible.
        if (this.DrawingViewViewModelBase.GlobalStatus.IsDrawingToolEchoModeActive)
        {
            var notificationDialog = DependencyInjectionFactory.GetInstance<INotificationDialog>();
            notificationDialog.NotificationDialogSize = NotificationDialogSize.RadiusMode;
            notificationDialog.Message = "Pasted...";

            notificationDialog.DoNonModal(owner: Application.Current.MainWindow);
        }
    }

    /// <summary>
    /// Cleans up the tool.
    /// </summary>
    public virtual void Cleanup()
    {
    }

    /// <summary>
    /// Handles the hot key.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="keyEventArgs">The key event args.</param>
    /// <returns>System.Boolean.</returns>
    public virtual bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
    {
        // Returning true marks the key as handled; unmatched actions and actions the tool declines
        // fall through to false.
        switch (HotkeyConfiguration.GetHotKeyAction(this.DrawingViewViewModelBase, keyEventArgs))
        {
            case HotkeyActions.DeleteProcess:
                // Delete resets the tool only while a drawing is in progress; otherwise the key is
                // left for other handlers.
                if (this.WorkingMode is WorkingModeKind.Active)
                {
                    this.Reset();
                    return true;
                }

                break;
            case HotkeyActions.Apply:
                if (this.ApplyDrawing())
                {
                    return true;
                }

                break;
            case HotkeyActions.ContinueRepeatingLastAction:
                if (this.ApplyContinueDrawing())
                {
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Handles the preview key down.
    /// </summary>
    /// <param name="keyEventArgs">The key event args.</param>
    public virtual void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
    {
    }

    /// <summary>
    /// Handles the preview key up.
    /// </summary>
    /// <param name="keyEventArgs">The key event args.</param>
    public virtual void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
    {
    }

    /// <summary>
    /// Determines whether is drawing attributes of global status valid for drawing.
    /// </summary>
    /// <param name="actionedVisualHostBase">The actioned visual host base.</param>
    /// <returns><c>true</c> if [is drawing attributes of global status valid for drawing] [the specified actioned visual host base]; otherwise, <c>false</c>.</returns>
    public bool IsDrawingAttributesOfGlobalStatusValidForDrawing(VisualHostBase actionedVisualHostBase)
    {
        // Hosts that are not drawing-view hosts have no raster filter to check, so they are always
        // reported invalid.
        if (actionedVisualHostBase is not DrawingViewVisualHostBase visualHostBase)
        {
            return false;
        }

        var filter = visualHostBase.RasterImage.Filter;
        return this.IsDrawingAttributesOfGlobalStatusValidForDrawing(filter);
    }

    /// <summary>
    /// Called when the cloud of points of the current active drawing area has changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The event args.</param>
    public virtual void OnCurrentActiveDrawingNdAreaCloudOfPoints_HasChanged(object sender, EventArgs eventArgs)
    {
    }

    /// <summary>
    /// Handles the OnChanged event of the CurrentActiveDrawingNdAreaDrawingProperty.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="drawing2PropertyKind">The <see cref="EventArgs" /> instance containing the event data.</param>
    public virtual void OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(
        object sender,
        EventArgs<Drawing2PropertyKind> drawing2PropertyKind)
    {
    }

    /// <summary>
    /// Called when [GlobalStatics_DrawingAttributes_HasChanged].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">EventArgs.</param>
    public virtual void OnGlobalStatusDrawingAttributes_HasChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        // Attributes are rechecked only during an active drawing; the result is discarded because
        // the check itself sets or clears the error message.
        if (this.DrawingBusinessViewModel.WorkingMode is WorkingModeKind.Active)
        {
            _ = this.IsDrawingAttributesOfGlobalStatusValidForDrawing(this.DrawingBusinessViewModel.CurrentStateFilter);
        }
    }

    /// <summary>
    /// Called when [preview mouse left button down from host].
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="mouseButtonEventArgs">The mouse button event args.</param>
    /// <returns><c>true</c> if [handle] [the specified source]; otherwise, <c>false</c>.</returns>
    public virtual bool OnPreviewMouseLeftButtonDownFromHost(
        VisualHostBase visualHostBase,
        object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        return false;
    }

    /// <summary>
    /// Called when [preview mouse left button up from host].
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="mouseButtonEventArgs">The mouse button event args.</param>
    /// <returns><c>true</c> if [handle] [the specified source]; otherwise, <c>false</c>.</returns>
    public virtual bool OnPreviewMouseLeftButtonUpFromHost(
        VisualHostBase visualHostBase,
        object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        return false;
    }

    /// <summary>
    /// Called when [mouse left button up from host].
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="mouseButtonEventArgs">The mouse button event args.</param>
    /// <returns><c>true</c> if [handle] [the specified source]; otherwise, <c>false</c>.</returns>
    public virtual bool OnMouseLeftButtonUpFromHost(
        VisualHostBase visualHostBase,
        object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        return false;
    }

    /// <summary>
    /// Called when [preview mouse move from host].
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="mouseEventArgs">The mouse event args.</param>
    /// <returns><c>true</c> if [handle] [the specified source]; otherwise, <c>false</c>.</returns>
    public virtual bool OnPreviewMouseMoveFromHost(
        VisualHostBase visualHostBase,
        object sender,
        MouseEventArgs mouseEventArgs)
    {
        return false;
    }

    /// <summary>
    /// Called when [preview mouse right button down from host].
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="mouseButtonEventArgs">The mouse button event args.</param>
    /// <returns><c>true</c> if [handle] [the specified source]; otherwise, <c>false</c>.</returns>
    public virtual bool OnPreviewMouseRightButtonDownFromHost(
        VisualHostBase visualHostBase,
        object sender,
        MouseButtonEventArgs mouseButtonEventArgs)
    {
        return false;
    }

    /// <summary>
    /// Reinitialises the drawing after different vertex numbers between IGeometry and Drawing2 in SetPointsAt casuses problem and
    /// drawing is immidiately finished as JustDrawn.
    /// Based on this inconsistence, this method is written which initialize again the drawing IGeometry so that to match the Drawing2 PointCollections.
    /// </summary>
    public virtual bool ReInitialiseDrawing()
    {
        return false;
    }

    /// <summary>
    /// Zooms the value has been changed.
    /// </summary>
    /// <param name="zoom">The zoom.</param>
    public virtual void ZoomValueHasChanged(double zoom)
    {
    }

    /// <summary>
    /// This cleans the data selection (call this method before starting a new action).
    /// </summary>
    protected void HandleClearStateDataSelectionBeforeStartAction()
    {
        // Holding Control keeps the existing selection, so a new action adds to it rather than
        // replacing it.
        const ModifierKeys controlKey = ModifierKeys.Control;

        if (Keyboard.Modifiers.HasFlag(controlKey))
        {
            return;
        }

        // The selection is cleared when the cursor echo's attribute is not in the global status,
        // or when drawing-with-selection mode is on.
        if (!this.DrawingViewViewModelBase.CursorEchoViewModel.IsDrawingAttributeInGlobalStatus ||
            this.DrawingViewViewModelBase.GlobalStatus.IsDrawingWithSelectionModeActive)
        {
            this.DrawingViewViewModelBase.ClearStateDataSelection();
        }
    }

    /// <summary>
    /// Creates the context menu.
    /// </summary>
    /// <param name="contextMenu">The context menu.</param>
    /// <param name="drawingVisualBase">The drawing visual base.</param>
    internal virtual void CreateContextMenu(
        ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu contextMenu,
        DrawingVisualBase drawingVisualBase)
    {
    }

    /// <summary>
    /// Resets the tool and releases the mouse capture of the actioned visual host.
    /// </summary>
    internal virtual void Reset()
    {
        // Capture is released only when this tool's actioned host holds it, so capture taken by
        // another element is left alone.
        if (ReferenceEquals(Mouse.Captured, this.CurrentActionedVisualHost))
        {
            Mouse.Capture(null);
        }
    }

    /// <summary>
    /// Gets the individual hit test result object.
    /// </summary>
    /// <param name="skipDrawingVisualBase">The skip drawing visual base.</param>
    /// <returns>DependencyObject.</returns>
    protected virtual DependencyObject? GetIndividualHitTestResultObject(DrawingVisualBase? skipDrawingVisualBase)
    {
        // Remove automatically created cursor echo (drawing tool) drawing visual hit test results.
        this.CustomHitTestResultList.Remove(skipDrawingVisualBase!);
        // Removal is repeated per type because the filter may still let a matching visual through;
        // only the first instance of each type is removed, and a null from FirstOrDefault leaves
        // the list unchanged.
        this.CustomHitTestResultList.Remove(
            this.CustomHitTestResultList.OfType<CursorEchoVisualBase>().FirstOrDefault()!);
        this.CustomHitTestResultList.Remove(
            this.CustomHitTestResultList.OfType<DeleteRowsDrawingToolVisual>().FirstOrDefault()!);
        this.CustomHitTestResultList.Remove(
            this.CustomHitTestResultList.OfType<DeleteColumnsDrawingToolVisual>().FirstOrDefault()!);

        // Returns null when nothing is left after the removals, which the caller treats as no hit
        // and clears the highlighting.
        return this.CustomHitTestResultList.FirstOrDefault();
    }

    /// <summary>
    /// Gets and sets the HitTestResultBehavior when using GeometryCombineMode.Include or .Intersect.
    /// </summary>
    /// <param name="result">The result.</param>
    /// <returns>HitTestResultBehavior.</returns>
    protected HitTestResultBehavior CustomHitTestResultCallback(HitTestResult result)
    {
        // The cast assumes the hit test was started with GeometryHitTestParameters; a point hit
        // test would hand in a different result type and throw here.
        switch (((GeometryHitTestResult)result).IntersectionDetail)
        {
            case IntersectionDetail.Empty:
                break;
            case IntersectionDetail.FullyContains:
            case IntersectionDetail.FullyInside:
            case IntersectionDetail.Intersects:
                // Every intersecting visual is kept and the walk continues, so the list holds all
                // candidates in hit-test order; the first survivor after filtering wins.
                this.CustomHitTestResultList.Add(result.VisualHit);
                return HitTestResultBehavior.Continue;
        }

        // Only an Empty intersection reaches this, and it stops the whole walk, so visuals later
        // in the tree are not collected after the first miss.
        return HitTestResultBehavior.Stop;
    }

    /// <summary>
    /// Hit test and highlighting new.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="currentMousePosition">The current mouse position.</param>
    /// <param name="skipDrawingVisual">The skip drawing visual.</param>
    /// <returns>DrawingVisualBase.</returns>
    protected DrawingVisualBase? HitTestAndHighlightingNew(
        VisualHostBase? visualHostBase,
        Point currentMousePosition,
        DrawingVisualBase? skipDrawingVisual = null)
    {
        if (visualHostBase == null)
        {
            return null;
        }

        // A new list is made for every test so results from the previous mouse position never mix
        // with the current one.
        this.CustomHitTestResultList = [];
        // The ellipse radius is fixed at 3 by 3 in the host's coordinates, so the tolerance does
        // not follow the zoom value.
        var range = CalculateHitTestRadiusPoint();
        var ellipseGeometry = GeometryHelpers.GetEllipseGeometry(currentMousePosition, range, true);

        VisualTreeHelper.HitTest(
            visualHostBase,
            this.MyHitTestFilter,
            this.CustomHitTestResultCallback,
            new GeometryHitTestParameters(ellipseGeometry));

        if (this.GetIndividualHitTestResultObject(skipDrawingVisual) is not DrawingVisualBase individualHitTestResultVisual)
        {
            visualHostBase.ResetHighLightingAndToolTip();
            return null;
        }

        // If the same visual is still under the mouse, it is returned without resetting, so the
        // tooltip and highlight do not flicker on every move.
        if (ReferenceEquals(
            visualHostBase.DrawingVisualUnderMouse,
            individualHitTestResultVisual))
        {
            return individualHitTestResultVisual;
        }

        // The previous visual's highlight and tooltip are cleared before the new one is marked, so
        // at most one visual shows as mouse-over.
        visualHostBase.ResetHighLightingAndToolTip();

        // Drawing echoes get no screen tip; they are still highlighted and stored as the visual
        // under the mouse.
        if (!individualHitTestResultVisual.DrawingVisualState.IsDrawingEcho)
        {
            individualHitTestResultVisual.InitScreenTip(visualHostBase.DrawingVisualToolTip);

            // Pin visuals open their tooltip at once instead of waiting for the usual hover delay.
            if (individualHitTestResultVisual is PinVisualBase)
            {
                ((System.Windows.Controls.ToolTip)visualHostBase.DrawingVisualToolTip).IsOpen = true;
            }
        }

        visualHostBase.DrawingVisualUnderMouse = individualHitTestResultVisual;
        individualHitTestResultVisual.DrawingVisualState.IsMouseOver = true;

        // The screen-tip view model is synced after the tooltip is filled, so it reflects the new
        // visual's content.
        this.DrawingViewViewModelBase.NeedleDataToolTipViewModel.DrawingVisualScreenTipViewModel
            .SyncWithDrawingVisualToolTip(visualHostBase.DrawingVisualToolTip);

        return individualHitTestResultVisual;
    }

    private static Point CalculateHitTestRadiusPoint()
    {
        double xRadius = HitTestRange.Width;
        double yRadius = HitTestRange.Height;

        return new Point(xRadius, yRadius);
    }

    private bool IsDrawingAttributesOfGlobalStatusValidForDrawing(IStateFilter filter)
    {
        (DrawingAttributeKind Kind, string Message)[] invalidDrawingAttributes;
        var insertMode = this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributeInsertMode;
        var drawingAttributesValidator = DependencyInjectionFactory.GetInstance<IDrawingAttributesValidator>();

        // The finishing state is checked only in a design view, when that state exists and the
        // finishing layer is selected; every other case validates against the view's own state
        // data.
        if (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel &&
            designViewViewModel.DesignStateData.FinishingState != null &&
            designViewViewModel.LayerSwitcherViewModel.IsFinishingLayerSelected)
        {
            invalidDrawingAttributes = drawingAttributesValidator.FindInvalidDrawingAttributes(
                designViewViewModel.DesignStateData.FinishingState,
                filter,
                this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes,
                insertMode);
        }
        else
        {
            invalidDrawingAttributes = drawingAttributesValidator.FindInvalidDrawingAttributes(
                this.DrawingViewViewModelBase.StateData,
                filter,
                this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes,
                insertMode);
        }

        // Only the first invalid attribute is reported; its own message is used when present, else
        // a translated text followed by the attribute kind.
        if (invalidDrawingAttributes.Any())
        {
            if (!string.IsNullOrEmpty(invalidDrawingAttributes[0].Message))
            {
                this.DrawingViewViewModelBase.ErrorMessage = invalidDrawingAttributes[0].Message;
            }
            else
            {
                this.DrawingViewViewModelBase.ErrorMessage =
                    $"{Phx.Translation.TranslationManager.Translation["RasterView_ErrorPopupMessage_GlobalStatusDrawingAttribut"]} {invalidDrawingAttributes[0].Kind}";
            }

            return false;
        }

        // A passing check clears any earlier error, so a stale message does not stay after the
        // attributes are fixed.
        this.DrawingViewViewModelBase.ClearErrorMessage();
        return true;
    }

    private HitTestFilterBehavior MyHitTestFilter(DependencyObject dependencyObject)
    {
        // Cursor echoes, delete tool visuals and the selection bounding rectangle are skipped with
        // their children, so the tool's own overlays never count as the visual under the mouse.
        if (dependencyObject is CursorEchoVisualBase ||
            dependencyObject is DeleteDrawingToolVisualBase ||
            dependencyObject is SelectionBoundingRectNdAreaVisual)
        {
            return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }

        if (dependencyObject is DrawingVisualBase)
        {
            return HitTestFilterBehavior.Continue;
        }

        // Non-drawing visuals are still tested but their children are skipped, so drawing visuals
        // nested under plain containers are not reached.
        return HitTestFilterBehavior.ContinueSkipChildren;
    }
}
