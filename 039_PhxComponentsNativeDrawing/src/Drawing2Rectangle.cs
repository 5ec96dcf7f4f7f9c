/*
 * Describes a two-corner rectangle drawing tool: its options, where its corners end up and the
 * area its hit points cover. CalculateGraspersInternal copies the user's two graspers into
 * graspersInternal, moves the first onto the far edge of a drawing element when the drag goes left
 * or up, constrains the second through UpdateGrasperPositionAccordingOptions (square or scaled
 * shape) and finally mirrors the first for a centre start. When the active state is a Kw state the
 * same path runs in CalculateGraspersInternal_Kw, which can take the vertical shift from the Kw
 * element height. UpdateHitPointsBoundingRectangle then grows a rectangle from the first internal
 * grasper in whole element steps until it covers the second.
 */
namespace Phx.Components.Native.Drawing;

using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Text;
using global::System.Windows;
using global::Phx.Components.Business.Drawing;
using global::Phx.Components.Data;

public class Drawing2Rectangle : Drawing2, IDrawing2Rectangle
{
    /// <summary>
    /// Restore values for ResetOptions and the comparison in CanResetDefaultOptions;
    /// Default_IsFilled and Default_ScaleFactorY are used by neither.
    /// </summary>
    private bool Default_IsFilled = true;
    private bool Default_IsSquare = false;
    private bool Default_IsStartOnCenter = false;
    private int Default_Thickness = 1;
    private Dimension<int> Default_Offset = new Dimension<int>(0, 0);
    private Double Default_ScaleFactorY = 1;

    private bool isFilled = true;
    private bool isSquare = false;
    private bool isStartOnCenter = false;
    private int thickness = 1;
    /// <summary>
    /// offset is added per axis to the element size to give the grid step that square sides are
    /// rounded to.
    /// </summary>
    private Dimension<int> offset = new Dimension<int>(0, 0);
    private Double scaleFactorY = 1;

    public Drawing2Rectangle()
        : base(DrawingToolKind.Rectangle)
    {
    }

