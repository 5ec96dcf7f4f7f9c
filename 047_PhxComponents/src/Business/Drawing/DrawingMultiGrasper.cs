/*
 * Base for drawings with any number of graspers laid out in pixel space, where BlockSize gives the
 * pixel size of one pattern cell. Subclasses keep per-segment pixel points, convert curve pixels
 * to cells and back with the two helpers, and insert graspers between existing ones. The
 * dashed-line counts and the closed and filled flags are plain settings that raise their own
 * change notification only when the value differs.
 */
using Phx.Components.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Represents a DrawingMultiGrasper
	/// </summary>
	public abstract class DrawingMultiGrasper : DrawingRasterer
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingMultiGrasper"/> class.
		/// </summary>
		protected DrawingMultiGrasper()
			: base()
		{
			BlockSize = new Dimension<int>(2, 2);
		}

		#endregion Constructor

		#region Properties

		#region Dimension<int> BlockSize

		public Dimension<int> BlockSize
		{
			get { return blockSize; }
			set
			{
				if (blockSize != value)
				{
					blockSize = value;
					OnChanged(DrawingProperty.BlockSize);
				}
			}
		}

		#endregion Dimension<int> BlockSize

		public override Position<int> CenterPoint => Position<int>.Empty; // no center point needed

		#region int Dots

		[Category("Dashed line")]
		public int Dots
		{
			get { return dots; }
			set
			{
				if (dots != value)
				{
					dots = value;
					OnChanged(DrawingProperty.DrawingMultiGrasperDots);
				}
			}
		}

		#endregion int Dots

		public override PatternData.EdgingType EdgingMode
		{ get => PatternData.EdgingType.Overlaid; set { } } // always overlaid

		public override bool HasFixedNumberOfGraspers => false;

		#region bool IsClosed

		[Category("Other")]
		[Description("Closes the multi grasper drawing (Line between first and last point)")]
		public bool IsClosed
		{
			get { return isClosed; }
			set
			{
				if (isClosed != value)
				{
					isClosed = value;
					OnChanged(DrawingProperty.DrawingMultiGrasperIsClosed);
				}
			}
		}

		#endregion bool IsClosed

		#region IsFilled

		[Category("Other")]
		[Description("Filled multi grasper drawing")]
		public bool IsFilled
		{
			get { return isFilled; }
			set
			{
				if (isFilled != value)
				{
					isFilled = value;
					OnChanged(DrawingProperty.DrawingMultiGrasperIsFilled);
				}
			}
		}

		#endregion IsFilled

		public override int MaxGraspers => int.MaxValue;

		/// <summary>
		/// Position where the new Grasper should be for callback
		/// </summary>
		public Position<int>[] PotentialNewGraspers
		{ get; internal set; }

		#region Position<int>[][] SegementPixelPoints
		public Position<int>[][] SegementPixelPoints
		{
			get
			{
				// Until set, each read returns a new array holding one empty segment, so loops see
				// a single segment with no points rather than null; that fallback is not stored.
				return segementPixelPoints ?? new List<Position<int>[]>() { new List<Position<int>>().ToArray() }.ToArray();
			}
			set
			{
				segementPixelPoints = value;
			}
		}
		#endregion Position<int>[][] SegementPixelPoints

		#region int Spaces

		[Category("Dashed line")]
		public int Spaces
		{
			get { return spaces; }
			set
			{
				if (spaces != value)
				{
					spaces = value;
					OnChanged(DrawingProperty.DrawingMultiGrasperSpaces);
				}
			}
		}

		#endregion int Spaces
		#endregion Properties

		#region Methods
		public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
		{
			// Each offset unit is one block, so offset (1,-2) with 2x2 blocks moves every pixel
			// point by (2,-4) before the base moves hit spans and graspers.
			for (var i = 0; i < SegementPixelPoints.Length; i++)
			{
				var positions = SegementPixelPoints[i];
				for (var j = 0; j < positions.Length; j++)
				{
					var position = positions[j];
					position.X = position.X + offsetX * BlockSize.Width;
					position.Y = position.Y + offsetY * BlockSize.Height;
					// The shifted point is written back into the segment array, so the change
					// holds even if Position<int> is a value type.
					positions[j] = position;
				}
			}

			return base.MoveHitSpansAndGraspers(offsetX, offsetY);
		}

		/// <summary>
		/// Integer division maps each pixel to its cell and the set drops duplicates, e.g. pixels
		/// (4,2) and (5,3) with 2x2 blocks both become cell (2,1); without the sign filter, -1
		/// would truncate into cell 0.
		/// </summary>
		protected HashSet<Position<int>> ConvertToPatternPositions(List<Position<int>> allCurvePointsPixels)
		{
			// Points with a negative X or Y are dropped, as they lie outside the pattern.
			return allCurvePointsPixels.Where(a => a.Y >= 0 && a.X >= 0).Select(a => new Position<int>(a.X / BlockSize.Width, a.Y / BlockSize.Height)).ToHashSet();
		}

		protected Position<int> ConvertToPixelPositions(Position<int> curvePointInPattern)
		{
			// Returns the cell's centre pixel, so with 2x2 blocks cell (2,1) maps to (5,3), which
			// ConvertToPatternPositions maps back to (2,1).
			return new Position<int>(curvePointInPattern.X * BlockSize.Width + BlockSize.Width / 2, curvePointInPattern.Y * BlockSize.Height + BlockSize.Height / 2);
		}

		#endregion Methods

		#region Fields

		private Dimension<int> blockSize;
		private int dots = 1;
		private bool isClosed;
		private bool isFilled;
		private Position<int>[][] segementPixelPoints;
		private int spaces;
		#endregion Fields

		#region Support classes

		public abstract void CreateGrasperBetweenGraspers(int grasperIndex, bool isInsertAfter);

		#endregion Support classes
	}
}
