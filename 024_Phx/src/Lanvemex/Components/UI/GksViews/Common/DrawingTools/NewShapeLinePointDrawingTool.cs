/*
 * Adds a grading point on a main shape line of a Gks single shape where the user clicks. The click
 * position is made relative to the shape's origin and turned into an offset from the line's first
 * rasterized point. That offset is snapped for vertical or horizontal lines and passed to the
 * shaping business inside a transaction. IsSymmetrical selects the mirrored variant, its cursor
 * and the targets; after each point the tool refreshes targets in multi-action mode or returns to
 * the pointer tool.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
	internal class NewShapeLinePointDrawingTool : DrawingToolBase
	{
		private bool isSymmetrical;

		public NewShapeLinePointDrawingTool(GksViewViewModelBase gksViewViewModelBase) :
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
				Cursor = isSymmetrical ? MouseCursorResource.ShapePointMirrored : MouseCursorResource.ShapePoint;
				isSymmetrical = value;
			}
		}

		internal void NewGradingPointAction(MainShapeLineViewModelBase mainShapeLineViewModel, Point actionPoint)
		{
			if (mainShapeLineViewModel == null)
			{
				return;
			}
			//Align position on the reference subline
			var mainShapeRefPoint =
				mainShapeLineViewModel.RasterizedInfos.First().Position;
			var otherMainShapeRefPoint =
				mainShapeLineViewModel.RasterizedInfos.Last().Position;
			// Needs at least one rasterized info, as First and Last throw on an empty sequence;
			// the offset is measured from the first rasterized position.
			var mouseOffset = actionPoint.Subtract(mainShapeRefPoint);

			//Align the point horizontal or vertical according the line sub-orientation
			if (mainShapeRefPoint.X.Equals(otherMainShapeRefPoint.X))
			{
				// For a vertical line from (10, 5) to (10, 40), a click at (12, 20) gives an
				// offset of (2, 15), which becomes (0, 15). Exact equality is used, and a line
				// whose ends coincide zeroes both parts.
				mouseOffset.X = 0;
			}
			if (mainShapeRefPoint.Y.Equals(otherMainShapeRefPoint.Y))
			{
				mouseOffset.Y = 0;
			}

			using (var unit = new TransactionUnit(TransactionId.CreateGradingPoint))
			{
				// If ShapingBusiness is not an IShapingGrading, no point is created, though the
				// transaction is still opened.
				var shapingGrading = GksViewViewModelBase.ShapingBusiness as IShapingGrading;
				shapingGrading?.SingleShapeBusiness.CreateGradingPointForShapeLine(mainShapeLineViewModel.TableItemShapeLineViewModel, mouseOffset.X, mouseOffset.Y, IsSymmetrical);
			}
		}

		internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
		{
			var gksSingleShapeVisualHost = singleShapeVisualHost as GksSingleShapeVisualHost;
			// Only a click on a MainShapeLine visual of a Gks host starts the action.
			var shapeLine = gksSingleShapeVisualHost?.DrawingVisualUnderMouse as MainShapeLine;
			if (shapeLine == null)
			{
				return;
			}
			var actionPoint = mouseButtonEventArgs.GetPosition(gksSingleShapeVisualHost);
			// The position is taken relative to the host, then converted relative to the shape's
			// origin point before it is passed on.
			var actionPointRelatedToOrigin = SingleShapeHelper.CalculatePositionRelatedToOriginPoint(gksSingleShapeVisualHost, actionPoint);

			// If the part is not a MainShapeLineViewModel, the cast yields null and no point is
			// made, but TriggerAction still refreshes targets or switches to the pointer.
			TriggerAction(shapeLine.SingleShapePartViewModelBase as MainShapeLineViewModel, actionPointRelatedToOrigin);
		}

		internal override void Reset()
		{
			base.Reset();
			// The symmetry flag is passed so that the identified targets match the current mode.
			DrawingTargetsHelper.IdentifyTargetsForNewEndPoint(GksViewViewModelBase, IsSymmetrical);
		}

		private void TriggerAction(MainShapeLineViewModel mainShapeLineViewModel, Point actionPoint)
		{
			NewGradingPointAction(mainShapeLineViewModel, actionPoint);

			if (IsMultiAction)
			{
				DrawingTargetsHelper.IdentifyTargetsForNewEndPoint(GksViewViewModelBase, IsSymmetrical);
			}
			else
			{
				GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
			}
		}
	}
}
