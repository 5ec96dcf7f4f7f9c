/*
 * Move tool in which grasper 0 is the source position and grasper 1 is the destination. Its hit
 * points mark a block, the size of the points to move, placed at the destination. Assigning
 * CloudOfPointsToMove recomputes the source dimension as the bounding box of that cloud, and both
 * source-dimension setters mirror the value into the base field ade. AddGrasper and
 * AddTemporaryGrasper reject points that lie outside the current filter or the active state.
 * CalculateHitPoints rebuilds the dimension from the cloud before every calculation; when there
 * are no graspers it builds a separate native matrix instead.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
	public class Drawing2Move : Drawing2, IDrawing2Move
	{
		private MoveModeKind Default_MoveMode;

		private bool Default_DoClearSource;

		private bool Default_IsMovingOnlyFormData;

		private Dimension<int> sourceDimension;

		private MoveModeKind moveMode;

		private bool doClearSource;

		private MoveRangeKindUi moveRangeUi;

		private MoveRangeKindCalculation moveRangeCalculation;

		private Position<int>[] cloudOfPointsToMove;

		private bool isMovingOnlyFormData;

		private bool isShowRacking;

		public virtual Position<int> DestinationPosition
		{
			get
			{
				// With only one grasper, the destination reads as the source, so both properties
				// return the same position until a second point exists.
				if (graspers.Count > 1)
				{
					return graspers[1];
				}
				return (graspers.Count > 0) ? graspers[0] : Position<int>.Empty;
			}
			set
			{
				// This compares against the getter. With one grasper, a destination equal to the
				// source counts as no change and adds nothing: for example, graspers [(3,4)] with
				// value (3,4) leaves the list at one entry.
				if (DestinationPosition != value)
				{
					if (graspers.Count == 0)
					{
						// An empty placeholder fills slot 0 so that the new point lands in slot 1
						// as the destination.
						graspers.Add(Position<int>.Empty);
					}
					if (graspers.Count == 1)
					{
						// Goes through AddGrasper, so the bounds checks and column pinning apply;
						// they may reject the point or change its Y.
						AddGrasper(ref value);
					}
					else if (graspers.Count == 2)
					{
						// An existing destination is replaced directly in its slot, and this
						// branch requests a new hit-point calculation itself.
						graspers[1] = value;
						TriggerCalculationOfHitPoints();
					}
					OnPropertyChanged("DestinationPosition");
					base.FireDrawingPropertyChanged(Drawing2PropertyKind.Move_DestinationPosition);
				}
			}
		}

		public virtual Position<int> SourcePosition
		{
			get
			{
				return (graspers.Count > 0) ? graspers[0] : Position<int>.Empty;
			}
			set
			{
				if (SourcePosition != value)
				{
					if (graspers.Count == 0)
					{
						AddGrasper(ref value);
					}
					else
					{
						// An existing source is overwritten directly, without AddGrasper's checks
						// and without triggering a hit-point calculation.
						graspers[0] = value;
					}
					OnPropertyChanged("SourcePosition");
					base.FireDrawingPropertyChanged(Drawing2PropertyKind.Move_SourcePosition);
				}
			}
		}

		public virtual Dimension<int> SourceDimension
		{
			get
			{
				return sourceDimension;
			}
			set
			{
				if (sourceDimension != value)
				{
					sourceDimension = value;
					// ade is kept equal to the source dimension. This setter raises only the
					// drawing-specific change, not OnPropertyChanged.
					ade = value;
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_SourceDimension);
				}
			}
		}

		public virtual MoveModeKind MoveMode
		{
			get
			{
				return moveMode;
			}
			set
			{
				if (moveMode != value)
				{
					moveMode = value;
					OnPropertyChanged("MoveMode");
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_MoveMode);
				}
			}
		}

		public virtual bool DoClearSource
		{
			get
			{
				return doClearSource;
			}
			set
			{
				if (doClearSource != value)
				{
					doClearSource = value;
					OnPropertyChanged("DoClearSource");
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_DoClearSource);
				}
			}
		}

		public virtual MoveRangeKindUi MoveRangeUi
		{
			get
			{
				return moveRangeUi;
			}
			set
			{
				if (moveRangeUi != value)
				{
					moveRangeUi = value;
					raise_PropertyChanged(this, new PropertyChangedEventArgs("MoveRangeUi"));
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_MoveRangeUi);
				}
			}
		}

		public virtual MoveRangeKindCalculation MoveRangeCalculation
		{
			get
			{
				return moveRangeCalculation;
			}
			set
			{
				if (moveRangeCalculation != value)
				{
					moveRangeCalculation = value;
					OnPropertyChanged("MoveRangeCalculation");
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_MoveRangeCalculation);
				}
			}
		}

		public virtual bool IsMovingOnlyFormData
		{
			get
			{
				return isMovingOnlyFormData;
			}
			set
			{
				if (isMovingOnlyFormData != value)
				{
					isMovingOnlyFormData = value;
					OnPropertyChanged("IsMovingOnlyFormData");
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_IsMovingOnlyFormData);
				}
			}
		}

		public virtual bool IsShowRacking
		{
			get
			{
				return isShowRacking;
			}
			set
			{
				// Stored without a change check and without any notification.
				isShowRacking = value;
			}
		}

		public virtual Position<int>[] CloudOfPointsToMove
		{
			get
			{
				return cloudOfPointsToMove;
			}
			set
			{
				// Arrays are compared by reference, so reassigning the same array after editing
				// its elements changes nothing and leaves the source dimension as it was.
				if (cloudOfPointsToMove != value)
				{
					cloudOfPointsToMove = value;
					// Recomputed before the notifications, so listeners already see the new source
					// dimension.
					Create_SourceDimension_From_CloudOfPointsToMove();
					OnPropertyChanged("CloudOfPointsToMove");
					FireDrawingPropertyChanged(Drawing2PropertyKind.Move_CloudOfPointsToMove);
				}
			}
		}

		public override int MaxGraspers => 2;

		public override bool HasFixedNumberOfGraspers => true;

		public Drawing2Move()
			: base(DrawingToolKind.Move)
		{
			// Default_MoveMode = MoveModeKind.INSERT; (other version: MoveModeKind holds no INSERT)
			Default_DoClearSource = true;
			Default_IsMovingOnlyFormData = false;
			// The source dimension starts at one by one. ade is not set here, only through the
			// source-dimension setters.
			Dimension<int> dimension = new Dimension<int>(1, 1);
			sourceDimension = dimension;
			moveMode = Default_MoveMode;
			doClearSource = Default_DoClearSource;
			// moveRangeUi = MoveRangeKindUi.DATA; (other version: MoveRangeKindUi holds no DATA)
			// moveRangeCalculation = MoveRangeKindCalculation.RECORD; (other version: MoveRangeKindCalculation holds no RECORD)
			isMovingOnlyFormData = Default_IsMovingOnlyFormData;
		}

		public override void ResetOptions()
		{
			BeginInit();
			MoveMode = Default_MoveMode;
			DoClearSource = Default_DoClearSource;
			IsMovingOnlyFormData = Default_IsMovingOnlyFormData;
			EndInit();
		}

		public override bool CanResetDefaultOptions()
		{
			// True when any option that ResetOptions restores differs from its default. The two
			// methods agree only while both cover the same three options.
			return moveMode != Default_MoveMode || doClearSource != Default_DoClearSource || isMovingOnlyFormData != Default_IsMovingOnlyFormData;
		}

		public override bool AddGrasper(ref Position<int> position)
		{
			// In Column mode a point is pinned to row 0, so only the column counts; this also
			// changes the caller's value through ref.
			if (MoveRangeCalculation == MoveRangeKindCalculation.Column)
			{
				position.Y = 0;
			}
			// Each bounds check is skipped when its object is null. Indices are zero-based, so
			// with a filter of 10 rows Y = 10 is rejected and Y = 9 passes. Negative values are
			// not rejected here.
			if (CurrentFilter != null && (position.Y >= CurrentFilter.NrOfRows || position.X >= CurrentFilter.NrOfColumns))
			{
				return false;
			}
			if (currentActiveState != null && (position.Y >= currentActiveState.NrOfRows || position.X >= currentActiveState.NrOfNeedles))
			{
				return false;
			}
			return base.AddGrasper(ref position);
		}

		public override bool AddTemporaryGrasper(ref Position<int> position)
		{
			// Applies the same pinning and bounds checks as AddGrasper before the base temporary
			// grasper is added.
			if (MoveRangeCalculation == MoveRangeKindCalculation.Column)
			{
				position.Y = 0;
			}
			if (CurrentFilter != null && (position.Y >= CurrentFilter.NrOfRows || position.X >= CurrentFilter.NrOfColumns))
			{
				return false;
			}
			if (currentActiveState != null && (position.Y >= currentActiveState.NrOfRows || position.X >= currentActiveState.NrOfNeedles))
			{
				return false;
			}
			return base.AddTemporaryGrasper(ref position);
		}

		protected unsafe override void CalculateHitPoints()
		{
			if (graspers.Count > 0)
			{
				// The dimension is rebuilt from the cloud on every call, replacing any value set
				// through SourceDimension.
				Create_SourceDimension_From_CloudOfPointsToMove();
				if (SourceDimension.Height == 0 && SourceDimension.Width == 0)
				{
					// With no points to move, the method returns before the change event and
					// leaves the existing hit points untouched.
					return;
				}
				CreateCloudOfPoints();
				CalculateHitPointsAlgorithm();
				UpdateHitPointsBoundingRectangle();
			}
			else
			{
				// With no graspers, a raw native block is allocated and handed to Module1.wh. If
				// that call throws, the finally block frees the memory because isConstructed is
				// still false.
				CHitPointMatrix* matrixMemory = (CHitPointMatrix*)Module1.@new(48uL);
				CHitPointMatrix* hitPoints;
				bool isConstructed = false;
				try
				{
					if (matrixMemory != null)
					{
						hitPoints = Module1.wh(matrixMemory, 1, 1, HitPointMatrixProvider.HPMP_CLOUD_OF_POINTS_ELEMENT);
						isConstructed = true;
					}
					else
					{
						// A failed allocation leaves hitPoints null, and null is what gets stored
						// in cloudOfPoints.
						hitPoints = null;
						isConstructed = true;
					}
				}
				finally
				{
					if (!isConstructed)
					{
						Module1.delete(matrixMemory, 48uL);
					}
				}
				InitKwLayerInMatrix(hitPoints);
				cloudOfPoints.HitPoints = hitPoints;
			}
			// Raised both after a computed matrix and after the no-grasper matrix.
			raise_CloudOfPointsChanged(this, null);
		}

		protected unsafe override void CalculateHitPointsAlgorithm()
		{
			// Skipped when the destination or the dimension has a negative component. With one
			// grasper the destination is the source, so the block is marked at the source.
			if (DestinationPosition.Y >= 0 && DestinationPosition.X >= 0 && sourceDimension.Height >= 0 && sourceDimension.Width >= 0)
			{
				Position<int> destinationPosition = DestinationPosition;
				HitPointMatrixHelper.SetDrawingElementAreaInMatrix(cloudOfPoints.HitPoints, destinationPosition, sourceDimension);
			}
		}

		protected unsafe override void UpdateHitPointsBoundingRectangle()
		{
			int countOfHitPoints = 0;
			int countOfDrawingElements = 0;
			Dimension<int> dimension = SourceDimension;
			CreateHitPointsBoundingRect(dimension);
			// The counts are read back from the matrix after the bounding rectangle has been built
			// from the source dimension, and are then published through the count properties.
			HitPointMatrixHelper.GetCountOfDrawingElementsAndHitPointsInMatrix(cloudOfPoints.HitPoints, ref countOfDrawingElements, ref countOfHitPoints);
			CountOfDrawingElements = countOfDrawingElements;
			CountOfHitPoints = countOfHitPoints;
		}

		/// <summary>
		/// The source size is the extent of the points to move, 0 by 0 when there are none.
		/// </summary>
		private void Create_SourceDimension_From_CloudOfPointsToMove()
		{
			if (cloudOfPointsToMove == null || cloudOfPointsToMove.Length == 0)
			{
				// Uses the internal setter, so this change raises no property notifications.
				SetSourceDimensionInternal(new Dimension<int>(0, 0));
				return;
			}
			int left = int.MaxValue;
			int top = int.MaxValue;
			int right = int.MinValue;
			int bottom = int.MinValue;
			foreach (Position<int> position in cloudOfPointsToMove)
			{
				left = Math.Min(left, position.X);
				top = Math.Min(top, position.Y);
				right = Math.Max(right, position.X);
				bottom = Math.Max(bottom, position.Y);
			}
			// Example: points (2,5), (4,3) and (3,7) give left 2, right 4, top 3 and bottom 7, so
			// the width is 4-2+1 = 3 and the height is 7-3+1 = 5. A single point gives one by one.
			SetSourceDimensionInternal(new Dimension<int>(right - left + 1, bottom - top + 1));
		}

		private void SetSourceDimensionInternal(Dimension<int> dimension)
		{
			// Keeps sourceDimension and ade in step the same way the public setter does, but
			// raises no notification.
			if (sourceDimension != dimension)
			{
				sourceDimension = dimension;
				ade = dimension;
			}
		}
	}
}
