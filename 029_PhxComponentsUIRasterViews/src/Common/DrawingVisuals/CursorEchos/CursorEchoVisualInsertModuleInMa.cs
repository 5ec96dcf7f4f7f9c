/*
 * Shows a narrow marker with a pointed top, a yellow outline and a gray fill, labelled "Insert
 * module ", at a column passed in through UpdateValuesForRowColumnIndexPosition. Its look is fixed
 * when it is built: property changes on the drawing are ignored, and horizontal placement is left
 * to the base class.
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
	public sealed class CursorEchoVisualInsertModuleInMa : CursorEchoVisualColumnBase
	{
		public CursorEchoVisualInsertModuleInMa(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
			: base(visualHostBase, zoomValue, drawing2)
		{
			this.LabelTextBrush = Brushes.Black;
			this.LabelPositionOffsetX = 8;
			this.CreateGeometry();
			this.CreateLabelRect();
			this.InitiateDrawing();
		}

		private IDrawing2InsertModuleInMa CurrentActiveIDrawing2InsertModuleInMa
		{
			get
			{
				return this.CurrentActiveIDrawing2 as IDrawing2InsertModuleInMa;
			}
		}

		public override void SetCursorAtCurrentColumnIndexPosition()
		{
			base.SetCursorAtCurrentColumnIndexPosition();
		}
		
		internal override void CreateGeometry()
		{
			this.StandardPenBrush = Brushes.Yellow;
			
			this.StandardFillBrush = Brushes.Gray;
			
			this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

			this.LabelTextBrush = Brushes.Black;

			this.PenDefaultThickness = 2;

			this.Label = "Insert module ";
			
			this.CreateInsertDrawingAttributesColumnCursor();
		}

		/// <summary>
		/// Does nothing, so changes on the drawing never rebuild this marker through this handler.
		/// </summary>
		internal override void CurrentActiveDrawing_2_DrawingPropertyHasChanged(Object sender, Drawing2PropertyKind propertyChangedEventArgs)
		{
		}

		#region Methods
		/// <summary>
		/// Moves the marker to the column of the position the module arrangement hosts hand on;
		/// without a position it stays where it is.
		/// </summary>
		internal void UpdateValuesForRowColumnIndexPosition(Phx.Components.Data.Position<int>? position)
		{
			if (position is { } actionedPosition)
			{
				this.CurrentActionedColumnIndexPosition = actionedPosition.X;
			}
		}

		/// <summary>
		/// Traces a bar 4 pixels wide centred on the cell's right edge, with a pointed top. Cell
		/// width 10 and host height 400 give (10,0), (12,12), (12,17), (12,400), (8,400), (8,12),
		/// closed back to (10,0).
		/// </summary>
		private void CreateInsertDrawingAttributesColumnCursor()
		{
			var echoStart = new Point(this.VisualHostBase.NdAreaCellSize.Width, 0);
			var echoWidth = 2;

			var pathFigures = new System.Collections.Generic.List<Point>();

			var iPoint = echoStart.Addition(echoWidth, 12);
			pathFigures.Add(iPoint);

			iPoint = iPoint.AdditionY(5);
			pathFigures.Add(iPoint);

			// Uses the host's ActualHeight as it is when the geometry is built, not the virtual
			// execution area height.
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
		#endregion
	}
}
