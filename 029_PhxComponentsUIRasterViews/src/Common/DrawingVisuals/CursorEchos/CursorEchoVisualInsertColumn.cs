/*
 * Draws a translucent yellow column marker with a text label over the raster view to show where
 * duplicated needle columns will go, and keeps it in step with the active drawing's insert
 * settings. The constructor sets label styling, then builds the geometry, sizes the label
 * rectangle and starts drawing. The geometry and label come from the drawing's insert mode and
 * count. Later property changes on the drawing either rebuild all three, or, for a direction
 * change, only shift the marker sideways through the base class's translate transform.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos
{
	public class CursorEchoVisualInsertColumn : CursorEchoVisualColumnBase
	{
		public CursorEchoVisualInsertColumn(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
			: base(visualHostBase, zoomValue, drawing2)
		{
			// Set before CreateGeometry because assigning Label bakes the current text brush into
			// the formatted text.
			this.LabelTextBrush = Brushes.Black;
			// Goes through the base setter, which also moves LabelRect.X to 8 when the value
			// changes.
			this.LabelPositionOffsetX = 8;
			this.CreateGeometry();
			this.CreateLabelRect();
			this.InitiateDrawing();
		}
		#region Properties
		/// <summary>
		/// Null when the drawing does not implement IDrawing2InsertNeedles; the methods below
		/// dereference it without a check, so this class needs such a drawing.
		/// </summary>
		private IDrawing2InsertNeedles CurrentActiveIDrawing2InsertNeedles
		{
			get
			{
				return this.CurrentActiveIDrawing2 as IDrawing2InsertNeedles;
			}
		}
		#endregion

		public override void SetCursorAtCurrentColumnIndexPosition()
		{
			var actionedColumn2IndexPosition = this.CurrentActionedColumnIndexPosition;

			// Keeps the column at or above the raster image's HorizontalStateOffset, e.g. offset 4
			// and column 2 give 4; other hosts use the column unchanged.
			if (this.VisualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
				actionedColumn2IndexPosition = Math.Max(drawingViewVisualHostBase.RasterImage.HorizontalStateOffset, actionedColumn2IndexPosition);

			// Duplicate mode ignores the direction and puts the marker at the column's left edge:
			// column 5 with 10-pixel cells gives x = 50.
			if (this.CurrentActiveIDrawing2InsertNeedles.InsertMode == InsertModeKind.Duplicate)
			{
				var transformX = actionedColumn2IndexPosition * this.VisualHostBase.NdAreaCellSize.Width;
				this.SetHorizontalOffset(transformX);
			}
			else
			{
				switch (this.CurrentActiveIDrawing2InsertNeedles.InsertDirection)
				{
					case InsertDirectionHorizontalKind.Left:

						// Left places the marker one column earlier (column 5, 10-pixel cells: x =
						// 40) and Right uses the column itself (x = 50); any other direction
						// leaves the marker where it is.
						var transformXLeft = (actionedColumn2IndexPosition - 1) * this.VisualHostBase.NdAreaCellSize.Width;
						this.SetHorizontalOffset(transformXLeft);

						break;

					case InsertDirectionHorizontalKind.Right:

						var transformXRight = actionedColumn2IndexPosition * this.VisualHostBase.NdAreaCellSize.Width;
						this.SetHorizontalOffset(transformXRight);

						break;
				}
			}
		}

		/// <summary>
		/// Only duplicate mode sets brushes, label and shape; in any other mode the previous
		/// brushes, label and Geometry stay as they were.
		/// </summary>
		internal override void CreateGeometry()
		{
			switch (this.CurrentActiveIDrawing2InsertNeedles.InsertMode)
			{
				// case InsertModeKind.Ghost: (other version)
				// case InsertModeKind.New: (other version)
					// this.StandardPenBrush = Brushes.Yellow;
					
					// this.StandardFillBrush = Brushes.Gray;
					
					// // This is a half-transparent yellow, so the raster stays visible under the
					// // label.
					// this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

					// this.LabelTextBrush = Brushes.Black;

					// this.PenDefaultThickness = 2;

					// this.Label = "Insert new " + this.CurrentActiveIDrawing2InsertNeedles.InsertCount;
					// this.CreateInsertDrawingAttributesColumnCursor(this.CurrentActiveIDrawing2InsertNeedles.InsertCount);

					// break;

				case InsertModeKind.Duplicate:

					// Both are yellow, but the column fill has alpha 0x20 and the label background
					// alpha 0xC0.
					this.StandardFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#20FFFF00");
					this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

					this.Label = "Insert duplicate " + this.CurrentActiveIDrawing2InsertNeedles.InsertCount;
					this.CreateInsertDuplicateColumnCursor(this.CurrentActiveIDrawing2InsertNeedles.InsertCount);
					
					break;
			}
		}

		/// <summary>
		/// Ignores senders that are not IDrawing2InsertNeedles and any property kind not listed.
		/// Count, mode and ghost changes can alter the shape or label, so all three build steps
		/// rerun; a direction change only affects position.
		/// </summary>
		internal override void CurrentActiveDrawing_2_DrawingPropertyHasChanged(Object sender, Drawing2PropertyKind propertyChangedEventArgs)
		{
			if (!(sender is IDrawing2InsertNeedles))
				return;

			switch (propertyChangedEventArgs)
			{
				case Drawing2PropertyKind.DrawingShowGhosts:
				case Drawing2PropertyKind.InsertNeedles_InsertCount:
				case Drawing2PropertyKind.InsertNeedles_InsertMode:

					this.CreateGeometry();

					this.CreateLabelRect();
					this.InitiateDrawing();

					break;

				case Drawing2PropertyKind.InsertNeedles_InsertDirection:

					this.SetCursorAtCurrentColumnIndexPosition();

					break;
			}
		}

		#region Methods
		private void CreateInsertDrawingAttributesColumnCursor(ushort insertCount)
		{
			var echoStart = new Point(this.VisualHostBase.NdAreaCellSize.Width, 0);
			var echoWidth = 2;

			var pathFigures = new System.Collections.Generic.List<Point>();

			var iPoint = echoStart.Addition(echoWidth, 12);
			pathFigures.Add(iPoint);

			iPoint = iPoint.AdditionY(5);
			pathFigures.Add(iPoint);

			iPoint.Y = this.VisualHostBase.ActualHeight;
			pathFigures.Add(iPoint);

			iPoint = iPoint.SubtractX(2 * echoWidth);
			pathFigures.Add(iPoint);

			iPoint.Y = 12;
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

		/// <summary>
		/// Builds a closed polygon one cell wide and as tall as the virtual execution area, with
		/// the top-left corner cut off: cell width 10 and height 300 give (10,0), (10,300),
		/// (0,300), (0,20), closed back to (10,0).
		/// </summary>
		private void CreateInsertDuplicateColumnCursor(ushort insertCount)
		{
			var columnStart = new Point(this.VisualHostBase.NdAreaCellSize.Width, 0);

			var pathFigures = new System.Collections.Generic.List<Point>();

			var iPoint = columnStart.AdditionY(this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height);
			pathFigures.Add(iPoint);

			iPoint = iPoint.SubtractX(this.VisualHostBase.NdAreaCellSize.Width);
			pathFigures.Add(iPoint);

			iPoint.Y = 20;
			pathFigures.Add(iPoint);
			
			var streamGeometry = new StreamGeometry();
			using (var streamGeometryContext = streamGeometry.Open())
			{
				streamGeometryContext.BeginFigure(columnStart, true, true);
				streamGeometryContext.PolyLineTo(pathFigures, true, false);
			}
			streamGeometry.FillRule = FillRule.Nonzero;

			// Frozen so the geometry is read-only once it is assigned.
			streamGeometry.Freeze();
			this.Geometry = streamGeometry;
		}
		#endregion
	}
}
