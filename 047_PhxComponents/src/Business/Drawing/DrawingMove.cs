/*
 * A drawing with exactly two graspers that produces no hit spans and only stores three move
 * settings: mode, direction and range. Each setter raises a change notification for its own
 * property, and only when the new value differs, so assigning the current value again is silent.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using System.Collections.Generic;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Represents a DrawingMove
	/// </summary>
	internal sealed class DrawingMove : Business.Drawing.Drawing
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingMove"/> class.
		/// </summary>
		public DrawingMove()
		{
			ThicknessMode = ThicknessMode.Auto;
			ThicknessAdjustment = Adjustment.Centered;
			ParityModeX = Parity.Undefined;
			ParityModeY = Parity.Undefined;
		}

		#endregion Constructor

		#region Properties

		public override bool HasFixedNumberOfGraspers => true;

		public override int MaxGraspers => 2;

		protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
		{
			// A new empty dictionary is built on every read, so no grasper position ever yields a
			// hit span and callers never receive a shared instance.
			get { return new Dictionary<int, List<PhxSpan<int>>>(); }
		}

		#endregion Properties

		#region Methods

		public override bool CanResetSettings()
		{
			// Settings can never be reset, which matches the empty LoadDefaultSettings below.
			return false;
		}

		internal override void LoadDefaultSettings()
		{
		}

		#region MoveMode MoveMode

		/// <summary>
		/// Gets or sets the move mode.
		/// </summary>
		public MoveMode MoveMode
		{
			get { return moveMode; }
			set
			{
				if (MoveMode != value)
				{
					moveMode = value;
					OnChanged(DrawingProperty.DrawingMoveMoveMode);
				}
			}
		}

		#endregion MoveMode MoveMode

		#region MoveDirection MoveDirection

		/// <summary>
		/// Gets or sets the move direction.
		/// </summary>
		public MoveDirection MoveDirection
		{
			get { return moveDirection; }
			set
			{
				if (MoveDirection != value)
				{
					moveDirection = value;
					OnChanged(DrawingProperty.DrawingMoveMoveDirection);
				}
			}
		}

		#endregion MoveDirection MoveDirection

		#region MoveRange MoveRange

		public MoveRangeKindUi MoveRange
		{
			get { return moveRange; }
			set
			{
				if (MoveRange != value)
				{
					moveRange = value;
					OnChanged(DrawingProperty.DrawingMoveMoveRange);
				}
			}
		}

		#endregion MoveRange MoveRange

		#endregion Methods

		#region Fields

		private MoveMode moveMode;
		private MoveDirection moveDirection;
		/// <summary>
		/// The range starts at SegmentRow, while mode and direction start at their enum defaults.
		/// </summary>
		private MoveRangeKindUi moveRange = MoveRangeKindUi.SegmentRow;
		#endregion Fields
	}
}
