using Phx.Components.Data;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The key tables the knitting element insert fills per used colour, yarn carrier colour and
    // stitch length key: they grow with the largest key seen and keep what they hold.
    public class KeNeedleDataUsedTests
    {
        [Fact]
        public void Tables_grow_past_the_largest_key_and_keep_their_entries()
        {
            var used = new KENeedleDataUsed();
            Assert.Equal(520, used.ColorFrontRearw.Length);

            used.ColorFrontRearw[7] = new Key16(3);
            used.StichSecondFrontRearw[519] = new Key16(9);
            Key16[] before = used.YCColorFrontRearw;

            // a key below the size leaves the tables as they are
            used.CheckTableKeySize(519);
            Assert.Same(before, used.YCColorFrontRearw);

            used.CheckTableKeySize(600);
            Assert.Equal(620, used.ColorFrontRearw.Length);
            Assert.Equal(620, used.YCColorFrontRearw.Length);
            Assert.Equal(620, used.StichLengthFrontRearw.Length);
            Assert.Equal(620, used.StichSecondFrontRearw.Length);
            Assert.Equal((ushort)3, used.ColorFrontRearw[7].Key);
            Assert.Equal((ushort)9, used.StichSecondFrontRearw[519].Key);
        }
    }
}
