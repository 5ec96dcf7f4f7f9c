/*
 * Variant of the insert-column marker for duplicate insertion whose shape is two cells wide and
 * whose label adds "L1/L0" before the count. It replaces the base class's positioning, geometry
 * building and property handling rather than extending them. The base constructor already calls
 * the overridden CreateGeometry, so the two-cell shape is in place when construction ends even
 * though this constructor body is empty.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos
{
	public sealed class CursorEchoVisualInsertColumnKw : CursorEchoVisualInsertColumn
	{
		public CursorEchoVisualInsertColumnKw(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
			: base(visualHostBase, zoomValue, drawing2)
		{
		}

		#region Properties
		/// <summary>
		/// Same lookup as the base class's private property; null for drawings without
		/// IDrawing2InsertNeedles, which the methods below do not guard against.
		/// </summary>
		private IDrawing2InsertNeedles CurrentActiveIDrawing2InsertNeedles
		{
			get
			{
				return this.CurrentActiveIDrawing2 as IDrawing2InsertNeedles;
			}
		}
		#endregion //Properties

		public override void SetCursorAtCurrentColumnIndexPosition()
		{
			var insertDirectionHorizontal = this.CurrentActiveIDrawing2InsertNeedles.InsertDirection;
			var actionedColumnIndexPosition = this.CurrentActionedColumnIndexPosition;
			// Stays 0 unless the host is a DrawingViewVisualHostBase. In that case it holds the
			// raster image's HorizontalStateOffset, which also serves as the lowest allowed
			// column; e.g. offset 4 and column 2 give column 4.
			var virtualHorizontlaOffset = 0;

			if (this.VisualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
			{
				virtualHorizontlaOffset = drawingViewVisualHostBase.RasterImage.HorizontalStateOffset;
				actionedColumnIndexPosition = Math.Max(virtualHorizontlaOffset, actionedColumnIndexPosition);
			}
			
			if (this.CurrentActiveIDrawing2InsertNeedles.InsertMode == InsertModeKind.Duplicate)
			{
				if (this.VisualHostBase is DrawingViewVisualHostBase duplicateVisualHostBase)
				{
					var imageState = duplicateVisualHostBase.RasterImage?.State;

					if (imageState != null)
					{
						// (other version: the filter kinds read below are another version's; the tests read false)
						// var filterKnittingType = DesignFilterStateKind.NoFilter;

						// if (imageState is IDesignFilterStateData designFilterStateData)
							// filterKnittingType = designFilterStateData.DesignFilterStateKind & ~DesignFilterStateKind.FilterOutDefinedStatesForFilter;

						if (false /* filterKnittingType == DesignFilterStateKind.NoFilter (other version) */ || false /* filterKnittingType == DesignFilterStateKind.FilterKw1 (other version) */ || false /* filterKnittingType == DesignFilterStateKind.FilterKw2 (other version) */)
						{
							var knittingLayer = imageState.GetColumnByIndex(actionedColumnIndexPosition - virtualHorizontlaOffset)?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

							if (false /* knittingLayer == KwLayer.NoLayer (other version) */)
								actionedColumnIndexPosition--;
						}
					}
				}

				// Duplicate mode ignores the direction: column 6 with 10-pixel cells gives x = 60.
				var transformX = actionedColumnIndexPosition * this.VisualHostBase.NdAreaCellSize.Width;
				this.SetHorizontalOffset(transformX);
			}
			else
			{
				// Uses the direction read at entry: Left shifts one column back (column 6,
				// 10-pixel cells: x = 50), Right uses the column itself (x = 60), and any other
				// value leaves the marker unmoved.
				switch (insertDirectionHorizontal)
				{
					case InsertDirectionHorizontalKind.Left:

						var transformXLeft = (actionedColumnIndexPosition - 1) * this.VisualHostBase.NdAreaCellSize.Width;
						this.SetHorizontalOffset(transformXLeft);

						break;

					case InsertDirectionHorizontalKind.Right:

						var transformXRight = actionedColumnIndexPosition * this.VisualHostBase.NdAreaCellSize.Width;
						this.SetHorizontalOffset(transformXRight);

						break;
				}
			}
		}

		internal override void CreateGeometry()
		{
			// The marker width defaults to two cells, so 10-pixel cells give 20.
			var echoWidth = this.VisualHostBase.NdAreaCellSize.Width * 2;

			if (this.VisualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
			{
				var rasterImage = drawingViewVisualHostBase.RasterImage;

				if (rasterImage != null)
				{
					var imageState = rasterImage.State;

					if (imageState != null)
					{
						// (other version: the filter kinds read below are another version's; the tests read false)
						// var filterKnittingType = DesignFilterStateKind.NoFilter;

						// if (imageState is IDesignFilterStateData designFilterStateData)
							// filterKnittingType = designFilterStateData.DesignFilterStateKind & ~DesignFilterStateKind.FilterOutDefinedStatesForFilter;

						if (false /* filterKnittingType == DesignFilterStateKind.FilterKw3 (other version) */ || false /* filterKnittingType == DesignFilterStateKind.FilterKw4 (other version) */)
							echoWidth = this.VisualHostBase.NdAreaCellSize.Width;
					}
				}
			}

			// Only duplicate mode sets brushes, label and shape; other modes keep whatever was set
			// before.
			switch (this.CurrentActiveIDrawing2InsertNeedles.InsertMode)
			{
				// case InsertModeKind.Ghost: (other version)
				// case InsertModeKind.New: (other version)
					// this.StandardPenBrush = Brushes.Yellow;
					
					// this.StandardFillBrush = Brushes.Gray;
					
					// this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

					// this.LabelTextBrush = Brushes.Black;

					// this.PenDefaultThickness = 2;

					// this.Label = "Insert new L1/L0: " + this.CurrentActiveIDrawing2InsertNeedles.InsertCount;
					// this.CreateInsertDrawingAttributesColumnCursor(this.CurrentActiveIDrawing2InsertNeedles.InsertCount);

					// break;

				case InsertModeKind.Duplicate:

					this.StandardFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#20FFFF00");
					this.LabelFillBrush = (SolidColorBrush) new BrushConverter().ConvertFrom("#C0FFFF00");

					// With a count of 3 the label reads "Insert duplicate L1/L0: 3"; the base
					// Label setter formats it and rebuilds the label rectangle.
					this.Label = "Insert duplicate L1/L0: " + this.CurrentActiveIDrawing2InsertNeedles.InsertCount;
					this.CreateInsertDuplicateColumnCursor(this.CurrentActiveIDrawing2InsertNeedles.InsertCount, echoWidth);
					
					break;
			}
		}

		/// <summary>
		/// Same rules as the base handler. Senders that are not IDrawing2InsertNeedles and unlisted
		/// kinds are ignored. Changes that affect the shape rebuild the geometry, the label
		/// rectangle and the drawing, while a direction change only repositions the marker.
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
		/// Like the base shape but echoWidth wide: width 20 and height 300 give (20,0), (20,300),
		/// (0,300), (0,20), closed back to (20,0), a column with its top-left corner cut off.
		/// </summary>
		private void CreateInsertDuplicateColumnCursor(ushort insertCount, double echoWidth)
		{
			var columnStart = new Point(echoWidth, 0);

			var pathFigures = new System.Collections.Generic.List<Point>();

			// The height comes from the virtual execution area, not the host's ActualHeight.
			var iPoint = columnStart.AdditionY(this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height);
			pathFigures.Add(iPoint);

			iPoint = iPoint.SubtractX(echoWidth);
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

			streamGeometry.Freeze();
			this.Geometry = streamGeometry;
		}
		#endregion //Methods
	}
}
