/*
 * Places a knitting range on a clicked shape line point or shape mark of a Gks single shape by
 * opening the knitting range placement editor inside a transaction. A left click resolves the
 * view-modeled visual under the mouse. AddNewKnittingRange then picks the selected knitting range,
 * or the table's first one, together with the reference table item. Afterwards DoAction either
 * refreshes targets for another placement or returns to the pointer tool.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    internal class NewKnittingRangeDrawingTool : DrawingToolBase
    {
        public NewKnittingRangeDrawingTool(GksViewViewModelBase gksViewViewModelBase) :
            base(gksViewViewModelBase, MouseCursorResource.NewKnittingRange)
        {  }

        internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Clicks on hosts that are not Gks hosts, or on visuals that are not
            // DrawingVisualViewModeled, are ignored.
            var gksSingleShapeVisualHost = singleShapeVisualHost as GksSingleShapeVisualHost;
            var drawingVisualUnderMouse = gksSingleShapeVisualHost?.DrawingVisualUnderMouse as DrawingVisualViewModeled;
            if (drawingVisualUnderMouse == null)
            {
                return;
            }
            DoAction(drawingVisualUnderMouse.SingleShapePartViewModelBase);
        }

        internal override void Reset()
        {
            base.Reset();
            DrawingTargetsHelper.IdentifyTargetsForNewKnittingRange(GksViewViewModelBase);
        }

        private void DoAction(SingleShapePartViewModel targetViewModel)
        {
            AddNewKnittingRange(targetViewModel);

            // Runs even when AddNewKnittingRange returned without opening the editor, so a click
            // on an unsupported part still refreshes targets or leaves the tool.
            if (IsMultiAction)
            {
                DrawingTargetsHelper.IdentifyTargetsForNewKnittingRange(GksViewViewModelBase);
            }
            else
            {
                // In single-action mode, control goes back to the pointer tool after one
                // placement.
                GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
            }
        }

        private void AddNewKnittingRange(SingleShapePartViewModel targetViewModel)
        {
            // Matches the range whose Key equals the view's SelectedKnittingRangeKey.
            var knittingRange = targetViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel
                .GradingDataViewModel.TableKnittingRangeViewModel.Items.FirstOrDefault(d =>
                    d.Key.Equals(
                        GksViewViewModelBase
                            .SelectedKnittingRangeKey));

            // With no match, the first range of the table is used; if the table is empty,
            // knittingRange stays null and is passed on as is.
            if (knittingRange == null)
            {
                // Initial state: Take default
                knittingRange = targetViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel
                    .ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.FirstOrDefault();
            }

            ITableItemRefPositionInfoBaseViewModel tableItemRefPositionInfoBaseViewModel = null;

            var shapeLinePointViewModel = targetViewModel as MainShapeLinePointViewModel;
            if (shapeLinePointViewModel != null)
            {
                tableItemRefPositionInfoBaseViewModel = shapeLinePointViewModel.TableItemShapeLineViewModel;
            }

            // Checked after the shape line point cast, so a part matching both types would use its
            // shape mark table item.
            var shapeMarkViewModelBase = targetViewModel as ShapeMarkViewModelBase;
            if (shapeMarkViewModelBase != null)
            {
                tableItemRefPositionInfoBaseViewModel = shapeMarkViewModelBase.TableItemShapeMarkViewModel;
            }

            // Parts that are neither a main shape line point nor a shape mark get no knitting
            // range.
            if (tableItemRefPositionInfoBaseViewModel == null)
            {
                return;
            }

            // The transaction covers both creating the presenter and showing the editor, and it is
            // disposed when the block ends.
            using (var unit = new TransactionUnit(TransactionId.NewKnittingRangePlacement))
            {
                var presenter = targetViewModel.ShapingBase.KnittingRangePlacementBusiness
                    .CreateKnittingRangePlacementPresenter(tableItemRefPositionInfoBaseViewModel, knittingRange, isInside: false); // as the shape views' new placement menu command

                // A null presenter means no editor is shown.
                if (presenter != null)
                {
                    KnittingRangePlacementEditorController.Show(presenter);
                }
            }
        }
    }
}
