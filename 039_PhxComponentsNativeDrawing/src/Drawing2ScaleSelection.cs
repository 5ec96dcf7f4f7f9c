/*
 * Keeps a selected pattern area, a scaled copy of it made by the IPatternElementTransformation
 * service, and the position where that copy is placed. The single user grasper is the source
 * position. The first internal grasper holds the placed copy's position, which CalculateHitPoints
 * refreshes through CalculateGraspersInternal. Changing SelectionArea, SourcePosition or ScaleXY
 * rebuilds the copy and its size, while ScaleFixPoint, SizeOfScaledSelectionArea and MoveGrasper
 * place it. Placement reads the scaled size, so the copy must be rebuilt before it is placed, and
 * a missing copy clears both size and position.
 */
using System;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing;
/// <summary>Drawing element that scales a selected pattern area.</summary>
public class Drawing2ScaleSelection
    : Drawing2, IDrawing2ScaleSelection
{
    /// <summary>
    /// Defaults shared by the constructor, ResetOptions and Reset. CanResetDefaultOptions compares
    /// the current scale, ratio flag and offset against them.
    /// </summary>
    private Point Default_ScaleXY = new (1.0, 1.0);
    private bool Default_IsKeepRatio = false;
    ScaleFixPointKind Default_ScaleFixPoint = ScaleFixPointKind.Center;
    /// <summary>
    /// Zero-size default that the constructor also uses for sizeOfSelectionArea, so both sizes
    /// start at 0 x 0 until SelectionArea is set.
    /// </summary>
    private Dimension<int> Default_SizeOfScaledSelectionArea = new (0, 0);
    /// <summary>
    /// The area to scale and its scaled copy. The copy is rebuilt by
    /// CalculateAndSetScaledSelectionArea and is null whenever SelectionArea is null.
    /// </summary>
    private IPatternElementData? selectionArea = null;
    private IPatternElementData? scaledSelectionArea = null;
    private Position<int> Default_Offset = Position<int>.Empty;
    private Point scaleXY;
    private bool isKeepRatio;
    private ScaleFixPointKind scaleFixPoint;
    private Dimension<int> sizeOfScaledSelectionArea;
    /// <summary>
    /// Width is the needle count and height the row count of the selection area's state data.
    /// </summary>
    private Dimension<int> sizeOfSelectionArea;
    private Dimension<int> sizeOfDrawingElement;
    /// <summary>
    /// Extra shift added after the fix-point placement in
    /// CalculateAndSetPositionOfScaledSelectionArea.
    /// </summary>
    private Position<int> offset;

    /// <summary>Identifies the calling object as a drawing element.</summary>
    public Drawing2ScaleSelection()
        : base(DrawingToolKind.ScaleSelection)
    {
        // Starts at scale 1 x 1 with a centred fix point, no offset and empty sizes; with no
        // grasper yet, SourcePosition reads as Empty.
        scaleXY = Default_ScaleXY;
        isKeepRatio = Default_IsKeepRatio;
        scaleFixPoint = Default_ScaleFixPoint;
        sizeOfScaledSelectionArea = Default_SizeOfScaledSelectionArea;
        sizeOfSelectionArea = Default_SizeOfScaledSelectionArea;
        sizeOfDrawingElement = new (1, 1);
        offset = Default_Offset;
    }
    /***********************************************************************/
    #region Properties
    /***********************************************************************/
    public virtual IPatternElementData? SelectionArea
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => selectionArea;
        set
        {
            if (SelectionArea != value)
            {
                selectionArea = value;
                // A null area gives an empty size, otherwise needles give the width and rows the
                // height.
                sizeOfSelectionArea = value is null
                    ? Dimension<int>.Empty
                    : new (value.StateData.NrOfNeedles, value.StateData.NrOfRows);
                // Rebuilds the scaled copy and its size for the new area; placing the copy happens
                // later, for example in MoveGrasper or CalculateGraspersInternal.
                CalculateAndSetScaledSelectionArea();
                OnPropertyChanged(nameof(SelectionArea));
                FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_SelectionArea);
            }
        }
    }
    public virtual Position<int> Offset
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => offset;
        set
        {
            if (Offset != value)
            {
                // Only stored here; it takes effect the next time
                // CalculateAndSetPositionOfScaledSelectionArea runs.
                offset = value;
                OnPropertyChanged(nameof(Offset));
                FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_Offset);
            }
        }
    }
    public virtual Position<int> PositionOfScaledSelectionArea
    {
        // Kept as the first internal grasper, which the hit point calculation lays out from; reads
        // Empty while that list is empty.
        [System.Diagnostics.DebuggerStepThrough]
        get => graspersInternal.Count > 0
            ? graspersInternal[0]
            : Position<int>.Empty;
        set
        {
            if (PositionOfScaledSelectionArea != value)
            {
                // Adds the first entry or replaces the only one; with two or more internal
                // graspers the list is left as is, but the notification is still raised.
                if (graspersInternal.Count == 0)
                    graspersInternal.Add(value);
                else if (graspersInternal.Count == 1)
                    graspersInternal[0] = value;
                OnPropertyChanged(nameof(PositionOfScaledSelectionArea));
            }
        }
    }
    public virtual Position<int> SourcePosition
    {
        // The single user grasper, graspers[0], marks where the unscaled selection sits; Empty
        // until a grasper exists.
        [System.Diagnostics.DebuggerStepThrough]
        get => graspers.Count > 0
            ? graspers[0]
            : Position<int>.Empty;
        set
        {
            if (SourcePosition != value)
            {
                // The first assignment creates the grasper through AddGrasper, and later ones
                // overwrite it.
                if (graspers.Count == 0)
                    AddGrasper(ref value);
                else
                    graspers[0] = value;
                // Rebuilds the scaled copy; placing it is left to the caller, as MoveGrasper does
                // right after.
                CalculateAndSetScaledSelectionArea();
                OnPropertyChanged(nameof(SourcePosition));
                FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_SourcePosition);
            }
        }
    }
    public virtual Point ScaleXY
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => scaleXY;
        set
        {
            if (scaleXY == value)
                return;
            // With the ratio locked, the request is first turned into equal magnitudes, e.g. (2,
            // 0.5) becomes (2, 2); if that equals the current scale nothing is raised.
            if (isKeepRatio)
            {
                var lScaleXY = GetScaleXY_WithSameRatio2(value);
                if (scaleXY == lScaleXY)
                    return;
                value = lScaleXY;
            }
            scaleXY = value;
            // A new scale changes the copy's size, so the copy is rebuilt before notifying.
            CalculateAndSetScaledSelectionArea();
            OnPropertyChanged(nameof(ScaleXY));
            FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_ScaleXY);
        }
    }
    /***********************************************************************/
    public virtual bool IsKeepRatio
    {
        get => isKeepRatio;
        set
        {
            if (isKeepRatio != value)
            {
                isKeepRatio = value;
                // Switching the lock on snaps the current scale through the ScaleXY setter, e.g.
                // (1, 3) becomes (3, 3); switching it off keeps the scale.
                if (value)
                {
                    var lScaleXY = GetScaleXY_WithSameRatio2(ScaleXY);
                    ScaleXY = lScaleXY;
                }
                FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_IsKeepRatio);
            }
        }
    }
    public virtual ScaleFixPointKind ScaleFixPoint
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => scaleFixPoint;
        set
        {
            if (scaleFixPoint != value)
            {
                // The fix point changes only where the copy sits, not its size, so only the
                // position is recalculated.
                scaleFixPoint = value;
                CalculateAndSetPositionOfScaledSelectionArea();
                FireDrawingPropertyChanged(Drawing2PropertyKind.ScaleSelection_ScaleFixPoint);
            }
        }
    }
    public virtual Dimension<int> SizeOfScaledSelectionArea
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => sizeOfScaledSelectionArea;
        set
        {
            if (sizeOfScaledSelectionArea != value)
            {
                sizeOfScaledSelectionArea = value;
                // A different scaled size moves the anchored edges, so the copy is placed again.
                CalculateAndSetPositionOfScaledSelectionArea();
                OnPropertyChanged(nameof(SizeOfScaledSelectionArea));
            }
        }
    }
    public virtual Dimension<int> SizeOfSelectionArea
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => sizeOfSelectionArea;
        set
        {
            if (sizeOfSelectionArea != value)
            {
                // Only stores and notifies; neither the scaled copy nor its position is
                // recalculated.
                sizeOfSelectionArea = value;
                OnPropertyChanged(nameof(SizeOfSelectionArea));
            }
        }
    }
    /***********************************************************************/
    #endregion
    /***********************************************************************/
    #region Methods of IGraspable
    /***********************************************************************/
    public override int MaxGraspers => 1;
    /// <summary>
    /// Exactly one grasper, the source position.
    /// </summary>
    public override bool HasFixedNumberOfGraspers => true;
    /***********************************************************************/
    public override void ResetOptions()
    {
        // ScaleXY is reset before the ratio lock is released; (1, 1) already has equal magnitudes,
        // so a lock that is still active leaves it unchanged.
        ScaleXY = Default_ScaleXY;
        IsKeepRatio = Default_IsKeepRatio;
        Offset = Default_Offset;
    }
    public override void Reset()
    {
        // Base reset first, then the fix point, which ResetOptions and CanResetDefaultOptions do
        // not cover.
        base.Reset();
        ScaleFixPoint = Default_ScaleFixPoint;
        Offset = Default_Offset;
        ResetOptions();
    }
    public override bool CanResetDefaultOptions()
    {
        // Covers exactly the options ResetOptions restores.
        return ScaleXY != Default_ScaleXY
            || IsKeepRatio != Default_IsKeepRatio
            || Offset != Default_Offset;
    }
    public override bool MoveGrasper(int grasperIndex, ref Position<int> position)
    {
        // Indices outside the grasper list are rejected with false.
        if (grasperIndex >= graspers.Count || grasperIndex < 0)
            return false;
        if (grasperIndex == 0)
        {
            // Setting the source rebuilds the scaled copy, then the copy is placed against the new
            // source.
            SourcePosition = position;
            CalculateAndSetPositionOfScaledSelectionArea();
            return true;
        }
        return true;
    }
    public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
    {
        // Without a grasper there is nothing to move, and a zero offset reports no movement.
        if (graspers.Count == 0)
            return false;
        if (offsetX == 0 && offsetY == 0)
            return false;
        // Shifts the source by the offsets, e.g. (10, 5) with (3, -2) becomes (13, 3); the setter
        // rebuilds the scaled copy.
        var pos = SourcePosition;
        pos.X += offsetX;
        pos.Y += offsetY;
        SourcePosition = pos;
        return true;
    }
    /***********************************************************************/
    protected override unsafe void CalculateHitPoints()
    {
        // The copy's placement is recalculated first, so the internal bounding rectangle and the
        // hit points follow it.
        if (graspers.Count > 0)
        {
            CalculateGraspersInternal();
            UpdateGraspersInternalBoundingRectangle();
            CreateCloudOfPoints();
            CalculateHitPointsAlgorithm();
            UpdateHitPointsBoundingRectangle();
        }
        else
        { // Create empty rectangle
            // Without a grasper, a 1 x 1 hit point matrix is created and passed to
            // InitKwLayerInMatrix before it becomes the cloud's hit points.
            var hitPoints = Drawing2Helper
                 .CreateHitPointMatrix(1, 1);
            InitKwLayerInMatrix(ref *hitPoints);
            cloudOfPoints.HitPoints = hitPoints;
        }
        // Listeners are told in both branches.
        raise_CloudOfPointsChanged(this, null);
    }
    protected override void CalculateGraspersInternal()
        => CalculateAndSetPositionOfScaledSelectionArea();
    /***********************************************************************/
    #endregion
    /***********************************************************************/
    #region Private
    /***********************************************************************/
    private void CalculateAndSetPositionOfScaledSelectionArea()
    {
        // Nothing changes without a selection area or while the source position is Empty; the
        // stored position then stays as it was.
        if (SelectionArea is not null)
        {
            if (SourcePosition != Position<int>.Empty)
            {
                if (scaledSelectionArea is not null)
                {
                    // For positive scales each case lines up the chosen edge or centre of the copy
                    // with that of the selection; negative components take the separate branches,
                    // and a zero component takes none.
                    var position = SourcePosition;
                    switch (ScaleFixPoint)
                    {
                        case ScaleFixPointKind.Center:
                            // Centres align: selection 10 x 6 and copy 20 x 12 shift by (-5, -3),
                            // so source (100, 50) gives (95, 47); integer division truncates, so a
                            // difference of -5 gives -2.
                            position.X += (SizeOfSelectionArea.Width - SizeOfScaledSelectionArea.Width) / 2;
                            position.Y += (SizeOfSelectionArea.Height - SizeOfScaledSelectionArea.Height) / 2;
                            break;
                        case ScaleFixPointKind.Left:
                            // The left edge stays at the source for a positive X scale, and a
                            // negative one moves the start left by the copy's width; vertically
                            // the copy is centred.
                            if (ScaleXY.X < 0.0)
                                position.X -= SizeOfScaledSelectionArea.Width;
                            position.Y += (SizeOfSelectionArea.Height - SizeOfScaledSelectionArea.Height) / 2;
                            break;
                        case ScaleFixPointKind.Right:
                            #region
                            // Positive X aligns right edges, e.g. source X 100, selection width 10
                            // and copy width 20 give 90, so both end at 110; negative X starts at
                            // the selection's right edge, and zero X leaves X unchanged.
                            if (ScaleXY.X > 0.0)
                            {
                                position.X -= SizeOfScaledSelectionArea.Width;
                                position.X += SizeOfSelectionArea.Width;
                            }
                            else if (ScaleXY.X < 0.0)
                                position.X += SizeOfSelectionArea.Width;
                            position.Y += (SizeOfSelectionArea.Height
                                - SizeOfScaledSelectionArea.Height) / 2;
                            #endregion
                            break;
                        // Top is the vertical counterpart of Left: the copy is centred
                        // horizontally, and only a negative Y scale moves it up by its height.
                        case ScaleFixPointKind.Top:
                            position.X += (SizeOfSelectionArea.Width - SizeOfScaledSelectionArea.Width) / 2;
                            if (ScaleXY.Y < 0.0)
                                position.Y -= SizeOfScaledSelectionArea.Height;
                            break;
                        case ScaleFixPointKind.Bottom:
                            position.X += (SizeOfSelectionArea.Width - SizeOfScaledSelectionArea.Width) / 2;
                            // Positive Y aligns bottom edges, as the Right case does horizontally;
                            // negative Y starts at the selection's bottom edge.
                            if (ScaleXY.Y > 0.0)
                                position.Y -= SizeOfScaledSelectionArea.Height - SizeOfSelectionArea.Height;
                            else if (ScaleXY.Y < 0.0)
                                position.Y += SizeOfSelectionArea.Height;
                            break;
                        // The corner cases combine the horizontal rule of Left or Right with the
                        // vertical rule of Top or Bottom.
                        case ScaleFixPointKind.LeftTop:
                            if (ScaleXY.X < 0.0)
                                position.X -= SizeOfScaledSelectionArea.Width;
                            if (ScaleXY.Y < 0.0)
                                position.Y -= SizeOfScaledSelectionArea.Height;
                            break;
                        case ScaleFixPointKind.RightTop:
                            if (ScaleXY.X > 0.0)
                            {
                                position.X -= SizeOfScaledSelectionArea.Width;
                                position.X += SizeOfSelectionArea.Width;
                            }
                            else if (ScaleXY.X < 0.0)
                                position.X += SizeOfSelectionArea.Width;
                            if (ScaleXY.Y < 0.0)
                                position.Y -= SizeOfScaledSelectionArea.Height;
                            break;
                        case ScaleFixPointKind.LeftBottom:
                            #region
                            if (ScaleXY.X < 0.0)
                                position.X -= SizeOfScaledSelectionArea.Width;
                            if (ScaleXY.Y > 0.0)
                            {
                                position.Y -= SizeOfScaledSelectionArea.Height;
                                position.Y += SizeOfSelectionArea.Height;
                            }
                            else if (ScaleXY.Y < 0.0)
                                position.Y += SizeOfSelectionArea.Height;
                            #endregion
                            break;
                        case ScaleFixPointKind.RightBottom:
                            #region
                            if (ScaleXY.X > 0.0)
                            {
                                position.X -= SizeOfScaledSelectionArea.Width;
                                position.X += SizeOfSelectionArea.Width;
                            }
                            else if (ScaleXY.X < 0.0)
                                position.X += SizeOfSelectionArea.Width;
                            if (ScaleXY.Y > 0.0)
                            {
                                position.Y -= SizeOfScaledSelectionArea.Height;
                                position.Y += SizeOfSelectionArea.Height;
                            }
                            else if (ScaleXY.Y < 0.0)
                                position.Y += SizeOfSelectionArea.Height;
                            #endregion
                            break;
                    }
                    // Offset is added last, after the fix-point placement.
                    position = new Position<int>(
                        Offset.X + position.X,
                        Offset.Y + position.Y);
                    PositionOfScaledSelectionArea = position;
                }
                else
                {
                    // Setting the size runs this method again, which then stops because the size
                    // is already empty.
                    SizeOfScaledSelectionArea = Dimension<int>.Empty;
                    PositionOfScaledSelectionArea = Position<int>.Empty;
                }
            }
        }
    }
    private void CalculateAndSetScaledSelectionArea()
    {
        if (SelectionArea != null)
        {
            var localScaleXY = ScaleXY;
            var localSelectionArea = SelectionArea;

            // The service is resolved from the factory on each call and returns the copy scaled by
            // the current ScaleXY.
            var patternElementTransformation
                = DependencyInjectionFactory
                .GetInstance<IPatternElementTransformation>();

            scaledSelectionArea
                = patternElementTransformation
                .ScalePatternElement(localScaleXY, localSelectionArea);
        }
        else
            scaledSelectionArea = null;
        var localScaledSelectionArea = scaledSelectionArea;
        // Width is the copy's needle count and height its row count; a null copy gives an empty
        // size.
        if (localScaledSelectionArea is not null)
        {
            var height = localScaledSelectionArea.StateData.NrOfRows;
            var width = scaledSelectionArea.StateData.NrOfNeedles;
            // Writes the backing field, so the SizeOfScaledSelectionArea setter does not run here:
            // the copy is neither placed nor announced.
            sizeOfScaledSelectionArea = new (width, height);
        }
        else
            sizeOfScaledSelectionArea = Dimension<int>.Empty;
    }
    /***********************************************************************/
    private static Point GetScaleXY_WithSameRatio2(Point value)
    {
        // Gives both components the larger absolute value while each keeps its own sign: (2, 0.5)
        // gives (2, 2), (-0.5, 3) gives (-3, 3) and (2, -1) gives (2, -2). A zero component stays
        // zero because Math.Sign returns 0, and equal magnitudes take the second branch.
        if (Math.Abs(value.X) > Math.Abs(value.Y))
        {
            // Here X is larger, so the result's Y is |X| with the sign of Y; the local X holds
            // that Y value.
            var Y = Math.Sign(value.Y);
            var X = Math.Abs(value.X) * Y;
            return new (value.X, X);
        }
        else
        {
            // Here Y is at least as large: Y is kept, and X becomes |Y| with the sign of X, held
            // in Temp.
            var Y = value.Y;
            var X = Math.Sign(value.X);
            var Temp = Math.Abs(value.Y) * X;
            return new (Temp, Y);
        }
    }
    /***********************************************************************/
    #endregion
    /***********************************************************************/
} // End of class Drawing2ScaleSelection
