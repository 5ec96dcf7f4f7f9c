/*
 * Line-shape variant of the control dimension tool. The second click commits the dimension through
 * IShapingLineShape's FabricPieceBusiness inside a TransactionUnit. It passes the single-shape
 * data view model, the start and end table grading points, and the orientation. A null or
 * empty-keyed result shows a translated message box. Target marking uses the _NLS helpers, and
 * unlike the grading variant, Reset marks first-click targets before running the base reset.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class NewControlDimensionDrawingTool_NLS : NewControlDimensionDrawingToolBase
{
    #region constructors
    public NewControlDimensionDrawingTool_NLS(GksViewViewModelBase gksViewViewModelBase) : base(gksViewViewModelBase) { }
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
            this.Cursor = this.isHorizontal ? Resources.MouseCursorResource.HorizontalControlDimensioning : Resources.MouseCursorResource.VerticalControlDimensioning;

            if (this.DrawingVisualDimensionEcho != null)
            {
                if (this.CurrentActionedSingleShapeVisualHost != null && this.IsActive)
                {
                    // Re-marks second-click targets with the line-shape helper when orientation
                    // changes during an action.
                    DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep2_NLS(this.GksViewViewModelBase, this.controlDimensionViewModel.StartGradingPoint, value);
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
        // Disposed in the finally block, so the unit closes even if SetControlDimensioning throws.
        var tu = new TransactionUnit(TransactionId.MoveShapeElementsGradingPoint);
        try
        {
            // Unlike the grading variant, this passes the single-shape data view model rather than
            // a fabric piece view model; a null ShapingBase yields a null result.
            var newControlDimensioningViewModel = ((IShapingLineShape)this.controlDimensionViewModel.ShapingBase)?.FabricPieceBusiness.SetControlDimensioning(
                this.controlDimensionViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel,
                this.controlDimensionViewModel.StartGradingPoint.TableItemGradingPointViewModel,
                endGradingPoint.TableItemGradingPointViewModel,
                this.IsHorizontal);


            // A null result or an empty key both lead to the invalid-dimension message.
            if (newControlDimensioningViewModel?.Key.Key.Equals(Key16.Empty.Key) ?? true)
            {
                _ = PhxMessageBox.Show(TranslationManager.Translation["SingleShapeBox_Message_ControlDimensionInvalid"].ToString());
            }

        }
        finally
        {
            tu?.Dispose();
        }
        // Base completion runs after the transaction regardless of whether the dimension was
        // accepted.
        base.EndAction(singleShapeVisualHostBase, endGradingPoint);
    }

    #endregion protected methods

    #region internal methods
    /// <inheritdoc />
    internal override void Reset()
    {
        // The as cast passes null when the view model is not a LineShapeViewViewModel. The targets
        // are marked before the base reset clears the echo and the view model.
        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1_NLS(this.GksViewViewModelBase as LineShapeViewViewModel);
        base.Reset();
    }

    /// <inheritdoc />
    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint)
    {
        // The base builds the echo first, so the start point exists before second-click targets
        // are computed.
        base.StartAction(singleShapeVisualHostBase, clickedGradingPoint);
        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep2_NLS(this.GksViewViewModelBase, clickedGradingPoint, this.IsHorizontal);
    }
    #endregion internal methods
}
