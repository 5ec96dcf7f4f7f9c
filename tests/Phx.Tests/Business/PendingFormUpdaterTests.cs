using System.Reflection;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Xunit;

namespace Phx.Tests.Business
{
    // The pending form merge fades cut modules out with an element whose region follows the filling's
    // technology and mirroring: rib (1x1) takes the 1x1 regions, flat the standard ones, mirrored the
    // right one; another technology has no region.
    public class PendingFormUpdaterTests
    {
        private static ModuleRegionKind? Region(KnittingTechnology technology, MirrorKind mirror) =>
            (ModuleRegionKind?)typeof(PendingFormUpdater)
                .GetMethod("BuildKnittingElementRegion", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object?[] { technology, mirror, null });

        [Fact]
        public void FadeOutRegionFollowsTechnologyAndMirror()
        {
            Assert.Equal(ModuleRegionKind.Region1x1L1Right, Region(KnittingTechnology.OneXOne, MirrorKind.Mirrored));
            Assert.Equal(ModuleRegionKind.RegionStandardLeft, Region(KnittingTechnology.AllNeedles, MirrorKind.None));
            Assert.Null(Region(KnittingTechnology.Kw, MirrorKind.None));
        }
    }
}
