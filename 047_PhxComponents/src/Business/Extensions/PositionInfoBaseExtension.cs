using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Extensions;

/// <summary>
/// Represents special extension methods for interface <see cref="ITableItemRefPositionInfoBase"/>.
/// </summary>
public static class PositionInfoBaseExtension
{
    #region fields (const)

    /// <summary>
    /// Represents the maximum position value in cm (for x-value).
    /// </summary>
    private const double MaxValueForPositionX = 10000d;

    /// <summary>
    /// Represents the minimum position value in cm (for x-value).
    /// </summary>
    private const double MinValueForPositionX = -10000d;

    /// <summary>
    /// Represents the maximum position value in cm (for y-value).
    /// </summary>
    private const double MaxValueForPositionY = 10000d;

    /// <summary>
    /// Represents the minimum position value in cm (for y-value).
    /// </summary>
    private const double MinValueForPositionY = -10000d;

    /// <summary>
    /// Represents the accurracy for position checks.
    /// </summary>
    private static double PositionInfoBaseExtensionAccuracy = 0.00001;

    #endregion

    #region -  Methods

    /// <summary>
    /// Backups the position before rasterize.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    public static void BackupPositionBeforeRasterize(this ITableItemRefPositionInfoBase refPosition)
    {
        // The backup holds only the target, and only RestorePositionAfterRasterize reads it back,
        // so calls must be paired in this order.
        refPosition.AbsolutePositionInternalInCm = new Position<double>(refPosition.TargetPositionInCm.X, refPosition.TargetPositionInCm.Y);
    }

    /// <summary>
    /// Restores the position after rasterize.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    public static void RestorePositionAfterRasterize(this ITableItemRefPositionInfoBase refPosition)
    {
        // The restore writes the target directly, without the range check or the moved flags.
        refPosition.TargetPositionInCm = new Position<double>(refPosition.AbsolutePositionInternalInCm.X, refPosition.AbsolutePositionInternalInCm.Y);
    }

    /// <summary>
    /// Initialize the position of the ref position.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    public static void InitBasePosition(this ITableItemRefPositionInfoBase refPosition)
    {
        refPosition.IsAbsolutePositionXFixedAllSizes = false;
        refPosition.IsAbsolutePositionYFixedAllSizes = false;

        refPosition.IsAbsolutePositionXMovedInternal = false;
        refPosition.IsAbsolutePositionYMovedInternal = false;

        refPosition.LastAbsolutePositionInCm = new Position<double>(0.0d, 0.0d);
        refPosition.TargetPositionInCm = new Position<double>(0.0d, 0.0d);

        refPosition.AbsolutePositionInCm = new Position<double>(0.0d, 0.0d);

        refPosition.AbsolutePositionInternalInCm = new Position<double>(0.0d, 0.0d);

        refPosition.IsAbsolutePositionXFixedForGroupMove = false;
        refPosition.IsAbsolutePositionYFixedForGroupMove = false;
    }

    /// <summary>
    /// Initialize the position of the ref line position.
    /// </summary>
    /// <param name="refLinePosition">The reference line position.</param>
    public static void InitLinePosition(this ITableItemRefPositionInfoLineBase refLinePosition)
    {
        refLinePosition.TargetPositionInStitches = new Position<int>(0, 0);
        refLinePosition.IsMonitoringDistanceExceed = false;
        refLinePosition.DeviationPositionInStitches = new Position<int>(0, 0);
        refLinePosition.ErrorState = ShapeLineErrorState.None;
    }

    /// <summary>
    /// PreResets the for update calculation.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    public static void PreResetForUpdateCalculation(this ITableItemRefPositionInfoBase refPosition)
    {
        refPosition.IsAbsolutePositionXFixedAllSizes = false;
        refPosition.IsAbsolutePositionYFixedAllSizes = false;
        // The last position captures the current target before the update calculation starts; the
        // moved flags stay set until PostResetForUpdateCalculation runs.
        refPosition.LastAbsolutePositionInCm = new Position<double>(refPosition.TargetPositionInCm.X, refPosition.TargetPositionInCm.Y);
        refPosition.AbsolutePositionInCm = new Position<double>(0.0d, 0.0d);
        refPosition.IsAbsolutePositionXFixedForGroupMove = false;
        refPosition.IsAbsolutePositionYFixedForGroupMove = false;
    }

