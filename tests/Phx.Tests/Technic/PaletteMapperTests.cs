/*
 * Drives the two raster image palette mappers by raising their event handlers directly. Interface
 * proxies built with DispatchProxy store the delegate handed to each add_ event accessor, and the
 * tests call it with DynamicInvoke. Each mapper is built through whichever public constructor has
 * as many parameters as the arguments given. The arguments include a 560-byte unmanaged block as
 * the engine pointer, which is freed in finally even when an assertion fails. The transaction test
 * uses the process-wide transaction manager obtained from DependencyInjectionFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Xunit;

namespace Phx.Tests.Technic
{
    // Alone: the table palette follows the one transaction manager of the process.
    [CollectionDefinition(nameof(PaletteMapperTests), DisableParallelization = true)]
    public class PaletteMapperCollection
    {
    }

    // The raster image's palettes (017) tell it when to render again: the table palette reports a
    // change at once with the item's key, but a change inside a transaction only once, when the
    // transaction closes; the colour arrangement palette reports an arrangement's colour and its
    // design rows for start with the arrangement's key, and no other change.
    [Collection(nameof(PaletteMapperTests))]
    public class PaletteMapperTests
    {
        [Fact]
        public void TablePalette_ReportsAChangeAtOnce_AndChangesInATransactionOnceAtItsClose()
        {
            // tableChanged stays null until the mapper's constructor subscribes to
            // TableCollectionChanged. The proxy's add_ entry then stores the handler from the
            // call's first argument.
            Delegate tableChanged = null;
            // A member value that is a Func is called with the call's arguments; any other value
            // is returned as it is.
            var table = Fake<ITableRefBase>(("add_TableCollectionChanged", (Func<object[], object>)(a => tableChanged = (Delegate)a[0])));
            var project = Fake<IPatternProjectData>(("GetTable", (Func<object[], object>)(a => table)));
            var item = Fake<ITableItemRefBase>(("Key", new Key16(7)));
            var engine = Marshal.AllocHGlobal(560);
            try
            {
                // The using declaration disposes the mapper at the end of the try block, so this
                // happens before the unmanaged block is freed.
                using var mapper = (TablePaletteMapper)Create(typeof(TablePaletteMapper), TableKind.Color, project, engine);
                var reported = new List<ushort>();
                mapper.UpdateRequired += (sender, key) => reported.Add(key);
                var change = new EventArgs<Enum, ITableItemRefBase>(TableKind.Color, item);

                // The sender is the table, and the arguments carry TableKind.Color and the item
                // with key 7. Outside a transaction, key 7 is reported at once.
                tableChanged.DynamicInvoke(table, change);
                Assert.Equal(new ushort[] { 7 }, reported);

                var manager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                Assert.True(manager.StartTransaction(TransactionId.UnNamed));
                // Two changes inside an open transaction add nothing to the list yet.
                tableChanged.DynamicInvoke(table, change);
                tableChanged.DynamicInvoke(table, change);
                Assert.Single(reported);
                manager.CloseTransaction();
                // Closing the transaction adds exactly one report, with key 0 rather than the
                // item's key 7.
                Assert.Equal(new ushort[] { 7, 0 }, reported);
            }
            finally
            {
                Marshal.FreeHGlobal(engine);
            }
        }

        [Fact]
        public void ColorArrangementPalette_ReportsColourAndDesignRowsForStart_WithTheArrangementsKey()
        {
            Delegate metaDataChanged = null;
            Delegate arrangementChanged = null;
            IColorArrangementData arrangement = null;
            // The ColorArrangement getter reads the variable when it is called, so it returns the
            // arrangement even though that is assigned on the next statement.
            var metaData = Fake<IColorArrangementMetaData>(("add_Changed", (Func<object[], object>)(a => metaDataChanged = (Delegate)a[0])), ("ColorArrangement", (Func<object[], object>)(a => arrangement)));
            arrangement = Fake<IColorArrangementData>(("Key", new Key16(3)), ("MetaData", metaData), ("add_Changed", (Func<object[], object>)(a => arrangementChanged = (Delegate)a[0])));
            var collection = Fake<IColorArrangementCollection>(("ColorArrangements", new List<IColorArrangementData> { arrangement }));
            var project = Fake<IPatternProjectData>(("ColorArrangementCollection", collection));
            var engine = Marshal.AllocHGlobal(560);
            try
            {
                var mapper = (ColorArrangementPaletteMapper)Create(typeof(ColorArrangementPaletteMapper), project, engine);
                var reported = new List<(ushort, ColorArrangementChangeIdentity)>();
                mapper.UpdateRequired += (sender, e) => reported.Add(e);

                // Changes to IsWarpSupported on the arrangement and to Name on the metadata must
                // not be reported.
                arrangementChanged.DynamicInvoke(arrangement, new EventArgs<ColorArrangementDataProperties>(ColorArrangementDataProperties.IsWarpSupported));
                metaDataChanged.DynamicInvoke(metaData, new EventArgs<ColorArrangementMetaDataProperties>(ColorArrangementMetaDataProperties.Name));
                Assert.Empty(reported);

                arrangementChanged.DynamicInvoke(arrangement, new EventArgs<ColorArrangementDataProperties>(ColorArrangementDataProperties.NumberDesignRowsForStart));
                metaDataChanged.DynamicInvoke(metaData, new EventArgs<ColorArrangementMetaDataProperties>(ColorArrangementMetaDataProperties.Color));
                // Each reported change carries the arrangement's key, 3, and the reports keep the
                // order in which the changes were raised.
                Assert.Equal(new[] { ((ushort)3, ColorArrangementChangeIdentity.NumberDesignRowsForStart), ((ushort)3, ColorArrangementChangeIdentity.ColorChanged) }, reported);
            }
            finally
            {
                Marshal.FreeHGlobal(engine);
            }
        }

        // The palettes take the raster engine's instance as a native pointer.
        private static object Create(Type type, params object[] args)
        {
            // Single throws if no constructor, or more than one, has the requested number of
            // parameters.
            var constructor = type.GetConstructors().Single(c => c.GetParameters().Length == args.Length);
            return constructor.Invoke(args);
        }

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
                // Getter names lose their get_ prefix, so get_Key is found under Key. Event
                // accessors such as add_Changed keep their full names.
                var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
                if (Members.TryGetValue(name, out var value))
                    return value is Func<object[], object> call ? call(args) : value;
                var type = targetMethod.ReturnType;
                // Members without an entry return the default of a non-nullable value type,
                // created by Activator.CreateInstance. For void, nullable and reference return
                // types they return null.
                return type.IsValueType && type != typeof(void) && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
