using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // A transfer on an auxiliary bed stands for the block of `density` needles it serves (counted
    // from the needle bed centre); it collides with a normal-bed transfer when the two overlap once
    // each is shifted by its racking. A normal-bed transfer is a single needle.
    public class ProcessUnitSortAdditionalTransferTests
    {
        [Fact]
        public void IsCollisionTransferBlock_WidensAnAuxiliaryBedPositionToItsBlock()
        {
            // Uninitialized: the unit's field initializers ask DI for the search query builder.
            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitSortAdditionalTransfer));
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(ProcessUnitSortAdditionalTransfer).GetField("centerPosition", Private)!.SetValue(unit, 100);
            typeof(ProcessUnitSortAdditionalTransfer).GetField("density", Private)!.SetValue(unit, 2.0);
            var check = typeof(ProcessUnitSortAdditionalTransfer).GetMethod("IsCollisionTransferBlock", Private,
                [typeof(IControlDataEnums.NeedleBed), typeof(int), typeof(int), typeof(IControlDataEnums.NeedleBed), typeof(int), typeof(int)])!;
            bool Collides(IControlDataEnums.NeedleBed bed1, int pos2) =>
                (bool)check.Invoke(unit, [bed1, 105, 0, IControlDataEnums.NeedleBed.Front, pos2, -1])!;

            // Aux front needle 105 serves 105..106; front needle 107 racked by -1 lands on 106.
            Assert.Equal((true, false, false),
                (Collides(IControlDataEnums.NeedleBed.AuxFront, 107), Collides(IControlDataEnums.NeedleBed.AuxFront, 108), Collides(IControlDataEnums.NeedleBed.Front, 107)));
        }

        [Fact]
        public void IsCollisionTransferBlock_FindsTheCollisionOfOverlappingSpans()
        {
            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitSortAdditionalTransfer));
            var check = typeof(ProcessUnitSortAdditionalTransfer).GetMethod("IsCollisionTransferBlock", BindingFlags.NonPublic | BindingFlags.Instance,
                [typeof(IControlDataEnums.NeedleBed), typeof(IReadOnlyList<PhxSpan<int>>), typeof(int), typeof(IControlDataEnums.NeedleBed), typeof(IReadOnlyList<PhxSpan<int>>), typeof(int)])!;

            // Front needles 10..14 and rear needles 12..14, both unracked, share needles 12..14.
            Assert.True((bool)check.Invoke(unit, [IControlDataEnums.NeedleBed.Front, new[] { new PhxSpan<int>(10, 5) }, 0,
                IControlDataEnums.NeedleBed.Rear, new[] { new PhxSpan<int>(12, 3) }, 0])!);
        }
    }
}
