/*
 * Turns a symbol id, a color and a view variant into either an SvgDocument or a raw pixel buffer
 * of the rendered symbol. CreateSymbolBrush2 sends ids up to 999 and from 20000 up to the
 * needle-action builders, which stack dot, background, foreground and invalid-marker paths chosen
 * by a per-id attribute record. All other ids go to the vector builder, which paints bed
 * background areas and then either a text glyph or a loaded path. Each builder starts a fresh
 * document, and the byte variants finish through SvgToBitmapBytes and BmpToBytes_Unsafe. The only
 * shared state is the static geometry and attribute tables, which are read and never written here.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Svg;
using Svg.Pathing;
using Phx.Components.Data.PatternData.State;
using Bitmap = System.Drawing.Bitmap;

namespace Phx.Components.Data.Vectors
{
	public static partial class KnitVectorCache3
	{
		/// <summary>
		/// Width and height of every document built here, so all layers share the same 40 by 40
		/// frame before Draw scales it to the requested pixel size.
		/// </summary>
		private const int SvgDocumentSize = 40;
		private static readonly SvgPathSegmentList bgAreaGeometry = SvgPathBuilder.Parse("M1600 0v2000h-1200v-2000h1200z");
		private static readonly SvgPathSegmentList frontDotGeometry = SvgPathBuilder.Parse("M100 1400v200h200v-200h-200z");
		private static readonly SvgPathSegmentList rearDotGeometry = SvgPathBuilder.Parse("M100 200v200h200v-200h-200z");
		private static readonly SvgPathSegmentList invalidSymbol = SvgPathBuilder.Parse("m0 0h2000v2000h-2000z");
		private static readonly SvgPathSegmentList geometryManuel = SvgPathBuilder.Parse("m100,100 v1400 a20,20 0 0,0 20,20 h1400 a20,20 0 0,0 20,-20 v-1400 a20,20 0 0,0 -20,-20 h-1400 a20,20 0 0,0 -20,20z");
		/// <summary>
		/// Top half of bgAreaGeometry: the same rectangle cut at y 1000. The vector builder fills
		/// it with the rear color when front and rear differ.
		/// </summary>
		private static readonly SvgPathSegmentList bgAreaGeometryTop = SvgPathBuilder.Parse("M1600 0v1000h-1200v-1000h1200z");
		/// <summary>
		/// Bottom half, from y 1000 to 2000, filled with the front color when front and rear
		/// differ.
		/// </summary>
		private static readonly SvgPathSegmentList bgAreaGeometryBottom = SvgPathBuilder.Parse("M1600 1000v1000h-1200v-1000h1200z");
		private static readonly SvgPathSegmentList separationGeometry = SvgPathBuilder.Parse("M100 0h200v2000h-200z");
		private static readonly SvgPathSegmentList dockLeftGeometry = SvgPathBuilder.Parse("M1600 0s-4 1634-170 2000h-1200v-2000z");
		private static readonly SvgPathSegmentList dockRightGeometry = SvgPathBuilder.Parse("M300 0v2000h1200c-8-367-6-490-12-914-86-648-788-885-1188-1086z");
		private static readonly SvgPathSegmentList suspendUpGeometry = SvgPathBuilder.Parse("M192 100c189 0 343 154 343 344 0 190-154 343-343 342-190 0-343-152-343-342 0-190 153-344 343-344z");
		private static readonly SvgPathSegmentList suspendDownGeometry = SvgPathBuilder.Parse("M195 1564c188 0 343 154 343 344 0 190-154 343-343 342-190 0-343-152-343-342 0-190 153-344 343-344z");
		private static readonly SvgPathSegmentList goreGeometry = SvgPathBuilder.Parse("M220 1959c-528-2-489-56-498-71-12-14 960-1 960-1 0 23-23 31-35 39-7 5-427 34-427 33zM750 28c-1615 42-299-93-298-93-1 28 921 65 298 93z");
		private static readonly SvgPathSegmentList shapeSeparationGeometry = SvgPathBuilder.Parse("M100,0 h200 v4000 h-200 z");
		private static readonly SvgPathSegmentList knitThroughNeckLeftGeometry = SvgPathBuilder.Parse("M345 0c242 0 498 64 498 378v1622h-1080c0-1596-221-2000-221-2000v-1c628 0 803 0 803 0z");
		private static readonly SvgPathSegmentList knitThroughNeckRightGeometry = SvgPathBuilder.Parse("M455 1990c-242 0-498-64-498-378v-1622h1080c0 1596 221 2000 221 2000v1c-628 0-803 0-803 0z");
		private static readonly SvgPathSegmentList fadeOutGeometry = SvgPathBuilder.Parse("m344 0c242 0 498 64 498 378v1622h-1080c0-1596-221-2000-221-2000z");
		private static readonly SvgPathSegmentList borderStitchLengthFrontGeometry = SvgPathBuilder.Parse("M100 800 h200 v400h-200 z");
		private static readonly SvgPathSegmentList borderStitchLengthRearGeometry = SvgPathBuilder.Parse("M100 800 h200 v200 h200 v400 h-200 v-200 h-200 z");
		private static readonly SvgPathSegmentList frontNotSunkenGeometry = SvgPathBuilder.Parse("M0 2000s1683 0 2000 0v-2000s-1741 0-2000 0z");
		private static readonly SvgPathSegmentList rearNotSunkenGeometry = SvgPathBuilder.Parse("M0 2000s1634 0 2000 0v-2000z");
		private static readonly SvgPathSegmentList frontDevoreGeometry = SvgPathBuilder.Parse("M1600 0v2000h-1200v-2000h1200z");
		private static readonly SvgPathSegmentList rearDevoreGeometry = SvgPathBuilder.Parse("M1600 0v2000h-1200v-1145l-400 800v-1655h1200z");
		private static readonly Color frontAdditionalBedColor = Color.FromArgb(0x86, 0x9c, 0x9c);
		private static readonly Color rearAdditionalBedColor = Color.FromArgb(0xad, 0xee, 0xee);
		/// <summary>
		/// Attribute records for needle-action ids, indexed directly by the id value (0 to 999).
		/// </summary>
		private static readonly NeedleActionSymbolAttributes[] symbolAttributes;
		/// <summary>
		/// Attribute records for tilt ids, indexed by id minus 20000, so id 20003 reads entry 3.
		/// </summary>
		private static readonly NeedleActionSymbolAttributes[] tiltSymbolAttributes;

		/// <summary>
		/// CreateSymbolBrush with crissEdges = on option
		/// </summary>
		public static byte[] CreateSymbolBrush2(Color color,SymbolId symbolId,VectorVariants type,int sizeX,int sizeY,bool crispEdges)
		{
			// Picks the builder family by numeric range. For example, id 500 or 20010 goes to the
			// needle-action builders, while 1200 falls between 999 and 20000 and goes to the
			// vector builder.
			if((ushort)symbolId <= 999 || (ushort)symbolId >= 20000) {
				return CreateNeedleActionBrush2(color, symbolId, type, sizeX, sizeY, crispEdges);
			}

			return CreateVectorBrushSimple2(color, symbolId, type, sizeX, sizeY, crispEdges);
		}

		/// <summary>
		/// create symbol as SvgDocument
		/// </summary>
		public static SvgDocument CreateSymbolBrush2(Color color,SymbolId symbolId,VectorVariants type)
		{
			// Uses the same range split as the byte overload, but returns the unrendered document
			// so the caller can still edit or render it.
			if ((ushort)symbolId <= 999 || (ushort)symbolId >= 20000) {
				return CreateNeedleActionBrush2(color, symbolId, type);
			}

			return CreateVectorBrushSimple2(color, symbolId, type);
		}

		public static bool IsSymbolValid(SymbolId symbolId)
		{
			NeedleActionSymbolAttributes symbolAttributes;
			// Ids up to 999 index symbolAttributes directly. Any other id is shifted by 20000, so
			// an id from 1000 to 19999 gives a negative offset and the method reports it invalid.
			if (symbolId <= (SymbolId)999) {
				symbolAttributes = Vectors.KnitVectorCache3.symbolAttributes[(ushort)symbolId];
			}
			else {
				int num = (ushort)symbolId - 20000;
				if (num < 0) {
					return false;
				}

				symbolAttributes = tiltSymbolAttributes[num];
			}
			// A symbol counts as valid only when its attribute record does not carry the invalid
			// flag.
			return symbolAttributes.isInvalidSymbol == false;
		}

		public static void ApplySharpEdges(SvgDocument svgDocument, int sizeX, int sizeY)
		{
			// Derives the flag from the size alone (square and larger than 12 pixels). This
			// overload differs from the next one only in where the flag comes from.
			var crispEdges = UseCrispEdges(sizeX, sizeY);
			// Only direct SvgPath children are changed, so text elements and nested paths keep
			// their own rendering mode.
			foreach (var svgPath in svgDocument.Children.OfType<SvgPath>()) {
				svgPath.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.GeometricPrecision;
			}
		}

		public static void ApplySharpEdges(SvgDocument svgDocument, int sizeX, int sizeY, bool crispEdges)
		{
			// A non-square target always turns crisp edges off, even when the caller asked for
			// them. For example, 16x16 with true stays crisp, but 16x8 with true is rendered with
			// geometric precision.
			if (sizeX != sizeY) {
				crispEdges = false;
			}
			foreach (var svgPath in svgDocument.Children.OfType<SvgPath>()) {
				svgPath.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.GeometricPrecision;
			}
		}

		public static byte[] SvgToBitmapBytes(SvgDocument svgDocument,int sizeX,int sizeY)
		{
			// Renders at the given pixel size and returns the locked pixel data, so the result
			// holds sizeX*sizeY pixels of 4 bytes each.
			return BmpToBytes_Unsafe(svgDocument.Draw(sizeX, sizeY));
		}

		public static byte[] SvgToBitmapBytes(SvgDocument svg, int sizeX, int sizeY, bool crispEdges)
		{
			// Builds a separate document so the source is left untouched. Each child is
			// deep-copied before its rendering mode may change.
			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };
			foreach (var svgElement in svg.Children)
			{
				var ele = svgElement.DeepCopy();
				// When crispEdges is false the copies keep whatever ShapeRendering the source
				// elements already had, rather than being reset.
				if (crispEdges) {
					ele.ShapeRendering = SvgShapeRendering.CrispEdges;
				}
				svgDocument.Children.Add(ele);
			}
			return BmpToBytes_Unsafe(svgDocument.Draw(sizeX, sizeY));
		}

		public static byte[] BmpToBytes_Unsafe(Bitmap bmp)
		{
			var rect = new Rectangle(System.Drawing.Point.Empty, bmp.Size);
			// Locking in Format32bppArgb fixes 4 bytes per pixel whatever the bitmap's own format
			// is. In memory each pixel comes out in the order blue, green, red, alpha.
			var bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// The stride is bytes per row, so the buffer covers every row. For example, 16x16
			// gives a stride of 64 and 1024 bytes.
			var length = bmpData.Stride * bmp.Height;
			var bytes = new byte[length];

			// Copy bitmap to byte[]
			Marshal.Copy(bmpData.Scan0, bytes, 0, length);
			// Unlocking after the copy writes nothing back, because the lock was read-only. The
			// returned array is independent of the bitmap.
			bmp.UnlockBits(bmpData);

			return bytes;
		}

		private static bool UseCrispEdges(int sizeX, int sizeY)
		{
			// Crisp edges are used only for square sizes above 12. For example, 16x16 gives true,
			// while 12x12 and 20x10 give false.
			if (sizeX != sizeY) {
				return false;
			}
			return sizeX > 12;
		}

		#region Needle action

		private static byte[]? CreateNeedleActionBrush2(Color color, SymbolId symbolId, VectorVariants type, int sizeX, int sizeY, bool crispEdges)
		{
			// Design and ColorArrangement use the design attribute set (Design flags and symbols).
			// Every other variant uses the technic set.
			if (type == VectorVariants.Design || type == VectorVariants.ColorArrangement) {
				return CreateNeedleActionBrushForDesignView2(color, symbolId, sizeX, sizeY, crispEdges);
			}
			return CreateNeedleActionBrushForTechnicViews2(color, symbolId, sizeX, sizeY, crispEdges);
		}

		private static SvgDocument CreateNeedleActionBrush2(Color color,SymbolId symbolId,VectorVariants type)
		{
			if(type == VectorVariants.Design || type == VectorVariants.ColorArrangement) {
				return CreateNeedleActionBrushForDesignView2(color, symbolId);
			}
			return CreateNeedleActionBrushForTechnicViews2(color, symbolId);
		}

		private static byte[] CreateNeedleActionBrushForDesignView2(Color color, SymbolId symbolId, int sizeX, int sizeY, bool crispEdges)
		{
			// Tilt ids are looked up at id minus 20000. This method relies on the caller's range
			// split, because ids 1000 to 19999 never reach it through CreateSymbolBrush2.
			var fromEnum = (symbolId <= (SymbolId)999) ? symbolAttributes[(ushort)symbolId] : tiltSymbolAttributes[(ushort)symbolId - 20000];

			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };
			string pathData;

			// Layers are added in paint order, so later children cover earlier ones: front dot,
			// rear dot, background, foreground, and finally the invalid overlay.
			if(fromEnum.isFrontDotDesign) {
				var ele = new SvgPath { PathData = frontDotGeometry };
				ele.Fill = new SvgColourServer(color);
				// Without crisp edges the element uses Inherit rather than GeometricPrecision, so
				// it follows whatever the document defaults to.
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.isRearDotDesign) {
				var ele = new SvgPath { PathData = rearDotGeometry };
				ele.Fill = new SvgColourServer(color);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			if (fromEnum.backgroundSymbolDesign != null) {
				// Path data is looked up by the key "Symbols." plus the attribute's symbol name. A
				// null or empty result skips this layer instead of failing.
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.backgroundSymbolDesign);
				if (!string.IsNullOrEmpty(pathData)) {
					Color paintColor = color;
					// The background may carry its own fixed brush, which overrides the caller's
					// color for this layer only.
					if (fromEnum.backgroundBrush.HasValue) {
						paintColor = fromEnum.backgroundBrush.Value;
					}
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(paintColor);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}
			}

			{
				// The foreground lookup runs even when no foreground symbol is set. In that case
				// only an empty lookup result keeps the layer out.
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.foregroundSymbolDesign);
				if (!string.IsNullOrEmpty(pathData)) {
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(color);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}
			}

			// The invalid marker is added last and filled white over the full path area, so it
			// covers everything drawn before it.
			if (fromEnum.isInvalidSymbol) {
				var ele = new SvgPath { PathData = invalidSymbol };
				ele.Fill = new SvgColourServer(System.Drawing.Color.White);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			return SvgToBitmapBytes(svgDocument, sizeX, sizeY);
		}

		private static SvgDocument CreateNeedleActionBrushForDesignView2(Color color,SymbolId symbolId)
		{
			// Same layering as the byte version, but without any ShapeRendering, so edges are
			// decided later, for example by ApplySharpEdges or SvgToBitmapBytes.
			var fromEnum = (symbolId <= (SymbolId)999) ? symbolAttributes[(ushort)symbolId] : tiltSymbolAttributes[(ushort)symbolId - 20000];

			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };
			string pathData;

			if(fromEnum.isFrontDotDesign) {
				var ele = new SvgPath { PathData = frontDotGeometry };
				ele.Fill = new SvgColourServer(color);
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.isRearDotDesign) {
				var ele = new SvgPath { PathData = rearDotGeometry };
				ele.Fill = new SvgColourServer(color);
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.backgroundSymbolDesign != null) {
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.backgroundSymbolDesign);
				if (!string.IsNullOrEmpty(pathData)) {
					Color paintColor = color;
					if (fromEnum.backgroundBrush.HasValue) {
						paintColor = fromEnum.backgroundBrush.Value;
					}
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(paintColor);
					svgDocument.Children.Add(ele);
				}
			}

			{
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.foregroundSymbolDesign);
				if (!string.IsNullOrEmpty(pathData)) {
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(color);
					svgDocument.Children.Add(ele);
				}
			}

			if (fromEnum.isInvalidSymbol) {
				var ele = new SvgPath { PathData = invalidSymbol };
				ele.Fill = new SvgColourServer(System.Drawing.Color.White);
				svgDocument.Children.Add(ele);
			}

			return svgDocument;
		}

		private static SvgDocument CreateNeedleActionBrushForTechnicViews2(Color color,SymbolId symbolId)
		{
			var fromEnum = (symbolId <= (SymbolId)999) ? symbolAttributes[(ushort)symbolId] : tiltSymbolAttributes[(ushort)symbolId - 20000];

			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };
			string pathData;

			// In technic views a record's foregroundBrush replaces the caller's color for the
			// front dot. In this document variant it does not touch the foreground symbol.
			if(fromEnum.isFrontDotTechnic) {
				System.Drawing.Color frontDotColor = color;
				if (fromEnum.foregroundBrush.HasValue) {
					frontDotColor = fromEnum.foregroundBrush.Value;
				}
				var ele = new SvgPath { PathData = frontDotGeometry };
				ele.Fill = new SvgColourServer(frontDotColor);
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.isRearDotTechnic) {
				var ele = new SvgPath { PathData = rearDotGeometry };
				ele.Fill = new SvgColourServer(color);
				svgDocument.Children.Add(ele);
			}

			// Unlike the design view, the technic background always uses the caller's color and
			// has no brush override.
			if(fromEnum.backgroundSymbolTechnic != null) {
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.backgroundSymbolTechnic);
				if (!string.IsNullOrEmpty(pathData)) {
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(color);
					svgDocument.Children.Add(ele);
				}
			}

			{
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.foregroundSymbolTechnic);
				if (!string.IsNullOrEmpty(pathData)) {
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(color);
					svgDocument.Children.Add(ele);
				}
			}

			if (fromEnum.isInvalidSymbol) {
				var ele = new SvgPath { PathData = invalidSymbol };
				ele.Fill = new SvgColourServer(System.Drawing.Color.White);
				svgDocument.Children.Add(ele);
			}

			return svgDocument;
		}

		private static byte[] CreateNeedleActionBrushForTechnicViews2(Color color,SymbolId symbolId,int sizeX,int sizeY,bool crispEdges)
		{
			var fromEnum = (symbolId <= (SymbolId)999) ? symbolAttributes[(ushort)symbolId] : tiltSymbolAttributes[(ushort)symbolId - 20000];

			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };
			string pathData;

			if(fromEnum.isFrontDotTechnic) {
				System.Drawing.Color frontDotColor = color;
				// The front dot and, below, the foreground symbol both take foregroundBrush when
				// it is set. The rear dot and the background keep the caller's color.
				if (fromEnum.foregroundBrush.HasValue) {
					frontDotColor = fromEnum.foregroundBrush.Value;
				}
				var ele = new SvgPath { PathData = frontDotGeometry };
				ele.Fill = new SvgColourServer(frontDotColor);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.isRearDotTechnic) {
				var ele = new SvgPath { PathData = rearDotGeometry };
				ele.Fill = new SvgColourServer(color);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			if(fromEnum.backgroundSymbolTechnic != null) {
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.backgroundSymbolTechnic);
				if (!string.IsNullOrEmpty(pathData)) {
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(color);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}
			}

			{
				pathData = GetPathData(nameof(Symbols) + "." + fromEnum.foregroundSymbolTechnic);
				if (!string.IsNullOrEmpty(pathData)) {
					System.Drawing.Color frontSymbolColor = color;
					if (fromEnum.foregroundBrush.HasValue) {
						frontSymbolColor = fromEnum.foregroundBrush.Value;
					}
					var ele = new SvgPath { PathData = SvgPathBuilder.Parse(pathData) };
					ele.Fill = new SvgColourServer(frontSymbolColor);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}
			}

			if (fromEnum.isInvalidSymbol) {
				var ele = new SvgPath { PathData = invalidSymbol };
				ele.Fill = new SvgColourServer(System.Drawing.Color.White);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}
			return SvgToBitmapBytes(svgDocument, sizeX, sizeY);
		}

		#endregion

		#region vector

		private static byte[]? CreateVectorBrushSimple2(Color brushSymbol,SymbolId symbolId,VectorVariants type,int sizeX,int sizeY,bool crispEdges)
		{
			var svgDocument = new SvgDocument { Width = SvgDocumentSize, Height = SvgDocumentSize };

			// Fills the front and rear bed colors for this id. Transparent means that area is not
			// drawn.
			SetBgBrushes2(out System.Drawing.Color brushFront, out System.Drawing.Color brushRear, symbolId);

			// The symbol color may be replaced by a value derived from the id and the front bed
			// color before any glyph or path is painted.
			brushSymbol = SetVectorBrush2(symbolId, brushSymbol, brushFront);

			// Matching, non-transparent bed colors are drawn as one full-height area. Otherwise
			// each half is drawn on its own: rear on top, front on the bottom, and either one is
			// skipped when transparent. With both transparent no background is drawn.
			bool flag = brushRear == brushFront && brushRear != System.Drawing.Color.Transparent;

			if(flag) {
				var ele = new SvgPath { PathData = bgAreaGeometry };
				ele.Fill = new SvgColourServer(brushRear);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}
			else {
				if(brushRear != System.Drawing.Color.Transparent) {
					var ele = new SvgPath { PathData = bgAreaGeometryTop };
					ele.Fill = new SvgColourServer(brushRear);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}

				if(brushFront != System.Drawing.Color.Transparent) {
					var ele = new SvgPath { PathData = bgAreaGeometryBottom };
					ele.Fill = new SvgColourServer(brushFront);
					ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
					svgDocument.Children.Add(ele);
				}
			}

			// all vector symbols in elements view (>999) and between Mesh (1315)
			SymbolId lastId = SymbolId.Mesh;
			// Only in the KnittingElement view, and only for ids above 999 up to SymbolId.Mesh, a
			// rounded frame is laid over the background. Its fill is white at alpha 120 and its
			// stroke is dark gray at alpha 160.
			if(type == VectorVariants.KnittingElement && symbolId > (SymbolId)999 && symbolId <= lastId) {
				System.Drawing.Color fill = System.Drawing.Color.FromArgb(120, 255, 255, 255);
				System.Drawing.Color stroke = System.Drawing.Color.FromArgb(160, 40, 40, 40);
				var ele = new SvgPath { PathData = geometryManuel };
				ele.Fill = new SvgColourServer(fill);
				ele.Stroke = new SvgColourServer(stroke);
				ele.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.Inherit;
				svgDocument.Children.Add(ele);
			}

			// A non-empty text result takes priority. The method returns inside that branch, so
			// LoadVector2 is called only when no text is defined for the id.
			string stringForSymbol = GetStringForSymbol(symbolId, out double fontSize, out string fontFamily);
			if(stringForSymbol.Length > 0)
			{
				var ele = new SvgText
				{
					Text = stringForSymbol,
					FontFamily = fontFamily,
					FontSize = (int)fontSize,
					Color = new SvgColourServer(brushSymbol),
					FontWeight = SvgFontWeight.W200,
					ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.GeometricPrecision
				};
				// Dy is set to twice the negated top of the text bounds, measured before any
				// offset is applied, to shift the glyph down into the frame.
				ele.Dy = new SvgUnitCollection { ele.Bounds.Y * -1 * 2 };
				// Centers the glyph horizontally. For example, a bound width of 10 in the 40-unit
				// document gives an offset of (40 - 10) / 2 = 15.
				ele.Dx = new SvgUnitCollection { ((float)svgDocument.Width - ele.Bounds.Width) / 2 };
				svgDocument.Children.Add(ele);
				return SvgToBitmapBytes(svgDocument, sizeX, sizeY);

			}

			// The loaded path string is parsed directly, so the vector table must hold valid SVG
			// path data for every id that reaches this point.
			var vector = LoadVector2(symbolId);
			var etc = new SvgPath { PathData = SvgPathBuilder.Parse(vector) };
			etc.Fill = new SvgColourServer(brushSymbol);
			// Unlike the needle-action builders, the symbol here falls back to GeometricPrecision
			// rather than Inherit when crisp edges are off.
			etc.ShapeRendering = crispEdges ? SvgShapeRendering.CrispEdges : SvgShapeRendering.GeometricPrecision;
			svgDocument.Children.Add(etc);
			return SvgToBitmapBytes(svgDocument, sizeX, sizeY);
		}

		#endregion
	}
}
