/*
 * Calls the public TryToGetUniqueCarDir on a ProcessUnitCarriageDirection that was made without
 * running its constructor. Its sharedMethods field is filled with an equally uninitialized
 * ProcessUnitSharedMethods. Carrier ranges are YcRangeInfo objects given a starting direction.
 * Fabric pieces are DataPerFabricPiece objects with one supported span and a per-row entry in
 * actDirections. The first test checks the returned row direction and the changed flag. The second
 * test checks what each piece records for the next row.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The carriage direction unit aligns the free carrier ranges of a fabric piece: in a new visual
    // row the ranges turn against the previous row's direction, and the row gets that one direction.
    public class ProcessUnitCarriageDirectionTests
    {
        [Fact]
        public void TryToGetUniqueCarDir_NewVisualRowTurnsFreeRangesAgainstThePreviousRow()
        {
            // Uninitialized: the unit's field initializers and the shared methods' constructor ask
            // DI for services of a running application; the alignment needs neither.
            var unit = (ProcessUnitCarriageDirection)RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitCarriageDirection));
            typeof(ProcessUnitCarriageDirection).GetField("sharedMethods", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(unit, RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitSharedMethods)));
            // FirstRowIndexOfCurrentVNeck is set to int.MaxValue. The piece's single supported
            // span is PhxSpan(0, 10).
            var piece = new CarriageDirectionState.DataPerFabricPiece { FirstRowIndexOfCurrentVNeck = int.MaxValue, supportedInsideShapeSpans = [new PhxSpan<int>(0, 10)] };
            // The previous row's direction for carrier 1 of this piece is LeftToRight.
            piece.actDirections[0] = (CarriageDirection.LeftToRight, null);
            var left = new YcRangeInfo(65, 0, 4, 1, 0, -1) { Direction = CarriageDirection.LeftToRight };
            var right = new YcRangeInfo(66, 5, 4, 1, 0, -1) { Direction = CarriageDirection.RightToLeft };

            CarriageDirection? row = unit.TryToGetUniqueCarDir([left, right], true, [piece], out bool changed);

            // The left range is turned from LeftToRight to RightToLeft. The row returns that
            // direction, and changed is true.
            Assert.Equal((CarriageDirection.RightToLeft, true, CarriageDirection.RightToLeft), (row, changed, left.Direction));
        }

        [Fact]
        public void TryToGetUniqueCarDir_EachPieceKeepsItsOwnDirectionForTheNextVisualRow()
        {
            var unit = (ProcessUnitCarriageDirection)RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitCarriageDirection));
            typeof(ProcessUnitCarriageDirection).GetField("sharedMethods", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(unit, RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitSharedMethods)));
            var first = new CarriageDirectionState.DataPerFabricPiece { FirstRowIndexOfCurrentVNeck = int.MaxValue, supportedInsideShapeSpans = [new PhxSpan<int>(0, 10)] };
            // The second piece's span starts at 20, where the second carrier range begins.
            var second = new CarriageDirectionState.DataPerFabricPiece { FirstRowIndexOfCurrentVNeck = int.MaxValue, supportedInsideShapeSpans = [new PhxSpan<int>(20, 10)] };
            var left = new YcRangeInfo(65, 0, 4, 1, 0, -1) { Direction = CarriageDirection.LeftToRight };
            var right = new YcRangeInfo(66, 20, 4, 1, 0, -1) { Direction = CarriageDirection.RightToLeft };

            unit.TryToGetUniqueCarDir([left, right], true, [first, second], out _);

            // Each piece stores the direction of its own range as directionCarrier1: LeftToRight
            // for the first piece and RightToLeft for the second.
            Assert.Equal((CarriageDirection.LeftToRight, CarriageDirection.RightToLeft), (first.actDirections[0].directionCarrier1, second.actDirections[0].directionCarrier1));
        }
    }
}