    /// <summary>
    /// PostResets the for update calculation.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    public static void PostResetForUpdateCalculation(this ITableItemRefPositionInfoBase refPosition)
    {
        refPosition.IsAbsolutePositionXMovedInternal = false;
        refPosition.IsAbsolutePositionYMovedInternal = false;
    }

    /// <summary>
    /// Sets new position for the x-value of the reference item, checks the new position, as well. 
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="val">new x-value</param>
    /// <param name="fix">is x-value fixed after changing</param>
    /// <param name="moved">internal moved flag</param>
    public static void SetAndMoveTargetX(this ITableItemRefPositionInfoBase refPosition, double val, bool fix = false, bool moved = false)
    {
        // Differences within the accuracy of 0.00001 cm count as no change, so tiny floating-point
        // drift does not raise the moved flag.
        if (!HelpingMethods.EqualPosition(refPosition.TargetPositionInCm.X, val, PositionInfoBaseExtensionAccuracy))
        {
            // Out-of-range values leave the target unchanged, but the moved flag below is still
            // set, so a rejected value is still reported as a move.
            if (val > MinValueForPositionX && val < MaxValueForPositionX)
            {
                refPosition.TargetPositionInCm = new Position<double>(val, refPosition.TargetPositionInCm.Y);
            }

            refPosition.IsAbsolutePositionXMovedInternal = true;
        }


        // The moved flag can be forced even when the value did not change; it is never cleared
        // here, only by PostResetForUpdateCalculation or InitBasePosition.
        if (moved)
        {
            refPosition.IsAbsolutePositionXMovedInternal = true;
        }

        // The fixed flag is only ever set here, never cleared; PreResetForUpdateCalculation and
        // InitBasePosition clear it.
        if (fix)
        {
            refPosition.IsAbsolutePositionXFixedAllSizes = true;
        }
    }

    /// <summary>
    /// Sets new position for the y-value of the reference item, checks the new position, as well. 
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="val">new y-value</param>
    /// <param name="fix">is y-value fixed after changing</param>
    /// <param name="moved">internal moved flag</param>
    public static void SetAndMoveTargetY(this ITableItemRefPositionInfoBase refPosition, double val, bool fix = false, bool moved = false)
    {
        // Same rule as for X: a change within the accuracy counts as no change, and an
        // out-of-range value still marks Y as moved.
        if (!HelpingMethods.EqualPosition(refPosition.TargetPositionInCm.Y, val, PositionInfoBaseExtensionAccuracy))
        {
            if (val > MinValueForPositionY && val < MaxValueForPositionY)
            {
                refPosition.TargetPositionInCm = new Position<double>(refPosition.TargetPositionInCm.X, val);
            }

            refPosition.IsAbsolutePositionYMovedInternal = true;
        }

        if (moved)
        {
            refPosition.IsAbsolutePositionYMovedInternal = true;
        }

        if (fix)
        {
            refPosition.IsAbsolutePositionYFixedAllSizes = true;
        }
    }

