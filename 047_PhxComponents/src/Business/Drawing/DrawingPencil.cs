/*
 * Freehand drawing that turns its grasper trail into hit spans, either as a line through
 * consecutive graspers in line rendering mode or as one element stamp per grasper otherwise.
 * Changing the element size switches between these modes. OnChanged moves the current span caches
 * into a backup; when graspers have been appended since, the next render restores it and draws
 * only from the last previously rendered grasper onward instead of starting over.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Represents a DrawingPencil
	/// </summary>
	public class DrawingPencil : Drawing
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingPencil"/> class.
		/// </summary>
		public DrawingPencil()
					: base()
		{
			ShowGraspers = false;
			CanOverlapsDrawingElements = false;
		}

		#endregion Constructor

		#region Properties

		#region bool CanMoveGraspers

		public bool CanMoveGraspers
		{
			get { return canMoveGraspers; }
			// There is no equality check: every assignment raises a change, which also backs up
			// and clears the caches.
			set { canMoveGraspers = value; OnChanged(DrawingProperty.DrawingPencilCanMoveGraspers); }
		}

		#endregion bool CanMoveGraspers

		public override Position<int> CenterPoint => Position<int>.Empty;

		public override bool HasFixedNumberOfGraspers => false;

		public override ushort HeightOfDrawingElement
		{
			get
			{
				return (ushort)SizeOfDrawingElement.Height;
			}
			set
			{
				if (SizeOfDrawingElement.Height != value)
				{
					// Assigning SizeOfDrawingElement already runs that setter's mode switch; this
					// block then also toggles ShowGraspers, but only when both sides exceed 1 or
					// both equal 1, so a mixed size such as 3x1 keeps the size setter's result and
					// leaves ShowGraspers as it was.
					SizeOfDrawingElement = new Dimension<int>(SizeOfDrawingElement.Width, value);
					if (SizeOfDrawingElement.Width > 1 && SizeOfDrawingElement.Height > 1)
					{
						CanMoveGraspers = true;
						IsLineRendering = false;
						ShowGraspers = true;
					}
					else if (SizeOfDrawingElement.Width == 1 && SizeOfDrawingElement.Height == 1)
					{
						CanMoveGraspers = false;
						IsLineRendering = true;
						ShowGraspers = false;
					}

					OnChanged(DrawingProperty.DrawingHeightOfDrawingElement);
				}
			}
		}

		#region bool IsLineRendering

		public bool IsLineRendering
		{
			get { return isLineRendering; }
			set { isLineRendering = value; OnChanged(DrawingProperty.DrawingPencilIsLineRendering); }
		}

		#endregion bool IsLineRendering

		public override int MaxGraspers => 0;

		[Category("Other")]
		[Description("Parity mode defining even or odd width")]
		public override Parity ParityModeX
		{ get => Parity.Undefined; set { } } // always undefined for DrawingPencil's

		[Category("Other")]
		[Description("Parity mode defining even or odd height")]
		public override Parity ParityModeY
		{ get => Parity.Undefined; set { } } // always undefined for DrawingPencil's

		public override Dimension<int> SizeOfDrawingElement
		{
			get
			{
				return base.SizeOfDrawingElement;
			}
			set
			{
				if (base.SizeOfDrawingElement != value)
				{
					base.SizeOfDrawingElement = value;
					// Either side above 1 selects stamping, exactly 1x1 selects line rendering,
					// and any other size, such as 0x1, leaves both flags unchanged.
					if (base.SizeOfDrawingElement.Width > 1 || base.SizeOfDrawingElement.Height > 1)
					{
						CanMoveGraspers = true;
						IsLineRendering = false;
					}
					else if (base.SizeOfDrawingElement.Width == 1 && base.SizeOfDrawingElement.Height == 1)
					{
						CanMoveGraspers = false;
						IsLineRendering = true;
					}

					OnChanged(DrawingProperty.DrawingSizeOfDrawingElement);
				}
			}
		}

		public override ushort WidthOfDrawingElement
		{
			get
			{
				return (ushort)SizeOfDrawingElement.Width;
			}
			set
			{
				if (SizeOfDrawingElement.Width != value)
				{
					SizeOfDrawingElement = new Dimension<int>(value, SizeOfDrawingElement.Height);
					if (SizeOfDrawingElement.Width > 1 && SizeOfDrawingElement.Height > 1)
					{
						CanMoveGraspers = true;
						IsLineRendering = false;
						ShowGraspers = true;
					}
					else if (SizeOfDrawingElement.Width == 1 && SizeOfDrawingElement.Height == 1)
					{
						CanMoveGraspers = false;
						IsLineRendering = true;
						ShowGraspers = false;
					}

					OnChanged(DrawingProperty.DrawingWidthOfDrawingElement);
				}
			}
		}

		protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
		{
			get
			{
				if (UseStartPointAsSingleHitPoint)
				{
					var singleGrasperPoint = new Dictionary<int, List<PhxSpan<int>>>();
					if (graspers.Count > 0)
					{
						var renderer = new SpanRenderer(graspers[0], graspers[0], singleGrasperPoint);
						renderer.Render(graspers[0].X, graspers[0].Y);
					}

					return singleGrasperPoint;
				}

				var renderCache = false;
				Dictionary<int, List<PhxSpan<int>>> cache;
				// A backup is restored only if graspers were added since it was taken; its (None,
				// None) cache, when present, becomes the render target, so the spans already in it
				// are rendered onto rather than rebuilt.
				if (Count > backUpCountOfGraspers && backUpCaches != null)
				{
					Caches = backUpCaches;
					backUpCaches = null;
					if (Caches.ContainsKey(Tuple.Create(HalfGaugeType.None, HalfGaugeType.None)))
					{
						renderCache = true;
						cache = Caches[Tuple.Create(HalfGaugeType.None, HalfGaugeType.None)];
					}
					else
					{
						cache = new Dictionary<int, List<PhxSpan<int>>>(); // new caching
					}
				}
				else
				{
					cache = new Dictionary<int, List<PhxSpan<int>>>(); // new caching
				}

				// With no grasper or zero thickness, the possibly restored cache is returned
				// without rendering.
				if (Count < 1)
				{
					return cache;
				}

				if (Thickness == 0)
				{
					return cache;
				}

				var sr = new SpanRenderer(cache, this);
				// The element count is rebuilt below by summing every span in the cache, including
				// reused ones.
				CountOfDrawingElements = 0;
				if (Count < 2)
				{
					sr.Render(graspers[0].X, graspers[0].Y, ThicknessMode);
				}
				else
				{
					var graspersOrdered = graspers.ToArray();
					var index = 0;
					// Rendering resumes at the last grasper already in the cache so the segment
					// joining it to the first new grasper is drawn: with 5 graspers backed up and
					// 8 now, index starts at 4 and line mode draws segments 4-5, 5-6 and 6-7.
					if (renderCache && Count > backUpCountOfGraspers && backUpCountOfGraspers > 0)
					{
						index = backUpCountOfGraspers - 1;
					}

					// In stamping mode the starting grasper is stamped here and each following one
					// inside the loop; line mode draws only the segments between them.
					if (!IsLineRendering)
					{
						sr.Render(graspersOrdered[index].X, graspersOrdered[index].Y, ThicknessMode);
					}

					while (index + 1 < Count)
					{
						var line0 = graspersOrdered[index];
						var line1 = graspersOrdered[index + 1];
						if (!IsLineRendering)
						{
							sr.Render(line1.X, line1.Y, ThicknessMode);
						}
						else
						{
							sr.RenderLine(line0, line1);
						}

						index++;
					}
				}

				if (HalfGaugeColumns == HalfGaugeType.Variable || HalfGaugeRows == HalfGaugeType.Variable)
				{
					CalculateHalfGauge(ref cache);
				}

				HitPointsBoundingLeft = sr.MostLeft;
				// Right and top are widened by the element size minus one, so for a 3x3 element a
				// right-most renderer value of 10 gives a right bound of 12.
				HitPointsBoundingRight = sr.MostRight + WidthOfDrawingElement - 1;
				HitPointsBoundingBottom = sr.MostBottom;
				HitPointsBoundingTop = sr.MostTop + HeightOfDrawingElement - 1;

				foreach (var v in cache.Values)
				{
					foreach (var l in v)
					{
						CountOfDrawingElements += l.Count;
					}
				}

				return cache;
			}
		}
		#endregion Properties

		#region Methods

		public override bool CanResetSettings()
		{
			return false;
		}

		internal override void LoadDefaultSettings()
		{
		}

		protected void BackUpAndClearCaches()
		{
			// The backup is overwritten even when Caches is null, but the grasper count is
			// recorded and the caches cleared only for a non-null cache.
			backUpCaches = Caches;
			if (Caches != null)
			{
				backUpCountOfGraspers = Count;
				Caches = null;
			}
		}

		protected override void OnChanged(DrawingProperty propertyName)
		{
			// Caches are backed up only when present, so an existing backup survives further
			// changes made while no cache is set.
			if (Caches != null)
			{
				BackUpAndClearCaches();
			}

			FireChanged(propertyName);
		}

		#endregion Methods
		#region Fields

		private bool canMoveGraspers;
		private Dictionary<Tuple<HalfGaugeType, HalfGaugeType>, Dictionary<int, List<PhxSpan<int>>>> backUpCaches;
		private int backUpCountOfGraspers;
		/// <summary>
		/// Line rendering is the initial mode, before any size setter runs.
		/// </summary>
		private bool isLineRendering = true;
        #endregion Fields
    }
}
