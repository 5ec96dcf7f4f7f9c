/*
 * Builds a ColorFactory without its constructor, giving it only the four collections that colour
 * lookup and expansion read. The first test gives multi-system colour 237 three members through a
 * proxy table item. It lays spans over six rows and checks which member colour ExpandColorsOfSpans
 * chose for each span. The second test asks a plating colour for variants by sets of carrier keys
 * and checks their keys, members and registration. The Span helper adds one span per call, and
 * Knitting reads back the expanded colour keys of a row in span order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The yarn carrier area calculation expands each span's colour into the colours that knit it
    // (YarnColorAndCarrierUtils.ExpandColorsOfSpans): the members of a multi-system colour take
    // turns row by row, and a plating colour's variants get the factory's free plating carrier keys.
    public class MultisystemSimulationTests
    {
        private const int MultiSystem = 237; // first multi-system colour key

        [Fact]
        public void Multisystem_members_knit_in_turn_one_row_each()
        {
            ColorFactory factory = Factory();
            // The proxy answers NonZeroYcOrPlatingYcColorKeys with keys 65, 66 and 67, in that
            // order.
            SetMultisystemMembers(factory, MultiSystem, 65, 66, 67);
            ColorEntry ms = factory.GetColor(MultiSystem);
            ColorEntry other = factory.GetColor(68);

            var spans = new SpansOfSinglePattern(6, 10);
            Span(spans, 0, 0, 9, ms);
            Span(spans, 1, 0, 3, ms);   // two spans of the colour count as one row
            Span(spans, 1, 6, 9, ms);
            Span(spans, 2, 0, 9, other); // a row with other colours only: the turn starts again
            Span(spans, 3, 0, 9, ms);
            // row 4 has no colours: the turn goes on
            Span(spans, 5, 0, 9, ms);

            // Traced turn: row 0 gives 65, and both spans of row 1 give 66. Row 2 holds only
            // colour 68, so the turn resets and row 3 gives 65 again. Empty row 4 neither resets
            // nor advances the turn, so row 5 gives 66.
            Assert.True(YarnColorAndCarrierUtils.ExpandColorsOfSpans(spans, factory, false));

            Assert.Equal(new[] { 65 }, Knitting(spans, 0));
            Assert.Equal(new[] { 66, 66 }, Knitting(spans, 1));
            Assert.Equal(new[] { 68 }, Knitting(spans, 2));
            Assert.Equal(new[] { 65 }, Knitting(spans, 3));
            Assert.Equal(new[] { 66 }, Knitting(spans, 5));
            // The expanded colour keeps a link to the multi-system colour it came from. It also
            // keeps the member's position, 1 for key 66, and PlatingIndex -1 because no plating is
            // involved.
            LinkedYarnSegmentSpan.PerColorData data = spans.ColorRow(1)[0].dataPerColor![0];
            Assert.Same(ms, data.ExpandedColor.MultisystemColor);
            Assert.Equal(1, data.ExpandedColor.MultisystemIndex);
            Assert.Equal(-1, data.ExpandedColor.PlatingIndex);
        }

        [Fact]
        public void Plating_variants_take_free_plating_carrier_keys_once_per_carrier_set()
        {
            ColorFactory factory = Factory();
            ColorEntry plating = factory.GetColor(217);
            ColorEntry yarn = factory.GetColor(1);
            ColorEntry yarn2 = factory.GetColor(2);

            // Each ActiveColorInfo pairs a yarn colour with a carrier key. Here yarn colour 1 goes
            // with carrier 65 and yarn colour 2 with carrier 66.
            ColorEntry first = plating.FindColor(new[] { new ColorEntry.ActiveColorInfo(yarn, 65), new ColorEntry.ActiveColorInfo(yarn2, 66) });
            ColorEntry again = plating.FindColor(new[] { new ColorEntry.ActiveColorInfo(yarn, 65), new ColorEntry.ActiveColorInfo(yarn2, 66) });
            ColorEntry second = plating.FindColor(new[] { new ColorEntry.ActiveColorInfo(yarn, 67), new ColorEntry.ActiveColorInfo(yarn2, 66) });

            // Asking again with the same carrier set returns the same entry, not a new variant.
            Assert.Same(first, again);
            Assert.Equal(169, first.ColorIndex);        // PY1
            Assert.Equal(169 + 256, second.ColorIndex); // PY2: the extensions of 169 come first
            // The variant's members are the carrier colours, in the order the infos were given.
            Assert.Equal(new[] { 65, 66 }, first.MemberColors.Select(c => c.ColorIndex));
            // Variants lists the two variants in the order they were created. The factory also
            // registers the second one under 169 + 256, so GetExistingColor finds it.
            Assert.Equal(new[] { first, second }, plating.Variants);
            Assert.Same(second, factory.GetExistingColor(169 + 256));
        }

        private static int[] Knitting(SpansOfSinglePattern spans, int row)
        {
            // Flattens every span of the row and every per-colour entry of each span. dataPerColor
            // is expected to be filled once expansion has run.
            return spans.ColorRow(row).SelectMany(s => s.dataPerColor!).Select(d => d.ExpandedColor.Color.ColorIndex).ToArray();
        }

        private static void Span(SpansOfSinglePattern spans, int row, int from, int to, ColorEntry color)
        {
            // The colour's own key is passed for both key arguments. Needle positions are doubled,
            // so a span from 0 to 9 is stored as 0 to 18.
            ushort key = (ushort)color.ColorIndex;
            spans.ColorRow(row).Add(new YarnSegmentSpan(row, row, row, 2 * from, 2 * to, color, 0, key, key, 0, 0, 0, 0, 0));
        }

        // A colour factory of a run without an order: its colours and the table copies it reads.
        private static ColorFactory Factory()
        {
            // The two table copies have ushort.MaxValue slots each, one per key from 0 to 65534,
            // indexed directly by colour key.
            var factory = (ColorFactory)RuntimeHelpers.GetUninitializedObject(typeof(ColorFactory));
            Set(factory, "colors", new ConcurrentDictionary<int, ColorEntry>());
            Set(factory, "atomicColors", new SorttestSequenceIndexedList<int, ColorEntry>());
            Set(factory, "copyOfMultiSystemColors", new ITableItemRefMultiSystemYarnCarrier[ushort.MaxValue]);
            Set(factory, "copyOfPlatingColors", new ITableItemRefPlatingYarnCarrier[ushort.MaxValue]);
            return factory;
        }

        /// <summary>
        /// Writes the proxy straight into the factory's multi-system table copy, at the slot of the
        /// colour's key.
        /// </summary>
        private static void SetMultisystemMembers(ColorFactory factory, int key, params ushort[] members)
        {
            var item = DispatchProxy.Create<ITableItemRefMultiSystemYarnCarrier, MembersProxy>();
            ((MembersProxy)(object)item).Keys = members.Select(m => new Key16(m)).ToArray();
            factory.copyOfMultiSystemColors[key] = item;
        }

        private static void Set(object target, string field, object value)
        {
            typeof(ColorFactory).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(target, value);
        }

        public class MembersProxy : DispatchProxy
        {
            public IEnumerable<Key16> Keys = null!;

            protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            {
                // Only the getter of NonZeroYcOrPlatingYcColorKeys is answered; every other call
                // gets null.
                return targetMethod!.Name == "get_NonZeroYcOrPlatingYcColorKeys" ? Keys : null;
            }
        }
    }
}
