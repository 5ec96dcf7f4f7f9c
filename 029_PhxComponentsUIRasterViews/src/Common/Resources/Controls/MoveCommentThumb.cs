/*
 * Lets the user drag a comment by writing the thumb's canvas position plus each drag step into the
 * bound ICommentItemBaseViewModel's OffsetX and OffsetY while the drag runs. When the drag ends,
 * the reported change is subtracted again and then re-added inside a TransactionUnit, so the final
 * offset is set while that unit is open. Both handlers return at once if the DataContext is not
 * that view model type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls
{
	public class MoveCommentThumb : Thumb
	{
		public MoveCommentThumb()
		{
			this.DragDelta += this.MoveCommentThumb_DragDelta;
			this.DragCompleted += this.MoveCommentThumb_DragCompleted;
		}

		private void MoveCommentThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (this.DataContext is not ICommentItemBaseViewModel viewModel) return;

			var horizontalChange = e.HorizontalChange;
			var verticalChange = e.VerticalChange;

			viewModel.OffsetX = (short)(viewModel.OffsetX - horizontalChange);
			viewModel.OffsetY = (short)(viewModel.OffsetY - verticalChange);
			// The unit is disposed when the method returns, after both offsets are reapplied; e.g.
			// a 10-pixel drag right takes OffsetX 110 back to 100, then to 110 again inside the
			// unit.
			using var unit = new TransactionUnit(TransactionId.ThumbCommentMove);
			viewModel.OffsetX = (short)(viewModel.OffsetX + horizontalChange);
			viewModel.OffsetY = (short)(viewModel.OffsetY + verticalChange);
		}

		private void MoveCommentThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (this.DataContext is not ICommentItemBaseViewModel viewModel) return;

			var currentOffsetX = Canvas.GetLeft(this);
			var horizontalChange = e.HorizontalChange;
			// The short cast drops any fractional part of the position.
			viewModel.OffsetX = (short)(currentOffsetX + horizontalChange);

			var currentOffsetY = Canvas.GetTop(this);
			var verticalChange = e.VerticalChange;
			viewModel.OffsetY = (short)(currentOffsetY + verticalChange);
		}
	}
}
