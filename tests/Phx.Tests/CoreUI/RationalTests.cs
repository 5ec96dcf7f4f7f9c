/*
 * Checks Rational's normalisation, overflow behaviour, division by zero and exact comparison, plus
 * BigRational built from a double. The comparison cases use values whose doubles coincide or whose
 * cross products overflow a long. Only an exact comparison path gives the asserted results.
 */
using System;
using Phx.Infrastructure.Numbers;
using Xunit;

namespace Phx.Tests.CoreUI
{
  public class RationalTests
  {
    [Fact]
    public void Construct_ReducesAndMovesTheSignToTheNumerator()
    {
      // 6/-8 reduces by the gcd 2 to -3/4, with the sign on the numerator.
      Rational r = new Rational(6, -8);

      Assert.Equal(-3, r.Numerator());
      Assert.Equal(4, r.Denominator());
      // 1/3 + 1/6 = 3/6, which reduces to 1/2 and so compares equal.
      Assert.Equal(new Rational(1, 2), new Rational(1, 3) + new Rational(1, 6));
      Assert.Equal(new Rational(-1, 1), new Rational(5L, -5L));
    }

    [Fact]
    public void Arithmetic_OverflowingProduct_Throws()
    {
      Rational big = new Rational(long.MaxValue, 2L);

      // Over a common denominator of 6, the numerator needs long.MaxValue × 3, which does not fit
      // a long, so the sum throws.
      Assert.Throws<OverflowException>(() => big + new Rational(1, 3));
      // The numerator product long.MaxValue × 3 overflows here too.
      Assert.Throws<OverflowException>(() => big * new Rational(3, 5));
    }

    [Fact]
    public void DivideByZero_GivesSignedInfinity()
    {
      // Positive over zero gives PositiveInfinity, and negative gives NegativeInfinity.
      Assert.True(new Rational(3, 1) / 0 == Rational.PositiveInfinity());
      Assert.True(new Rational(-1, 2) / 0 == Rational.NegativeInfinity());
      Assert.True(Rational.PositiveInfinity() > new Rational(int.MaxValue));
    }

    [Fact]
    public void Compare_SignsDecideFirst()
    {
      Assert.True(new Rational(-1, 1000) < new Rational(1, 1000));
      Assert.True(new Rational(0) < new Rational(1, 1000));
      Assert.True(new Rational(0) > new Rational(-1, 1000));
      Assert.Equal(0, Rational.Sign(new Rational(0, 5)));
      Assert.Equal(-1, Rational.Sign(new Rational(1, -5)));
    }

    [Fact]
    public void Compare_ValuesTheDoublesCannotTellApart_UseExactProducts()
    {
      // 1/3 and 10^15/(3*10^15+1) are a few ulps apart as doubles.
      Rational third = new Rational(1, 3);
      // Worked: 1 × 3000000000000001 against 3 × 10^15 differ by one, and both fit a long, so the
      // exact comparison sees below as smaller.
      Rational below = new Rational(1000000000000000L, 3000000000000001L);

      Assert.True(below < third);
      Assert.True(third > below);
      Assert.False(third == below);
      Assert.Equal(1, Rational.Compare(third, below));
    }

    [Fact]
    public void Compare_OverflowingCrossProducts_FallBackTo128Bits()
    {
      // Both are 1.0 as doubles, and num * den of either overflows a long.
      Rational a = new Rational((1L << 62) - 1, 1L << 62);
      // a = (2^62-1)/2^62 and b = (2^62-3)/(2^62-2); their cross products are near 2^124, and a is
      // larger because 1/2^62 is less than 1/(2^62-2).
      Rational b = new Rational((1L << 62) - 3, (1L << 62) - 2);

      Assert.True(a > b);
      Assert.True(b < a);
      // Negating both reverses the order.
      Assert.Equal(-1, Rational.Compare(-a, -b));
    }

    [Fact]
    public void CompareWithInt_UsesTheExactProduct()
    {
      Assert.True(new Rational(7, 2) > 3);
      Assert.True(new Rational(7, 2) < 4);
      Assert.True(new Rational(8, 2) == 4);
      Assert.False(new Rational(7, 2) == 3);
      // 7/2 gives 3 and -7/2 gives -3, so the conversion truncates toward zero.
      Assert.Equal(3, new Rational(7, 2).ToInt32(null));
      Assert.Equal(-3, new Rational(-7, 2).ToInt32(null));
    }

    [Fact]
    public void BigRational_FromAPowerOfTwoDouble_KeepsItsValue()
    {
      // 1.0 and -0.5 are exact in binary, so the results equal the integer and the fraction
      // exactly.
      Assert.True(new BigRational(1.0) == new BigRational(1));
      Assert.True(new BigRational(-0.5) == new BigRational(-1, 2));
    }
  }
}
