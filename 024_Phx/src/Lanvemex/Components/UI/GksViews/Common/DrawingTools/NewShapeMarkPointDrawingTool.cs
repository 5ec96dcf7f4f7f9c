/*
 * Creates a shape mark point on a Gks single shape where the user clicks, through the shaping
 * business inside a transaction. IsSymmetrical chooses the mirrored variant and its cursor. The
 * position comes from the drawing tools controller, not from the click event. After each mark the
 * tool refreshes targets in multi-action mode or returns to the pointer tool.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
	internal class NewShapeMarkPointDrawingTool : DrawingToolBase
	{
		private bool isSymmetrical;

		public NewShapeMarkPointDrawingTool(GksViewViewModelBase gksViewViewModelBase) :
			base(gksViewViewModelBase, null)
		{ }

		internal bool IsSymmetrical
		{
			get
			{
				return isSymmetrical;
			}
			set
			{
				if (value == isSymmetrical)
				{
					return;
				}
				isSymmetrical = value;
				Cursor = isSymmetrical ? MouseCursorResource.MarkingPointMirrored : MouseCursorResource.MarkingPoint;
				isSymmetrical = value;
			}
		}

		internal void NewShapeMarkPointAction(GksSingleShapeViewModel gksSingleShapeViewModel)
		{
			// Uses the host position the controller recorded for the mouse-button action, instead
			// of the event's own position.
			var position = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned;

			using (var unit = new TransactionUnit(TransactionId.CreateShapeMarkPoint))
			{
				var shapingGrading = GksViewViewModelBase.ShapingBusiness as IShapingGrading;
				// The mark is created with MarkContentKind.New; if ShapingBusiness is not an
				// IShapingGrading, nothing is created, though the transaction is still opened.
				shapingGrading?.SingleShapeBusiness.CreateGradingPointForShapeMarkForGrading(gksSingleShapeViewModel.SingleShapeDataViewModel, position.X, position.Y, IsSymmetrical, MarkContentKind.New);
			}
		}

		internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
		{
			var gksSingleShapeVisualHost = singleShapeVisualHost as GksSingleShapeVisualHost;
			// Any click on a Gks host triggers the action, whatever visual lies under the mouse.
			if (gksSingleShapeVisualHost == null)
			{
				return;
			}

			TriggerAction(gksSingleShapeVisualHost);
		}

		internal override void OnMouseMoveFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseEventArgs e)
		{
			// Marking the move event handled keeps later handlers from receiving it, unless they
			// are registered for handled events.
			e.Handled = true;
		}


		internal override void Reset()
		{
			base.Reset();
			// Targets here are identified without the symmetry flag.
			DrawingTargetsHelper.IdentifyTargetsForNewMarkPoint(GksViewViewModelBase);
		}

		private void TriggerAction(GksSingleShapeVisualHost singleShapeVisualHost)
		{
			var gksSingleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(singleShapeVisualHost);
			NewShapeMarkPointAction(gksSingleShapeViewModel);

			if (IsMultiAction)
			{
				DrawingTargetsHelper.IdentifyTargetsForNewMarkPoint(GksViewViewModelBase);
			}
			else
			{
				GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
			}
		}
	}
}
