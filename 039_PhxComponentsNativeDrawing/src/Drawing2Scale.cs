/*
 * Maintains a scale drawing tool with a single user grasper, the source position, and works out
 * where the scaled copy of the drawing element sits. Each setter that affects placement (source
 * position, scale factors, fix point, scaled size and offset) calls
 * CalculateAndSetPositionOfScaledElement. That method writes its result into the first internal
 * grasper, exposed as PositionOfScaledElement. Hit testing then reads that position together with
 * SizeOfScaledDrawingElement to mark the scaled area in the native hit-point matrix. Keeping the
 * ratio forces both scale factors to the same magnitude through GetScaleXY_WithSameRatio2, and
 * defaults captured in the constructor drive Reset, ResetOptions and CanResetDefaultOptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
    public class Drawing2Scale : Drawing2, IDrawing2Scale
    {
        /// <summary>
        /// Captured once in the constructor; Reset and ResetOptions restore these values and
        /// CanResetDefaultOptions compares against them, so changing a default here changes what
        /// counts as reset.
        /// </summary>
        private Point Default_ScaleXY;
        private bool Default_IsKeepRatio;
        private ScaleFixPointKind Default_ScaleFixPoint;
        private Dimension<int> Default_SizeOfScaledDrawingElement;
        private Position<int> Default_Offset;

        /// <summary>
        /// Live state: CalculateAndSetPositionOfScaledElement reads the signs of scaleXY directly,
        /// while sizeOfScaledDrawingElement is read through its property, which can fall back to
        /// the unscaled size.
        /// </summary>
        private Point scaleXY;
        private bool isKeepRatio;
        private ScaleFixPointKind scaleFixPoint;
        private Dimension<int> sizeOfScaledDrawingElement;
        private Position<int> offset;

        public Drawing2Scale()
            : base(DrawingToolKind.Scale)
        {
            Default_ScaleXY = new(1, 1);
            Default_IsKeepRatio = false;
            Default_ScaleFixPoint = ScaleFixPointKind.Center;
            // A (0,0) scaled size makes the SizeOfScaledDrawingElement getter return
            // SizeOfDrawingElement, so by default the scaled element is as large as the original.
            Default_SizeOfScaledDrawingElement = new(0, 0);
            Default_Offset = Position<int>.Empty;

#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
#pragma warning disable WPF0110 // Use field safe accessor
            // The fields are assigned directly rather than through the setters, so no
            // recalculation and no change events run during construction.
            scaleXY = Default_ScaleXY;
            isKeepRatio = Default_IsKeepRatio;
            scaleFixPoint = Default_ScaleFixPoint;
            sizeOfScaledDrawingElement = Default_SizeOfScaledDrawingElement;
            offset = Default_Offset;
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
#pragma warning restore WPF0110 // Use field safe accessor
        }

        /// <summary>
        /// Kept as the first internal grasper rather than as a field, so CalculateGraspersInternal
        /// and the hit-point steps see it; the getter returns Position&lt;int&gt;.Empty while the
        /// internal list is empty.
        /// </summary>
        public virtual Position<int> PositionOfScaledElement
        {
            get
            {
                Position<int> result;
                if (graspersInternal.Count > 0)
                {
                    result = graspersInternal[0];
                }
                else
                {
                    result = Position<int>.Empty;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The comparison goes through the getter, so setting Empty on an empty list
                // changes nothing and raises no events; the list is written only when it holds
                // zero or one entry.
                if (PositionOfScaledElement != value)
                {
                    if (graspersInternal.Count == 0)
                    {
                        graspersInternal.Add(value);
                    }
                    else if (graspersInternal.Count == 1)
                    {
                        graspersInternal[0] = value;
                    }
                    OnPropertyChanged(nameof(PositionOfScaledElement));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_PositionOfScaledElement);
                }
            }
        }

        public virtual Position<int> Offset
        {
            get => offset;
            set
            {
                Position<int> newValue = value;
                if (Offset != newValue)
                {
                    // Offset is added after the fix-point placement, so changing it shifts the
                    // scaled element without touching the source grasper.
                    offset = value;
                    CalculateAndSetPositionOfScaledElement();
                    OnPropertyChanged(nameof(Offset));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_Offset);
                }
            }
        }

        /// <summary>
        /// The one user grasper, the upper-left corner of the unscaled element from which the
        /// scaled position is derived; the getter returns Empty when no grasper exists.
        /// </summary>
        public virtual Position<int> SourcePosition
        {
            get
            {
                Position<int> result;
                if (graspers.Count > 0)
                {
                    result = graspers[0];
                }
                else
                {
                    result = Position<int>.Empty;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Position<int> newValue = value;
                if (SourcePosition != newValue)
                {
                    // The first assignment creates the grasper through AddGrasper; later
                    // assignments overwrite index 0.
                    if (graspers.Count == 0)
                    {
                        AddGrasper(ref value);
                    }
                    else
                    {
                        graspers[0] = value;
                    }
                    // Recalculating here keeps PositionOfScaledElement in step, and MoveGrasper
                    // and MoveHitSpansAndGraspers rely on this setter to do so.
                    CalculateAndSetPositionOfScaledElement();
                    OnPropertyChanged(nameof(SourcePosition));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_SourcePosition);
                }
            }
        }

        public virtual Point ScaleXY
        {
            get => scaleXY;
            set
            {
                if (scaleXY != value)
                {
                    Point newValue = value;
                    // With the ratio kept, the request is normalised first, e.g. (3, -1) becomes
                    // (3, -3); if that equals the current factors, the setter returns without
                    // recalculating or raising events.
                    if (isKeepRatio)
                    {
                        newValue = GetScaleXY_WithSameRatio2(newValue);
                        if (scaleXY == newValue)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        value = newValue;
                    }
                    scaleXY = value;
                    // The factor signs decide where the non-centre fix points place the element.
                    CalculateAndSetPositionOfScaledElement();
                    OnPropertyChanged(nameof(ScaleXY));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_ScaleXY);
                }
            }
        }

        public virtual bool IsKeepRatio
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => isKeepRatio;
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The field is set before ScaleXY is assigned, so the ScaleXY setter already sees
                // the ratio as kept; e.g. (2, 1) becomes (2, 2). Turning the flag off leaves the
                // current factors unchanged.
                if (isKeepRatio != value)
                {
                    isKeepRatio = value;
                    if (value)
                    {
                        Point newValue = GetScaleXY_WithSameRatio2(ScaleXY);
                        ScaleXY = newValue;
                    }
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_IsKeepRatio);
                }
            }
        }

        public virtual ScaleFixPointKind ScaleFixPoint
        {
            get => scaleFixPoint;
            set
            {
                if (scaleFixPoint != value)
                {
                    scaleFixPoint = value;
                    CalculateAndSetPositionOfScaledElement();
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_ScaleFixPoint);
                }
            }
        }

        public virtual Dimension<int> SizeOfScaledDrawingElement
        {
            get
            {
                // Any zero width or height, as in the (0,0) default, returns the unscaled
                // SizeOfDrawingElement; e.g. a stored 80x0 still yields the original size. The
                // setter compares against the stored field, not against this fallback.
                if (sizeOfScaledDrawingElement.Width != 0 && sizeOfScaledDrawingElement.Height != 0)
                {
                    return sizeOfScaledDrawingElement;
                }
                return SizeOfDrawingElement;
            }
            set
            {
                if (sizeOfScaledDrawingElement != value)
                {
                    sizeOfScaledDrawingElement = value;
                    CalculateAndSetPositionOfScaledElement();
                    OnPropertyChanged(nameof(SizeOfScaledDrawingElement));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Scale_SizeOfScaledDrawingElement);
                }
            }
        }

        /// <summary>
        /// One grasper only: the source position.
        /// </summary>
        public override int MaxGraspers => 1;

        public override bool HasFixedNumberOfGraspers
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => true;
        }

        public override void ResetOptions()
        {
            // ScaleXY is restored before IsKeepRatio; if the ratio is still kept, (1,1) normalises
            // to itself, so this order gives the same result as the reverse.
            ScaleXY = Default_ScaleXY;
            IsKeepRatio = Default_IsKeepRatio;
            Offset = Default_Offset;
        }

        public override void Reset()
        {
            // base.Reset runs first, then the placement settings. Offset is assigned here and
            // again inside ResetOptions, where the second assignment does nothing because the
            // value already matches.
            base.Reset();
            ScaleFixPoint = Default_ScaleFixPoint;
            SizeOfScaledDrawingElement = Default_SizeOfScaledDrawingElement;
            Offset = Default_Offset;
            ResetOptions();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanResetDefaultOptions()
        {
            // Only the three option values count; the fix point and the scaled size are restored
            // by Reset alone.
            return ScaleXY != Default_ScaleXY || IsKeepRatio != Default_IsKeepRatio || Offset != Default_Offset;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool MoveGrasper(int grasperIndex, ref Position<int> position)
        {
            // Any in-range index returns true, but only index 0 moves anything. It goes through
            // SourcePosition so the scaled position is recalculated; position itself is not
            // modified despite the ref.
            if (grasperIndex < graspers.Count && grasperIndex >= 0)
            {
                if (grasperIndex == 0)
                {
                    SourcePosition = position;
                    return true;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
        {
            if (graspers.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // A zero shift returns false and skips the setter, so no events fire.
            if (offsetX == 0 && offsetY == 0)
            {
                return false;
            }

            // Example: source (10,20) moved by (5,-3) becomes (15,17), and the SourcePosition
            // setter recomputes the scaled position from it.
            Position<int> position = SourcePosition;
            position.X += offsetX;
            position.Y += offsetY;
            SourcePosition = position;
            return true;
        }

        protected override unsafe void CalculateHitPoints()
        {
            // The steps run in this order because CalculateGraspersInternal sets the scaled
            // position, which the bounding rectangle, the cloud of points and the hit algorithm
            // all read.
            if (graspers.Count > 0)
            {
                CalculateGraspersInternal();
                UpdateGraspersInternalBoundingRectangle();
                CreateCloudOfPoints();
                CalculateHitPointsAlgorithm();
                UpdateHitPointsBoundingRectangle();
            }
            else
            {
                // A native CHitPointMatrix block is allocated with Module1.@new and handed to wh
                // with 1, 1 and HitPointMatrixProvider.undefined. flag is set only after wh
                // returns, so the finally block frees the block only when wh throws; otherwise the
                // block ends up in cloudOfPoints.HitPoints.
                CHitPointMatrix* pointMatrix = (CHitPointMatrix*)Module1.@new((ulong)sizeof(CHitPointMatrix));
                bool flag = false;
                try
                {
                    if (pointMatrix != null)
                    {
                        pointMatrix = Module1.wh(
                            pointMatrix,
                            1,
                            1,
                            HitPointMatrixProvider.undefined);
                        flag = true;
                    }
                    else
                    {
                        pointMatrix = null;
                        flag = true;
                    }
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.@delete(pointMatrix);
                    }
                }
                InitKwLayerInMatrix(pointMatrix);
                cloudOfPoints.HitPoints = pointMatrix;
            }
            // Raised on both paths, so listeners are notified whether or not a grasper exists.
            raise_CloudOfPointsChanged(this, null);
        }

        protected override void CalculateGraspersInternal()
        {
            // The only internal grasper of this tool is the scaled position, so recalculating it
            // is all this step needs.
            CalculateAndSetPositionOfScaledElement();
        }

        protected override unsafe void CalculateHitPointsAlgorithm()
        {
            if (graspers.Count > 0)
            {
                Position<int> positionScaled = PositionOfScaledElement;
                Dimension<int> sizeScaled = SizeOfScaledDrawingElement;
                // Marks the rectangle at the scaled position with the scaled size in the hit
                // matrix; the helper's return value is discarded.
                _ = HitPointMatrixHelper.SetDrawingElementAreaInMatrix(cloudOfPoints.HitPoints, positionScaled, sizeScaled);
            }
            GC.KeepAlive(this);
        }

        protected override void UpdateHitPointsBoundingRectangle()
        {
            // Uses the scaled size, so the bounding rectangle matches the area marked by
            // CalculateHitPointsAlgorithm.
            Dimension<int> sizeScaled = SizeOfScaledDrawingElement;
            CreateHitPointsBoundingRect(sizeScaled);
        }

        /// <summary>
        /// Reads SourcePosition, ScaleFixPoint, the unscaled and scaled sizes, the signs of scaleXY
        /// and Offset, and writes the result through PositionOfScaledElement, which raises its own
        /// change events. A zero factor on an axis skips the sign-dependent branches, so that axis
        /// keeps the source coordinate.
        /// </summary>
        private void CalculateAndSetPositionOfScaledElement()
        {
            Position<int> position = SourcePosition;
            // base position is the upper left corner... calculate new position with scale factors and with scale fix point kind
            switch (ScaleFixPoint)
            {
                // Example: source (100,50), unscaled 40x20 and scaled 80x40 give X = (40-80)/2 +
                // 100 = 80 and Y = (20-40)/2 + 50 = 40. Integer division truncates toward zero, so
                // an odd difference of -41 adds -20.
                case ScaleFixPointKind.Center:
                    position.X = (SizeOfDrawingElement.Width - SizeOfScaledDrawingElement.Width) / 2 + position.X;
                    position.Y = (SizeOfDrawingElement.Height - SizeOfScaledDrawingElement.Height) / 2 + position.Y;
                    break;
                case ScaleFixPointKind.Left:
                    // A negative X factor places the scaled element so that it ends at the
                    // source's left edge: 100 - 80 = 20 with the numbers above. A positive factor
                    // keeps X, and Y is centred as in Center.
                    if (scaleXY.X < 0)
                    {
                        position.X -= SizeOfScaledDrawingElement.Width;
                    }
                    position.Y = (SizeOfDrawingElement.Height - SizeOfScaledDrawingElement.Height) / 2 + position.Y;
                    break;
                case ScaleFixPointKind.Right:
                    // A positive factor aligns the right edges: 100 - 80 + 40 = 60, so the scaled
                    // element ends at 140 like the original. A negative factor starts it at the
                    // original right edge instead: 40 + 100 = 140.
                    if (scaleXY.X > 0)
                    {
                        position.X = position.X - SizeOfScaledDrawingElement.Width + SizeOfDrawingElement.Width;
                    }
                    else if (scaleXY.X < 0)
                    {
                        position.X = SizeOfDrawingElement.Width + position.X;
                    }
                    position.Y = (SizeOfDrawingElement.Height - SizeOfScaledDrawingElement.Height) / 2 + position.Y;
                    break;
                // Top and Bottom apply the Left and Right rules to the Y axis and the height, with
                // X centred.
                case ScaleFixPointKind.Top:
                    position.X = (SizeOfDrawingElement.Width - SizeOfScaledDrawingElement.Width) / 2 + position.X;
                    if (scaleXY.Y < 0)
                    {
                        position.Y -= SizeOfScaledDrawingElement.Height;
                    }
                    break;
                case ScaleFixPointKind.Bottom:
                    position.X = (SizeOfDrawingElement.Width - SizeOfScaledDrawingElement.Width) / 2 + position.X;
                    if (scaleXY.Y > 0)
                    {
                        position.Y = position.Y - SizeOfScaledDrawingElement.Height + SizeOfDrawingElement.Height;
                    }
                    else if (scaleXY.Y < 0)
                    {
                        position.Y = SizeOfDrawingElement.Height + position.Y;
                    }
                    break;
                // The corner cases combine the X rule of Left or Right with the Y rule of Top or
                // Bottom, each axis handled independently.
                case ScaleFixPointKind.LeftTop:
                    if (scaleXY.X < 0)
                    {
                        position.X -= SizeOfScaledDrawingElement.Width;
                    }
                    if (scaleXY.Y < 0)
                    {
                        position.Y -= SizeOfScaledDrawingElement.Height;
                    }
                    break;
                case ScaleFixPointKind.RightTop:
                    if (scaleXY.X > 0)
                    {
                        position.X = position.X - SizeOfScaledDrawingElement.Width + SizeOfDrawingElement.Width;
                    }
                    else if (scaleXY.X < 0)
                    {
                        position.X = SizeOfDrawingElement.Width + position.X;
                    }
                    if (scaleXY.Y < 0)
                    {
                        position.Y -= SizeOfScaledDrawingElement.Height;
                    }
                    break;
                case ScaleFixPointKind.LeftBottom:
                    if (scaleXY.X < 0)
                    {
                        position.X -= SizeOfScaledDrawingElement.Width;
                    }
                    if (scaleXY.Y > 0)
                    {
                        position.Y = position.Y - SizeOfScaledDrawingElement.Height + SizeOfDrawingElement.Height;
                    }
                    else if (scaleXY.Y < 0)
                    {
                        position.Y = SizeOfDrawingElement.Height + position.Y;
                    }
                    break;
                case ScaleFixPointKind.RightBottom:
                    if (scaleXY.X > 0)
                    {
                        position.X = position.X - SizeOfScaledDrawingElement.Width + SizeOfDrawingElement.Width;
                    }
                    else if (scaleXY.X < 0)
                    {
                        position.X = SizeOfDrawingElement.Width + position.X;
                    }
                    if (scaleXY.Y > 0)
                    {
                        position.Y = position.Y - SizeOfScaledDrawingElement.Height + SizeOfDrawingElement.Height;
                    }
                    else if (scaleXY.Y < 0)
                    {
                        position.Y = SizeOfDrawingElement.Height + position.Y;
                    }
                    break;
            }

            // now move it outside the element
            PositionOfScaledElement = new Position<int>(Offset.X + position.X, Offset.Y + position.Y);
        }

        /// <summary>
        /// Copies the larger magnitude onto the other axis. Each axis keeps its own sign, except
        /// that a zero axis takes the sign of the other. Examples: (3,-1) gives (3,-3), (0.5,2)
        /// gives (2,2), (-2,0) gives (-2,-2) and (0,0) stays (0,0). Equal magnitudes take the
        /// second branch and come back unchanged, so applying the method twice gives the same
        /// result as applying it once.
        /// </summary>
        private static Point GetScaleXY_WithSameRatio2(Point value)
        {
            if (Math.Abs(value.X) > Math.Abs(value.Y))
            {
                // scale along y axes
                int nVZ;
                if (value.Y != 0)
                {
                    nVZ = Math.Sign(value.Y);
                }
                else
                {
                    nVZ = Math.Sign(value.X);
                }
                Point v1 = new(value.X, Math.Abs(value.X) * (double)nVZ);
                return v1;
            }
            else
            {
                // scale along x-axes
                int nVZ;
                if (value.X != 0)
                {
                    nVZ = Math.Sign(value.X);
                }
                else
                {
                    nVZ = Math.Sign(value.Y);
                }
                Point v1 = new(Math.Abs(value.Y) * nVZ, value.Y);
                return v1;
            }
        }
    }
}
