using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // How the expand side of the technic run turns a side (to the left / to the right) into a
    // carriage direction and back: fixed directions for plain rows, YCA directions for yarn
    // carrier rows; the other YCA kinds and "unknown" have no side.
    public class CarriageDirectionExtensionsTests
    {
        [Theory]
        [InlineData(CarriageDirectionForExpand.toTheLeft, false, CarriageDirection.RightToLeft)]
        [InlineData(CarriageDirectionForExpand.toTheRight, false, CarriageDirection.LeftToRight)]
        [InlineData(CarriageDirectionForExpand.toTheLeft, true, CarriageDirection.RightToLeftYCA)]
        [InlineData(CarriageDirectionForExpand.toTheRight, true, CarriageDirection.LeftToRightYCA)]
        public void A_side_becomes_a_fixed_or_YCA_direction_and_reads_back_as_the_same_side(CarriageDirectionForExpand side, bool isYca, CarriageDirection direction)
        {
            Assert.Equal(direction, side.ToCarriageDirectionEnum(isYca));
            Assert.Equal(side, direction.ToCarriageDirection());
            Assert.Equal(isYca, direction.IsYCACarriageDirection());
        }

        [Fact]
        public void Unknown_and_sideless_directions_have_no_side()
        {
            Assert.Null(CarriageDirectionForExpand.unknown.ToCarriageDirectionEnum(true));
            Assert.Equal(CarriageDirectionForExpand.unknown, ((CarriageDirection?)null).ToCarriageDirection());
            Assert.Equal(CarriageDirectionForExpand.unknown, CarriageDirection.OppositeDirectionYCA.ToCarriageDirection());

            Assert.Equal(CarriageDirectionForExpand.unknown, CarriageDirectionForExpand.unknown.Oposite());
            Assert.Equal(CarriageDirectionForExpand.toTheRight, CarriageDirectionForExpand.toTheLeft.Oposite());
            Assert.Equal(CarriageDirectionForExpand.toTheLeft, CarriageDirectionForExpand.toTheRight.Oposite());
        }
    }
}
