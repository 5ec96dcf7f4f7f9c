using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Xunit;

namespace Phx.Tests.Business
{
    // The form's region rule (FormModule, which the form allocation table and the module rows drawn
    // into a form use): a 1x1 shape takes the 1x1 regions, any other the all-needle regions, the
    // mirrored one first when mirroring; a technology without either region falls back to the
    // other. The module's host is a proxy that holds only the regions named.
    public class FormModuleTests
    {
        [Theory]
        [InlineData(true, false, new[] { ModuleRegionKind.Region1x1L1Left, ModuleRegionKind.Region1x1L1Right }, ModuleRegionKind.Region1x1L1Left)]
        [InlineData(true, true, new[] { ModuleRegionKind.Region1x1L1Left, ModuleRegionKind.Region1x1L1Right }, ModuleRegionKind.Region1x1L1Right)]
        [InlineData(false, true, new[] { ModuleRegionKind.RegionStandardLeft }, ModuleRegionKind.RegionStandardLeft)]
        [InlineData(false, false, new[] { ModuleRegionKind.Region1x1L1Right }, ModuleRegionKind.Region1x1L1Right)]
        public void Region_FollowsTechnologyAndMirror_AndFallsBackToTheOtherTechnology(bool isShape1x1, bool isMirroring, ModuleRegionKind[] regions, ModuleRegionKind expected)
        {
            var requested = new List<ModuleRegionKind>();
            var module = Fake<IModuleData>(("ModuleType", ModuleTypes.DrawingModule), ("Id", Guid.NewGuid()));
            var host = Fake<IModuleRegionHost>(
                ("Module", module),
                ("IsRegionAvailable", (Func<object[], object>)(a => regions.Contains((ModuleRegionKind)a[0]))),
                ("GetRegionizedModule", (Func<object[], object>)(a => { requested.Add((ModuleRegionKind)a[0]); return Fake<IRegionizedModuleData>(); })));

            var data = new FormModule(host).GetRegionizedModuleDataByRule(default(UnionKeKeyOrId), isShape1x1, isMirroring, out var used);

            Assert.NotNull(data);
            Assert.Equal(expected, used);
            Assert.Equal(new[] { expected }, requested);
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
                var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
                if (Members.TryGetValue(name, out var value))
                    return value is Func<object[], object> call ? call(args) : value;
                var type = targetMethod.ReturnType;
                return type.IsValueType && type != typeof(void) && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
