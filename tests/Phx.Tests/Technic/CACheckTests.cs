using System.Reflection;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The colour arrangement check compares the repeat symbols of the repeat row as families:
    // all multi-repeat kinds (PatternRepeat among them) stand for one another, so do all excess
    // width starts and ends; two families never match. (The check itself needs an arrangement
    // state, whose thumbnails are WPF images, so it does not run here.)
    public class CACheckTests
    {
        [Theory]
        [InlineData(SymbolId.Jacquard, SymbolId.Jacquard, true)]
        [InlineData(SymbolId.MultiRepeat, SymbolId.PatternRepeat, true)]
        [InlineData(SymbolId.ExcessWidthStart, SymbolId.ExcessWidthEnd3, true)]
        [InlineData(SymbolId.MultiRepeat, SymbolId.ExcessWidthStart, false)]
        public void RepeatSymbols_MatchWithinTheirFamily(SymbolId first, SymbolId second, bool same)
        {
            var result = (bool)typeof(CACheck)
                .GetMethod("IsSameRepeatFunction", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { first, second })!;

            Assert.Equal(same, result);
        }
    }
}
