using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Collections;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using System;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.Data.Vectors
{
	/// <summary>
	/// Verwaltet vektorielle Symbole und stellt diese bitmappbasiert zum Zugriff bereit.
	/// </summary>
	internal partial class KnitVectorCache2 : IKnitVectorCache2
	{
		#region private fields

		private bool isAllocationSet = false;

		private Color colorSingleL0;
		private Color colorSingleL1;

		private Color colorDoubleL0;
		private Color colorDoubleL1;

		#endregion

		/// <summary>
		/// Renders one symbol at every supported zoom level. The result is indexed by the zoom
		/// value itself, so every zoom value must lie between 0 and 100. Slots for zoom values that
		/// are not supported stay null.
		/// </summary>
		public byte[][] RenderSymbolsToZoomedBitmaps(SymbolId symbolId, VectorCacheDefinition definition, int color)
		{
			// Bits outside the view-mode mask are dropped, so other variant flags never produce a
			// different brush.
			var currentVariants = definition.Variant & VectorVariants.OnlyViewMode; // nur die relevanten "ViewMode"-Bits zulassen
			var result = new byte[101][];

			// On a little-endian platform GetBytes returns the low byte first, so index 3 is alpha
			// and index 0 is blue. The int is therefore read as 0xAARRGGBB; for example,
			// 0x80FF0000 gives A=128, R=255, G=0, B=0.
			var iColor = BitConverter.GetBytes(color);
			// The undisplaced brush is built once and shared by every zoom level that has no
			// vertical displacement entry.
			var brush = CreateSymbolBrush(Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]), symbolId, currentVariants, 0);

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				// A positive scale stretches only the height and a negative one only the width, in
				// both cases by twice the percentage. For example, zoom 20 with scale 25 gives a
				// height of 20 + 20*50/100 = 30. Zoom 20 with scale -25 gives a width of 20 -
				// 20*(-50)/100 = 30. Integer division truncates, so zoom 15 with scale 10 adds
				// 15*20/100 = 3.
				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * (definition.ScaleXYPercent * 2) / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * (definition.ScaleXYPercent * 2) / 100;
				}

				Brush renderBrush;
				if (_verticalVectorDisplacement.ContainsKey(zoomValue))
				{
					renderBrush = CreateSymbolBrush(Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]), symbolId, currentVariants, _verticalVectorDisplacement[zoomValue]);
				}
				else
				{
					renderBrush = brush;
				}
				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(renderBrush, null, target);
				}

				// VectorBitmap is a single shared surface. It has to be cleared before each
				// render, or pixels from the previous symbol or zoom level would remain. Render
				// calls must not overlap, because they all draw into and read from this one
				// bitmap.
				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				// Only the top-left renderWidth x renderHeight area is copied, so the shared
				// bitmap must be at least that large for the largest zoom and scale combination.
				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				// The stride of renderWidth*4 assumes 4 bytes per pixel, which matches the size of
				// the buffer allocated above.
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		/// <summary>
		/// Renders the front and rear system-modification pair at every supported zoom level. This
		/// method has no vertical displacement, so one brush serves all sizes.
		/// </summary>
		public byte[][] RenderSystemModificationsToZoomedBitmaps(SystemModificationKind systemModificationFront, SystemModificationKind systemModificationRear, VectorCacheDefinition definition, int color)
		{
			var iColor = BitConverter.GetBytes(color);
			Color edgeColor = Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]);
			var currentVariants = definition.Variant & VectorVariants.OnlyViewMode; // nur die relevanten "ViewMode"-Bits zulassen

			Brush brush = CreateSymbolBrush(systemModificationFront, systemModificationRear, currentVariants, edgeColor);
			var result = new byte[101][];

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				// This uses the same doubled-percentage scaling as the stitch symbols. Zoom 20
				// with scale 25 gives a height of 30.
				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * (definition.ScaleXYPercent * 2) / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * (definition.ScaleXYPercent * 2) / 100;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(brush, null, target);
				}

				// The shared bitmap is cleared first, so no earlier symbol shows through.
				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		private static readonly Geometry bgAreaGeometry = Geometry.Parse("M0,0l40,0 0,40 -40,0z").Clone();
		private static readonly Geometry frontDotGeometry = Geometry.Parse("M6,19.5A13.5,13.5 0 0 1 12.5,6l0.5,0A13.5,13.5 0 0 1 26.5,19.5A13.5,13.5 0 0 1 24.5,26.5A13.5,13.5 0 0 1 7,24.6A13.5,13.5 0 0 1 6,19.5").Clone();
		private static readonly Geometry rearDotGeometry = Geometry.Parse("M12.5,0H40V40H25A13.5,13.5 0 0 1 12.5,27.5A13.5,13.5 0 0 1 12.5,0").Clone();

		private static readonly Geometry invalidSymbol = Geometry.Parse("M0,18.5H28V21.5H0Z M21,11L28,13.5L21,16Z M7,8L0,10.5L7,13Z M17.5,8L14.5,10.5L17.5,13Z M10.5,16L14,13L10.5,10.5Z M0,5.5H28V8.5H0Z M0,24H28V27H0Z").Clone();
		private static readonly Geometry geometryManuel = Geometry.Parse("M0,0z").Clone();
		private static readonly Geometry bgAreaGeometryTop = Geometry.Parse("M0,0l40,0 0,16 -40,0z").Clone();
		private static readonly Geometry bgAreaGeometryBottom = Geometry.Parse("M0,12l40,0 0,16 -40,0z").Clone();
		private static readonly Geometry separationGeometry = Geometry.Parse("M0,27l40,0 0,13 -40,0z").Clone();
		private static readonly Geometry dockLeftGeometry = Geometry.Parse("M14.1,8L14.6,8.6L6.2,20L14.6,31.3L14.1,32L5.4,20").Clone();
		private static readonly Geometry dockRightGeometry = Geometry.Parse("M25.7,8L26.2,8.6L34.6,20L26.2,31.3L25.7,32L34.4,20").Clone();
		private static readonly Geometry suspendUpGeometry = Geometry.Parse("M14.1,11L14.6,11.6L6.2,23L14.6,34.3L14.1,35L5.4,23z").Clone();
		private static readonly Geometry suspendDownGeometry = Geometry.Parse("M25.7,5L26.2,5.6L34.6,17L26.2,28.3L25.7,29L34.4,17z").Clone();
		private static readonly Geometry goreGeometry = Geometry.Parse("M0,0L20,20 20,40 0,20 0,0z").Clone();
		private static readonly Geometry knitThroughNeckLeftGeometry = Geometry.Parse("M5.5,10.5V8a4,4,0 0,1 4,-4H18V6a4,4,0 0,1 -4,4Z").Clone();
		private static readonly Geometry knitThroughNeckRightGeometry = Geometry.Parse("M0,0L5 5 0 10").Clone();
		private static readonly Geometry fadeOutGeometry = Geometry.Parse("M0,0l40,0 0,16 -40,0z").Clone();
		private static readonly Geometry borderStitchLengthFrontGeometry = Geometry.Parse("M0,0l20,40 0,20z L0,0z").Clone();
		private static readonly Geometry borderStitchLengthRearGeometry = Geometry.Parse("M0,0L19,19 0,38 0,0z").Clone();
		private static readonly Geometry frontNotSunkenGeometry = Geometry.Parse("M0,30H12V34A8,8 0 0 1,4 42H0M8,30H12L40,2c4,-4 9,3 1.1,12z").Clone();
		private static readonly Geometry rearNotSunkenGeometry = Geometry.Parse("M0,30H2A8,8 0 0 1,10 38V40H0M12,0H40V26c0,4 -7,9 -12,1L12,0z").Clone();
		private static readonly Geometry frontDevoreGeometry = Geometry.Parse("M0,30H12A8,8 0 0 1,4 38V40H0M30,10A8,8 0 0,1,22 22H20A8,8 0 0 1,12 30V28A8,8 0 0 1,20 20H22A8,8 0 0 1,30 12Z").Clone();
		private static readonly Geometry rearDevoreGeometry = Geometry.Parse("M0,30H2A8,8 0 0 1,10 38V40H0M20,10A8,8 0 0,1,28 18V20A8,8 0 0 1,20 28H18A8,8 0 0 1,10 20V18A8,8 0 0 1,18 10Z").Clone();

		private static readonly SolidColorBrush frontAdditionalBedColor = new SolidColorBrush(Color.FromArgb(128, 124, 252, 0));
		private static readonly SolidColorBrush rearAdditionalBedColor = new SolidColorBrush(Color.FromArgb(128, 255, 215, 0));

		// other version: two 4-entry tables of stitch points (apex/bottom points and a dot geometry)
		// under the names of the attribute tables; no piece reads these fields, and this version's
		// NeedleActionSymbolAttributes has none of them.
		// /// <summary>
		// /// Entry 0 and entry 2 share the lower-half geometry points, and entry 1 and entry 3 share
		// /// the upper-half points. Entries 2 and 3 use the empty manual geometry instead of a dot.
		// /// </summary>
		// private static readonly NeedleActionSymbolAttributes[] symbolAttributes = new NeedleActionSymbolAttributes[] {
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 26),
		// apexLeft = new Point(13.5, 19.5),
		// apexRight = new Point(26.5, 19.5),
		// bottomCenter = new Point(20, 33),
		// bottomLeft = new Point(14, 34),
		// bottomRight = new Point(26, 34),
		// dotGeometry = frontDotGeometry
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 8.5),
		// apexLeft = new Point(9.5, 19.5),
		// apexRight = new Point(30.5, 19.5),
		// bottomCenter = new Point(20, 14),
		// bottomLeft = new Point(8, 2),
		// bottomRight = new Point(32, 2),
		// dotGeometry = rearDotGeometry
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 26),
		// apexLeft = new Point(13.5, 19.5),
		// apexRight = new Point(26.5, 19.5),
		// bottomCenter = new Point(20, 33),
		// bottomLeft = new Point(14, 34),
		// bottomRight = new Point(26, 34),
		// dotGeometry = geometryManuel
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 8.5),
		// apexLeft = new Point(9.5, 19.5),
		// apexRight = new Point(30.5, 19.5),
		// bottomCenter = new Point(20, 14),
		// bottomLeft = new Point(8, 2),
		// bottomRight = new Point(32, 2),
		// dotGeometry = geometryManuel
		// }
		// };

		// /// <summary>
		// /// These are the tilt counterparts of the attribute table above and follow the same
		// /// four-entry order. Some points lie slightly outside the 0..40 square, for example the y
		// /// value of -0.5.
		// /// </summary>
		// private static readonly NeedleActionSymbolAttributes[] tiltSymbolAttributes = new NeedleActionSymbolAttributes[] {
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 39.2),
		// apexLeft = new Point(13.5, 37.2),
		// apexRight = new Point(26.5, 37.2),
		// bottomCenter = new Point(20, 40.2),
		// bottomLeft = new Point(13.5, 38.9),
		// bottomRight = new Point(26.5, 38.9),
		// dotGeometry = geometryManuel
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 1.2),
		// apexLeft = new Point(9.5, 3.2),
		// apexRight = new Point(30.5, 3.2),
		// bottomCenter = new Point(20, -0.5),
		// bottomLeft = new Point(9.5, 1.1),
		// bottomRight = new Point(30.5, 1.1),
		// dotGeometry = rearDotGeometry
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 39.2),
		// apexLeft = new Point(13.5, 37.2),
		// apexRight = new Point(26.5, 37.2),
		// bottomCenter = new Point(20, 40.2),
		// bottomLeft = new Point(13.5, 38.9),
		// bottomRight = new Point(26.5, 38.9),
		// dotGeometry = geometryManuel
		// },
		// new NeedleActionSymbolAttributes {
		// apexCenter = new Point(20, 1.2),
		// apexLeft = new Point(9.5, 3.2),
		// apexRight = new Point(30.5, 3.2),
		// bottomCenter = new Point(20, -0.5),
		// bottomLeft = new Point(9.5, 1.1),
		// bottomRight = new Point(30.5, 1.1),
		// dotGeometry = geometryManuel
		// }
		// };

		/// <summary>
		/// The needle action symbols' attributes (the names of their fore- and background path
		/// resources, brushes, dots, angle, flags), indexed by symbol id up to
		/// LastNeedleActionSymbol, and the tilt symbols' from FirstViewRackingSymbol on. No file
		/// fills them and no file holds the path resources they name, so every entry stays at its
		/// default: such a symbol finds no foreground resource and its brush throws, as the code
		/// throws for any missing resource.
		/// </summary>
		private static readonly NeedleActionSymbolAttributes[] symbolAttributes =
			new NeedleActionSymbolAttributes[(int)SymbolAuxRanges.LastNeedleActionSymbol + 1];

		private static readonly NeedleActionSymbolAttributes[] tiltSymbolAttributes =
			new NeedleActionSymbolAttributes[SymbolAuxRanges.LastViewRackingSymbol - SymbolAuxRanges.FirstViewRackingSymbol + 1];

		/// <summary>
		/// Stores the four needle-occupancy colours, each packed as 0xAARRGGBB in the same way as
		/// the render colours. The "multi" colours are kept in the "double" fields.
		/// </summary>
		public void SetupAllocationSymbolColors(int colorSingleForL0, int colorSingleForL1, int colorMultiForL0, int colorMultiForL1)
		{
			// The flag is set before the event is raised, so handlers already see
			// IsSetupAllocationSymbolColors as true. It is never reset to false.
			isAllocationSet = true;

			var iColorSingleForL0 = BitConverter.GetBytes(colorSingleForL0);
			var iColorSingleForL1 = BitConverter.GetBytes(colorSingleForL1);
			var iColorMultiForL0 = BitConverter.GetBytes(colorMultiForL0);
			var iColorMultiForL1 = BitConverter.GetBytes(colorMultiForL1);

			colorSingleL0 = Color.FromArgb(iColorSingleForL0[3], iColorSingleForL0[2], iColorSingleForL0[1], iColorSingleForL0[0]);
			colorSingleL1 = Color.FromArgb(iColorSingleForL1[3], iColorSingleForL1[2], iColorSingleForL1[1], iColorSingleForL1[0]);

			colorDoubleL0 = Color.FromArgb(iColorMultiForL0[3], iColorMultiForL0[2], iColorMultiForL0[1], iColorMultiForL0[0]);
			colorDoubleL1 = Color.FromArgb(iColorMultiForL1[3], iColorMultiForL1[2], iColorMultiForL1[1], iColorMultiForL1[0]);

			// Subscribers are expected to re-render their cached occupancy symbols with the new
			// colours.
			AllocationSymbolsChangeRequired?.Invoke(this, EventArgs.Empty);
		}

		public bool IsSetupAllocationSymbolColors { get { return isAllocationSet; } }

		/// <inheritdoc /> 
		public event EventHandler AllocationSymbolsChangeRequired;

		/// <inheritdoc /> 
		public byte[][] RenderAllocationSymbolsToZoomedBitmaps(NeedleAllocationId front, NeedleAllocationId rear, NeedleAllocationId frontAux, NeedleAllocationId rearAux, VectorVariants type)
		{
			var result = new byte[101][];
			var brush = CreateOccupancySymbolBrush(front, rear, frontAux, rearAux, type, 0);

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				Brush renderBrush;
				// Only zoom levels listed in the displacement table get their own shifted brush.
				// All others reuse the brush built with displacement 0.
				if (_verticalVectorDisplacement.ContainsKey(zoomValue))
				{
					renderBrush = CreateOccupancySymbolBrush(front, rear, frontAux, rearAux, type, _verticalVectorDisplacement[zoomValue]);
				}
				else
				{
					renderBrush = brush;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, zoomValue, zoomValue);
					dc.DrawRectangle(renderBrush, null, target);
				}

				// The shared bitmap is cleared first, so no earlier symbol shows through.
				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, zoomValue, zoomValue);
				var bitmapData = new byte[zoomValue * zoomValue * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, zoomValue * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		/// <summary>
		/// The form symbol methods scale by the plain percentage, not by twice the percentage. For
		/// example, zoom 20 with scale 25 gives a height of 20 + 20*25/100 = 25.
		/// </summary>
		public byte[][] RenderSmallFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, VectorCacheDefinition definition, int color)
		{
			var iColor = BitConverter.GetBytes(color);
			Color foreColor = Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]);
			var brush = CreateFormSymbolBrush(false, formModuleType, kwLayer, formFlags, foreColor);
			var result = new byte[101][];

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				// A positive scale changes only the height. A negative scale increases the width
				// by the absolute percentage.
				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * definition.ScaleXYPercent / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * definition.ScaleXYPercent / 100;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(brush, null, target);
				}

				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		public byte[][] RenderBigFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, VectorCacheDefinition definition, int color)
		{
			var iColor = BitConverter.GetBytes(color);
			Color foreColor = Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]);
			var brush = CreateFormSymbolBrush(true, formModuleType, kwLayer, formFlags, foreColor);
			var result = new byte[101][];

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * definition.ScaleXYPercent / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * definition.ScaleXYPercent / 100;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(brush, null, target);
				}

				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		/// <summary>
		/// Raster form symbols carry no layer information, so they are always drawn through the
		/// non-L1 branch of CreateFormSymbolBrush.
		/// </summary>
		public byte[][] RenderSmallRasterFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, FormFlags formFlags, VectorCacheDefinition definition, int color)
		{
			var iColor = BitConverter.GetBytes(color);
			Color foreColor = Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]);
			var brush = CreateFormSymbolBrush(false, formModuleType, KwLayerVisualInfo.None, formFlags, foreColor);
			var result = new byte[101][];

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * definition.ScaleXYPercent / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * definition.ScaleXYPercent / 100;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(brush, null, target);
				}

				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		public byte[][] RenderBigRasterFormSymbolsToZoomedBitmaps(ModuleTypes formModuleType, FormFlags formFlags, VectorCacheDefinition definition, int color)
		{
			var iColor = BitConverter.GetBytes(color);
			Color foreColor = Color.FromArgb(iColor[3], iColor[2], iColor[1], iColor[0]);
			var brush = CreateFormSymbolBrush(true, formModuleType, KwLayerVisualInfo.None, formFlags, foreColor);
			var result = new byte[101][];

			foreach (var zoomValue in KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES)
			{
				var renderWidth = zoomValue;
				var renderHeight = zoomValue;

				if ((definition.ScaleXYPercent > 0))
				{
					renderHeight += renderHeight * definition.ScaleXYPercent / 100;
				}
				if ((definition.ScaleXYPercent < 0))
				{
					renderWidth -= renderWidth * definition.ScaleXYPercent / 100;
				}

				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					var target = new Rect(0, 0, renderWidth, renderHeight);
					dc.DrawRectangle(brush, null, target);
				}

				KnitVectorCacheOptions.VectorBitmap.Clear();
				KnitVectorCacheOptions.VectorBitmap.Render(visual);

				var canvasSize = new Int32Rect(0, 0, renderWidth, renderHeight);
				var bitmapData = new byte[renderWidth * renderHeight * 4];
				KnitVectorCacheOptions.VectorBitmap.CopyPixels(canvasSize, bitmapData, renderWidth * 4, 0);

				result[zoomValue] = bitmapData;
			}
			return result;
		}

		/// <inheritdoc /> 
		public Brush GetSymbolBrush(SymbolId symbolId, Color foreColor, VectorCacheDefinition definition)
		{
			// Unlike the render methods, this passes the variant unmasked, so flags outside the
			// view mode also reach the brush.
			return CreateSymbolBrush(foreColor, symbolId, definition.Variant, 0);
		}

		/// <inheritdoc /> 
		public Brush GetShapeSymbolBrush(ModuleTypes formModuleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, Color color)
		{
			// The shape brush always uses the big form of the symbol.
			return CreateFormSymbolBrush(true, formModuleType, kwLayer, formFlags, color);
		}

		/// <summary>
		/// Builds a frozen brush for a shaping symbol on a 40x40 design square.
		/// </summary>
		private Brush CreateFormSymbolBrush(bool isBig, ModuleTypes moduleType, KwLayerVisualInfo kwLayer, FormFlags formFlags, Color color)
		{
			// The transparent full-square background fixes the drawing bounds to 40x40. Without
			// it, the brush's default viewbox would shrink to the symbol's own extent and stretch
			// the symbol.
			var bgArea = new GeometryDrawing(Brushes.Transparent, null, bgAreaGeometry);
			// Frozen drawings and brushes cannot change after creation and can be shared and
			// reused across renders.
			bgArea.Freeze();
			var geometry = Geometry.Parse("M0,0L40,0 40,40 0,40z").Clone();

			var steppingDirection = ShapeSteppingDirection.Automatic;
			byte overlapWidth = 0;
			var underlying = true;

			// A module type that the switch below does not handle keeps Marking or Undefined,
			// depending only on the Marking flag. The handled types overwrite this value.
			var moduleKind = ((formFlags & FormFlags.Marking) != 0) ? FormModuleKind.Marking : FormModuleKind.Undefined;

			switch (moduleType)
			{
				case ModuleTypes.NarrowingFormModule:
				// other version: case ModuleTypes.ModulBuender: (drawn like a narrowing; no such module type here)
					moduleKind = FormModuleKind.Narrowing;
					steppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(formFlags);
					underlying = FormFlagsEncoder.GetNarrowingLook(formFlags) == ShapeNarrowingLook.Underlying;
					// The cast keeps only the low 8 bits of the decoded overlap width.
					overlapWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags);
					break;
				case ModuleTypes.MultiNarrowingFormModule:
					moduleKind = FormModuleKind.MultiNarrowing;
					steppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(formFlags);
					underlying = FormFlagsEncoder.GetNarrowingLook(formFlags) == ShapeNarrowingLook.Underlying;
					overlapWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags);
					break;
				// Widening has no look setting, so underlying stays true.
				case ModuleTypes.WideningFormModule:
					moduleKind = FormModuleKind.Widening;
					steppingDirection = FormFlagsEncoder.GetWideningSteppingDirection(formFlags);
					overlapWidth = (byte)FormFlagsEncoder.GetWideningOverlapWidth(formFlags);
					break;
				case ModuleTypes.MultiWideningFormModule:
					moduleKind = FormModuleKind.MultiWidening;
					steppingDirection = FormFlagsEncoder.GetWideningSteppingDirection(formFlags);
					overlapWidth = (byte)FormFlagsEncoder.GetWideningOverlapWidth(formFlags);
					break;
				case ModuleTypes.BindOffFormModule:
					moduleKind = FormModuleKind.BindOff;
					break;
				case ModuleTypes.TechnicFormModule:
					moduleKind = FormModuleKind.TechnikFormModule;
					break;
			}

			// The layer decides which slot of CreateShapeSymbolBrush receives the module data. L1
			// fills the first set of kind, direction, overlap and look arguments, and every other
			// layer fills the second set. The unused slot gets Undefined, Automatic, 0 and false.
			var manualSymbol = new GeometryDrawing(kwLayer == KwLayerVisualInfo.L1
				? CreateShapeSymbolBrush(isBig, color, moduleKind, FormModuleKind.Undefined, formFlags,
					steppingDirection, ShapeSteppingDirection.Automatic, overlapWidth, 0, underlying, false)
				: CreateShapeSymbolBrush(isBig, color, FormModuleKind.Undefined, moduleKind, formFlags,
					ShapeSteppingDirection.Automatic, steppingDirection, 0, overlapWidth, false, underlying), null,
				geometry);
			manualSymbol.Freeze();
			// Order matters here: the background is added first so the symbol is drawn on top of
			// it.
			var drawingGroup = new DrawingGroup();
			drawingGroup.Children.Add(bgArea);
			drawingGroup.Children.Add(manualSymbol);
			drawingGroup.Freeze();
			var manualBrush = new DrawingBrush(drawingGroup);
			manualBrush.Freeze();

			return manualBrush;
		}

		/// <summary>
		/// The form symbol of one square, with a kind, stepping direction, overlap width and look
		/// for layer L1 (the first set) and for the other layer (the second set). Declared nowhere;
		/// how these shape the drawing is in no file, so it is written plainest: the square is
		/// filled in the symbol colour when a kind is set on either layer, and left transparent
		/// when both are Undefined. isBig, the form flags, directions, overlap widths and looks are
		/// not read.
		/// </summary>
		private static Brush CreateShapeSymbolBrush(bool isBig, Color color,
			FormModuleKind moduleKindL1, FormModuleKind moduleKind, FormFlags formFlags,
			ShapeSteppingDirection steppingDirectionL1, ShapeSteppingDirection steppingDirection,
			byte overlapWidthL1, byte overlapWidth, bool underlyingL1, bool underlying)
		{
			if (moduleKindL1 == FormModuleKind.Undefined && moduleKind == FormModuleKind.Undefined)
			{
				return Brushes.Transparent;
			}

			var brush = new SolidColorBrush(color);
			brush.Freeze();
			return brush;
		}
	}
}