    /// <summary>
    /// Option setters store only a changed value and then raise OnPropertyChanged and
    /// FireDrawingPropertyChanged with the matching Rectangle_ kind.
    /// </summary>
    public virtual bool IsFilled
    {
        get => this.isFilled;
        set
        {
            if (this.isFilled != value)
            {
                this.isFilled = value;
                this.OnPropertyChanged(nameof(this.IsFilled));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Rectangle_IsFilled);
            }
        }
    }

    public virtual bool IsSquare
    {
        get => this.isSquare;
        set
        {
            if (this.isSquare != value)
            {
                this.isSquare = value;
                this.OnPropertyChanged(nameof(this.IsSquare));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Rectangle_IsSquare);
            }
        }
    }

    public virtual bool IsStartOnCenter
    {
        get => this.isStartOnCenter;
        set
        {
            if (this.isStartOnCenter != value)
            {
                this.isStartOnCenter = value;
                this.OnPropertyChanged(nameof(this.IsStartOnCenter));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Rectangle_IsStartOnCenter);
            }
        }
    }

    /// <summary>
    /// Unlike the other options, this setter stores the value without raising any notification. A
    /// value other than 1 sends the square constraint into its scaled branch, where the Y extent is
    /// this factor times the X extent.
    /// </summary>
    public virtual Double ScaleFactorY { get => this.scaleFactorY; set => this.scaleFactorY = value; }

    public virtual int Thickness
    {
        get => this.thickness;
        set
        {
            if (this.thickness != value)
            {
                this.thickness = value;
                this.OnPropertyChanged(nameof(this.Thickness));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Rectangle_Thickness);
            }
        }
    }

    public virtual Dimension<int> Offset
    {
        get => this.offset;
        set
        {
            if (this.offset != value)
            {
                this.offset = value;
                this.OnPropertyChanged(nameof(this.Offset));
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Rectangle_Offset);
            }
        }
    }

    /// <summary>
    /// A rectangle is defined by exactly two graspers, the start corner and the opposite corner.
    /// </summary>
    public override int MaxGraspers => 2;
    public override bool HasFixedNumberOfGraspers => true;

    public override void ResetOptions()
    {
        // Resets the four options that CanResetDefaultOptions compares, inside a BeginInit/EndInit
        // pair; IsFilled and ScaleFactorY keep their values.
        this.BeginInit();

        this.IsSquare = this.Default_IsSquare;
        this.IsStartOnCenter = this.Default_IsStartOnCenter;
        this.Thickness = this.Default_Thickness;
        this.Offset = this.Default_Offset;

        this.EndInit();
    }

    /// <summary>
    /// True while any resettable option differs from its default.
    /// </summary>
    public override bool CanResetDefaultOptions() =>((this.IsSquare != this.Default_IsSquare) ||
                                                          (this.IsStartOnCenter != this.Default_IsStartOnCenter) ||
                                                          (this.Thickness != this.Default_Thickness) ||
                                                          (this.Offset != this.Default_Offset));

    protected override void CalculateGraspersInternal()
    {
        // Kw states take a separate path that can derive the vertical shift from the Kw element
        // height.
        if ((this.CurrentActiveState is not null) &&
            this.CurrentActiveState.IsStateKw)
        {
            GC.KeepAlive(this);
            this.CalculateGraspersInternal_Kw();
        }
        else
        {
            // graspersInternal is rebuilt from graspers on every call, so the adjustments below
            // never accumulate across calls.
            this.graspersInternal.Clear();
            for (int index = 0; index < this.graspers.Count; index++)
            {
                this.graspersInternal.Add(this.graspers[index]);
            }

            if (this.graspersInternal.Count > 1)
            {
                Position<int> position = this.graspersInternal[0];
                Dimension<int> drawingSize;

                // positive is true when the drag goes right or stays in the same column; negative
                // is true when it goes down or stays in the same row.
                bool positive = this.graspersInternal[0].X <= this.graspersInternal[1].X;
                bool negative = this.graspersInternal[0].Y <= this.graspersInternal[1].Y;

                position = this.graspersInternal[0];
                // For a leftward drag the origin moves to the element's last column, e.g. width 4
                // with the first grasper at X 10 and the second at X 2 gives X 13, so the first
                // element still covers the start point.
                if (!positive)
                {
                    drawingSize = this.InternalDrawingSizeOfDrawingElement;
                    position.X += drawingSize.Width - 1;
                }

                if (!negative)
                {
                    drawingSize = this.InternalDrawingSizeOfDrawingElement;
                    position.Y += drawingSize.Height - 1;
                }

                // The adjusted first grasper is the origin for constraining the second, and the
                // centre-start mirror runs last because it needs the constrained second grasper.
                this.graspersInternal[0] = position;
                Position<int> originPosition = this.graspersInternal[0];
                Position<int> positionOrg = this.graspersInternal[1];
                Position<int> position2 = this.UpdateGrasperPositionAccordingOptions(positionOrg, originPosition);
                this.graspersInternal[1] = position2;

                this.UpdateFirstGrasperPositionAccordingOptions();
            }
        }
    }

    protected override void UpdateFirstGrasperPositionAccordingOptions()
    {
        // With fewer than two internal graspers there is no opposite corner to mirror.
        if (this.graspersInternal.Count < 2)
        {
            GC.KeepAlive(this);
            return;
        }

        if (!this.isStartOnCenter)
        {
            return;
        }

        // origin is the raw first grasper, not the shifted internal one, so the mirror is taken
        // about the point the user placed.
        Position<int> origin = this.graspers[0];
        Position<int> point = this.graspersInternal[1];
        Position<int> position = this.graspersInternal[0];
        Dimension<int> drawingSize = this.InternalDrawingSizeOfDrawingElement;
        Dimension<int> drawingSize2 = this.InternalDrawingSizeOfDrawingElement;

        // The opposite corner's distance is truncated toward zero to whole element widths and
        // mirrored, e.g. origin X 10, corner X 17, width 3: 7 / 3 = 2, times 3 is 6, so X becomes
        // 4.
        position.X = origin.X - (((point.X - origin.X) / drawingSize.Width) * drawingSize2.Width);

        Dimension<int> drawingSize3 = this.InternalDrawingSizeOfDrawingElement;
        Dimension<int> drawingSize4 = this.InternalDrawingSizeOfDrawingElement;

        // The same mirror on the Y axis, using the element height.
        position.Y = origin.Y - (((point.Y - origin.Y) / drawingSize3.Height) * drawingSize4.Height);

        this.graspersInternal[0] = position;
    }

    protected override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
    {
        // With no user grasper, or with IsSquare off, the position is returned unchanged.
        if (this.graspers.Count > 0)
        {
            Position<int> position2 = originPosition;
            // Directions are taken before the extents are replaced; a point level with the origin
            // counts as rightward or downward.
            bool isRightward = position2.X <= position.X;
            position2 = originPosition;
            bool isDownward = position2.Y <= position.Y;
            if (this.IsSquare)
            {
                int x;
                int y;
                int mod;
                uint modInt;
                bool forceWithMod;
                double mx;
                double mod2;
                double my;
                double scaledMod;
                int signX;
                int signY;
                // Inclusive extents in units: equal origin and position give 1 on each axis.
                x = Math.Abs(originPosition.X - position.X) + 1;
                y = Math.Abs(originPosition.Y - position.Y) + 1;
                Dimension<int> drawingSize = this.InternalDrawingSizeOfDrawingElement;
                // The grid step per axis is the element size plus the offset; rounding applies
                // only when either step exceeds 1.
                int stepX = this.offset.Width + drawingSize.Width;
                drawingSize = this.InternalDrawingSizeOfDrawingElement;
                int stepY = this.offset.Height + drawingSize.Height;
                forceWithMod = (stepX > 1) || (stepY > 1);
                if (this.scaleFactorY == 1)
                {
                    // Both sides take the larger extent so the result is square.
                    mod = Math.Max(x, y);
                    int multipleX;
                    int commonStep;
                    if (forceWithMod && (originPosition != position))
                    {
                        multipleX = stepX;
                        commonStep = stepY;
                        // Finds the least common multiple of the two steps by advancing the
                        // smaller running multiple until both meet, e.g. steps 4 and 6: 4/6, 8/6,
                        // 8/12, 12/12, giving 12.
                        if (stepY != stepX)
                        {
                            while (true)
                            {
                                if (commonStep > multipleX)
                                {
                                    multipleX += stepX;
                                }
                                else
                                {
                                    commonStep += stepY;
                                }
                                if (commonStep == multipleX)
                                {
                                    break;
                                }
                            }
                        }

                        // Rounds the side up to the next multiple of the common step, e.g. 13 with
                        // step 12 becomes 24; an exact multiple stays as it is.
                        if ((mod % commonStep) > 0)
                        {
                            mod = ((mod / commonStep) + 1) * commonStep;
                        }
                    }

                    modInt = (uint)mod;
                    int directionX = 1;
                    if (!isRightward)
                    {
                        directionX = -directionX;
                    }
                    signX = directionX;
                    int directionY = 1;
                    if (!isDownward)
                    {
                        directionY = -directionY;
                    }
                    signY = directionY;
                    // The side counts the origin cell, so the far corner lies side minus 1 away,
                    // e.g. side 24 rightward from X 5 gives X 28.
                    position.X = ((int)(modInt - 1)) * signX + originPosition.X;
                    position.Y = ((int)(modInt - 1)) * signY + originPosition.Y;
                }
                else
                {
                    // With a Y scale, the Y extent is first divided by the factor so both axes
                    // compare in X units; offsets and grid rounding are not applied in this
                    // branch.
                    mx = x;
                    my = y / this.scaleFactorY;
                    mod2 = mx > my ? mx : my;
                    scaledMod = this.scaleFactorY * mod2;
                    int directionX = 1;
                    if (!isRightward)
                    {
                        directionX = -directionX;
                    }
                    signX = directionX;
                    int directionY = 1;
                    if (!isDownward)
                    {
                        directionY = -directionY;
                    }
                    signY = directionY;
                    // The casts truncate toward zero, e.g. factor 2 with extents 5 and 6: my is 3,
                    // mod2 is 5, scaledMod is 10, so the corner sits 4 units away in X and 9 in Y.
                    position.X = ((int)((mod2 - 1.0) * signX)) + originPosition.X;
                    position.Y = ((int)((scaledMod - 1.0) * signY)) + originPosition.Y;
                }
            }
        }

        return position;
    }

    protected override unsafe void UpdateHitPointsBoundingRectangle()
    {
        // Outputs of GetCountOfDrawingElementsAndHitPointsInMatrix: count becomes
        // CountOfDrawingElements and index becomes CountOfHitPoints.
        int index = 0;
        int count = 0;
        // Int32Rect is a struct, so this is a working copy that is published through the
        // HitPointsBoundingRectangle property at the end.
        Int32Rect hitPointsBoundingRectangle = this.hitPointsBoundingRectangle;

        if (this.graspersInternal.Count > 0)
        {
            // The rectangle starts as one element placed at the first internal grasper.
            hitPointsBoundingRectangle.Y = this.graspersInternal[0].Y;
            hitPointsBoundingRectangle.Height = this.InternalDrawingSizeOfDrawingElement.Height;
            hitPointsBoundingRectangle.X = this.graspersInternal[0].X;
            hitPointsBoundingRectangle.Width = this.InternalDrawingSizeOfDrawingElement.Width;
        }

        // With one grasper the single-element rectangle is published, with none the stored
        // rectangle is republished, and the counts are refreshed in both cases.
        if (this.graspersInternal.Count <= 1)
        {
            this.HitPointsBoundingRectangle = hitPointsBoundingRectangle;
            HitPointMatrixHelper.GetCountOfDrawingElementsAndHitPointsInMatrix(this.cloudOfPoints.HitPoints, ref count, ref index);
            this.CountOfDrawingElements = count;
            this.CountOfHitPoints = index;

            return;
        }

        // The size checks keep each loop from running without progress when an element dimension
        // is zero.
        if (this.InternalDrawingSizeOfDrawingElement.Height > 0)
        {
            if (this.graspersInternal[0].Y < this.graspersInternal[1].Y)
            {
                // Downward: the height grows by whole elements until the bottom edge passes the
                // second grasper, e.g. Y 10, height 3, target 17 gives heights 6 and then 9,
                // covering rows 10 to 18.
                if (hitPointsBoundingRectangle.Y + hitPointsBoundingRectangle.Height <= this.graspersInternal[1].Y)
                {
                    do
                    {
                        hitPointsBoundingRectangle.Height += this.InternalDrawingSizeOfDrawingElement.Height;
                    }
                    while (
                        (hitPointsBoundingRectangle.Y + hitPointsBoundingRectangle.Height)
                        <= this.graspersInternal[1].Y);
                }
            }
            else if (this.graspersInternal[1].Y < this.graspersInternal[0].Y)
            {
                // Upward: the first element is placed so it ends on the first grasper's row, then
                // the top moves up one element at a time until it reaches the second grasper, e.g.
                // first Y 20, height 3, target 14 gives Y 18, 15 and 12 with a final height of 9.
                hitPointsBoundingRectangle.Y =
                    (1 - this.InternalDrawingSizeOfDrawingElement.Height) + this.graspersInternal[0].Y;

                if (hitPointsBoundingRectangle.Y > this.graspersInternal[1].Y)
                {
                    do
                    {
                        hitPointsBoundingRectangle.Y -= this.InternalDrawingSizeOfDrawingElement.Height;
                        hitPointsBoundingRectangle.Height += this.InternalDrawingSizeOfDrawingElement.Height;
                    }
                    while (hitPointsBoundingRectangle.Y > this.graspersInternal[1].Y);
                }
            }
        }

        if (this.InternalDrawingSizeOfDrawingElement.Width > 0)
        {
            // The X axis follows the same rules, using the element width.
            if (this.graspersInternal[0].X < this.graspersInternal[1].X)
            {
                if ((hitPointsBoundingRectangle.X + hitPointsBoundingRectangle.Width) <= this.graspersInternal[1].X)
                {
                    do
                    {
                        hitPointsBoundingRectangle.Width += this.InternalDrawingSizeOfDrawingElement.Width;
                    }
                    while (
                        (hitPointsBoundingRectangle.X + hitPointsBoundingRectangle.Width)
                        <= this.graspersInternal[1].X);
                }
            }
            else if (this.graspersInternal[1].X < this.graspersInternal[0].X)
            {
                hitPointsBoundingRectangle.X =
                    (1 - this.InternalDrawingSizeOfDrawingElement.Width) + this.graspersInternal[0].X;

                if (hitPointsBoundingRectangle.X > this.graspersInternal[1].X)
                {
                    do
                    {
                        hitPointsBoundingRectangle.X -= this.InternalDrawingSizeOfDrawingElement.Width;
                        hitPointsBoundingRectangle.Width += this.InternalDrawingSizeOfDrawingElement.Width;
                    }
                    while (hitPointsBoundingRectangle.X > this.graspersInternal[1].X);
                }
            }
        }

        // The counts are read from the current hit-point matrix, so they match the last hit-point
        // calculation.
        this.HitPointsBoundingRectangle = hitPointsBoundingRectangle;
        HitPointMatrixHelper.GetCountOfDrawingElementsAndHitPointsInMatrix(this.cloudOfPoints.HitPoints, ref count, ref index);
        this.CountOfDrawingElements = count;
        this.CountOfHitPoints = index;
    }

    /// <summary>
    /// Kw variant of CalculateGraspersInternal; it differs only in how an upward drag shifts the
    /// first grasper.
    /// </summary>
    private void CalculateGraspersInternal_Kw()
    {
        this.graspersInternal.Clear();

        for (int index = 0; index < this.graspers.Count; index++)
        {
            this.graspersInternal.Add(this.graspers[index]);
        }

        bool kwPattern;
        // Kw layers count as present only when the list exists and has entries; otherwise the
        // plain element height is used.
        if ((this.KwLayersOfDrawingElement is not null) &&
            (this.KwLayersOfDrawingElement.Count > 0))
        {
            kwPattern = true;
        }
        else
        {
            kwPattern = false;
        }

        if (this.graspersInternal.Count > 1)
        {
            Position<int> position = this.graspersInternal[0];
            Dimension<int> drawingSize;

            bool positive = this.graspersInternal[0].X <= this.graspersInternal[1].X;
            bool negative = this.graspersInternal[0].Y <= this.graspersInternal[1].Y;

            position = this.graspersInternal[0];
            if (!positive)
            {
                drawingSize = this.InternalDrawingSizeOfDrawingElement;
                position.X += drawingSize.Width - 1;
            }

            if (!negative)
            {
                if (!kwPattern)
                {
                    drawingSize = this.InternalDrawingSizeOfDrawingElement;
                    position.Y += drawingSize.Height - 1;
                }
                else
                {
                    // For a Kw pattern the shift is the Kw element height determined at the origin
                    // row; a result of 0 or less leaves the first grasper where it is.
                    int originHeight = position.Y;
                    int differenceY = this.DetermineKwElementHeightOnState(originHeight);
                    if (differenceY > 0)
                    {
                        position.Y = originHeight + differenceY - 1;
                    }
                }
            }

            this.graspersInternal[0] = position;
            Position<int> originPosition = this.graspersInternal[0];
            Position<int> positionOrg = this.graspersInternal[1];
            Position<int> position2 = this.UpdateGrasperPositionAccordingOptions(positionOrg, originPosition);
            this.graspersInternal[1] = position2;

            // Centre-start mirroring again runs last, after the second grasper has been
            // constrained.
            this.UpdateFirstGrasperPositionAccordingOptions();
        }
    }
}
