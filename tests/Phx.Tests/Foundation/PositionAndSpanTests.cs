/*
 * Tests the Position, Dimension and PhxSpan value types. It covers their semicolon-separated text
 * form under a culture with a decimal comma, parse failures, equality, Empty as the zero value,
 * distances to rotated axes, and the range a span covers.
 */
using System;
using System.Globalization;
using System.Threading;
using Phx.Components.Data;
using Phx.Extensions.UI;
using Xunit;

namespace Phx.Tests.Foundation
{
  public class PositionAndSpanTests
  {
    [Fact]
    public void Position_TextForm_ReadsBackTheSameValueInAnyCulture()
    {
      // The culture is saved here and restored in finally, so the de-DE setting does not leak into
      // later tests on this thread.
      CultureInfo culture = CultureInfo.CurrentCulture;
      try
      {
        // The files are written on machines with a decimal comma too.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Position<double> position = new Position<double>(-12.5, 3.25);

        // Even under de-DE the text uses a decimal point, with ';' between X and Y.
        Assert.Equal("-12.5;3.25", position.ToString());
        Assert.Equal(position, Position<double>.Parse(position.ToString()));
        Assert.True(Position<ushort>.TryParse("40;7", out Position<ushort> offset));
        Assert.Equal(new Position<ushort>(40, 7), offset);
        Assert.True(Dimension<int>.TryParse(new Dimension<int>(200, 80).ToString(), out Dimension<int> size));
        Assert.Equal(new Dimension<int>(200, 80), size);
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
    }

    [Fact]
    public void Position_BadText_GivesFalseAndTheEmptyPosition()
    {
      // TryParse returns false for a missing Y, for non-numbers and for a negative value in a
      // ushort position. Parse of a single part throws IndexOutOfRangeException instead.
      Assert.False(Position<int>.TryParse("12", out Position<int> missingY));
      Assert.Equal(Position<int>.Empty, missingY);
      Assert.False(Position<int>.TryParse("a;b", out _));
      Assert.False(Position<ushort>.TryParse("-1;2", out _));
      Assert.Throws<IndexOutOfRangeException>(() => Position<ushort>.Parse("3"));
    }

    [Fact]
    public void Position_Empty_IsTheZeroOffset()
    {
      // Offsets start from Empty and are added to positions (RepetitionUnit's target offset).
      Assert.Equal(new Position<int>(2, 3), new Position<int>(2, 3).Addition(Position<int>.Empty));
      Assert.True(new Position<int>(2, 3) == new Position<int>(2, 3));
      Assert.True(new Position<int>(2, 3) != new Position<int>(3, 2));
      Assert.Equal(Dimension<int>.Empty, new Dimension<int>(0, 0));
    }

    [Fact]
    public void Position_AngledDistances_FollowTheRotatedAxes()
    {
      Position<double> point = new Position<double>(3, 5);

      // At angle 0, the distance to the vertical axis is X (3) and the distance to the horizontal
      // axis is Y (5), compared to nine decimals.
      Assert.Equal(3, point.GetAngledDistanceToVerticalAxis(0), 9);
      Assert.Equal(5, point.GetAngledDistanceToHorizontalAxis(0), 9);
      // Turned by 90 degrees the vertical axis lies along X: the distance to it is Y.
      Assert.Equal(5, point.GetAngledDistanceToVerticalAxis(90), 9);
      // At 90 degrees, the horizontal distance is the negated X, -3.
      Assert.Equal(-3, point.GetAngledDistanceToHorizontalAxis(90), 9);
    }

    [Fact]
    public void Span_CoversStartToStartPlusCountMinusOne()
    {
      // Start 3 with count 4 covers 3 to 6, so 2 and 7 are outside.
      PhxSpan<int> span = new PhxSpan<int>(3, 4);

      Assert.False(span.Contains(2));
      Assert.True(span.Contains(3));
      Assert.True(span.Contains(6));
      Assert.False(span.Contains(7));
      // Empty contains nothing, not even 0, while a span starting at 0 with count 1 does contain
      // 0.
      Assert.False(PhxSpan<int>.Empty.Contains(0));
      Assert.True(new PhxSpan<uint>(0, 1).Contains(0u));
      Assert.Equal(PhxSpan<int>.Empty, new PhxSpan<int>());
      Assert.True(span != new PhxSpan<int>(3, 5));
    }
  }
}
