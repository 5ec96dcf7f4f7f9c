using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// Three-click tool: a grading dimension of the active size (or the dimension whose copy command
/// started the tool), then a grading point of a fabric piece that may take the copy, then the
/// point at the other end; the third click adds a dimensioning of the same measurement or formula,
/// direction, factor and offset between the two points.
/// </summary>
internal class CopyGradingDimensionDrawingTool : DrawingToolBase
{
    private GradingDimensionViewModel sourceGradingDimensionViewModel;
    private IGksGradingPoint startGradingPoint;

    public CopyGradingDimensionDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, MouseCursorResource.CopyDimension)
    { }

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (singleShapeVisualHost?.DrawingVisualUnderMouse is not DrawingVisualViewModeled clickedDrawingVisualViewModeled)
        {
            return;
        }

        if (sourceGradingDimensionViewModel == null)
        {
            if (clickedDrawingVisualViewModeled.SingleShapePartViewModelBase is GradingDimensionViewModel gradingDimensionViewModel)
            {
                StartAction(singleShapeVisualHost, gradingDimensionViewModel, GksViewViewModelBase.MouseButtonActionPositionInScaleUnit);
            }
        }
        else if (clickedDrawingVisualViewModeled.SingleShapePartViewModelBase is IGksGradingPoint clickedGradingPoint)
        {
            if (startGradingPoint == null)
            {
                startGradingPoint = clickedGradingPoint;
                DrawingTargetsHelper.IdentifyTargetsForCopyDimensionStep3(GksViewViewModelBase,
                    sourceGradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.IsHorizontal,
                    clickedGradingPoint);
            }
            else
            {
                EndAction(clickedGradingPoint);
            }
        }
    }

    internal override void Reset()
    {
        base.Reset();
        // Turns undo back on after StartAction turned it off, also on a cancel halfway.
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = false;
        sourceGradingDimensionViewModel = null;
        startGradingPoint = null;
        DrawingTargetsHelper.IdentifyTargetsForCopyDimensionStep1(GksViewViewModelBase);
    }

    /// <summary>
    /// Takes the dimension to copy and shows the points it may be copied to. The position of the
    /// click that started the copy is not needed: the copy keeps the offset of the dimension.
    /// </summary>
    internal void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, GradingDimensionViewModel gradingDimensionViewModel, Point mouseButtonActionPositionInScaleUnit)
    {
        IsActive = true;
        // Undo and redo stay off while the dimension is held, as in the other tools of more steps.
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = true;
        CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
        sourceGradingDimensionViewModel = gradingDimensionViewModel;
        startGradingPoint = null;
        DrawingTargetsHelper.IdentifyTargetsForCopyDimensionStep2(GksViewViewModelBase, gradingDimensionViewModel);
    }

    private void EndAction(IGksGradingPoint endGradingPoint)
    {
        var sourceConcreteDimensioning = sourceGradingDimensionViewModel.ConcreteDimensioningViewModel;
        var sourceDimensioning = sourceConcreteDimensioning.TableItemDimensioningViewModel;
        // The copy refers to the same measurement or formula as the source, not to a copy of it.
        ITableItemRefMeasurementOrFormulaBaseViewModel measurementOrFormula = sourceDimensioning.IsDependentOnFormula
            ? sourceDimensioning.FormulaViewModel
            : sourceDimensioning.MeasurementViewModel;

        using (new TransactionUnit(TransactionId.TMG_TableMeasurement_CopyDimensioning))
        {
            (GksViewViewModelBase.ShapingBusiness as IShapingGrading)?.MeasurementBusiness.AddDimensioning(new NewDimensioningParameter
            {
                TableItemMeasurementOrFormulaViewModel = measurementOrFormula,
                StartGradingPointViewModel = startGradingPoint.TableItemGradingPointViewModel,
                EndGradingPointViewModel = endGradingPoint.TableItemGradingPointViewModel,
                IsDimensioningHorizontal = sourceDimensioning.IsHorizontal,
                DimensioningFactor = sourceConcreteDimensioning.Factor,
                DimensioningOffsetInView = sourceConcreteDimensioning.Offset
            });
        }

        if (IsMultiAction)
        {
            Reset();
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }
    }
}