    /// <summary>
    /// Sets new position with x and y values for the reference item, checks the new position, as well.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="val">new point with coordinates</param>
    /// <param name="fix">is y-value fixed after changing</param>
    /// <param name="moved">internal moved flag</param>
    public static void SetAndMoveTargetPoint(this ITableItemRefPositionInfoBase refPosition, Position<double> val, bool fix = false, bool moved = false)
    {
        // X is handled fully, including its flags, before Y is compared, and the fix and moved
        // arguments apply to both axes.
        if (!HelpingMethods.EqualPosition(refPosition.TargetPositionInCm.X, val.X, PositionInfoBaseExtensionAccuracy))
        {
            if (val.X > MinValueForPositionX && val.X < MaxValueForPositionX)
            {
                refPosition.TargetPositionInCm = new Position<double>(val.X, refPosition.TargetPositionInCm.Y);
            }

            refPosition.IsAbsolutePositionXMovedInternal = true;
        }

        if (moved)
        {
            refPosition.IsAbsolutePositionXMovedInternal = true;
        }

        if (fix)
        {
            refPosition.IsAbsolutePositionXFixedAllSizes = true;
        }

        if (!HelpingMethods.EqualPosition(refPosition.TargetPositionInCm.Y, val.Y, PositionInfoBaseExtensionAccuracy))
        {
            if (val.Y > MinValueForPositionY && val.Y < MaxValueForPositionY)
            {
                refPosition.TargetPositionInCm = new Position<double>(refPosition.TargetPositionInCm.X, val.Y);
            }

            refPosition.IsAbsolutePositionYMovedInternal = true;
        }

        if (moved)
        {
            refPosition.IsAbsolutePositionYMovedInternal = true;
        }

        if (fix)
        {
            refPosition.IsAbsolutePositionYFixedAllSizes = true;
        }
    }

    /// <summary>
    /// Sets the target without moved flag in x-direction for the reference item, checks the new position, as well. 
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="val">new x-value</param>
    public static void SetTargetWithoutMovedFlagX(this ITableItemRefPositionInfoBase refPosition, double val)
    {
        // The bounds are exclusive, so a value of exactly -10000 or 10000 is ignored silently, and
        // no flags are touched.
        if (val > MinValueForPositionX && val < MaxValueForPositionX)
        {
            refPosition.TargetPositionInCm = new Position<double>(val, refPosition.TargetPositionInCm.Y);
        }
    }

    /// <summary>
    /// Sets the target without moved flag in y-direction for the reference item, checks the new position, as well. 
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="val">new y-value</param>
    public static void SetTargetWithoutMovedFlagY(this ITableItemRefPositionInfoBase refPosition, double val)
    {
        if (val > MinValueForPositionY && val < MaxValueForPositionY)
        {
            refPosition.TargetPositionInCm = new Position<double>(refPosition.TargetPositionInCm.X, val);
        }
    }

    /// <summary>
    /// Sets the initial property X for the reference item.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    /// <param name="val">The new x-value.</param>
    public static void SetInitialTargetX(this ITableItemRefPositionInfoBase refPosition, double val)
    {
        if (val > MinValueForPositionX && val < MaxValueForPositionX)
        {
            refPosition.TargetPositionInCm = new Position<double>(val, refPosition.TargetPositionInCm.Y);
        }

        // The last position takes the value even when it is out of range and the target is not
        // updated, so the two can differ afterwards.
        refPosition.LastAbsolutePositionInCm = new Position<double>(val, refPosition.LastAbsolutePositionInCm.Y);
    }

    /// <summary>
    /// Sets the initial property Y for the reference item.
    /// </summary>
    /// <param name="refPosition">The reference position.</param>
    /// <param name="val">The new y-value.</param>
    public static void SetInitialTargetY(this ITableItemRefPositionInfoBase refPosition, double val)
    {
        if (val > MinValueForPositionY && val < MaxValueForPositionY)
        {
            refPosition.TargetPositionInCm = new Position<double>(refPosition.TargetPositionInCm.X, val);
        }

        // As with X, the last position is written even for a rejected value.
        refPosition.LastAbsolutePositionInCm = new Position<double>(refPosition.LastAbsolutePositionInCm.X, val);
    }

    /// <summary>
    /// Calculates distance to vertical axis against coordinate system angle.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="pt">pt Left</param>
    /// <param name="distance">distance</param>
    /// <param name="rotationAngle">rotateAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetHorizTargetPosFromPointAndAddingAngledDistance(this ITableItemRefPositionInfoBase refPosition, Position<double> pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // distance between ptLeft and ptBase will be
        // getAngledDistanceToVerticalAxis(ptLeft, alpha)
        if (rotationAngle == 0)
        {
            SetAndMoveTargetX(refPosition, pt.X + distance, fix, setFixMoved);
            return;
        }

