using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The span type tables: the reserved codes (nothing, set new colours, colour escape, technic
    // describe) are no valid span, the colour escape is transparent and the new knot in the same
    // row knits.
    public class SpanTypeTests
    {
        [Fact]
        public void ReservedCodesAreInvalid_ColorEscapeTransparent_NewKnotKnits()
        {
            Assert.Equal(new[] { false, false, false, true, false, true }, SpanType.naIsValid[..6]);
            Assert.True(SpanType.naIsTransparent[2]);
            Assert.True(SpanType.naIsKnitting[32]);
            Assert.False(SpanType.naIsKnitting[33]);
            Assert.Equal(SpanType.SpanContens.TransferAndDropSpan, SpanType.contensTable[0, 1, 1]);
        }
    }
}
