/*
 * Calls the private IsColorInRow on a ProcessUnitInsertYarnCarrier made without its constructor.
 * The row is an IRowData proxy whose GetOrDefault returns needle data from a dictionary keyed by
 * the NeedleDataKind argument. Each entry is a proxy answering only Occurrences. Colour 7 appears
 * only among the rear colour indices, the front indices hold 3, and both definition key lists are
 * empty. The call is expected to return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The yarn carrier insertion keeps a carrier colour in a row when the row's rear colour
    // indices hold it (the row is a proxy that answers only the needle data the check reads).
    public class ProcessUnitInsertYarnCarrierTests
    {
        [Fact]
        public void IsColorInRow_FindsTheColourInTheRearColourIndices()
        {
            var color = new Key16(7);
            var data = new Dictionary<NeedleDataKind, object>
            {
                [NeedleDataKind.ColorIndexFront] = Fake<INeedleDataColorIndexFront>(("Occurrences", new[] { new Key16(3) })),
                [NeedleDataKind.ColorIndexRear] = Fake<INeedleDataColorIndexRear>(("Occurrences", new[] { color })),
                [NeedleDataKind.YcDefinitionColorKeyFront] = Fake<INeedleDataYcDefinitionColorKeyFront>(("Occurrences", Array.Empty<Key16>())),
                [NeedleDataKind.YcDefinitionColorKeyRear] = Fake<INeedleDataYcDefinitionColorKeyRear>(("Occurrences", Array.Empty<Key16>())),
            };
            // An argument that is not a NeedleDataKind gives null. A kind missing from the
            // dictionary makes the indexer throw KeyNotFoundException.
            var row = Fake<IRowData>(("GetOrDefault", (Func<object[], object>)(a => a[0] is NeedleDataKind k ? data[k] : null)));

            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitInsertYarnCarrier));
            var isColorInRow = typeof(ProcessUnitInsertYarnCarrier).GetMethod("IsColorInRow", BindingFlags.NonPublic | BindingFlags.Instance)!;

            // The row, the colour and null are passed as the three arguments.
            Assert.True((bool)isColorInRow.Invoke(unit, new object[] { row, color, null! })!);
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            // Builds proxies of CreateSetup2Tests.FakeProxy and replaces their Members map with
            // the given name and value pairs.
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