        // The rotated path measures the point's distance in the tilted system and then adds the
        // offset. With angle 0 this reduces to pt.X plus the distance.
        double distanceLeftBase = GetAngledDistanceToVerticalAxis(pt, rotationAngle);
        distanceLeftBase += distance;
        SetHorizontalTargetPosAgainstVerticalAxis(refPosition, distanceLeftBase, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Calculates distance to horizontal axis against coordinate system angle.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="pt">pt Left</param>
    /// <param name="distance">distance</param>
    /// <param name="rotationAngle">rotateAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetVerticalTargetPosFromPointAndAddingAngledDistance(this ITableItemRefPositionInfoBase refPosition, Position<double> pt, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // Distance between ptBase and ptLeft will be
        // getAngledDistanceToHorizontalAxis(ptLeft, alpha)
        if (rotationAngle == 0)
        {
            SetAndMoveTargetY(refPosition, pt.Y + distance, fix, setFixMoved);
            return;
        }

        double distanceBottomBase = GetAngledDistanceToHorizontalAxis(pt, rotationAngle);
        distanceBottomBase += distance;
        SetVerticalTargetPosAgainstHorizontalAxis(refPosition, distanceBottomBase, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Gets the horizontal distance between this ITableItemRefPositionInfo and right ITableItemRefPositionInfo.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="positionRight">position right object</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <returns>returns horizontal distance</returns>
    public static double GetHorizonalDistance(this ITableItemRefPositionInfoBase refPosition, ITableItemRefPositionInfoBase positionRight, int rotationAngle)
    {
        if (rotationAngle == 0)
        {
            return positionRight.TargetPositionInCm.X - refPosition.TargetPositionInCm.X;
        }
        else
        {
            return GetHorizontalAngledDistance(refPosition.TargetPositionInCm, positionRight.TargetPositionInCm, rotationAngle);
        }
    }

    /// <summary>
    /// Gets the vertical distance between this ITableItemRefPositionInfo and top ITableItemRefPositionInfo.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="positionTop">position top object</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <returns>returns vertical distance</returns>
    public static double GetVerticalDistance(this ITableItemRefPositionInfoBase refPosition, ITableItemRefPositionInfoBase positionTop, int rotationAngle)
    {
        if (rotationAngle == 0)
        {
            return positionTop.TargetPositionInCm.Y - refPosition.TargetPositionInCm.Y;
        }
        else
        {
            return GetVerticalAngledDistance(refPosition.TargetPositionInCm, positionTop.TargetPositionInCm, rotationAngle);
        }
    }

    /// <summary>
    /// Sets the horizontal target position against vertical axis.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="distance">distance parameter</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetHorizontalTargetPosAgainstVerticalAxis(this ITableItemRefPositionInfoBase refPosition, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        Position<double> pt = GetCoordinateOfPointWithDistanceToVerticalAxis(refPosition.TargetPositionInCm, rotationAngle, distance);

        // With angle 0 only X changes. Otherwise Y is moved too, but without the fix and
        // forced-moved arguments, so those flags apply to X alone.
        SetAndMoveTargetX(refPosition, pt.X, fix, setFixMoved);

        if (rotationAngle != 0)
        {
            SetAndMoveTargetY(refPosition, pt.Y);
        }
    }

    /// <summary>
    /// Sets the horizontal target position against vertical axis without movedFlag.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="distance">distance parameter</param>
    /// <param name="rotationAngle">rotationAngle</param>
    public static void SetHorizontalTargetPosAgainstVerticalAxisWithoutMovedFlag(this ITableItemRefPositionInfoBase refPosition, double distance, int rotationAngle)
    {
        Position<double> pt = GetCoordinateOfPointWithDistanceToVerticalAxis(refPosition.TargetPositionInCm, rotationAngle, distance);

        SetTargetWithoutMovedFlagX(refPosition, pt.X);

        if (rotationAngle != 0)
        {
            SetTargetWithoutMovedFlagY(refPosition, pt.Y);
        }
    }

    /// <summary>
    /// Sets the vertical target position against horizontal axis.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="distance">distance parameter</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetVerticalTargetPosAgainstHorizontalAxis(this ITableItemRefPositionInfoBase refPosition, double distance, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        Position<double> pt = GetCoordinateOfPointWithDistanceToHorizontalAxis(new Position<double>(refPosition.TargetPositionInCm.X, refPosition.TargetPositionInCm.Y), rotationAngle, distance);

        // The roles are swapped here: Y gets the fix and forced-moved arguments, and X, which
        // changes only under rotation, does not.
        SetAndMoveTargetY(refPosition, pt.Y, fix, setFixMoved);

        if (rotationAngle != 0)
        {
            SetAndMoveTargetX(refPosition, pt.X);
        }
    }

