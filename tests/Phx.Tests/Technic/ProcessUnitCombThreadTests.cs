using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // A right-filling repeat segment of the comb thread element is laid on absolute needle multiples
    // of its length: the columns up to the next multiple come first (from the segment's end), then
    // the whole repeats, then what is left.
    public class ProcessUnitCombThreadTests
    {
        [Fact]
        public void ComputeInsertInfoForRange_AlignsARightFillingRepeatToNeedleMultiples()
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var unitType = typeof(ProcessUnitCombThread);
            var segmentType = unitType.GetNestedType("SearchAndRepeatRowInfo", BindingFlags.NonPublic)!;
            var insertType = unitType.GetNestedType("InsertInfo", BindingFlags.NonPublic)!;
            var segment = Activator.CreateInstance(segmentType, true)!;
            segmentType.GetField("fromPosKe")!.SetValue(segment, 0);
            segmentType.GetField("length")!.SetValue(segment, 8);
            segmentType.GetField("symbol")!.SetValue(segment, SymbolId.RepeatFillingRight);
            var inserts = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(insertType))!;

            // Uninitialized: the unit's field initializers ask DI for its helpers.
            var unit = RuntimeHelpers.GetUninitializedObject(unitType);
            unitType.GetMethod("ComputeInsertInfoForRange", Private)!
                .Invoke(unit, [segment, new PhxSpan<int>(10, 23), false, inserts]);

            string Describe(object i) => string.Join(",", new[] { "fromPosKe", "length", "countInsert", "toPosPattern" }
                .Select(f => insertType.GetField(f)!.GetValue(i)));
            // Needles 10..15 take the segment's last 6 columns, 16..31 two repeats, 32 one column.
            Assert.Equal(new[] { "2,6,1,10", "0,8,2,16", "0,1,1,32" }, inserts.Cast<object>().Select(Describe).ToArray());
        }
    }
}
