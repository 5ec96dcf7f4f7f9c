/*
 * Describes a repeated layout by its source rectangles (start, two repeat areas, end) and works
 * out where copies of them land. RepetitionOffset, the step between repeat1 and repeat2, drives
 * everything: CalculateTargetPositions lays out copies of repeat1 at multiples of that step and
 * pushes the end area along. MoveTargetPositions shifts all targets by an accumulated offset that
 * the public Target properties add on read. ResetTargets puts every target back at its source
 * rectangle's location and clears that offset and the repeat list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Extensions.UI;
using CartesianRectangle = System.Drawing.Rectangle;

namespace Phx.Components.Business;

/// <summary>
/// Ein RepetitionUnit spezifiziert Bereiche, die wiederholt dargestellt werden.
/// Start-Bereich: Anfang an dem nur einmal angezeigt wird.
/// Repeat1-Bereich: Anfangs-Bereich der horizontal wiederholt wird. (kann auch eine anderen Höhe haben als Repeat2)
/// Repeat2-Bereich: Anfangs-Bereich der vertikal wiederholt wird. (Kann auch eine anderen Breit als Repeat1 haben)
/// End-Bereich: Ende an dem nur einmal angezeigt wird.
/// Bereich dazwischen wird mit den verschiedenen Wiederholungs-Bereichen gef?llt.
/// </summary>
internal class RepetitionUnit
{
    /// <summary>
    /// These raw target positions exclude targetOffset; the public Target properties add it on
    /// every read.
    /// </summary>
    private readonly List<Position<int>> targetRepeat2Positions = new();
    private Position<int> targetEndPosition;
    private Position<int> targetOffset;
    private Position<int> targetRepeat1Position;
    private Position<int> targetStartPosition;

    /// <summary>
    /// Initializes a new instance of the <see cref="RepetitionUnit"/> class.
    /// </summary>
    /// <param name="repeat1">Die akutellen Ausmasse des RipRepeat1-Bereiches.</param>
    /// <param name="repeat2">Die akutellen Ausmasse des RipRepeat2-Bereiches.</param>
    public RepetitionUnit(CartesianRectangle repeat1, CartesianRectangle repeat2)
    {
        // The two-rectangle Init leaves the raw target positions untouched, so ResetTargets must
        // follow to set them from the rectangles, with start and end at the origin of the empty
        // rectangles.
        Init(repeat1, repeat2);
        ResetTargets();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RepetitionUnit"/> class.
    /// </summary>
    /// <param name="start">Die akutellen Ausmasse des RipStart-Bereiches.</param>
    /// <param name="repeat1">Die akutellen Ausmasse des RipRepeat1-Bereiches.</param>
    /// <param name="repeat2">Die akutellen Ausmasse des RipRepeat2-Bereiches.</param>
    /// <param name="end">Die akutellen Ausmasse des RipEnd-Bereiches.</param>
    public RepetitionUnit(CartesianRectangle start, CartesianRectangle repeat1, CartesianRectangle repeat2, CartesianRectangle end)
        => Init(start, repeat1, repeat2, end);

    /// <summary>
    /// Read only by DebugTrace.
    /// </summary>
    public int DebugNr { get; set; }

    /// <summary>
    /// Tests the offset-applied targets, including every repeat2 copy, so a MoveTargetPositions
    /// shift into negative columns shows up here.
    /// </summary>
    public bool HasTargetsNegativeLocationsX
    {
        get
        {
            if (TargetStartPosition.X < 0 || TargetRepeat1Position.X < 0 || TargetEndPosition.X < 0)
            {
                return true;
            }

            return TargetRepeat2Positions.Any(a => a.X < 0);
        }
    }

    public bool HasTargetsNegativeLocationsY
    {
        get
        {
            if (TargetStartPosition.Y < 0 || TargetRepeat1Position.Y < 0 || TargetEndPosition.Y < 0)
            {
                return true;
            }

            return TargetRepeat2Positions.Any(a => a.Y < 0);
        }
    }

    public bool IsMoveHorizontal { get; set; }

    public bool IsMoveVertical { get; set; }

    public bool IsMoveVerticalDesign { get; set; }

    public Dimension<int> RepetitionOffset { get; private set; }

    public CartesianRectangle SourceEndRectangle { get; private set; }

    public CartesianRectangle SourceRepeat1Rectangle { get; private set; }

    public CartesianRectangle SourceRepeat2Rectangle { get; private set; }

    public CartesianRectangle SourceStartRectangle { get; private set; }

    /// <summary>
    /// Each read adds the current targetOffset, so results change after MoveTargetPositions without
    /// recalculation.
    /// </summary>
    public Position<int> TargetEndPosition => targetEndPosition.Addition(targetOffset);

    public Position<int> TargetRepeat1Position => targetRepeat1Position.Addition(targetOffset);

    /// <summary>
    /// Builds a fresh list on each call; changing it does not alter the stored positions.
    /// </summary>
    public List<Position<int>> TargetRepeat2Positions
        => targetRepeat2Positions.Select(a => a.Addition(targetOffset)).ToList();

    public Position<int> TargetStartPosition => targetStartPosition.Addition(targetOffset);

    public bool CalculateTargetPositions(int repeatFactor)
    {
        if (repeatFactor < 0)
        {
            return false;
        }

        // Rectangle.Empty means location and size are all zero, so a repeat area at the origin
        // with no size counts as missing and stops the calculation.
        if (SourceRepeat1Rectangle == CartesianRectangle.Empty ||
            SourceRepeat2Rectangle == CartesianRectangle.Empty)
        {
            return false;
        }

        // The end area is pushed by one step fewer than the factor and the shift accumulates on
        // each call until ResetTargets; with factor 0 it moves back one step.
        targetEndPosition.X += (repeatFactor - 1) * RepetitionOffset.Width;
        targetEndPosition.Y += (repeatFactor - 1) * RepetitionOffset.Height;

        targetRepeat2Positions.Clear();
        // Example: repeat1 at (10,4), offset (6,0), factor 3 gives (16,4), (22,4), (28,4), and the
        // end moves by 12 columns.
        for (var i = 1; i <= repeatFactor; i++)
        {
            var target = new Position<int>(
                targetRepeat1Position.X + (i * RepetitionOffset.Width),
                targetRepeat1Position.Y + (i * RepetitionOffset.Height));
            targetRepeat2Positions.Add(target);
        }

        return true;
    }

    public string DebugTrace()
        => $"RepetitioUnit #{DebugNr,2}: RepeatRange1:{SourceRepeat1Rectangle,12}   Offset={RepetitionOffset,5}   IsInsert X={IsMoveHorizontal,5} Y={IsMoveVertical,5} Yd={IsMoveVerticalDesign,5}";

    /// <summary>
    /// Uses the rows' visual row numbers instead of the index difference, so rows between the two
    /// repeat areas that carry another visual number change the height; the width stays
    /// RepetitionOffset.Width.
    /// </summary>
    public Dimension<int> GetRepetitionOffsetForDesignRows(Data.PatternData.State.IStateDataBase state)
    {
        // Both row indices come straight from the rectangles' Y values and must be valid rows of
        // the given state.
        var sourceFirstActionrowVisualRowNumber = state.GetRowByIndex(SourceRepeat1Rectangle.Y).VisualRowNumber;
        var sourceSecondActionrowVisualRowNumber = state.GetRowByIndex(SourceRepeat2Rectangle.Y).VisualRowNumber;
        var heightBetween = sourceSecondActionrowVisualRowNumber - sourceFirstActionrowVisualRowNumber;
        var offset = new Dimension<int>(RepetitionOffset.Width, heightBetween);
        return offset;
    }

    public void Init(CartesianRectangle start, CartesianRectangle repeat1, CartesianRectangle repeat2, CartesianRectangle end)
    {
        SourceStartRectangle = start;
        SourceRepeat1Rectangle = repeat1;
        SourceRepeat2Rectangle = repeat2;
        SourceEndRectangle = end;

        targetStartPosition = new Position<int>(SourceStartRectangle.X, SourceStartRectangle.Y);
        targetRepeat1Position = new Position<int>(SourceRepeat1Rectangle.X, SourceRepeat1Rectangle.Y);
        targetEndPosition = new Position<int>(SourceEndRectangle.X, SourceEndRectangle.Y);

        // Example: repeat1 at (10,4) and repeat2 at (16,4) give an offset of (6,0), a purely
        // horizontal repeat.
        var xDifference = SourceRepeat2Rectangle.X - SourceRepeat1Rectangle.X;
        var yDifference = SourceRepeat2Rectangle.Y - SourceRepeat1Rectangle.Y;
        RepetitionOffset = new Dimension<int>(xDifference, yDifference);
    }

    public void Init(CartesianRectangle repeat1, CartesianRectangle repeat2)
    {
        SourceStartRectangle = CartesianRectangle.Empty;
        SourceRepeat1Rectangle = repeat1;
        SourceRepeat2Rectangle = repeat2;
        SourceEndRectangle = CartesianRectangle.Empty;

        var xDifference = SourceRepeat2Rectangle.X - SourceRepeat1Rectangle.X;
        var yDifference = SourceRepeat2Rectangle.Y - SourceRepeat1Rectangle.Y;
        RepetitionOffset = new Dimension<int>(xDifference, yDifference);
    }

    /// <summary>
    /// Adds to the existing offset rather than replacing it, so repeated calls sum up until
    /// ResetTargets.
    /// </summary>
    public void MoveTargetPositions(int width, int height)
    {
        targetOffset.X += width;
        targetOffset.Y += height;
    }

    public void ResetTargets()
    {
        // Clearing the offset and the repeat list and restoring start, repeat1 and end undoes both
        // MoveTargetPositions and the end shift from CalculateTargetPositions.
        targetOffset = Position<int>.Empty;
        targetStartPosition = new Position<int>(SourceStartRectangle.X, SourceStartRectangle.Y);
        targetRepeat1Position = new Position<int>(SourceRepeat1Rectangle.X, SourceRepeat1Rectangle.Y);
        targetEndPosition = new Position<int>(SourceEndRectangle.X, SourceEndRectangle.Y);

        targetRepeat2Positions.Clear();
    }
}
