/*
 * Lays out a row of copies of one drawing element. A start position plus a repeated offset give
 * the grasper positions, and each grasper marks the element's area in the native hit-point matrix.
 * AddGrasper, AddTemporaryGrasper and MoveGrasper mostly change only StartPosition or Offset.
 * CalculateHitPoints then rebuilds the grasper list through CalculateGraspers, fills the matrix
 * and updates the bounding rectangle and counts. In manual mode single graspers are pinned in
 * graspersManualMoved, which is indexed like graspers and holds InvalidPosition where no pin
 * exists. Moving StartPosition shifts every pin by the same amount.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Filters;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native.Drawing
{
    public class Drawing2MultiCopy : Drawing2, IDrawing2MultiCopy
    {
        #region Fields
        /// <summary>
        /// Sentinel stored in graspersManualMoved for a grasper with no hand-placed position.
        /// CalculateGraspers and CalculateHitPointsAlgorithm then use the computed position
        /// instead.
        /// </summary>
        private Position<int> InvalidPosition = new Position<int>(Int32.MinValue, Int32.MinValue);
        /// <summary>
        /// Defaults that ResetOptions restores and CanResetDefaultOptions compares against. Offset
        /// and StartPosition have no default here and a reset leaves them untouched.
        /// </summary>
        private bool Default_IsManualGrasperMoving = false;
        private bool Default_IsInsertOutsideFormLeft = false;
        private bool Default_IsInsertOutsideFormRight = false;
        private int Default_NumberofCopies = 2;
        private bool isManualGrasperMoving = false;
        private bool isInsertOutsideFormLeft = false;
        private bool isInsertOutsideFormRight = false;
        private int numberOfCopies = 2;
        /// <summary>
        /// Step between neighbouring copies in columns and rows; copy i sits at StartPosition + i *
        /// Offset unless it is pinned.
        /// </summary>
        private Dimension<int> offset = new Dimension<int>(1, 1);
        private Position<int> startPosition = Position<int>.Empty;
        /// <summary>
        /// Hand-placed positions by grasper index, with InvalidPosition where there is none.
        /// CalculateGraspers appends one entry per grasper it adds, so MoveGrasper and
        /// CalculateHitPointsAlgorithm can index this list alongside graspers.
        /// </summary>
        private List<Position<int>> graspersManualMoved = new List<Position<int>>();
        #endregion

        #region Constructors
        public Drawing2MultiCopy()
            : base(DrawingToolKind.MultiCopy)
        {
        }
        #endregion

        #region Properties

        #region Public
        public virtual System.Boolean IsManualGrasperMoving
        {
            get
            {
                return isManualGrasperMoving;
            }

            set
            {
                if (isManualGrasperMoving != value)
                {
                    isManualGrasperMoving = value;
                    // Leaving manual mode drops every pin, so the next recalculation puts each
                    // copy back on the StartPosition + i * Offset grid. Entries are overwritten
                    // rather than removed, which keeps their indices aligned with graspers.
                    if (!value)
                    {
                        for (int i = 0; i < graspersManualMoved.Count; ++i)
                        {
                            graspersManualMoved[i] = InvalidPosition;
                        }
                    }

                    OnPropertyChanged("IsManualGrasperMoving");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_IsManualGrasperMoving);
                }
            }
        }

        public virtual System.Boolean IsInsertOutsideFormLeft
        {
            get
            {
                return isInsertOutsideFormLeft;
            }

            set
            {
                if (isInsertOutsideFormLeft != value)
                {
                    isInsertOutsideFormLeft = value;
                    base.OnPropertyChanged("IsInsertOutsideFormLeft");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_IsInsertOutsideFormLeft);
                }
            }
        }

        public virtual System.Boolean IsInsertOutsideFormRight
        {
            get
            {
                return isInsertOutsideFormRight;
            }

            set
            {
                if (isInsertOutsideFormRight != value)
                {
                    isInsertOutsideFormRight = value;
                    OnPropertyChanged("IsInsertOutsideFormRight");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_IsInsertOutsideFormRight);
                }
            }
        }

        public virtual System.Int32 NumberOfCopies
        {
            get
            {
                return numberOfCopies;
            }

            set
            {
                if (numberOfCopies != value)
                {
                    numberOfCopies = value;
                    OnPropertyChanged("NumberOfCopies");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_NumberOfCopies);
                }
            }
        }

        public virtual Dimension<int> Offset
        {
            get
            {
                return offset;
            }

            set
            {
                if (offset != value)
                {
                    offset = value;
                    OnPropertyChanged("Offset");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_Offset);
                }
            }
        }

        public virtual Position<int> StartPosition
        {
            get
            {
                return startPosition;
            }

            set
            {
                Position<int> oldValue = value;
                if (StartPosition != oldValue)
                {
                    // Pins are shifted by the difference between the new and the old start before
                    // startPosition is overwritten, because the delta needs the old value. For
                    // example, moving the start from (10,5) to (12,4) moves each pin by (2,-1).
                    MoveManualMovedGraspers(value.X - startPosition.X, value.Y - startPosition.Y);
                    startPosition = value;
                    OnPropertyChanged("StartPosition");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.MultiCopy_StartPosition);
                }
            }
        }
        #endregion

        #region Overwridden
        public override int MaxGraspers
        {
            get
            {
                // With this and HasFixedNumberOfGraspers returning false, the capacity guards in
                // AddGrasper and AddTemporaryGrasper do not reject a grasper for this class.
                return Int32.MaxValue;
            }
        }

        public override System.Boolean HasFixedNumberOfGraspers
        {
            get
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region Methods
        #region Public

        #region Overridden
        #region Public

        /// <summary>
        /// Restores the four options; Offset, StartPosition and the graspers keep their values.
        /// Switching manual moving off here also clears every pin through the property setter.
        /// </summary>
        public override void ResetOptions()
        {
            BeginInit();
            IsManualGrasperMoving = Default_IsManualGrasperMoving;
            NumberOfCopies = Default_NumberofCopies;
            IsInsertOutsideFormLeft = Default_IsInsertOutsideFormLeft;
            IsInsertOutsideFormRight = Default_IsInsertOutsideFormRight;
            EndInit();
        }

        public override System.Boolean CanResetDefaultOptions()
        {
            // True when any of the four options differs from its default; Offset and StartPosition
            // are not compared.
            return !(IsManualGrasperMoving == Default_IsManualGrasperMoving && 
                    NumberOfCopies == Default_NumberofCopies && 
                    IsInsertOutsideFormLeft == Default_IsInsertOutsideFormLeft &&
                    IsInsertOutsideFormRight == Default_IsInsertOutsideFormRight);
        }

        public override System.Boolean AddGrasper(ref Position<int> position)
        {
            if ((HasFixedNumberOfGraspers) && (graspers.Count >= MaxGraspers) && (!IsLastGrasperTheTemporaryGrasper))
            {
                return false;
            }

            // The lowest accepted coordinate is minus the element size, e.g. X of -3 for a width
            // of 3; anything further left or above is refused with false.
            if ((position.X >= -ade.Width) && (position.Y >= -ade.Height))
            {
                // Once a start exists and a grasper is placed, a further click only sets Offset to
                // its distance from the start: start (10,5) and a click at (14,5) give Offset
                // (4,0). The first click sets the start and adds the single grasper that
                // CalculateGraspers later expands.
                if ((StartPosition.X != -1) && (StartPosition.Y != -1) && (graspers.Count != 0))
                {
                    Offset = new Phx.Components.Data.Dimension<int>(position.X - StartPosition.X, position.Y - StartPosition.Y);
                }
                else
                {
                    StartPosition = position;
                    if (graspers.Count == 0)
                    {
                        graspers.Add(position);
                    }
                }

                TriggerCalculationOfHitPoints();
                FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                return (graspers.Count < MaxGraspers);
            }

            return false;
        }

        public override System.Boolean AddTemporaryGrasper(ref Position<int> position)
        {
            if ((HasFixedNumberOfGraspers) && (graspers.Count >= MaxGraspers) && (!isTemporaryGrasperAdded))
            {
                return false;
            }

            if ((position.X >= -ade.Width) && (position.Y >= -ade.Height))
            {
                // Previews the spacing: the temporary position only sets Offset relative to
                // StartPosition and adds no grasper, so the row of copies is rebuilt by the
                // hit-point recalculation.
                Offset = new Phx.Components.Data.Dimension<int>(position.X - StartPosition.X, position.Y - StartPosition.Y);

                TriggerCalculationOfHitPoints();
                FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                return (graspers.Count < MaxGraspers);
            }

            return false;
        }

        public override System.Boolean MoveGrasper(System.Int32 grasperIndex, ref Position<int> position)
        {
            if (grasperIndex < graspers.Count && grasperIndex >= 0)
            {
                // In manual mode the dropped grasper is pinned in both lists while StartPosition
                // and Offset stay unchanged, so the other copies stay where they are.
                if (isManualGrasperMoving) 
                {
                    graspersManualMoved[grasperIndex] = position;
                    graspers[grasperIndex] = position;
                    TriggerCalculationOfHitPoints();
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);                    
                    return true;
                }

                // Dragging the first grasper moves the whole row, since every copy is computed
                // from StartPosition. Handling index 0 here also keeps it out of the division
                // below.
                if (grasperIndex == 0)
                {
                    StartPosition = position;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                    return true;
                }

                // The drag distance is split over the steps from the start to this grasper, and
                // integer division truncates toward zero. For example, start (10,5) with grasper 2
                // dragged to (19,5) gives Offset (9/2, 0) = (4,0).
                var offsetX = (position.X - StartPosition.X) / grasperIndex;
                var offsetY = (position.Y - StartPosition.Y) / grasperIndex;

                // A drag that rounds to (0,0) leaves Offset as it was.
                if ((offsetX != 0) || (offsetY != 0))
                {
                    Offset = new Phx.Components.Data.Dimension<int>(offsetX, offsetY);
                }
                FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        public override System.Boolean MoveHitSpansAndGraspers(System.Int32 offsetX, System.Int32 offsetY)
        {
            if (graspers.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (offsetX == 0 && offsetY == 0)
            {
                return false;
            }

            // Shifting the whole drawing moves only StartPosition. Its setter moves the pins by
            // the same amount, and the copies follow on the next recalculation.
            StartPosition = new Position<int>(
                StartPosition.X + offsetX,
                StartPosition.Y + offsetY);

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
            return true;
        }
        #endregion
        #region Protected
        /// <summary>
        /// Rebuilds graspers from StartPosition and Offset. It adds at least NumberOfCopies
        /// positions, then keeps adding while the next one still lies in the filter or state area,
        /// so the row fills that area. A pin replaces the computed position of its own index, but
        /// later copies are still computed from StartPosition. Trace with start (10,5), Offset
        /// (4,0), two copies and no pins: it adds (10,5) and (14,5), then goes on from (18,5) only
        /// while IsDrawingElementAreaInState accepts it.
        /// </summary>
        protected void CalculateGraspers()
        {
            Position<int> newPosition = StartPosition;

            if (graspersManualMoved.Count > 0 && graspersManualMoved[0] != InvalidPosition)
            {
                newPosition = graspersManualMoved[0];
            }

            // The count is taken before the list is cleared; only the Empty-offset branch uses it.
            var numberOfCopies = graspers.Count;
            var nrOfCopies = NumberOfCopies;

            if (Offset != Dimension<int>.Empty)
            {
                BeginInit();
                graspers.Clear();

                int i = 1;
                while (IsDrawingElementAreaInState(newPosition) || i < nrOfCopies + 1)
                {
                    graspers.Add(newPosition);
                    newPosition.X = (Offset.Width * i) + StartPosition.X;
                    newPosition.Y = (Offset.Height * i) + StartPosition.Y;

                    // An entry kept from an earlier run may hold a pin for index i. Otherwise one
                    // InvalidPosition is appended, so the list ends up as long as graspers.
                    if (i < graspersManualMoved.Count)
                    {
                        if (graspersManualMoved[i] != InvalidPosition)
                        {
                            newPosition = graspersManualMoved[i];
                        }
                    }
                    else
                    {
                        graspersManualMoved.Add(InvalidPosition);
                    }

                    i++;
                }

                EndInit();
            }
            else
            {
                BeginInit();
                // With an Empty offset only the first grasper is kept. CalculateHitPoints calls
                // this method only when graspers is non-empty, so the range from 1 of length Count
                // - 1 is valid.
                graspers.RemoveRange(1, numberOfCopies - 1);
                EndInit();
            }
        }

        protected override void CalculateHitPoints()
        {
            // Rebuilding the copies comes first because the matrix, the hit points and the
            // bounding rectangle are all derived from the rebuilt graspers.
            if (graspers.Count > 0)
            {
                CalculateGraspers();
                CreateCloudOfPoints();
                CalculateHitPointsAlgorithm();
                UpdateHitPointsBoundingRectangle();
            }
            else
            {
                // With no grasper the cloud gets a newly allocated native matrix. The finally
                // block releases that allocation if setup throws before isConstructed is set.
                unsafe
                {
                    CHitPointMatrix* pMatrix = null;
                    CHitPointMatrix* pMatrixObject = (CHitPointMatrix*)Module1.@new(48);
                    bool isConstructed = false;
                    try
                    {
                        if (pMatrixObject != null)
                        {
                            pMatrix = Module1.wh(pMatrixObject, 1, 1, HitPointMatrixProvider.Function);
                        }
                        isConstructed = true;
                    }
                    finally
                    {
                        if (!isConstructed)
                        {
                            Module1.delete(pMatrixObject);
                        }
                    }
                    InitKwLayerInMatrix(pMatrix);
                    cloudOfPoints.HitPoints = pMatrix;
                }
            }

            // Listeners are notified in both branches.
            raise_CloudOfPointsChanged(this, null);
        }

        protected override unsafe void CalculateHitPointsAlgorithm()
        {
            // At most NumberOfCopies elements are marked, capped by both list lengths so neither
            // index runs past its list. A pinned index marks its pin instead of the grasper
            // position.
            var count = NumberOfCopies;

            if (count > graspers.Count)
            {
                count = graspers.Count;
            }

            if (count > graspersManualMoved.Count)
            {
                count = graspersManualMoved.Count;
            }

            for (int i = 0; i < count; i++)
            {
                var position = graspers[i];
                var positionToMark = new Phx.Components.Data.Position<int>(position.X, position.Y);

                if (graspersManualMoved[i] != InvalidPosition)
                {
                    positionToMark.X = graspersManualMoved[i].X;
                    positionToMark.Y = graspersManualMoved[i].Y;
                }

                HitPointMatrixHelper.SetDrawingElementAreaInMatrix(cloudOfPoints.HitPoints, positionToMark, ade);
            }

            GC.KeepAlive(this);
        }

        protected virtual System.Boolean IsDrawingElementAreaInState(Position<int> dePos)
        {
            // A filter, when set, is used in place of the active state. The low bounds are strict:
            // with a width of 3, X must be at least -2, so the element overlaps column 0. With
            // neither filter nor state this returns false, and CalculateGraspers stops at
            // NumberOfCopies.
            if (currentFilter != null)
            {
                if ((dePos.X > -ade.Width) &&
                    (dePos.Y > -ade.Height) &&
                    (dePos.X < currentFilter.NrOfColumns) &&
                    (dePos.Y < currentFilter.NrOfRows))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (currentActiveState != null)
            {
                if ((dePos.X > -ade.Width) &&
                    (dePos.Y > -ade.Height) &&
                    (dePos.X < currentActiveState.NrOfNeedles) &&
                    (dePos.Y < currentActiveState.NrOfRows))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }
        
        protected virtual System.Boolean MoveManualMovedGraspers(System.Int32 offsetX, System.Int32 offsetY)
        {
            // Returns false and changes nothing when there are no pins or the shift is zero. Only
            // real pins move; InvalidPosition entries stay as they are.
            if (graspersManualMoved.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (offsetX == 0 && offsetY == 0)
            {
                return false;
            }

            for (int i = 0; i < graspersManualMoved.Count; i++)
            {
                if (graspersManualMoved[i] != InvalidPosition)
                {
                    Position<int> newPosition = graspersManualMoved[i];
                    newPosition.X += offsetX;
                    newPosition.Y += offsetY;
                    graspersManualMoved[i] = newPosition;
                }
            }

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
            return true;
        }

        protected override unsafe void UpdateHitPointsBoundingRectangle()
        {
            // The bounds cover the first min(NumberOfCopies, graspers.Count) graspers, each
            // spanning the element size ade with inclusive right and bottom edges. For example,
            // graspers at X 10 and 14 with a width of 3 give left 10, right 16 and width 7.
            Int32 hitPointsBoundingLeft = Int32.MaxValue;
            Int32 hitPointsBoundingTop = Int32.MaxValue;
            Int32 hitPointsBoundingRight = Int32.MinValue;
            Int32 hitPointsBoundingBottom = Int32.MinValue;

            var numberOfCopies = NumberOfCopies;
            if (NumberOfCopies >= graspers.Count)
            {
                numberOfCopies = Graspers.Count;
            }

            for (int i = 0; i < numberOfCopies; ++i)
            {
                Int32 x = graspers[i].X;
                Int32 y = graspers[i].Y;

                if (hitPointsBoundingLeft > x)
                {
                    hitPointsBoundingLeft = x;
                }

                if (hitPointsBoundingTop > y)
                {
                    hitPointsBoundingTop = y;
                }

                var right = ade.Width + x - 1;
                if (hitPointsBoundingRight < right)
                {
                    hitPointsBoundingRight = right;
                }
                
                var bottom = ade.Height + y - 1;
                if (hitPointsBoundingBottom < bottom)
                {
                    hitPointsBoundingBottom = bottom;
                }
            }

            HitPointsBoundingRectangle = new System.Windows.Int32Rect(
                hitPointsBoundingLeft,
                hitPointsBoundingTop,
                hitPointsBoundingRight - hitPointsBoundingLeft + 1,
                hitPointsBoundingBottom - hitPointsBoundingTop + 1);

            int cdes = 0;
            int cpoihs = 0;

            // The counts are read back from the native matrix, so they reflect what
            // CalculateHitPointsAlgorithm marked.
            HitPointMatrixHelper.GetCountOfDrawingElementsAndHitPointsInMatrix(cloudOfPoints.HitPoints, ref cdes, ref cpoihs);

            CountOfDrawingElements = cdes;
            CountOfHitPoints = cpoihs;
        }
        #endregion

        #endregion
        #endregion
        #endregion
    }
}
