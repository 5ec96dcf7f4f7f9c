/*
 * Calls the CreateSintral setup writer with interface fakes built on DispatchProxy, then checks
 * the WMF entries and one root attribute it writes. Fake<T> backs an interface with a
 * name-to-value table. Getters and methods are looked up by name, a Func<object[], object> entry
 * is called with the call's arguments, and any absent member returns a default. CreateSintral is
 * found by name in ICreateSintral's assembly, created with nonPublic: true, and used only through
 * ICreateSintral.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The knit program writer's project setup (CreateSintral.GenerateSetup -> CreateSetup2): every
    // main take-down entry of the project goes into _WMF-DATA_ as "WMF<index>" with the nine fields
    // the setup importer splits, the WM/WMN kind told by the minimum (0 for WM, above 0 for WMN).
    // The project is a proxy that answers only what the writer asks (the real one needs WPF).
    public class CreateSetup2Tests
    {
        [Fact]
        public void GenerateSetup_WritesTakeDownEntriesAsTheImporterReadsThem()
        {
            // WM entry: key 1 at WMFIndex 2, with value 25 and minimum needles 100. It is written
            // as WMF2.
            var wm = Fake<ITableItemRefTakeDownMain>(("Key", new Key16(1)), ("WMFIndex", (ushort?)2), ("IsDirectValue", false),
                ("MainNode", Fake<ITableItemRefNodeTakeDownMain>(("Type", (WMNType?)WMNType.WM), ("Value", (ushort?)25), ("MinNeedles", (ushort?)100), ("Description", "plain"))));
            // WMN entry: key 2 at WMFIndex 1, with min 10, max 35 and comb control 1. It is
            // written as WMF1.
            var wmn = Fake<ITableItemRefTakeDownMain>(("Key", new Key16(2)), ("WMFIndex", (ushort?)1), ("IsDirectValue", false),
                ("MainNode", Fake<ITableItemRefNodeTakeDownMain>(("Type", (WMNType?)WMNType.WMN), ("MinValue", (ushort?)10), ("MaxValue", (ushort?)35), ("CombControl", (byte?)1), ("Description", ""))));
            var items = new List<ITableItemRefTakeDownMain> { wm, wmn };
            // GetEnumerator returns the same enumerator on every call, so a second enumeration
            // would find it already at its end.
            var table = Fake<ITableRefTakeDownMain>(("Keys", new[] { new Key16(1), new Key16(2) }), ("GetEnumerator", items.GetEnumerator()));
            // GetTable is answered through a function that returns the table for
            // TableKind.TakeDownMain and null for any other kind.
            var project = Fake<IPatternProjectData>(("TableTakeDownMain", table), ("GetTable", (Func<object[], object>)(a => (TableKind)a[0] == TableKind.TakeDownMain ? table : null)));
            var collection = Fake<IPatternCollection>(("PatternProject", project));

            var creator = (ICreateSintral)Activator.CreateInstance(typeof(ICreateSintral).Assembly.GetType("Phx.Components.Technic.CreateSintral")!, nonPublic: true)!;
            var setup = creator.GenerateSetup(collection, new[] { Setup2Element.WMF });

            var entries = setup.Root!.Element("_WMF-DATA_")!.Elements().ToList();
            // Entries come out ordered by WMFIndex: the WMN, second in the table, is written
            // first.
            Assert.Equal(new[] { "WMF1", "WMF2" }, entries.Select(e => e.Name.LocalName));
            // The WMN's min 10 and max 35 appear as 1.0 and 3.5, and comb control 1 is the ninth
            // field. In the WM entry, 0.0 is the minimum, 25 gives 2.5 and 100 is the third field.
            Assert.Equal("1.0,3.5,,,,,,,1", (string)entries[0].Attribute("Value")!);
            Assert.Equal("0.0,2.5,100,,,,,,", (string)entries[1].Attribute("Value")!);
            // The description goes to the Comment attribute. The WMN's empty description is not
            // asserted.
            Assert.Equal("plain", (string)entries[1].Attribute("Comment")!);
            // The setup root carries SD_b_BO_SetupNPInMM, written as 0 here.
            Assert.Equal("0", (string)setup.Root.Attribute("SD_b_BO_SetupNPInMM")!);
        }

        /// <summary>
        /// Each table value is returned as stored, so its boxed type must match the member's return
        /// type: for example, (ushort?)2 for a ushort? getter.
        /// </summary>
        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, FakeProxy>()!;
            ((FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }

        public class FakeProxy : DispatchProxy
        {
            public Dictionary<string, object> Members = new();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Property getters arrive as get_Name, so the prefix is cut off to look them up by
                // property name. Methods keep their own name, so overloads share one entry.
                var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
                if (Members.TryGetValue(name, out var value))
                    return value is Func<object[], object> call ? call(args) : value;
                var type = targetMethod.ReturnType;
                // A missing non-nullable value type gets a default instance, because returning
                // null for it would fail on unboxing. Void, nullable and reference types get null.
                return type.IsValueType && type != typeof(void) && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
