/*
 * Draws a translucent yellow horizontal strip, one cell tall and as wide as the execution area, to
 * show where duplicated rows will be inserted. Its label says whether control data is copied and
 * how many rows. Unlike the column markers, it rebuilds its label rectangle inside CreateGeometry.
 * For vertical placement, duplicate mode defers to the base row positioning, while other modes
 * compute offsets from the bottom of the virtual panel.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos
{
	public sealed class CursorEchoVisualInsertRow : CursorEchoVisualDeleteInsertRowBase
	{
		/// <summary>
		/// isDrawLabel defaults to false and is only passed on to the base constructor.
		/// </summary>
		public CursorEchoVisualInsertRow(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2, Boolean isDrawLabel = false)
			: base(visualHostBase, zoomValue, drawing2, isDrawLabel)
		{
			this.LabelTextBrush = Brushes.Black;
			
			// No separate CreateLabelRect call is needed here because CreateGeometry ends with
			// one.
			this.CreateGeometry();
			this.InitiateDrawing();
		}

		#region Properties
		/// <summary>
		/// Null for drawings that do not implement IDrawing2InsertRows; every method below
		/// dereferences it without a check.
		/// </summary>
		internal IDrawing2InsertRows CurrentActiveIDrawing2InsertRows
		{
			get
			{
				return this.CurrentActiveIDrawing2 as IDrawing2InsertRows;
			}
		}
		#endregion

		public override void SetCursorAtCurrentRowIndexPosition()
		{
			// Duplicate mode defers to the base row positioning and ignores the direction.
			if (this.CurrentActiveIDrawing2InsertRows.InsertMode == InsertModeKind.Duplicate)
			{
				base.SetCursorAtCurrentRowIndexPosition();
			}
			else
			{
				switch (this.CurrentActiveIDrawing2InsertRows.InsertDirection)
				{
					case InsertDirectionVerticalKind.Above:

						// Row indices count up from the bottom of the virtual panel. With height
						// 300, 10-pixel rows and row 4, Above gives 300 - 50 = 250, the row's top
						// edge, and Below gives 300 - 40 = 260, its bottom edge. Any other
						// direction leaves the marker in place.
						var offsetY = (this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (RowIndexPosition + 1) * this.VisualHostBase.NdAreaCellSize.Height);
						this.SetVerticalOffset(offsetY);

						break;

					case InsertDirectionVerticalKind.Below:
						
						offsetY = (this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - RowIndexPosition * this.VisualHostBase.NdAreaCellSize.Height);
						this.SetVerticalOffset(offsetY);
						
						break;
				}
			}
		}

		/// <summary>
		/// Only duplicate mode sets brushes, label and shape, but the label rectangle is rebuilt in
		/// every mode.
		/// </summary>
		internal override void CreateGeometry()
		{
			switch (this.CurrentActiveIDrawing2InsertRows.InsertMode)
			{
				// case InsertModeKind.Ghost: (other version)
				// case InsertModeKind.New: (other version)
					// this.StandardFillBrush = Brushes.Gray;
					// this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");
					
					// this.StandardPenBrush = Brushes.Yellow;

					// this.PenDefaultThickness = 2;

					// this.LabelTextBrush = Brushes.Black;
					// this.Label = $"Insert new {CurrentActiveIDrawing2InsertRows.InsertCount}";

					// this.CreateInsertDrawingAttributesRowCursor(this.CurrentActiveIDrawing2InsertRows.InsertCount);

					// break;

				case InsertModeKind.Duplicate:
					this.StandardFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#20FFFF00");
					this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

					// The wording depends on whether the copy mode includes the ControlData flag;
					// with the flag and a count of 3 the label becomes "Insert duplicate with
					// ControlData: 3".
					var withControlData = this.CurrentActiveIDrawing2InsertRows.CopyMode.HasFlag(CopyModeKind.ControlData) ? "with ControlData" : "without ControlData";

					// Set before Label so the formatted text picks up this brush.
					this.LabelTextBrush = Brushes.Black;
					this.Label = $"Insert duplicate {withControlData}: {CurrentActiveIDrawing2InsertRows.InsertCount}";

					this.CreateInsertDuplicateRowCursor();

					break;
			}

			this.CreateLabelRect();
		}

		/// <summary>
		/// Ignores senders that are not IDrawing2InsertRows and any unlisted kind. Changes that
		/// affect the shape rebuild everything, while a direction change only moves the marker
		/// vertically.
		/// </summary>
		internal override void CurrentActiveDrawing_2_DrawingPropertyHasChanged(Object sender, Drawing2PropertyKind propertyChangedEventArgs)
		{
			if (!(sender is IDrawing2InsertRows))
				return;

			switch (propertyChangedEventArgs)
			{
				case Drawing2PropertyKind.DrawingShowGhosts:
				case Drawing2PropertyKind.InsertRows_InsertCount:
				case Drawing2PropertyKind.InsertRows_InsertMode:

					this.CreateGeometry();
					this.CreateLabelRect();
					this.InitiateDrawing();

					break;

				case Drawing2PropertyKind.InsertRows_InsertDirection:

					this.SetCursorAtCurrentRowIndexPosition();

					break;
			}
		}

		#region Methods
		private void CreateInsertDrawingAttributesRowCursor(Int32 insertCount)
		{
			var yOffset = 2;
			var yThickness = 0;

			var pathFigures = new System.Collections.Generic.List<Point>();
			var echoStart = new Point(0, 0);

			var iPoint = echoStart.Addition(yThickness, -yOffset);
			pathFigures.Add(iPoint);

			iPoint = iPoint.AdditionX(2);
			pathFigures.Add(iPoint);

			iPoint.X = this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Width;
			pathFigures.Add(iPoint);

			iPoint = iPoint.AdditionY(2 * yOffset + 1);
			pathFigures.Add(iPoint);

			iPoint.X = yThickness;
			pathFigures.Add(iPoint);

			pathFigures.Add(echoStart);

			var streamGeometry = new StreamGeometry();

			using (var streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(echoStart, true, true);
				streamGeometryContext.PolyLineTo(pathFigures, true, false);
			}

			streamGeometry.FillRule = FillRule.Nonzero;

			streamGeometry.Freeze();
			this.Geometry = streamGeometry;
		}

		/// <summary>
		/// Traces a full-width strip one cell tall with a small tab cut into its left end: width
		/// 200 and 10-pixel cells give (0,0), (200,0), (200,10), (10,10), (10,5), (0,2), closed
		/// back to (0,0).
		/// </summary>
		private void CreateInsertDuplicateRowCursor()
		{
			var echoStart = new Point(0, 0);

			var pathFigures = new System.Collections.Generic.List<Point>();

			var iPoint = echoStart.AdditionX(this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Width);
			pathFigures.Add(iPoint);

			iPoint = iPoint.AdditionY(this.VisualHostBase.NdAreaCellSize.Height);
			pathFigures.Add(iPoint);

			iPoint.X = 10;
			pathFigures.Add(iPoint);

			// Cells under 5 pixels tall use 2 instead, which keeps the tab's corner inside the
			// strip; e.g. a 3-pixel cell gives (10,3) then (10,2).
			iPoint.Y = this.VisualHostBase.NdAreaCellSize.Height >= 5 ? 5 : 2;
			pathFigures.Add(iPoint);

			iPoint.X = 0;
			iPoint.Y = 2;
			pathFigures.Add(iPoint);
			
			var streamGeometry = new StreamGeometry();

			using (var streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(echoStart, true, true);
				streamGeometryContext.PolyLineTo(pathFigures, true, false);
			}

			streamGeometry.FillRule = FillRule.Nonzero;

			streamGeometry.Freeze();
			this.Geometry = streamGeometry;
		}
		#endregion
	}
}
