/*
 * Draws a horizontal or vertical control dimension between two grading points, showing a live echo
 * until the second click. StartAction saves the current IsControlDimensionVisible value and then
 * forces it on. It builds a ControlDimensionViewModel whose end point is a copy of the clicked
 * start point, wraps it in a ControlDimension echo and adds the echo to the host. Mouse moves then
 * reposition that copy and redraw the echo. Reset removes the echo, restores visibility if an
 * action was started, and clears the view model and the echo. IsHorizontal swaps the cursor and
 * the echo's orientation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.Util.Debug;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class NewControlDimensionDrawingToolBase : NewDimensionDrawingToolBase
{
    #region protected fields
    /// <summary>
    /// View model behind the echo. It exists from CreateControlDimension until Reset, which sets it
    /// to null.
    /// </summary>
    protected ControlDimensionViewModel controlDimensionViewModel;
    /// <summary>
    /// isHorizontal backs IsHorizontal. wasDimensionVisibleBeforeAction holds the visibility saved
    /// by StartAction so Reset can put it back.
    /// </summary>
    protected bool isHorizontal, wasDimensionVisibleBeforeAction;
    #endregion protected fields

    #region constructors
    public NewControlDimensionDrawingToolBase(GksViewViewModelBase gksViewViewModelBase) : base(gksViewViewModelBase, null) { }
    #endregion constructors

    #region properties
    /// <inheritdoc />
    internal override bool IsHorizontal
    {
        get
        {
            return this.isHorizontal;
        }

        set
        {
            // Returning early on an unchanged value avoids recomputing targets and redrawing the
            // echo needlessly.
            if (value == this.isHorizontal)
            {
                return;
            }

            this.isHorizontal = value;
            this.Cursor = this.isHorizontal ? MouseCursorResource.HorizontalControlDimensioning : MouseCursorResource.VerticalControlDimensioning;

            // The echo is null until the first click, so before that only the cursor changes.
            if (this.DrawingVisualDimensionEcho != null)
            {
                if (this.CurrentActionedSingleShapeVisualHost != null && this.IsActive)
                {
                    // Targets for the second click depend on orientation relative to the start
                    // point, so they are recomputed only while an action is running on a host.
                    DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep2(this.GksViewViewModelBase, this.controlDimensionViewModel.StartGradingPoint, value);
                }
                this.DrawingVisualDimensionEcho.SetIsHorizontal(value);
                // Recomputes the length along the new axis from the same start and end points.
                RefreshDimensionEcho(this.DrawingVisualDimensionEcho);
            }
        }
    }
    #endregion properties

    #region protected methods
    /// <inheritdoc />
    protected override void EndAction([NotNull] SingleShapeVisualHostBase singleShapeVisualHostBase, [NotNull] IGksGradingPoint endGradingPoint)
    {
        // Only defers to the base; subclasses commit the dimension before calling it.
        base.EndAction(singleShapeVisualHostBase, endGradingPoint);
    }

    #endregion protected methods

    #region internal methods
    internal void CreateControlDimension(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint startGradingPoint)
    {
        // If the start point is not a SingleShapePartViewModel, no new view model is built, and
        // the echo below receives whatever controlDimensionViewModel currently holds.
        if (startGradingPoint is SingleShapePartViewModel startSingleShapePartViewModel)
        {
            // The copy serves as the movable end point. Moving it changes only its own
            // AbsolutePositionInCmOrStitches and leaves the clicked start point untouched.
            var copy = new GksGradingPointViewModel(startSingleShapePartViewModel.GksSingleShapeViewModel, startGradingPoint.TableItemGradingPointViewModel)
            {
                AbsolutePositionInCmOrStitches = startGradingPoint.AbsolutePositionInCmOrStitches
            };

            var tableControlDimensioningViewModel = startSingleShapePartViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel;

            // Takes the first table entry, or null if the table is empty; the size-specific entry
            // passed next is then also null.
            var refTableControlDimensioningViewModel = tableControlDimensioningViewModel.Items.FirstOrDefault();

            // Both lengths start at 0 because the start and end coincide at creation.
            this.controlDimensionViewModel = new ControlDimensionViewModel(
                startSingleShapePartViewModel.GksSingleShapeViewModel,
                refTableControlDimensioningViewModel,
                refTableControlDimensioningViewModel?.SizeSpecificControlDimensioningCollection.FirstOrDefault(),
                startGradingPoint,
                copy,
                0) // the echo starts and ends at one point, so no stitch density transition lies on it
            {
                DimensionLengthInCm = 0,
                DimensionLengthInStitches = 0
            };
        }

        // The echo takes the host's zoom, rescaling factor, offset and rotation, so it draws in
        // the same coordinates as the shape.
        this.DrawingVisualDimensionEcho = new ControlDimension(
            singleShapeVisualHostBase.Zoom,
            singleShapeVisualHostBase.ZoomRescalingFactor,
            singleShapeVisualHostBase.VisualOffsetOfDrawingVisuals,
            singleShapeVisualHostBase.RotationAngle,
            this.controlDimensionViewModel)
        {
            DrawingVisualState = { IsDrawingEcho = true }
        };

        // Applies the current orientation immediately, in case IsHorizontal changed before the
        // first click while the echo was still null.
        this.DrawingVisualDimensionEcho.SetIsHorizontal(this.IsHorizontal);
    }

    /// <inheritdoc />
    internal override void RefreshDimensionEndPosition(SingleShapeVisualHostBase singleShapeVisualHostBase, Point mousePosition, DrawingVisualViewModeled drawingVisualTarget)
    {
        // Mouse moves before StartAction have no echo to update.
        if (this.DrawingVisualDimensionEcho == null)
        {
            return;
        }

        RefreshDimensionEndPositionOfDimension(this.DrawingVisualDimensionEcho, singleShapeVisualHostBase, mousePosition, drawingVisualTarget);
    }
    #endregion internal methods

    #region internal methods

    /// <inheritdoc />
    internal override void Reset()
    {
        // With no host, no action was started, so there is no echo to remove and no visibility to
        // restore.
        if (this.CurrentActionedSingleShapeVisualHost != null)
        {
            // The Contains check keeps Remove limited to an echo that was actually added.
            if (this.CurrentActionedSingleShapeVisualHost.VisualCollection.Contains(this.DrawingVisualDimensionEcho))
            {
                this.CurrentActionedSingleShapeVisualHost.VisualCollection.Remove(this.DrawingVisualDimensionEcho);
            }

            // Restores the visibility that StartAction overrode.
            this.GksViewViewModelBase.IsControlDimensionVisible = this.wasDimensionVisibleBeforeAction;
        }

        this.controlDimensionViewModel = null;
        this.DrawingVisualDimensionEcho = null;

        // The base reset runs after the echo and view model have been cleared.
        base.Reset();
    }

    /// <inheritdoc />
    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint)
    {
        // StartAction saves the visibility before forcing it on; reversing that order would make
        // Reset restore true every time.
        this.IsActive = true;

        this.wasDimensionVisibleBeforeAction = this.GksViewViewModelBase.IsControlDimensionVisible;
        this.GksViewViewModelBase.IsControlDimensionVisible = true;

        // The host is stored before the echo is built, so IsHorizontal and Reset can find it.
        this.CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
        this.CreateControlDimension(singleShapeVisualHostBase, clickedGradingPoint);

        // The echo is added only after CreateControlDimension has assigned it.
        singleShapeVisualHostBase.VisualCollection.Add(this.DrawingVisualDimensionEcho);
    }
    #endregion internal methods
}
