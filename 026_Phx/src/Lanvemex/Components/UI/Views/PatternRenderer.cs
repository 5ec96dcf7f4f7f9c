/*
 * Turns a knitted pattern into GPU geometry and draws it. UpdateAll and UpdateRowRange walk each
 * chain of knitting elements from an open end, take each element's control points from
 * GetSplineDataForKE, flatten the chain into one spline and append it to the current Bezier
 * buffer. Grid and marker buffers are built alongside, and SwapRenderingBuffers publishes
 * everything at once. RenderAll draws only buffers whose 2D bounds meet the zoom rectangle, adds
 * highlight and marker geometry, and records GPU statistics. All depths scale by zScaleFactor,
 * which InitZConstants must set before any spline is generated.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using Phx.Components.Native;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Views.GA_Processor;
using Phx.Infrastructure.Graphics;
using System.Globalization;

namespace Phx.Components.UI.Views
{
	/// <summary>
	/// Builds and owns the Direct3D buffers for one fabric view. Buffers are filled into the
	/// pending lists (allBuffers, gridBuffers, crossHairBuffer) and only become visible when
	/// SwapRenderingBuffers moves them into the active lists. Rendering and swapping lock on
	/// buffersLock, which stays the same object while the active lists are replaced.
	/// </summary>
	public class PatternRenderer : ICleanup
	{
		/// <summary>
		/// The finalizer runs Cleanup, which disposes only the active list; buffers still pending
		/// since the last swap, and the grid and marker buffers, are not touched.
		/// </summary>
		~PatternRenderer()	{Cleanup();}
		public void Cleanup()
		{
			ReleaseAllBuffers();
		}
		#region Fields

		// Konstanten fuer Z-Transformationen
		private const float HighestPossibleZValue	= 2.097151E6f;
		/// <summary>
		/// Depth offsets used by the Z helpers. BedZIncrement is eight and BetweenBedsZIncrement
		/// four times SmalestZIncrement, so the depths of one layer range from one smallest step
		/// below to nine steps above layer*zScaleFactor across both beds.
		/// </summary>
		private const float SmalestZIncrement		= 9.536748E-07f;
		private const float BedZIncrement			= 7.629398E-06f;
		private const float BetweenBedsZIncrement	= 3.814699E-06f;
		// ---------------------------------------------------------
		private FloatVector3d minScene			= new FloatVector3d(float.MaxValue, float.MaxValue, float.MaxValue);
		/// <summary>
		/// minScene starts above maxScene, and GetSceneSize reads minScene.X &gt; maxScene.X as "no
		/// bounds computed yet or no content".
		/// </summary>
		private FloatVector3d maxScene			= new FloatVector3d(float.MinValue, float.MinValue, float.MinValue);
		private DXInterface directX				= null;
		/// <summary>
		/// Depth distance between consecutive layers, 1/(MaxZIndex+3). It stays zero until
		/// InitZConstants runs, and while it is zero every helper returns only its fixed offset.
		/// </summary>
		private float zScaleFactor				= 0f;
		/// <summary>
		/// Bezier buffer that RenderBezierWithLineWidth and RenderSplineWithLineWidth append to; it
		/// is null outside a StartNewBuffer/CloseCurrentBuffer bracket.
		/// </summary>
		private PhxDX11RenderingBuffer<Direct3dInterfaceTypes.BezeirsControlPointInfo>	currentBuffer = null;
		private List<IPhxDX11RenderingBuffer>	allBuffers	= null;
		private List<IPhxDX11RenderingBuffer>	activeBuffers	= null;
		private readonly object	buffersLock	= new object();
		private List<IPhxDX11RenderingBuffer>   gridBuffers = null;
		private List<IPhxDX11RenderingBuffer>   activeGridBuffers = null;
		private IPhxDX11RenderingBuffer   crossHairBuffer = null;
		private IPhxDX11RenderingBuffer   activeCrossHairBuffer = null;
		/// <summary>
		/// Slot of currentBuffer inside allBuffers, or -1 before the first StartNewBuffer. It
		/// reaches each element's RenderingBufferIndex, which RenderAll uses to find the buffer to
		/// highlight.
		/// </summary>
		private int	currentBufferIndex =-1;
        /// <summary>
        /// Scratch arrays that every RenderAll call refills with the buffers that survive culling.
        /// Each holds 1024 entries, which bounds how many buffers of one kind a single frame can
        /// pass on.
        /// </summary>
        private IPhxDX11RenderingBuffer[] overlappingBuffers = new IPhxDX11RenderingBuffer[1024];
        private IPhxDX11RenderingBuffer[] overlappingGridBuffers = new IPhxDX11RenderingBuffer[1024];
        private IPhxDX11RenderingBuffer[] overlappingHighlightingBuffers = new IPhxDX11RenderingBuffer[1024];
        /// <summary>
        /// Short summary of the last RenderAll: geometry-shader primitives, input-assembler
        /// vertices and pixel-shader invocations.
        /// </summary>
        internal string lastStatisticsString = null;

		/// <summary>
		/// Set by UpdateAll and UpdateRowRange, and cleared by the first RepaintNecessary call
		/// after that.
		/// </summary>
		private bool repaintNecessary;
		/// <summary>
		/// One-vertex scratch array that RenderAll rewrites and uploads into the active marker
		/// buffer, for either the highlight or the cursor position.
		/// </summary>
		private Direct3dInterfaceTypes.PointWithColorInfo[] cursorPositionBuffer = new Direct3dInterfaceTypes.PointWithColorInfo[1];
		
		#endregion
		
		#region Constructor & Initialization

		/// <summary>
		/// Starts with empty pending lists and with activeBuffers null. RenderBuffers, RenderAll
		/// and ReleaseAllBuffers do nothing until the first SwapRenderingBuffers.
		/// </summary>
		public PatternRenderer(DXInterface directX)
		{		
			this.directX = directX;
			allBuffers = new List<IPhxDX11RenderingBuffer>();
            gridBuffers = new List<IPhxDX11RenderingBuffer>();
            minScene = new FloatVector3d(float.MaxValue, float.MaxValue, float.MaxValue);
            maxScene = new FloatVector3d(float.MinValue, float.MinValue, float.MinValue);
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Disposes and empties the active list under the lock. The list object itself stays, so
		/// ReloadNecessary reports true afterwards.
		/// </summary>
		public void ReleaseAllBuffers()
		{
			if (activeBuffers == null)
			{
				return;
			}

			lock(buffersLock)
			{
				foreach (IPhxDX11RenderingBuffer buffer in activeBuffers)
				{
					buffer.Dispose();
				}
				activeBuffers.Clear();
			}
		}

		/// <summary>
		/// Recomputes bounds from the active buffers, not the pending ones, so call it after
		/// SwapRenderingBuffers; activeBuffers must already be set.
		/// </summary>
		public void UpdateSizesAndTransformation()
		{
			UpdateSceneSize(activeBuffers);
            directX.SetSceneSize(minScene, maxScene);
		}

		/// <summary>
		/// Draws the active buffers at the given indices without culling. Each index must lie
		/// inside activeBuffers, because the lookup is not range-checked.
		/// </summary>
		public void RenderBuffers(int[] buffersToRender)
		{
            if (activeBuffers == null)
            {
                return;
            }

            lock (buffersLock)
            {
                List<IPhxDX11RenderingBuffer> tmp = new List<IPhxDX11RenderingBuffer>();
                foreach (int i in buffersToRender)
                {
                    tmp.Add(activeBuffers[i]);
                }
                directX.RenderScene(tmp, null, null, true, null, null, null);
            }
		}

		/// <summary>
		/// pWorld1 and pWorld2 are opposite corners of the visible area, in any order. A cursor
		/// coordinate equal to float.MinValue means there is no cursor. When a callback is given,
		/// every active buffer is drawn with no culling and no highlighting.
		/// </summary>
		public void RenderAll(
			GA_DisplayParameters displayParameters,
            FloatVector3d pWorld1, FloatVector3d pWorld2, 
            GA_KnittingElementLoopTuckFloat highlightKe,
            bool drawOnlyhighlighting,
            bool displayDxCrosshair,
			float cursorWorldX, float cursorWorldY,
            IPhxDX11VertexBuffer vb, IPhxDX11IndexBuffer[] ibs,
            PhxDX11RenderTarget.ProcessImageCallback callback
            )
		{
			if (activeBuffers == null)
			{
				return;
			}
			// A null displayParameters hides the grid.
			bool showGrid = displayParameters != null ? displayParameters.ShowGrid : false;

            int numOverlappingBuffers = 0;
            int numOverlappingGridBuffers = 0;
            int numOverlappingHighlightBuffers = 0;

            // Normalize the corners so the overlap test works whichever way the rectangle was
            // given. Corners (10,5) and (2,8) give X 2..10 and Y 5..8.
            float zoomRectXmin = Math.Min(pWorld1.X, pWorld2.X);
            float zoomRectXmax = Math.Max(pWorld1.X, pWorld2.X);
            float zoomRectYmin = Math.Min(pWorld1.Y, pWorld2.Y);
            float zoomRectYmax = Math.Max(pWorld1.Y, pWorld2.Y);

            // The lock stops SwapRenderingBuffers from replacing the active lists in the middle of
            // a frame.
            lock (buffersLock)
			{
                // Timing starts after the lock is taken, so it covers culling, the draw calls and
                // the statistics query.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Determine which buffers contain data which overlaps with the selected zoom area...
                foreach (IPhxDX11RenderingBuffer buffer in activeBuffers)
                {
                    FloatVector3d bufferMin = new FloatVector3d(), bufferMax = new FloatVector3d();
                    buffer.SurroundingCube(ref bufferMin, ref bufferMax);
                    float bufferXmin = Math.Min(bufferMin.X, bufferMax.X);
                    float bufferXmax = Math.Max(bufferMin.X, bufferMax.X);
                    float bufferYmin = Math.Min(bufferMin.Y, bufferMax.Y);
                    float bufferYmax = Math.Max(bufferMin.Y, bufferMax.Y);

                    // The two rectangles intersect when both overlap ranges are ordered. Touching
                    // edges count: buffer X 0..10 and view X 10..20 give overlapXmin = overlapXmax
                    // = 10, so the buffer is kept.
                    float overlapXmin = Math.Max(bufferXmin, zoomRectXmin);
                    float overlapXmax = Math.Min(bufferXmax, zoomRectXmax);
                    float overlapYmin = Math.Max(bufferYmin, zoomRectYmin);
                    float overlapYmax = Math.Min(bufferYmax, zoomRectYmax);
                    if (overlapXmin <= overlapXmax && overlapYmin <= overlapYmax)
                    {
                        overlappingBuffers[numOverlappingBuffers++] = buffer;
                    }
                }
                // Grid buffers are culled the same way, but only when the grid is shown and a grid
                // list has been published.
                if (activeGridBuffers != null && showGrid)
                {
                    FloatVector3d bufferMin = new FloatVector3d(), bufferMax = new FloatVector3d();
                    foreach (IPhxDX11RenderingBuffer buffer in activeGridBuffers)
                    {
                        buffer.SurroundingCube(ref bufferMin, ref bufferMax);
                        float bufferXmin = Math.Min(bufferMin.X, bufferMax.X);
                        float bufferXmax = Math.Max(bufferMin.X, bufferMax.X);
                        float bufferYmin = Math.Min(bufferMin.Y, bufferMax.Y);
                        float bufferYmax = Math.Max(bufferMin.Y, bufferMax.Y);

                        float overlapXmin = Math.Max(bufferXmin, zoomRectXmin);
                        float overlapXmax = Math.Min(bufferXmax, zoomRectXmax);
                        float overlapYmin = Math.Max(bufferYmin, zoomRectYmin);
                        float overlapYmax = Math.Min(bufferYmax, zoomRectYmax);
                        if (overlapXmin <= overlapXmax && overlapYmin <= overlapYmax)
                        {
                            overlappingGridBuffers[numOverlappingGridBuffers++] = buffer;
                        }
                    }
                }

                // Configure DLL to recover structure about the last rendering
                directX.sq.BeginStatisticsQuery();

                // Perform actual rendering
                if (callback != null)
                {
                    // On the callback path every active buffer goes through; the culled lists and
                    // highlights are ignored.
                    directX.RenderScene(activeBuffers, null, null, true, vb, ibs, callback);
                }
                else
                {
                    if (highlightKe != null)
                    {
                        // RenderingBufferIndex was stored on the element while its chain was
                        // generated. Any index outside the active list, including -1, adds no
                        // highlight buffer.
                        int highlightBufferIndex = highlightKe.RenderingBufferIndex;
                        if (activeBuffers != null && highlightBufferIndex >= 0 && highlightBufferIndex < activeBuffers.Count)
                        {
                            overlappingHighlightingBuffers[numOverlappingHighlightBuffers++] = activeBuffers[highlightBufferIndex];
                        }

                        if (displayDxCrosshair)
                        {
                            // The marker buffer is rewritten in place: its single vertex moves to
                            // the highlighted element's head at Z 5000 with W 2.
                            var circleBuffer = activeCrossHairBuffer as PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo>;

                            FloatVector2d headCoords = highlightKe.HeadCoordinates();
                            cursorPositionBuffer[0].X = headCoords.X;
                            cursorPositionBuffer[0].Y = headCoords.Y;
                            cursorPositionBuffer[0].Z = 5000;
                            cursorPositionBuffer[0].W = 2;
                            cursorPositionBuffer[0].Color = 0xFFFF0000;
                            circleBuffer.UpdateVertexData(cursorPositionBuffer, 1);
                            overlappingHighlightingBuffers[numOverlappingHighlightBuffers++] = activeCrossHairBuffer;
                        }
                    }
                    else
                    {

                        // Without a highlighted element, the marker shows the cursor position.
                        // This happens only when the DX crosshair flag is off and both cursor
                        // coordinates are real values.
                        if (!displayDxCrosshair && (cursorWorldX != float.MinValue && cursorWorldY != float.MinValue))
                        {
                            var circleBuffer = activeCrossHairBuffer as PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo>;

                            cursorPositionBuffer[0].X = cursorWorldX;
                            cursorPositionBuffer[0].Y = cursorWorldY;
                            cursorPositionBuffer[0].Z = 5000;
                            cursorPositionBuffer[0].W = 2;
                            cursorPositionBuffer[0].Color = 0xFF0000FF;
                            circleBuffer.UpdateVertexData(cursorPositionBuffer, 1);
                            overlappingHighlightingBuffers[numOverlappingHighlightBuffers++] = activeCrossHairBuffer;
                        }
                    }
                    // Highlight-only mode passes empty stitch and grid lists, and passes false for
                    // the flag the other calls set to true.
                    if (drawOnlyhighlighting)
                    {
                        directX.RenderScene(null, 0, null, 0, overlappingHighlightingBuffers, numOverlappingHighlightBuffers, false, vb, ibs, null);
                    }
                    else
                    {
                        directX.RenderScene(overlappingBuffers, numOverlappingBuffers,
                                            overlappingGridBuffers, numOverlappingGridBuffers,
                                            overlappingHighlightingBuffers, numOverlappingHighlightBuffers,
                                            true,
                                            vb, ibs, null
                                            );
                    }
                }

                // Retrieve statistics
                directX.sq.EndStatisticsQuery();

                sw.Stop();

                // The time is clamped to 1 ms so the rate below never divides by zero. For
                // example, 50,000 geometry-shader primitives in 20 ms give 2,500,000 per second.
                ulong milliseconds = (ulong)sw.ElapsedMilliseconds;
                if (milliseconds == 0)
                    milliseconds = 1;
                ulong trianglesPerSecond = (directX.sq.GeometryShaderPrimitives * 1000) / milliseconds;

                string statString = (directX.sq.InputAssemblerPrimitives).ToString("0,0", new CultureInfo("de-DE"))
                                    + " Primitives with " 
                                    + directX.sq.InputAssemblerVertices.ToString("0,0", new CultureInfo("de-DE"))+" vertices = " 
                                    + (directX.sq.GeometryShaderPrimitives).ToString("0,0", new CultureInfo("de-DE"))+" Triangles with " 
                                    + directX.sq.PixelShaderInvocations.ToString("0,0", new CultureInfo("de-DE")) + " pixels : "
                                    + "Time= " + milliseconds.ToString()
                                    + " trianglesPerSecond = " + trianglesPerSecond.ToString("0,0", new CultureInfo("de-DE"));

                lastStatisticsString = "Primitives "
                    + (directX.sq.GeometryShaderPrimitives).ToString()
                    + " V " + (directX.sq.InputAssemblerVertices).ToString()
                    + " Pixels " + (directX.sq.PixelShaderInvocations).ToString();
            }
		}


		/// <summary>
		/// Publishes the pending buffers: allBuffers and gridBuffers become active and are replaced
		/// by fresh empty lists. crossHairBuffer is shared rather than replaced, so it stays
		/// pending and becomes active again at the next swap. The previous active lists are dropped
		/// without Dispose; UpdateRowRange disposes what it removes itself.
		/// </summary>
		public void SwapRenderingBuffers()
		{
			// While activeBuffers is null the render methods return before taking the lock, so the
			// very first swap assigns without it.
			if (activeBuffers != null)
			{
				lock(buffersLock)
				{
					activeBuffers		    = allBuffers;
					allBuffers			    = new List<IPhxDX11RenderingBuffer>();
                    activeGridBuffers       = gridBuffers;
                    gridBuffers             = new List<IPhxDX11RenderingBuffer>();
					activeCrossHairBuffer   = crossHairBuffer;
				}
			}
			else
			{
				activeBuffers			= allBuffers;
				allBuffers				= new List<IPhxDX11RenderingBuffer>();
                activeGridBuffers       = gridBuffers;
                gridBuffers             = new List<IPhxDX11RenderingBuffer>();
				activeCrossHairBuffer	= crossHairBuffer;
			}
		}


		/// <summary>
		/// Full rebuild covering all rows, since int.MinValue..int.MaxValue passes every row test.
		/// It also builds the whole grid and a marker at (20,20), whose position RenderAll
		/// overwrites before drawing.
		/// </summary>
		public void UpdateAll(GA_PatternData pattern, GA_DisplayParameters dispParams, GA_ProgressMonitor mon)
		{
            SendHighQualityStichDataToRenderer(pattern, dispParams, int.MinValue, int.MaxValue, mon);
			SendGridDataToRender(pattern, dispParams, int.MinValue, int.MaxValue, mon);
			SendCrosshairDataToRender(dispParams, new FloatVector2d[] {new FloatVector2d(20f, 20f) } );
			SwapRenderingBuffers();
			repaintNecessary = true;
		}

        /// <summary>
        /// Needs a prior full build, because it reads activeBuffers. It rebuilds only the buffers
        /// that carry a row tag inside fromRow..toRow and keeps every other buffer at its old
        /// index, so the RenderingBufferIndex values stored on untouched elements stay valid.
        /// </summary>
        public void UpdateRowRange(GA_PatternData pattern, GA_DisplayParameters dispParams, int fromRow, int toRow, GA_ProgressMonitor mon)
        {
            // These become the widest tag range of the deleted buffers. If no buffer is deleted
            // they stay inverted, and the regeneration below matches no row.
            int minRow = int.MaxValue;
            int maxRow = int.MinValue;
            // remove the wales between fromRow and endRow and keep the change
            allBuffers.Clear();
            // The pending list mirrors the active one slot for slot. Null slots mark buffers to
            // regenerate, and StartNewBuffer reuses them.
            allBuffers.Capacity = activeBuffers.Count;
            for (int i=0; i< activeBuffers.Count; i++)
            {
                allBuffers.Add(null);
            }
            List<IPhxDX11RenderingBuffer> deleteBuffers = new List<IPhxDX11RenderingBuffer>();
            for (int i = 0; i < activeBuffers.Count; i++)
            {
                IPhxDX11RenderingBuffer buffer = activeBuffers[i];
                IEnumerable<int> tags = buffer.Tags;
                bool deleteBuffer = false;
                // One buffer holds whole chains of several rows, so a single matching tag removes
                // it, and every row it carries must be regenerated. Asking for rows 5..5 on a
                // buffer tagged 3, 4, 5 and 6 resends rows 3..6.
                foreach (int tag in tags)
                {
                    if (tag >= fromRow && tag <= toRow)
                    {
                        deleteBuffer = true;
                    }
                }
                if (deleteBuffer)
                {
                    deleteBuffers.Add(buffer);
                    foreach (int tag in tags)
                    {
                        minRow = Math.Min(minRow, tag);
                        maxRow = Math.Max(maxRow, tag);
                    }
                }
                else
                {
                    allBuffers[i] = buffer;
                }

            }
            // Regenerated buffers fill the freed slots first, and are appended only when no free
            // slot is left.
            SendHighQualityStichDataToRenderer(pattern, dispParams, minRow, maxRow, mon);
            // The swap comes before the disposal, so RenderAll, which runs under the lock, never
            // finds a disposed buffer in the active list.
            SwapRenderingBuffers();
            foreach (var bufferToDelete in deleteBuffers)
            {
                bufferToDelete.Dispose();
            }
            deleteBuffers.Clear();
            repaintNecessary = true;
        }

		/// <summary>
		/// Returns true at most once per update, because reading clears the flag.
		/// </summary>
		public bool RepaintNecessary()
		{
			if (repaintNecessary)
			{
				repaintNecessary = false;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Each cubic curve takes four control points, so numCurves = 3 appends 12 entries.
		/// StartNewBuffer must have been called first, since currentBuffer is used directly.
		/// </summary>
		public void RenderBezierWithLineWidth(int numCurves, Direct3dInterfaceTypes.BezeirsControlPointInfo[] points, IEnumerable<int> tags)
		{
			currentBuffer.AppendData4(points, numCurves*4, tags);
			
		}

		/// <summary>
		/// Appends one chain spline of numPoints control points with its row tags; it has the same
		/// open-buffer requirement.
		/// </summary>
		public void RenderSplineWithLineWidth(int numPoints, Direct3dInterfaceTypes.BezeirsControlPointInfo[] points, IEnumerable<int> tags)
		{
			currentBuffer.AppendDataSpline(points, numPoints, tags);
			
		}

		/// <summary>
		/// Seals the open buffer and forgets it; its slot in allBuffers and currentBufferIndex
		/// still point at it.
		/// </summary>
		public void CloseCurrentBuffer()
		{
			if (currentBuffer != null)
			{
				currentBuffer.SealBuffer();
				currentBuffer = null;
			}
		}

		/// <summary>
		/// -1 means no buffer was ever started; otherwise currentBuffer must still be open.
		/// </summary>
		public int GetCountOfCurrentBuffer()
		{
			if (currentBufferIndex < 0)
			{
				return -1;
			}
			return currentBuffer.TotalDataCount;
		}

		/// <summary>
		/// Seals any open buffer, then creates a Bezier3 buffer whose bounds use only the X and Y
		/// of each control point.
		/// </summary>
		public void StartNewBuffer()
		{
			if (currentBuffer != null)
			{
				currentBuffer.SealBuffer();
				currentBuffer = null;
			}
			currentBuffer = new PhxDX11RenderingBuffer<Direct3dInterfaceTypes.BezeirsControlPointInfo>
				(directX.dev, PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3, p => {return new FloatVector3d(p.Pos.X, p.Pos.Y, 0); });

			// The loop keeps the last null slot it finds, so the highest free index is reused.
			// With no free slot the buffer is appended: five filled slots give index 5.
			int numberOfBuffers = allBuffers.Count;
			currentBufferIndex = -1;
			for (int i = 0; i < numberOfBuffers; i++)
			{
				if (allBuffers[i] == null)
				{
					currentBufferIndex = i;
				}
			}
			if (currentBufferIndex == -1)
			{
				currentBufferIndex = numberOfBuffers;
				allBuffers.Add(currentBuffer);
			}
			else
			{
				allBuffers[currentBufferIndex] = currentBuffer;
			}
		}

		public int GetCurrentBufferIndex()
		{
			return currentBufferIndex;
		}

		/// <summary>
		/// True after ReleaseAllBuffers or when the last swap published an empty list;
		/// activeBuffers must not be null.
		/// </summary>
		public bool ReloadNecessary()
		{
			return activeBuffers.Count == 0;
		}


		/// <summary>
		/// Falls back to the pending buffers when no bounds have been computed, and reports 0 by 0
		/// when those are empty too.
		/// </summary>
		public void GetSceneSize(out float sceneSizeX, out float sceneSizeY)
		{
			if (minScene.X > maxScene.X)
			{
				UpdateSceneSize(allBuffers);
			}
			if (minScene.X > maxScene.X)
			{
				sceneSizeX = sceneSizeY = 0f;
			}
			else
			{
				sceneSizeX = (maxScene.X - minScene.X);
				sceneSizeY = (maxScene.Y - minScene.Y);
			}
		}
		#endregion

		/// <summary>
		/// Emits one spline per chain of knitting elements in rows fromRow..toRow into the pending
		/// list, tags each spline with its row, and finally seals the last buffer.
		/// </summary>
		protected void SendHighQualityStichDataToRenderer(GA_PatternData pattern, GA_DisplayParameters dispParams, int fromRow, int toRow, GA_ProgressMonitor mon)
		{
			InitZConstants(pattern);
			int oldRowIndex = -1;
			int currentBufferIndex = -1;
			Random rand = new Random(4711);
			GA_Types.FdfInfo[] fdfInfos;
			pattern.GetFdfInfos(out fdfInfos);
			// Only elements missing a left or right neighbour can start a chain; a walk from such
			// an element runs to the other open end.
			var allKEs = pattern.Converter.AllKEs();
			GA_KnittingElementLoopOrTuckList unhandledKes = new GA_KnittingElementLoopOrTuckList();
			foreach (GA_KnittingElementLoopTuckFloat ke in allKEs)
			{
				if (ke.LeftNeighbor == null || ke.RightNeighbor == null)
				{
					unhandledKes.AddLast(ke);
				}
			}
			LinkedList<FloatVector2d[]> splinePoints = new LinkedList<FloatVector2d[]>();
			LinkedList<ControlPointInfo[]> pointInfos = new LinkedList<ControlPointInfo[]>();
			// Progress counts chain starts consumed, not knitting rows.
			mon.MaxRows = unhandledKes.Count;
			while(unhandledKes.Count > 0)
			{
				mon.ProcessingRow = mon.MaxRows - unhandledKes.Count;
				splinePoints.Clear();
				pointInfos.Clear();
				GA_KnittingElementLoopTuckFloat start = unhandledKes.First.Value;
				unhandledKes.RemoveFirst();
				// Starts outside the row range are consumed without producing output.
				if ((start.KnitRow < fromRow) || (start.KnitRow > toRow))
				{
					continue;
				}
				// Buffers change only at a row boundary, so one row's chains are never split
				// across buffers. A new buffer starts for the first row, and whenever the open one
				// already holds more than 3*8192 = 24,576 entries. The local currentBufferIndex
				// shadows the field and is refreshed from it here.
				if (start.KnitRow != oldRowIndex)
				{
					// oldRowIndex < 0 is tested first, so the count is never read before this call
					// has opened its first buffer.
					if ((oldRowIndex < 0) || (GetCountOfCurrentBuffer() > 3*8192))
					{
						StartNewBuffer();
						currentBufferIndex = GetCurrentBufferIndex();
					}
				}
				oldRowIndex = start.KnitRow;

				float minY = float.MaxValue;
				float maxY = float.MinValue;
				bool startRight = true;
				bool lastRight = true;
				int additionalPoints = 0;
				// A start with no left neighbour walks right; any other start walks left.
				bool goRight = start.LeftNeighbor == null;
				while(start != null)
				{
					// start is advanced before current is processed, so start == null below means
					// current is the last element of the chain.
					GA_KnittingElementLoopTuckFloat current = start;
					if (goRight)
					{
						start = current.RightNeighbor;
					}
					else
					{
						start = current.LeftNeighbor;
					}

					// Store buffer index with the KE (needed for highlighting)..
					current.RenderingBufferIndex = currentBufferIndex;
					// Compute height of the wale. This is used for wale-wise visibility computations.
					if (current.HeadPoint != null)
					{
						minY = Math.Min(minY, current.HeadPoint.NewPos.Y - 1);
						maxY = Math.Max(maxY, current.HeadPoint.NewPos.Y);
					}
					else
					{
						minY = Math.Min(minY, current.HeadY - 1);
						maxY = Math.Min(maxY, current.HeadY);
					}

					// Send an additional loop for float lines (tyring to avoid a "no loops" situation)
					// Determine whether it must be stored left or right in the list
					FloatVector2d[] dirtyPointsLoop = null;
					ControlPointInfo[] dirtyPointInfoLoop = null;
					// Dropped elements add no points unless showDroppedStiches is set.
					bool isDropped = (current.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsDropped) != 0;

					if (dispParams.showDroppedStiches)
					{
						isDropped = false;
					}
					if (!isDropped)
					{
						// When walking left, the element's points come back in reverse order with
						// incoming and outgoing attributes swapped.
						GetSplineDataForKE(dispParams, current, !goRight, out dirtyPointsLoop, out dirtyPointInfoLoop);
					}
					if (dirtyPointsLoop != null)
					{
						// Adds a lead-in point before the first non-float segment. It copies the
						// segment's first point, moves it 0.3 to the outside (to the left when
						// walking right), and lowers it 0.13 when the segment has at least four
						// points. Its outgoing depth and lightness equal the incoming ones, so the
						// spline enters flat.
						if ((splinePoints.First == null) && !(dirtyPointInfoLoop[0].Ke is GA_KnittingElementFloat))
						{
							FloatVector2d[] points = new FloatVector2d[1];
							ControlPointInfo[] infos = new ControlPointInfo[1];
							startRight = goRight;
							points[0] = dirtyPointsLoop[0];
							infos[0] = dirtyPointInfoLoop[0];
							infos[0].OutgoingZ = dirtyPointInfoLoop[0].IncommingZ;
							infos[0].LightnessOutgoing = dirtyPointInfoLoop[0].LightnessIncomming;
							if (goRight)
							{
								points[0].X -= 0.3f;
							}
							else
							{
								points[0].X += 0.3f;
							}
							if (dirtyPointsLoop.Length >= (4))
							{
								points[0].Y -= 0.13f;
							}
							splinePoints.AddLast(points);
							pointInfos.AddLast(infos);
						}
						// splinePoints and pointInfos are appended in lockstep; the flattening
						// below relies on their segments having equal lengths.
						splinePoints.AddLast(dirtyPointsLoop);
						pointInfos.AddLast(dirtyPointInfoLoop);
					}
					if (start == null)
					{
						// Removing the far end stops the outer loop from walking this chain again
						// from its other side.
						unhandledKes.Remove(current);
						// Adds a matching lead-out point after the last segment unless that
						// segment ends in a float. It is moved 0.3 outward in the walking
						// direction, and its incoming attributes are copied from the outgoing
						// ones.
						if (splinePoints.Last != null && !(pointInfos.Last.Value[pointInfos.Last.Value.GetLength(0) - 1].Ke is GA_KnittingElementFloat))
						{
							dirtyPointsLoop = splinePoints.Last.Value;
							FloatVector2d[] points = new FloatVector2d[1];
							ControlPointInfo[] infos = new ControlPointInfo[1];
							infos[0] = pointInfos.Last.Value[pointInfos.Last.Value.GetLength(0) - 1];
							infos[0].IncommingZ = pointInfos.Last.Value[pointInfos.Last.Value.GetLength(0) - 1].OutgoingZ;
							infos[0].LightnessIncomming = pointInfos.Last.Value[pointInfos.Last.Value.GetLength(0) - 1].LightnessOutgoing;
							lastRight = goRight;
							points[0] = splinePoints.Last.Value[splinePoints.Last.Value.Length - 1];
							if (goRight)
							{
								points[0].X += 0.3f;
							}
							else
							{
								points[0].X -= 0.3f;
							}
							if (dirtyPointsLoop.Length >= (4))
							{
								points[0].Y -= 0.13f;
							}
							splinePoints.AddLast(points);
							pointInfos.AddLast(infos);
						}
						continue;
					}
					else if (start.LeftNeighbor == current)
					{
						// Direction follows the neighbour links. If the next element points back
						// at current through its left link the walk goes right, and through its
						// right link it goes left, which lets a chain turn around.
						goRight = true;
						if (current.RightNeighbor == start)
						{
							if (current.RightFloatLine != null && current.RightFloatLine.ZInfoTable != null)
							{
								additionalPoints += current.RightFloatLine.ZInfoTable.Length;
							}
						}
						else
						{
							if (current.LeftFloatLine != null && current.LeftFloatLine.ZInfoTable != null)
							{
								additionalPoints += current.LeftFloatLine.ZInfoTable.Length;
							}
						}
					}
					else if (start.RightNeighbor == current)
					{
						goRight = false;
						if (current.RightNeighbor == start)
						{
							if (current.RightFloatLine != null && current.RightFloatLine.ZInfoTable != null)
							{
								additionalPoints += current.RightFloatLine.ZInfoTable.Length;
							}
						}
						else
						{
							if (current.LeftFloatLine != null && current.LeftFloatLine.ZInfoTable != null)
							{
								additionalPoints += current.LeftFloatLine.ZInfoTable.Length;
							}
						}
					}
				}

				// Total control points across all segments, lead-in and lead-out included; it
				// equals the length of the info array built next.
				int pointNumber = 0;
				foreach (FloatVector2d[] segment in splinePoints)
				{
					pointNumber += segment.GetLength(0);
				}

				ControlPointInfo[] dirtyPointInfos = new ControlPointInfo[pointNumber];
				int copyIndex = 0;
				foreach(ControlPointInfo[] pointInfoArray in pointInfos)
				{
					pointInfoArray.CopyTo(dirtyPointInfos, copyIndex);
					copyIndex += pointInfoArray.GetLength(0);
				}

				FloatVector2d ddd;
				if (startRight)
				{
					ddd.X = 0.1f;
					ddd.Y = 0;
				}
				else
				{
					ddd.X = -0.1f;
					ddd.Y = 0;
				}

				FloatVector2d ddd2;
				if (lastRight)
				{
					ddd2.X = 0.1f;
					ddd2.Y = 0;
				}
				else
				{
					ddd2.X = -0.1f;
					ddd2.Y = 0;
				}
				if (splinePoints.First != null)
				{
					Direct3dInterfaceTypes.BezeirsControlPointInfo[] controlPoints = new Direct3dInterfaceTypes.BezeirsControlPointInfo[pointNumber];
					int pointIndex = 0;
					// Walks the segments with a per-segment cursor so that control point i pairs
					// with dirtyPointInfos[i].
					LinkedListNode<FloatVector2d[]> currentSegment = splinePoints.First;
					for (int i = 0; i < pointNumber; i++)
					{
						FloatVector2d p;
						if (pointIndex < currentSegment.Value.Length)
						{
							p = currentSegment.Value[pointIndex];
							pointIndex++;
						}
						else
						{
							pointIndex = 0;
							currentSegment = currentSegment.Next;
							p = currentSegment.Value[pointIndex];
							pointIndex++;
						}

						controlPoints[i].Pos.X			= p.X;
						controlPoints[i].Pos.Y			= p.Y;

						controlPoints[i].OutboundZ		= dirtyPointInfos[i].OutgoingZ;
						controlPoints[i].InboundZ		= dirtyPointInfos[i].IncommingZ;
						controlPoints[i].PatternU.X		= 0;
						// PatternU.Y carries the lightness at the point, while PatternU.X is
						// always 0.
						controlPoints[i].PatternU.Y		= dirtyPointInfos[i].LightnessAtPoint;
						controlPoints[i].InBoundLightness = dirtyPointInfos[i].LightnessIncomming;
						controlPoints[i].OutboundLightness = dirtyPointInfos[i].LightnessOutgoing;
						controlPoints[i].LineWidth.X	= dirtyPointInfos[i].LineWidthLeft;
						controlPoints[i].LineWidth.Y	= dirtyPointInfos[i].LineWidthRight;
						// KeIndex comes from this point's element, else from the next point's,
						// else it is uint.MaxValue.
						GA_KnittingElementLoopTuckFloat keForColors = dirtyPointInfos[i].Ke;

						GA_KnittingElementLoopTuckFloat nextKeForColors;
						if (i + 1 < pointNumber)
						{
							nextKeForColors = dirtyPointInfos[i + 1].Ke;
						}
						else
						{
							nextKeForColors = null;
						}
						if (keForColors != null)
						{
							controlPoints[i].KeIndex = keForColors.KEIndex;
						}
						else if (nextKeForColors != null)
						{
							controlPoints[i].KeIndex = nextKeForColors.KEIndex;
						}
						else
						{
							controlPoints[i].KeIndex = uint.MaxValue;
						}
						uint designColor;

						// The colour prefers the next point's element, so each point carries the
						// colour of the element at the point after it.
						GA_KnittingElementLoopTuckFloat keForColor = nextKeForColors != null ? nextKeForColors : keForColors;
						if (keForColor != null)
						{
							if (dispParams.ShowYcColors)
							{
								// With YC colours on, design colours 201..214 still come from the
								// pattern palette. All others take the front or rear YC colour of
								// the element's FDF entry, the rear one when the view is inverted.
								if (keForColor.DesignColor > 200 && keForColor.DesignColor < 215)
								{
									designColor = (pattern.GetRgbColorForColorIndex(keForColor.DesignColor));
								}
								else
								{
									if (dispParams.ShowInverted)
									{
										designColor = (uint)fdfInfos[keForColor.FdfIndex].YcColorRear;
									}
									else
									{
										designColor = (uint)fdfInfos[keForColor.FdfIndex].YcColorFront;
									}
								}
							}
							else
							{
								designColor = (pattern.GetRgbColorForColorIndex(keForColor.DesignColor));
							}
						}
						else
						{
							designColor = 0xffffff;
						}
						// The element's KEFlags are shifted into the top byte, so bits 24..31 of
						// RGBColor carry flags. With no element the top byte stays 0.
						if (nextKeForColors != null)
						{
							controlPoints[i].RGBColor = designColor | (nextKeForColors.KEFlags << 24);
						}
						else if (keForColors != null)
						{
							controlPoints[i].RGBColor = designColor | (keForColors.KEFlags << 24);
						}
						else
						{
							controlPoints[i].RGBColor = designColor;
						}

					}
					// Each chain is tagged with its row, which UpdateRowRange uses to find the
					// buffers to rebuild.
					RenderSplineWithLineWidth(pointNumber, controlPoints, new int[] { oldRowIndex });
				}
			}
			// Seals the last buffer; its slot stays in allBuffers until the next swap.
			CloseCurrentBuffer();
		}

		/// <summary>
		/// Builds one line-list buffer. It holds every wale's grid lines at Z 0.9, and for each
		/// intersection, drawn once, a pair of short crossing segments at Z 1 coloured by which
		/// side lies on top.
		/// </summary>
		protected void SendGridDataToRender(GA_PatternData pattern, GA_DisplayParameters dispParams, int fromRow, int toRow, GA_ProgressMonitor mon)
		{
			GA_Overlaps myOverlaps = pattern.Converter.Overlaps;
			List<TaggedIntLineSegment2d<int>> lines = myOverlaps.intLineSegments;
			List<FloatVector2d> intersections = pattern.Converter.IntersectionCoordinates;
			GA_WaleOverlapps.WaleOverlapDescriptor[] wales = myOverlaps.waleOverlaps.Wales;
			FloatVector2d maxCoords = pattern.Converter.Overlaps.waleOverlaps.MaxCoordinateValues();
			float f1 = 32768 / (float)(maxCoords.X);
			float f2 = 32768 / (float)(maxCoords.Y);
			f1 = 1 / f1;
			f2 = 1 / f2;



			PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo> currentGridBuffer = new PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo>
				(directX.dev, PhxDX11PrimitiveTopologyKind.PrimitiveTopologyLinelist, v => { return new FloatVector3d(v.X, v.Y, 0); });

			// Marks intersections already drawn, because several overlap descriptors can refer to
			// the same intersection index.
			bool[] setting = new bool[intersections.Count];

			Direct3dInterfaceTypes.PointWithColorInfo[] points = new Direct3dInterfaceTypes.PointWithColorInfo[2];
			foreach (GA_WaleOverlapps.WaleOverlapDescriptor wale in wales)
			{
				foreach (GA_GridLine line in wale.Lines)
				{
					float p1x = line.P1.Pos.X;
					float p1y = line.P1.Pos.Y;
					float p2x = line.P2.Pos.X;
					float p2y = line.P2.Pos.Y;

					points[0].X = p1x;
					points[0].Y = p1y;
					points[0].Z = 0.9f;
					points[0].W = 1;
					points[0].Color = 0xff00ffff;
					points[1].X = p2x;
					points[1].Y = p2y;
					points[1].Z = 0.9f;
					points[1].W = 1;
					points[1].Color = 0xff00ffff;
					currentGridBuffer.AppendData2(points, 2);
				}
				foreach (GA_WaleOverlapps.OverlapRelationDescriptor od in wale.Overlaps)
				{
					int min1 = (int)od.Range1.UMin;
					int max1 = (int)od.Range1.UMax;
					// A negative intersectionIndex draws no marker for this overlap.
					if ((od.intersectionIndex >= 0) && (!setting[od.intersectionIndex]))
					{
						setting[od.intersectionIndex] = true;
						int index;
						TaggedFloatIntersection2d pp = od.inter;
						int wale1Index = od.Range1.WaleIndex;
						int wale2Index = od.Range2.WaleIndex;
						int seg1Id = pp.SegId1;
						int seg2Id = pp.SegId2;
						int u1 = (int)pp.T1;
						int u2 = (int)pp.T2;
						GA_WaleOverlapps.WaleOverlapDescriptor wale1 = wales[seg1Id];
						GA_WaleOverlapps.WaleOverlapDescriptor wale2 = wales[seg2Id];
						if (u1 >= wale1.Lines.Count)
						{
							index = wale1.Lines.Count - 1;
						}
						else
						{
							index = u1;
						}
						GA_GridLine line = wale1.Lines[index];

						if (u2 >= wale2.Lines.Count)
						{
							index = wale2.Lines.Count - 1;
						}
						else
						{
							index = u2;
						}
						GA_GridLine line2 = wale2.Lines[index];
						bool dummy1 = line.Loop != null;
						bool dummy2 = line2.Loop != null;

						GA_GridPoint p1 = line.P1;
						GA_GridPoint p2 = line.P2;
						GA_GridPoint p3 = line2.P1;
						GA_GridPoint p4 = line2.P2;
						// Unit directions of the two grid lines. Each marker runs 0.2 to either
						// side of the intersection, 0.4 in total.
						FloatVector2d d1 = (p1.Pos - p2.Pos);
						d1 = d1 / d1.Length();
						FloatVector2d d2 = (p3.Pos - p4.Pos);
						d2 = (d2 / d2.Length());
						uint c1= 0xffff00ff, c2= 0xffff00ff;
						// Range1IsTop and Range2IsTop swap the two colours; any other relation
						// draws both segments in the same third colour.
						if (od.Relation == GA_WaleOverlapps.OverlapRelationDescriptor.RelationKind.Range1IsTop)
						{
							c1 = 0xffff0000; c2 = 0xff00ff00;
						}
						else if (od.Relation == GA_WaleOverlapps.OverlapRelationDescriptor.RelationKind.Range2IsTop)
						{
							c1 = 0xff00ff00; c2 = 0xffff0000;
						}
						points[0].X = pp.Pos.X - 0.2f * d1.X;
						points[0].Y = pp.Pos.Y - 0.2f * d1.Y;
						points[0].Z = 1;
						points[0].W = 1;
						points[0].Color = c1;
						points[1].X = pp.Pos.X + 0.2f * d1.X;
						points[1].Y = pp.Pos.Y + 0.2f * d1.Y;
						points[1].Z = 1;
						points[1].W = 1;
						points[1].Color = c1;
						currentGridBuffer.AppendData2(points, 2);
						points[0].X = pp.Pos.X - 0.2f * d2.X;
						points[0].Y = pp.Pos.Y - 0.2f * d2.Y;
						points[0].Z = 1;
						points[0].W = 1;
						points[0].Color = c2;
						points[1].X = pp.Pos.X + 0.2f * d2.X;
						points[1].Y = pp.Pos.Y + 0.2f * d2.Y;
						points[1].Z = 1;
						points[1].W = 1;
						points[1].Color = c2;
						currentGridBuffer.AppendData2(points, 2);
					}
				}

			}
			// The grid buffer goes into the pending list and becomes active at the next swap.
			currentGridBuffer.SealBuffer();
			gridBuffers.Add(currentGridBuffer);
		}

		/// <summary>
		/// Builds a sealed point-list buffer with one vertex per coordinate and stores it as the
		/// pending marker. RenderAll later overwrites vertex 0 through UpdateVertexData.
		/// </summary>
		protected void SendCrosshairDataToRender(GA_DisplayParameters dispParams, FloatVector2d[] coordinates)
		{

			PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo> currentCrossHairBuffer = new PhxDX11RenderingBuffer<Direct3dInterfaceTypes.PointWithColorInfo>
				(directX.dev, PhxDX11PrimitiveTopologyKind.PrimitiveTopologyPointlist, v => { return new FloatVector3d(v.X, v.Y, 0); });
			Direct3dInterfaceTypes.PointWithColorInfo[] points = new Direct3dInterfaceTypes.PointWithColorInfo[1];

			foreach (FloatVector2d cor in coordinates)
			{
				points[0].X = cor.X;
				points[0].Y = cor.Y;
				points[0].Z = 1;
				points[0].W = 1;
				points[0].Color = 0xff00ffff;
				currentCrossHairBuffer.AppendData1(points, 1);
			}
			currentCrossHairBuffer.SealBuffer();
			crossHairBuffer = currentCrossHairBuffer;
		}


		/// <summary>
		/// Produces one knitting element's control points, with per-point width, depth and
		/// lightness. Both outputs stay null for Ignore elements and split tucks. When startRight
		/// is true, points are written from the last slot backwards and incoming and outgoing
		/// values are swapped at the end, so the result reads in walking direction.
		/// </summary>
		protected void GetSplineDataForKE(GA_DisplayParameters dispParams, GA_KnittingElementLoopTuckFloat ke, bool startRight, out FloatVector2d[] p, out ControlPointInfo[] pointInfos)
		{
			p = null;
			pointInfos = null;

			float loopWidth = dispParams.LoopWidth;

            GA_KnittingElement.KnittingElementType chainType;

            // The chain type comes from the element above when there is one. It decides whether
            // heads use bed 1 depths (LinkeMasche, LinkerFang) or bed 0 depths.
            if (ke.UpperNeighbor != null)
            {
                chainType = ke.UpperNeighbor.Typ;
            }
            else
            {
                chainType = ke.Typ;
            }


			float headZ;
            // B[0] overlays F[0]
			// This results in the following base heights:
			//        L0 L1 N0 N1
			// Back   0  1  1  0
			// Front  1  0  0  1
			if (chainType == GA_KnittingElement.KnittingElementType.LinkeMasche || chainType == GA_KnittingElement.KnittingElementType.LinkerFang)
			{
				headZ  = ZForLayerBed1(ke.HeadLayer);
			}
			else
			{
				headZ = ZForLayerBed0(ke.HeadLayer);
			}
			GA_KnittingElement.KnittingElementDrawingType ketype = ke.DrawingType;
			if (ketype == GA_KnittingElement.KnittingElementDrawingType.Ignore)
			{
				return;
			}

			if (ke == null)
			{
				return;
			}



			// Every branch below writes a fixed number of points, so the entry picked from this
			// table by the drawing type's value must match what that branch writes. Fang
			// recomputes its count and allocates later, and the float case allocates its own
			// single slot.
			int pointNumber = (new int[] {4,4,6,5,1,0})[(byte)ketype];
			if (ketype != GA_KnittingElement.KnittingElementDrawingType.Fang)
			{
				p = new FloatVector2d[pointNumber];
				pointInfos = new ControlPointInfo[pointNumber];
			}
			int index = 0;
			int step;

			float lineWidthLeft;
			float lineWidthRight;

			// Walking leftwards fills the array from the end with step -1 and gives the left edge
			// full width; otherwise it fills from 0 with step 1 and gives the right edge full
			// width. For Fang, p is still null here, so its start index is set after allocation.
			if (startRight)
			{
				if (p != null)
				{
					index = p.Length - 1;
				}
				step = -1;
				lineWidthLeft = 1;
				lineWidthRight = 0;
			}
			else
			{
				index = 0;
				step = 1;
				lineWidthLeft = 0;
				lineWidthRight = 1;
			}
			switch(ketype)
			{
				case GA_KnittingElement.KnittingElementDrawingType.Masche:
				case GA_KnittingElement.KnittingElementDrawingType.SplitUnten:
				case GA_KnittingElement.KnittingElementDrawingType.SplitOben:
				{
					GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                    float legZ;
                    float baseZ;
                    float splitZ;
                    float baseLightness;
                    float legLightness;
                    float headTopLightness;
                    float headLegLightness;
					// Head layers of the elements below bound the depth of legs and base. With
					// lower neighbours on layers 2 and 4 and base layer 3, lowest is 2 and highest
					// is 4.
					int lowestHeadLayer = loop.BaseLayer;
					int highestHeadLayer = loop.BaseLayer;
					if (loop.LowerNeighbors != null && loop.LowerNeighbors.Length > 0)
					{
						GA_KnittingElement.KnittingElementType type0 = loop.LowerNeighbors[0].Typ;

						foreach (GA_KnittingElementLoopTuckFloat lower in loop.LowerNeighbors)
						{
							lowestHeadLayer = Math.Min(lowestHeadLayer, lower.HeadLayer);
							highestHeadLayer = Math.Max(highestHeadLayer, lower.HeadLayer);
						}
					}

					int baseLayer = loop.BaseLayer;
					// Split loops are drawn on layer 1 regardless of their neighbours, and their
					// head depth is recomputed for that layer.
					if (ketype == GA_KnittingElement.KnittingElementDrawingType.SplitUnten || ketype == GA_KnittingElement.KnittingElementDrawingType.SplitOben)
					{
						lowestHeadLayer = 1;
						highestHeadLayer = 1;
						baseLayer = 1;
						if (chainType == GA_KnittingElement.KnittingElementType.LinkeMasche || chainType == GA_KnittingElement.KnittingElementType.LinkerFang)
						{
							headZ = ZForLayerBed1(baseLayer);
						}
						else
						{
							headZ = ZForLayerBed0(baseLayer);
						}
					}
                    // B[0] overlays F[0]
                    // This results in the following base heights:
                    // L0 L1 N0 N1
                    // Back   0  1  1  0
                    // Front  1  0  0  1

					if (loop.Typ == GA_KnittingElement.KnittingElementType.LinkeMasche)
					{
						// A LinkeMasche loop uses bed 1 depths with its legs behind the base.
						// Other loops use bed 0 with legs in front of the base, and each kind has
						// its own base and leg lightness.
						legZ = ZForRearLayerBed1(lowestHeadLayer);
						baseZ = ZForMiddleLayerBed1(highestHeadLayer);
						splitZ = ZForFrontLayerBed1(highestHeadLayer);
						baseLightness = 0.8f;
						legLightness = 0.3f;
					}
					else
					{
						legZ = ZForFrontLayerBed0(highestHeadLayer);
						baseZ = ZForMiddleLayerBed0(lowestHeadLayer);
						splitZ = ZForRearLayerBed0(highestHeadLayer);
						baseLightness = 0.4f;
						legLightness = 1;
					}
					// Head lightness follows the chain type rather than the loop's own type,
					// matching how headZ was chosen.
					if (chainType == GA_KnittingElement.KnittingElementType.LinkeMasche)
					{
						headTopLightness = 0.8f;
						headLegLightness = 0.3f;
					}
					else
					{
						headTopLightness = 0.4f;
						headLegLightness = 1;
					}

					FloatVector2d baseP1;
					FloatVector2d baseP2;
					loop.GetBaseControlPoints(out baseP1, out baseP2);
					FloatVector2d headP1;
					FloatVector2d headP2;
					loop.GetHeadControlPoints(out headP1, out headP2);
					FloatVector2d headPCenter = (headP1 + headP2) / 2;

					if (ketype == GA_KnittingElement.KnittingElementDrawingType.SplitUnten)
					{
						GA_KnittingElementLoopTuckFloat partner = null;
						// The partner is the upper neighbour's left or right neighbour, depending
						// on the split direction. This loop's curve passes through the partner's
						// head as well as its own.
						if ((loop.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsSplitToTheLeft) != 0)
						{
							partner = ke.UpperNeighbor.LeftNeighbor;
						}
						else
						{
							partner = ke.UpperNeighbor.RightNeighbor;
						}
						int partnerHeadLayer = partner.HeadLayer;
						partnerHeadLayer = 1;
						float partnerHeadZ;
						GA_KnittingElement.KnittingElementType partnerChainType;
						if (partner.UpperNeighbor != null)
						{
							partnerChainType = partner.UpperNeighbor.Typ;
						}
						else
						{
							partnerChainType = partner.Typ;
						}
						if (partnerChainType == GA_KnittingElement.KnittingElementType.LinkeMasche || partnerChainType == GA_KnittingElement.KnittingElementType.LinkerFang)
						{
							partnerHeadZ = ZForLayerBed1(partnerHeadLayer);
						}
						else
						{
							partnerHeadZ = ZForLayerBed0(partnerHeadLayer);
						}
						float partnerHeadNearFarZ;
						if (partnerChainType == GA_KnittingElement.KnittingElementType.LinkeMasche)
						{

							partnerHeadNearFarZ = ZForRearLayerBed1(lowestHeadLayer);
						}
						else
						{
							partnerHeadNearFarZ = ZForFrontLayerBed0(highestHeadLayer);
						}

						FloatVector2d partnerHead1;
						FloatVector2d partnerHead2;
						partner.GetHeadControlPoints(out partnerHead1, out partnerHead2);

						// Split to the left gives base, partner head, own head, base; otherwise it
						// is base, own head, partner head, base. Either way there are six points.
						if ((loop.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsSplitToTheLeft) != 0)
						{
							p[index] = baseP1;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = legLightness;
							// Adding or subtracting half of SmalestZIncrement separates strands
							// that would otherwise share a depth, while staying within one
							// smallest step.
							pointInfos[index].IncommingZ = baseZ - SmalestZIncrement/2;
							pointInfos[index].OutgoingZ = legZ - SmalestZIncrement/2;
							pointInfos[index].Ke = ke;
                            // Multigauge elements double both widths: a point with widths 1 and 0
                            // becomes 2 and 0.
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


							p[index] = partnerHead1;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headLegLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headTopLightness;
							pointInfos[index].IncommingZ = partnerHeadNearFarZ;
							pointInfos[index].OutgoingZ = partnerHeadZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


							p[index] = partnerHead2;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headTopLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headLegLightness;
							pointInfos[index].IncommingZ = partnerHeadZ;
							pointInfos[index].OutgoingZ = partnerHeadNearFarZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = headP1;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headLegLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headTopLightness;
							pointInfos[index].IncommingZ = partnerHeadNearFarZ + SmalestZIncrement/2;
							pointInfos[index].OutgoingZ = headZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = headP2;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headTopLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headLegLightness;
							pointInfos[index].IncommingZ = headZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = legZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = baseP2;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = legLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = baseLightness;
							pointInfos[index].IncommingZ = legZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = baseZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
						}
						else
						{

							p[index] = baseP1;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = legLightness;
							pointInfos[index].IncommingZ = baseZ;
							pointInfos[index].OutgoingZ = legZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


							p[index] = headP1;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headLegLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headTopLightness;
							pointInfos[index].IncommingZ = legZ;
							pointInfos[index].OutgoingZ = headZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


							p[index] = headP2;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headTopLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headLegLightness;
							pointInfos[index].IncommingZ = headZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = partnerHeadNearFarZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = partnerHead1;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headLegLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headTopLightness;
							pointInfos[index].IncommingZ = partnerHeadNearFarZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = partnerHeadZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = partnerHead2;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = headTopLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = headLegLightness;
							pointInfos[index].IncommingZ = partnerHeadZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = partnerHeadNearFarZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
							p[index] = baseP2;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = legLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = baseLightness;
							pointInfos[index].IncommingZ = legZ + SmalestZIncrement / 2;
							pointInfos[index].OutgoingZ = baseZ + SmalestZIncrement / 2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


						}
					}
					else if (ketype == GA_KnittingElement.KnittingElementDrawingType.SplitOben)
					{
						// With the left-split flag, SplitOben replaces the first base point with
						// two: the base raised 0.05 and the base midpoint lowered 0.07. The right
						// flag does the same at the end, so the element has four, five or six
						// points.
						if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsSplitLoopLeft) != 0)
						{
							p[index] = baseP1;
							p[index].Y += 0.05f;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = baseLightness;
							pointInfos[index].IncommingZ = baseZ;
							pointInfos[index].OutgoingZ = splitZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;


							p[index] = (baseP1 + baseP2) / 2;
							p[index].Y -= 0.07f;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = legLightness;
							pointInfos[index].IncommingZ = splitZ;
							pointInfos[index].OutgoingZ = legZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
						}
						else
						{
							p[index] = baseP1;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = legLightness;
							pointInfos[index].IncommingZ = baseZ;
							pointInfos[index].OutgoingZ = legZ;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
						}
						p[index] = headP1;
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = headLegLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = headTopLightness;
						pointInfos[index].IncommingZ = headZ;
						pointInfos[index].OutgoingZ = headZ;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;
						p[index] = headP2;
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = headTopLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = headLegLightness;
						pointInfos[index].IncommingZ = headZ + SmalestZIncrement/2;
						pointInfos[index].OutgoingZ = headZ + SmalestZIncrement/2;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;
						if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsSplitLoopRight) != 0)
						{
							p[index] = (baseP1 + baseP2) / 2;
							p[index].Y -= 0.07f;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = legLightness;
							pointInfos[index].IncommingZ = legZ + SmalestZIncrement/2;
							pointInfos[index].OutgoingZ = splitZ + SmalestZIncrement/2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;

							p[index] = baseP2;
							p[index].Y += 0.05f;
							pointInfos[index].LineWidthLeft = lineWidthRight;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = baseLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = baseLightness;
							pointInfos[index].IncommingZ = splitZ + SmalestZIncrement/2;
							pointInfos[index].OutgoingZ = baseZ + SmalestZIncrement/2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
						}
						else
						{
							p[index] = baseP2;
							pointInfos[index].LineWidthLeft = lineWidthLeft;
							pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
							pointInfos[index].LightnessIncomming = legLightness;
							pointInfos[index].LightnessAtPoint = 1.0f;
							pointInfos[index].LightnessOutgoing = baseLightness;
							pointInfos[index].IncommingZ = legZ + SmalestZIncrement/2;
							pointInfos[index].OutgoingZ = baseZ + SmalestZIncrement/2;
							pointInfos[index].Ke = ke;
                            if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                            {
                                pointInfos[index].LineWidthLeft *= 2;
                                pointInfos[index].LineWidthRight *= 2;
                            }

							index += step;
						}
					}
					else
					{
						// Plain loop: base, both head points, base. The second half gets half a
						// SmalestZIncrement more depth than the first.
						p[index] = baseP1;
						pointInfos[index].LineWidthLeft = lineWidthLeft;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = baseLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = legLightness;
						pointInfos[index].IncommingZ = baseZ;
						pointInfos[index].OutgoingZ = legZ;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;


						p[index] = headP1;
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = headLegLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = headTopLightness;
						pointInfos[index].IncommingZ = headZ;
						pointInfos[index].OutgoingZ = headZ;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;


						p[index] = headP2;
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = headTopLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = headLegLightness;
						pointInfos[index].IncommingZ = headZ + SmalestZIncrement/2;
						pointInfos[index].OutgoingZ = headZ + SmalestZIncrement/2;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;
						p[index] = baseP2;
						pointInfos[index].LineWidthLeft = lineWidthLeft;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = legLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = baseLightness;
						pointInfos[index].IncommingZ = legZ + SmalestZIncrement/2;
						pointInfos[index].OutgoingZ = baseZ + SmalestZIncrement/2;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;


					}
				}
				break;

				case GA_KnittingElement.KnittingElementDrawingType.Fang:
				{
					// Split tucks return with no points.
					GA_KnittingElementTuck tuck = ke as GA_KnittingElementTuck;
					if ((tuck.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsSplitTuck) != 0)
					{
						return;
					}
                    FloatVector2d p1;
                    FloatVector2d p2;
					ke.GetHeadControlPoints(out p1, out p2);
					// A side's extra point is dropped when this head overlaps the neighbour's head
					// in X, for example own p1.X = 3 against the left neighbour's p12.X = 3.5.
					// Each drop removes one slot.
					bool goRight = true;
					if (tuck.LeftNeighbor != null)
					{
						FloatVector2d p11;
						FloatVector2d p12;
						ke.LeftNeighbor.GetHeadControlPoints(out p11, out p12);
						if (p1.X < p12.X)
						{
							goRight = false;
						}
					}
					bool goLeft = true;
					if (tuck.RightNeighbor != null)
					{
						FloatVector2d p31;
						FloatVector2d p32;
						ke.RightNeighbor.GetHeadControlPoints(out p31, out p32);
						if (p2.X > p31.X)
						{
							goLeft = false;
						}
					}
					if (!goRight)
					{
						pointNumber--;
					}
					if (!goLeft)
					{
						pointNumber--;
					}
					// Fang allocates here because its count depends on the neighbours, and the
					// start index for reversed order is set now.
					p = new FloatVector2d[pointNumber];
					pointInfos = new ControlPointInfo[pointNumber];
					if (startRight)
					{
						if (p != null)
						{
							index = p.Length - 1;
						}
					}
					float genZ = headZ;
					float genLightnessIn;
					float genLightnessOut;
					if (chainType == GA_KnittingElement.KnittingElementType.LinkeMasche)
					{
						genLightnessIn = 0.8f;
						genLightnessOut = 0.3f;
					}
					else
					{
						genLightnessIn = 0.4f;
						genLightnessOut = 1;
					}
					int lowestHeadLayer = ke.HeadLayer;
					int highestHeadLayer = ke.HeadLayer;
					if (ke.UpperNeighbor != null && ke.UpperNeighbor.LowerNeighbors != null && ke.UpperNeighbor.LowerNeighbors.Length > 0)
					{
						foreach (GA_KnittingElementLoopTuckFloat lower in ke.UpperNeighbor.LowerNeighbors)
						{
							lowestHeadLayer = Math.Min(lowestHeadLayer, lower.HeadLayer);
							highestHeadLayer = Math.Max(highestHeadLayer, lower.HeadLayer);
						}

					}
					// maxZ uses the highest layer on bed 1, or the lowest on bed 0, among the
					// elements under the upper neighbour. The side points sit 0.2 outward and 0.2
					// below the head points.
					float maxZ;
					float sideLightness;
					if (chainType == GA_KnittingElement.KnittingElementType.LinkeMasche)
					{
						maxZ = ZForMiddleLayerBed1(highestHeadLayer);
						sideLightness = 0.8f;
					}
					else
					{
						maxZ = ZForMiddleLayerBed0(lowestHeadLayer);
						sideLightness = 0.4f;
					}

					if (goRight)
					{
						p[index] = p1 + new FloatVector2d(-0.2f, -0.2f);
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = sideLightness;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = genLightnessIn;
						pointInfos[index].IncommingZ = maxZ;
						pointInfos[index].OutgoingZ = genZ;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;
					}


					p[index] = p1;
					pointInfos[index].LineWidthLeft = lineWidthRight;
					pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
					pointInfos[index].LightnessIncomming = genLightnessOut;
					pointInfos[index].LightnessAtPoint = 1.0f;
					pointInfos[index].LightnessOutgoing = genLightnessIn;
					pointInfos[index].IncommingZ = headZ;
					pointInfos[index].OutgoingZ = genZ;
					pointInfos[index].Ke = ke;
                    if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                    {
                        pointInfos[index].LineWidthLeft *= 2;
                        pointInfos[index].LineWidthRight *= 2;
                    }

					index += step;


					p[index] = p2;
					pointInfos[index].LineWidthLeft = lineWidthRight;
					pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
					pointInfos[index].LightnessIncomming = genLightnessIn;
					pointInfos[index].LightnessAtPoint = 1.0f;
					pointInfos[index].LightnessOutgoing = genLightnessOut;
					pointInfos[index].IncommingZ = headZ + SmalestZIncrement/2;
					pointInfos[index].OutgoingZ = genZ + SmalestZIncrement/2;
					pointInfos[index].Ke = ke;
                    if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                    {
                        pointInfos[index].LineWidthLeft *= 2;
                        pointInfos[index].LineWidthRight *= 2;
                    }

					index += step;
					if (goLeft)
					{
						p[index] = p2 + new FloatVector2d(0.2f, -0.2f);
						pointInfos[index].LineWidthLeft = lineWidthRight;
						pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
						pointInfos[index].LightnessIncomming = genLightnessIn;
						pointInfos[index].LightnessAtPoint = 1.0f;
						pointInfos[index].LightnessOutgoing = sideLightness;
						pointInfos[index].IncommingZ = headZ + SmalestZIncrement/2;
						pointInfos[index].OutgoingZ = maxZ + SmalestZIncrement/2;
						pointInfos[index].Ke = ke;
                        if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                        {
                            pointInfos[index].LineWidthLeft *= 2;
                            pointInfos[index].LineWidthRight *= 2;
                        }

						index += step;
					}

				}
				break;

				case GA_KnittingElement.KnittingElementDrawingType.Flottung:
				{
					float flo = 0.4f;
					// A float adds one point 0.2 right of and 0.2 below its head centre, with
					// lightness 0.4 throughout. Writing to p[index] in a one-slot array holds only
					// while index is 0; in reversed order that needs the table entry for this type
					// to be 1.
					p = new FloatVector2d[1];
					pointInfos = new ControlPointInfo[1];
					FloatVector2d cP1;
					FloatVector2d cP2;
					ke.GetHeadControlPoints(out cP1, out cP2);
					FloatVector2d cP = (cP1 + cP2) / 2;
					p[index] = cP + new FloatVector2d(0.2f, -0.2f);
					pointInfos[index].LineWidthLeft = lineWidthLeft;
					pointInfos[index].LineWidthRight = 1 - pointInfos[index].LineWidthLeft;
					pointInfos[index].LightnessIncomming = flo;
					pointInfos[index].LightnessAtPoint = flo;
					pointInfos[index].LightnessOutgoing = flo;
					pointInfos[index].IncommingZ = headZ;
					pointInfos[index].OutgoingZ = headZ;
					pointInfos[index].Ke = ke;
                    if ((ke.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsMultigauge) != 0)
                    {
                        pointInfos[index].LineWidthLeft *= 2;
                        pointInfos[index].LineWidthRight *= 2;
                    }

					index += step;

				}
				break;
			}
			
			// Reversal makes each point's incoming and outgoing values follow walking order:
			// incoming 0.4 with outgoing 1 becomes 1 and 0.4.
			if (startRight)
			{
				if (pointInfos != null)
				{
					for (int i = 0; i < pointInfos.Length; i++)
					{
						float dummy = pointInfos[i].IncommingZ;
						pointInfos[i].IncommingZ = pointInfos[i].OutgoingZ;
						pointInfos[i].OutgoingZ = dummy;
						dummy = pointInfos[i].LightnessIncomming;
						pointInfos[i].LightnessIncomming = pointInfos[i].LightnessOutgoing;
						pointInfos[i].LightnessOutgoing = dummy;
					}
				}
			}
		}

		#region z-value helpers
		/// <summary>
		/// Bed 0 depths for a layer sit above layer*zScaleFactor by 8 smallest steps for the base,
		/// 6 for rear, 7 for middle and 9 for front. With zScaleFactor 0.1, layer 2 has its base at
		/// 0.2 plus 8 steps.
		/// </summary>
		protected float ZForRearLayerBed0(int layer)
		{
			return layer * zScaleFactor - 2* SmalestZIncrement + BedZIncrement;
		}
		protected float ZForMiddleLayerBed0(int layer)
		{
			return layer * zScaleFactor - SmalestZIncrement + BedZIncrement;
		}
		protected float ZForFrontLayerBed0(int layer)
		{
			return layer * zScaleFactor +  SmalestZIncrement + BedZIncrement;
		}

		/// <summary>
		/// Bed 1 puts the base at layer*zScaleFactor, rear one step below it, middle one step above
		/// and front two above, so within a layer bed 1 always lies below bed 0.
		/// </summary>
		protected float ZForRearLayerBed1(int layer)
		{
			return layer * zScaleFactor -  SmalestZIncrement;
		}
		protected float ZForMiddleLayerBed1(int layer)
		{
			return layer * zScaleFactor + SmalestZIncrement;
		}
		protected float ZForFrontLayerBed1(int layer)
		{
			return layer * zScaleFactor + 2 * SmalestZIncrement;
		}

		protected float ZForLayerBed0(int layer)
		{
			return layer * zScaleFactor + BedZIncrement;
		}
		protected float ZForLayerBed1(int layer)
		{
			return layer * zScaleFactor;
		}
		/// <summary>
		/// Four smallest steps above layer*zScaleFactor, between the two beds' base depths.
		/// </summary>
		protected float ZForLayerBetwwenBeds(int layer)
		{
			return layer*zScaleFactor + BetweenBedsZIncrement;
		}

		/// <summary>
		/// MaxZIndex 7 gives zScaleFactor 1/10 = 0.1. Adjacent layers stay apart only while
		/// zScaleFactor exceeds the ten-step spread of one layer, that is, while MaxZIndex+3 stays
		/// below about 104,857.
		/// </summary>
		protected void InitZConstants(GA_PatternData pattern)
		{

			float maxii = ((float)pattern.Converter.MaxZIndex + 3);
			zScaleFactor = 1 / maxii;
		}
		#endregion

		#region scene size
		/// <summary>
		/// Unions the 3D bounds of the given buffers, starting from inverted extremes. An empty
		/// list leaves that sentinel in place, and GetSceneSize then reports 0.
		/// </summary>
		protected void UpdateSceneSize(List<IPhxDX11RenderingBuffer> allBuffers) 
        {
            minScene = new FloatVector3d(float.MaxValue, float.MaxValue, float.MaxValue);
            maxScene = new FloatVector3d(float.MinValue, float.MinValue, float.MinValue);
            FloatVector3d tmpMin = new FloatVector3d();
            FloatVector3d tmpMax = new FloatVector3d();
			foreach (IPhxDX11RenderingBuffer buffer in allBuffers)
			{
				buffer.SurroundingCube(ref tmpMin, ref tmpMax);
                minScene = FloatVector3d.Min(minScene, tmpMin);
                maxScene = FloatVector3d.Max(maxScene, tmpMax);
			}
			// Padding adds 1 on each side: content X 0..100 becomes -1..101, a width of 102.
			if (minScene.X <= maxScene.X && minScene.Y <= maxScene.Y)
			{
				// If there is content, let the bounding box be a tiny bit larger than the scene...
				minScene.X--;
				maxScene.X++;
				minScene.Y--;
				maxScene.Y++;
			}
		}
		#endregion


        /// <summary>
        /// Per-point data collected for one element before it is copied into the GPU control-point
        /// struct. The incoming and outgoing fields describe the curve entering and leaving the
        /// point.
        /// </summary>
        protected struct ControlPointInfo
        {
			/// <summary>
			/// LineWidthRight is always set to 1 - LineWidthLeft, before any multigauge doubling.
			/// </summary>
			public float LineWidthLeft;
			public float LineWidthRight;
			public float PatternU;
			public float LightnessAtPoint;
			public float LightnessIncomming;
			public float LightnessOutgoing;
			/// <summary>
			/// Swapped with OutgoingZ when the element was generated in reverse order.
			/// </summary>
			public float IncommingZ;
			public float OutgoingZ;
			/// <summary>
			/// Element whose KeIndex and colour the point receives.
			/// </summary>
			public GA_KnittingElementLoopTuckFloat Ke;
		}
	}
}
