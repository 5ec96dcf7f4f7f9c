using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The row/column cache finds the form's edge in a row: needles this version marks OutsideForm
    // lie outside, a needle without action (Not) lies inside, and an out border flag ends the form.
    // (The cache's tables are filled directly: building them needs a pattern state.)
    public class RowColDataCacheTests
    {
        [Fact]
        public void LastInsideFormPosition_StopsAtOutsideFormNeedlesAndOutBorderFlags()
        {
            var o = NeedleActionId.OutsideForm;
            var cache = Cache(
                new[] { o, o, NeedleActionId.Not, NeedleActionId.Float, NeedleActionId.Not, o },
                new[] { FormFlags.None, FormFlags.None, FormFlags.None, FormFlags.None, FormFlags.BasicDockingRight, FormFlags.None });

            Assert.True(cache.IsPositionInsideForm(0, 2));
            Assert.False(cache.IsPositionInsideForm(0, 1));
            Assert.Equal(2, cache.GetLastInsideFormPositionInDir(0, 0, false));
            Assert.Equal(3, cache.GetLastInsideFormPositionInDir(0, 2, false));
            Assert.Equal(2, cache.GetLastInsideFormPositionInDir(0, 3, true));
            Assert.Equal(-1, cache.GetLastInsideFormPositionInDir(0, 1, true));
        }

        private static RowColDataCache Cache(NeedleActionId[] front, FormFlags[] flags)
        {
            var cache = (RowColDataCache)RuntimeHelpers.GetUninitializedObject(typeof(RowColDataCache));
            Set(cache, "nNeedleCount", front.Length);
            Set(cache, "nUidKnitRowLutSize", 1u);
            Set(cache, "aUidKnitRowIndexLut", new[] { 0u });
            Set(cache, "aNaFront", new[] { front });
            Set(cache, "aShapeFlag", new[] { flags });
            return cache;
        }

        private static void Set(object target, string name, object value) =>
            typeof(RowColDataCache).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(target, value);
    }
}
