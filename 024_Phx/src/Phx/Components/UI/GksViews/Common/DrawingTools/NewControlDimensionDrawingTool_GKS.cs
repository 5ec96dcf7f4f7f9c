/*
 * Grading-shape variant of the control dimension tool. The second click commits the dimension
 * through IShapingGrading's FabricPieceBusiness inside a TransactionUnit. It passes the fabric
 * piece, the start and end table grading points, and the orientation. A null result, or one whose
 * key equals the empty key, produces a translated message box. Drawing targets are marked for the
 * first click after Reset and for the second click after StartAction or after a change of
 * orientation.
 */
using System;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class NewControlDimensionDrawingTool_GKS : NewControlDimensionDrawingToolBase
{
    #region constructors
    public NewControlDimensionDrawingTool_GKS(GksViewViewModelBase gksViewViewModelBase) : base(gksViewViewModelBase) { }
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
            if (value == this.isHorizontal)
            {
                return;
            }

            this.isHorizontal = value;
            this.Cursor = this.isHorizontal ? MouseCursorResource.HorizontalControlDimensioning : MouseCursorResource.VerticalControlDimensioning;

            if (this.DrawingVisualDimensionEcho != null)
            {
                if (this.CurrentActionedSingleShapeVisualHost != null && this.IsActive)
                {
                    // Re-marks the second-click targets using the grading-specific helper.
                    DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep2(this.GksViewViewModelBase, this.controlDimensionViewModel.StartGradingPoint, value);
                }
                this.DrawingVisualDimensionEcho.SetIsHorizontal(value);
                RefreshDimensionEcho(this.DrawingVisualDimensionEcho);
            }
        }
    }
    #endregion properties

    #region protected methods
    /// <inheritdoc />
    protected override void EndAction([NotNull] SingleShapeVisualHostBase singleShapeVisualHostBase, [NotNull] IGksGradingPoint endGradingPoint)
    {
        // The unit is disposed in the finally block, so it is closed even when
        // SetControlDimensioning throws.
        var tu = new TransactionUnit(TransactionId.MoveShapeElementsGradingPoint);
        try
        {
            // If ShapingBase is null, the ?. yields a null result, which the check below reports
            // as invalid.
            var newControlDimensioningViewModel = ((IShapingGrading)this.controlDimensionViewModel.ShapingBase)?.FabricPieceBusiness.SetControlDimensioning(
                this.controlDimensionViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel,
                this.controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel,
                endGradingPoint.TableItemGradingPointViewModel,
                this.IsHorizontal);
            // Both a null result and a result keyed with Key16.Empty count as invalid, so one
            // message covers both cases.
            if (newControlDimensioningViewModel?.Key.Key.Equals(Key16.Empty.Key) ?? true)
            {
                _ = PhxMessageBox.Show(TranslationManager.Translation["SingleShapeBox_Message_ControlDimensionInvalid"].ToString());
            }
        }
        finally
        {
            tu?.Dispose();
        }
        // Runs after the transaction closes, even for an invalid result. It shows control
        // dimensions again and then either resets or returns to the pointer tool.
        base.EndAction(singleShapeVisualHostBase, endGradingPoint);
    }

    #endregion protected methods

    #region internal methods

    /// <inheritdoc />
    internal override void Reset()
    {
        // The base reset runs first, removing the echo and restoring visibility; the targets for
        // picking a new start point are marked afterwards.
        base.Reset();
        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1(this.GksViewViewModelBase);
    }

    /// <inheritdoc />
    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint)
    {
        // The base creates controlDimensionViewModel and the echo. After that, targets for the end
        // point are marked based on the clicked start point and the current orientation.
        base.StartAction(singleShapeVisualHostBase, clickedGradingPoint);
        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep2(this.GksViewViewModelBase, clickedGradingPoint, this.IsHorizontal);
    }
    #endregion internal methods
}