    /// <summary>
    /// Sets the vertical target position against horizontal axis without movedFlag.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="distance">distance parameter</param>
    /// <param name="rotationAngle">rotationAngle</param>
    public static void SetVerticalTargetPosAgainstHorizontalAxisWithoutMovedFlag(this ITableItemRefPositionInfoBase refPosition, double distance, int rotationAngle)
    {
        Position<double> pt = GetCoordinateOfPointWithDistanceToHorizontalAxis(new Position<double>(refPosition.TargetPositionInCm.X, refPosition.TargetPositionInCm.Y), rotationAngle, distance);

        SetTargetWithoutMovedFlagY(refPosition, pt.Y);

        if (rotationAngle != 0)
        {
            SetTargetWithoutMovedFlagX(refPosition, pt.X);
        }
    }

    /// <summary>
    /// Sets the base position on vertical axis.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetOnVerticalAxis(this ITableItemRefPositionInfoBase refPosition, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        // A distance of 0 puts the point onto the rotated vertical axis through the origin,
        // keeping its position along that axis.
        SetHorizontalTargetPosAgainstVerticalAxis(refPosition, 0d, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Sets the base position on horizontal axis.
    /// </summary>
    /// <param name="refPosition">ref position</param>
    /// <param name="rotationAngle">rotationAngle</param>
    /// <param name="fix">Should it be fixed</param>
    /// <param name="setFixMoved">Should it fixed moved</param>
    public static void SetOnHorizontalAxis(this ITableItemRefPositionInfoBase refPosition, int rotationAngle, bool fix = false, bool setFixMoved = false)
    {
        SetVerticalTargetPosAgainstHorizontalAxis(refPosition, 0d, rotationAngle, fix, setFixMoved);
    }

    /// <summary>
    /// Rotates the shape point around origin.
    /// </summary>
    /// <param name="pt1">pt1</param>
    /// <param name="alpha">alpha</param>
    /// <returns>returns rotated position</returns>
    public static Position<double> RotateShapePointAroundOrigin(this Position<double> pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1;
        }

        Position<double> pos = new();

        const double PI = Math.PI;

        // The angle is in whole degrees and is converted to radians. For example, 90 degrees gives
        // PI/2, and rotating (1, 0) yields roughly (0, 1).
        double alphaAsRad = PI * alpha / 180.0d;

        // Both coordinates are computed from the original pt1, so the order of these two lines
        // does not matter.
        pos.X = (pt1.X * Math.Cos(alphaAsRad)) - (pt1.Y * Math.Sin(alphaAsRad));
        pos.Y = (pt1.Y * Math.Cos(alphaAsRad)) + (pt1.X * Math.Sin(alphaAsRad));

        return pos;
    }

