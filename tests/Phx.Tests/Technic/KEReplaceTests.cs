/*
 * Builds a real module state of the core by reflection and puts an old knitting element key on
 * needles 1 and 2 of its only row. It then calls the private ReplaceData on a KEReplace object
 * that was made without running its constructor. Before the call, the fields ReplaceData needs are
 * set by hand: each difference list gets a new empty instance, and stateDataBase points at the
 * seeded state. The old and new modules are DispatchProxy objects that answer only their Key. The
 * row is read back afterwards and compared needle by needle.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // Replacing a knitting element writes the new module key to every needle that held the old one
    // (a module state of the core, one row of four needles; no differences to apply).
    public class KEReplaceTests
    {
        [Fact]
        public void ReplaceData_StoresTheNewKeyInTheRow()
        {
            var core = typeof(IKEInsert).Assembly;
            // GetUninitializedObject skips every constructor, so the next step invokes the
            // non-public parameterless constructor of StateDataBase on the same object, before
            // CreateStateData runs.
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 4, 1 });
            var oldKey = new KeKey16(5, KnittingTechnology.AllNeedles, MirrorKind.NotMirrored);
            var newKey = new KeKey16(6, KnittingTechnology.AllNeedles, MirrorKind.NotMirrored);
            // The writable key data is written back to the row with Set. Needles 0 and 3 are left
            // at whatever key the row starts with.
            var keys = state.GetRowByIndex(0).GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            keys[1] = keys[2] = oldKey;
            state.GetRowByIndex(0).Set(NeedleDataKind.KeKey, keys);

            var type = core.GetType("Phx.Components.Technic.KEReplace")!;
            var replace = RuntimeHelpers.GetUninitializedObject(type);
            // Each difference list is created from the field's own declared type, because the
            // constructor that would set it never ran.
            foreach (var name in new[] { "diffListNd", "diffListCd" })
            {
                var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!;
                field.SetValue(replace, Activator.CreateInstance(field.FieldType));
            }
            type.GetField("stateDataBase", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(replace, state);
            // ReplaceData gets the module holding key 5 as the old one and the module holding key
            // 6 as the new one.
            type.GetMethod("ReplaceData", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(replace, new object[] { Module(oldKey), Module(newKey) });

            var stored = state.GetRowByIndex(0).GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            // Expected: needles 0 and 3 keep their starting keys, taken from the copy read before
            // the replace, and needles 1 and 2 now hold key 6.
            Assert.Equal(new[] { keys[0].Key, newKey.Key, newKey.Key, keys[3].Key }, Enumerable.Range(0, 4).Select(i => stored[i].Key));
        }

        /// <summary>
        /// Only the Key entry of the proxy's Members map is filled. Nothing else of
        /// IRegionizedModuleData is given a value here.
        /// </summary>
        private static IRegionizedModuleData Module(KeKey16 key)
        {
            object proxy = DispatchProxy.Create<IRegionizedModuleData, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members["Key"] = key;
            return (IRegionizedModuleData)proxy;
        }
    }
}