    /// <summary>
    /// Gets the angled distance to vertical axis.
    /// </summary>
    /// <param name="pt1">pt1</param>
    /// <param name="alpha">alpha</param>
    /// <returns>returns angled distance</returns>
    public static double GetAngledDistanceToVerticalAxis(Position<double> pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1.X;
        }
        else
        {
            // Rotating by the negative angle expresses the point in the tilted axis system, and
            // its X is the distance to the tilted vertical axis.
            return RotateShapePointAroundOrigin(pt1, -alpha).X;
        }
    }

    /// <summary>
    /// Gets the angled distance to horizontal axis.
    /// </summary>
    /// <param name="pt1">pt1</param>
    /// <param name="alpha">alpha</param>
    /// <returns>returns angled distance</returns>
    public static double GetAngledDistanceToHorizontalAxis(Position<double> pt1, int alpha)
    {
        if (alpha == 0)
        {
            return pt1.Y;
        }
        else
        {
            return RotateShapePointAroundOrigin(pt1, -alpha).Y;
        }
    }

    /// <summary>
    /// Calculates a horizontal distance.
    /// </summary>
    /// <param name="ptLeft">left point</param>
    /// <param name="ptRight">right point</param>
    /// <param name="alpha">Angle</param>
    /// <returns>returns a horizontal distance</returns>
    private static double GetHorizontalAngledDistance(Position<double> ptLeft, Position<double> ptRight, int alpha)
    {
        if (alpha == 0)
        {
            return ptRight.X - ptLeft.X;
        }
        else
        {
            // The result is an absolute value, so the order of ptLeft and ptRight does not matter
            // here, unlike the unrotated case, which returns a signed difference.
            Position<double> pt1_rot = RotateShapePointAroundOrigin(ptLeft, -alpha);
            return Math.Abs(RotateShapePointAroundOrigin(ptRight, -alpha).X - pt1_rot.X);
        }
    }

    /// <summary>
    /// Calculates a vertical distance.
    /// </summary>
    /// <param name="ptBottom">bottom point</param>
    /// <param name="ptTop">top point</param>
    /// <param name="alpha">Angle</param>
    /// <returns>returns a vertical distance</returns>
    private static double GetVerticalAngledDistance(Position<double> ptBottom, Position<double> ptTop, int alpha)
    {
        if (alpha == 0)
        {
            return ptTop.Y - ptBottom.Y;
        }
        else
        {
            Position<double> pt1_rot = RotateShapePointAroundOrigin(ptBottom, -alpha);
            return Math.Abs(RotateShapePointAroundOrigin(ptTop, -alpha).Y - pt1_rot.Y);
        }
    }

    /// <summary>
    /// Gets the coordinate of point with distance to vertical axis.
    /// </summary>
    /// <param name="pt1">pt1</param>
    /// <param name="alpha">alpha</param>
    /// <param name="distance">distance</param>
    /// <returns>returns a position</returns>
    private static Position<double> GetCoordinateOfPointWithDistanceToVerticalAxis(Position<double> pt1, int alpha, double distance)
    {
        if (alpha == 0)
        {
            return new Position<double>(distance, pt1.Y);
        }
        else
        {
            // Rotate into the tilted axis system, replace only the coordinate along that axis,
            // then rotate back. For example, with alpha 90 and pt1 (0, 5), the rotated point is
            // (5, 0); with distance 2 it becomes (2, 0), and rotating back gives (0, 2).
            Position<double> pt_shift = RotateShapePointAroundOrigin(pt1, -alpha);
            pt_shift.X = distance;
            return RotateShapePointAroundOrigin(pt_shift, alpha);
        }
    }

    /// <summary>
    /// Gets the coordinate of point with distance to horizontal axis.
    /// </summary>
    /// <param name="pt1">pt1</param>
    /// <param name="alpha">alpha</param>
    /// <param name="distance">distance</param>
    /// <returns>returns a position</returns>
    private static Position<double> GetCoordinateOfPointWithDistanceToHorizontalAxis(Position<double> pt1, int alpha, double distance)
    {
        if (alpha == 0)
        {
            return new Position<double>(pt1.X, distance);
        }
        else
        {
            // Same round trip as for the vertical axis, but here the Y coordinate in the tilted
            // system is replaced before rotating back.
            Position<double> pt_shift = RotateShapePointAroundOrigin(pt1, -alpha);
            pt_shift.Y = distance;
            return RotateShapePointAroundOrigin(pt_shift, alpha);
        }
    }

    #endregion
}
