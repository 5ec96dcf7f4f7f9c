/*
 * Mirrors BigRational with long fields: each two-argument constructor reduces through Normalize,
 * arithmetic cross-multiplies and passes the raw pair to that constructor, and comparisons go
 * through the private Cmp overloads. Arithmetic between two fractions runs in a checked context,
 * so an intermediate product beyond long range throws OverflowException instead of wrapping. When
 * Cmp needs an exact answer and the long cross products overflow, it falls back to 128-bit
 * products built by UMult128 and ordered by Cmp128. A zero denominator is the infinity form, and
 * several IConvertible targets always throw InvalidCastException.
 */
using System;

namespace Phx.Infrastructure.Numbers
{
    public struct Rational : IComparable<Rational>, IEquatable<Rational>, IConvertible
    {
        /// <summary>
        /// Numerator; carries the sign of the value once Normalize has run.
        /// </summary>
        private long num;
        /// <summary>
        /// Denominator; non-negative after Normalize, and zero in the values PositiveInfinity and
        /// NegativeInfinity build.
        /// </summary>
        private long den;

        /// <summary>
        /// The checked expression covers the cross products and the sum, so an intermediate beyond
        /// long range throws even when the reduced result would fit: 1/4000000000 + 1/4000000000
        /// overflows on the denominator product, although it equals 1/2000000000.
        /// </summary>
        public static Rational operator +(Rational r1, Rational r2)
        {
            return checked(new Rational(r1.num * r2.den + r2.num * r1.den, r1.den * r2.den));
        }
        public static Rational operator -(Rational r1, Rational r2)
        {
            return checked(new Rational(r1.num * r2.den - r2.num * r1.den, r1.den * r2.den));
        }
        /// <summary>
        /// Negating only the numerator keeps the fraction reduced with a positive denominator.
        /// </summary>
        public static Rational operator -(Rational r1)
        {
            return new Rational(-r1.num, r1.den);
        }

        /// <summary>
        /// Under checked, 2/3 * 3/4 gives 6/12, reduced to 1/2, while a product beyond long range
        /// throws.
        /// </summary>
        public static Rational operator *(Rational r1, Rational r2)
        {
            return checked(new Rational(r1.num * r2.num, r1.den * r2.den));
        }
        /// <summary>
        /// A negative divisor puts its numerator's sign in the denominator, and Normalize moves it
        /// back; dividing by zero produces a zero denominator.
        /// </summary>
        public static Rational operator /(Rational r1, Rational r2)
        {
            return checked(new Rational(r1.num * r2.den, r1.den * r2.num));
        }

        public static bool operator ==(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) == 0;
        }
        public static bool operator !=(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) != 0;
        }

        /// <summary>
        /// Relies on the reduced form: a value equal to an integer always has denominator 1, so 4/2
        /// is stored as 2/1 and matches 2.
        /// </summary>
        public static bool operator ==(Rational r1, int r2)
        {
            if (r1.den != 1) return false;
            return r1.num == r2;
        }
        public static bool operator !=(Rational r1, int r2)
        {
            if (r1.den != 1) return true;
            return r1.num != r2;
        }
        public static bool operator ==(int r1, Rational r2)
        {
            if (r2.den != 1) return false;
            return r2.num == r1;
        }
        public static bool operator !=(int r1, Rational r2)
        {
            if (r2.den != 1) return true;
            return r2.num != r1;
        }

        public static bool operator <(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) < 0;
        }
        public static bool operator <=(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) <= 0;
        }
        public static bool operator >(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) > 0;
        }
        public static bool operator >=(Rational r1, Rational r2)
        {
            return Rational.Cmp(r1, r2) >= 0;
        }

        /// <summary>
        /// These int operators are outside a checked expression, so r2 * r1.den and the sum follow
        /// the default overflow context instead of throwing as the fraction operators do.
        /// </summary>
        public static Rational operator +(Rational r1, int r2)
        {
            return new Rational(r1.num + r2 * r1.den, r1.den);
        }
        public static Rational operator -(Rational r1, int r2)
        {
            return new Rational(r1.num - r2 * r1.den, r1.den);
        }

        public static Rational operator *(Rational r1, int r2)
        {
            return new Rational(r1.num * r2, r1.den);
        }

        /// <summary>
        /// A zero r2 gives a zero denominator; a negative one is moved to the numerator by
        /// Normalize.
        /// </summary>
        public static Rational operator /(Rational r1, int r2)
        {
            return new Rational(r1.num, r1.den * r2);
        }

        public static bool operator <(Rational r1, int r2)
        {
            return Rational.Cmp(r1, r2) < 0;
        }
        public static bool operator <=(Rational r1, int r2)
        {
            return Rational.Cmp(r1, r2) <= 0;
        }
        public static bool operator >(Rational r1, int r2)
        {
            return Rational.Cmp(r1, r2) > 0;
        }
        public static bool operator >=(Rational r1, int r2)
        {
            return Rational.Cmp(r1, r2) >= 0;
        }

        /// <summary>
        /// Comparing with zero always takes one of Cmp's early returns, giving exactly -1, 0 or 1.
        /// </summary>
        public static int Sign(Rational r)
        {
            return Rational.Cmp(r, new Rational(0));
        }

        /// <summary>
        /// Math.Abs throws OverflowException for long.MinValue.
        /// </summary>
        public static Rational Abs(Rational r)
        {
            return new Rational(Math.Abs(r.num), r.den);
        }

        /// <summary>
        /// Returns Cmp unchanged, so opposite signs yield 2 or -2.
        /// </summary>
        public static int Compare(Rational x, Rational y)
        {
            return Rational.Cmp(x, y);
        }

        /// <summary>
        /// 1/0 survives Normalize because Gcd(1, 0) is 1.
        /// </summary>
        public static Rational PositiveInfinity()
        {
            return new Rational(1, 0);
        }
        public static Rational NegativeInfinity()
        {
            return new Rational(-1, 0);
        }

        public static implicit operator Rational(int n)
        {
            return new Rational(n);
        }
        public static explicit operator float(Rational r)
        {
            return (float)r.ToDouble(null);
        }
        public Rational(int n)
        {
            this.num = n;
            this.den = 1;
        }
        /// <summary>
        /// Reduces on construction: (6, -4) becomes -6/4 and then -3/2.
        /// </summary>
        public Rational(int m, int n)
        {
            this.num = m;
            this.den = n;
            this.Normalize();
        }
        public Rational(long m, long n)
        {
            this.num = m;
            this.den = n;
            this.Normalize();
        }
        public Rational(Rational other)
        {
            this.num = other.num;
            this.den = other.den;
        }

        public long Numerator()
        {
            return num;
        }
        public long Denominator()
        {
            return den;
        }
        /// <summary>
        /// Swapping the fields and renormalizing maps 0 to 1/0 and -3/2 to -2/3.
        /// </summary>
        public Rational Inverse()
        {
            return new Rational(den, num);
        }

        int IComparable<Rational>.CompareTo(Rational other)
        {
            return Rational.Cmp(this, other);
        }
        bool IEquatable<Rational>.Equals(Rational other)
        {
            return Rational.Cmp(this, other) == 0;
        }
        public override bool Equals(object obj)
        {
            if (obj is Rational)
                return Rational.Cmp(this, (Rational)obj) == 0;
            return false;
        }

        /// <summary>
        /// Hashes the stored fields; equal values in reduced form share them and so hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.num.GetHashCode() ^ this.den.GetHashCode();
        }

        /// <summary>
        /// Long division truncates toward zero before the cast to ulong.
        /// </summary>
        public ulong ToUInt64(IFormatProvider provider)
        {
            return (ulong)(this.num / this.den);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to Byte");
        }

        /// <summary>
        /// Whole values convert without a division; others divide two separately rounded doubles,
        /// so parts above 2^53 lose precision.
        /// </summary>
        public double ToDouble(IFormatProvider provider)
        {
            if (den == 1)
                return (double)num;
            return (double)num / (double)den;
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to DateTime");
        }

        public float ToSingle(IFormatProvider provider)
        {
            return (float)((double)num / (double)den);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to Boolean");
        }

        /// <summary>
        /// Truncates the double quotient toward zero, so -7/2 gives -3.
        /// </summary>
        public int ToInt32(IFormatProvider provider)
        {
            return (int)((double)num / (double)den);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return (ushort)((double)num / (double)den);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return (short)((double)num / (double)den);
        }

        public string? ToString(IFormatProvider? provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to String");
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to Byte");
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert fraction value to Char");
        }

        /// <summary>
        /// Long division truncating toward zero: 7/2 gives 3 and -7/2 gives -3. A zero denominator
        /// throws DivideByZeroException.
        /// </summary>
        public long ToInt64(IFormatProvider provider)
        {
            return this.num / this.den;
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Decimal;
        }

        /// <summary>
        /// Goes through double, so the decimal carries at most double precision.
        /// </summary>
        public decimal ToDecimal(IFormatProvider provider)
        {
            return (decimal)(this.num / (double)this.den);
        }

        /// <summary>
        /// Whole values convert from the exact long quotient; fractions go through ToDecimal and
        /// therefore through double.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if(this.den == 1)
                return Convert.ChangeType(this.ToInt64(provider), conversionType, provider);
            return Convert.ChangeType(this.ToDecimal(provider), conversionType, provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return (uint)((double)this.num / (double)this.den);
        }

        /// <summary>
        /// Prints the double approximation, not the fraction num/den.
        /// </summary>
        public override string ToString()
        {
            return (num / (double)den).ToString();
        }

        /// <summary>
        /// Orders two fractions in stages: signs, then double approximations, then exact long cross
        /// products, and 128-bit products if those overflow. Opposite signs return sign1 - sign2,
        /// which is 2 or -2.
        /// </summary>
        private static int Cmp(Rational r1, Rational r2)
        {
            int sign1 = Math.Sign(r1.num);
            int sign2 = Math.Sign(r2.num);

            if (sign1 == 0) return -sign2;
            if (sign2 == 0) return sign1;

            int cmp = sign1 - sign2;

            if (cmp == 0)
            {
                double d1 = r1.ToDouble(null);
                double d2 = r2.ToDouble(null);

                // Approximations more than 1 apart decide the order without any multiplication.
                if (d1 + 1 < d2) return -1;
                if (d1 - 1 > d2) return 1;

                // If the numbers are identical there is no need for fancy comparison algorithms
                if (r1.num == r2.num && r1.den == r2.den) return 0;

                // Approximations within 1000 ULPs leave the order in doubt, so it is settled
                // exactly by comparing r1.num * r2.den with r2.num * r1.den.
                if (DoublesAreAlmostEqual(d1, d2, 1000))
                {
                    // could throw an exception if num or den shifted by den/num overflows!
                    // result can be -1, 0 or 1
                    try
                    {
                        // For example 1/3 against 2/5 compares 1*5 = 5 with 2*3 = 6 and returns
                        // -1.
                        long r1num = checked(r1.num * r2.den);
                        long r2num = checked(r2.num * r1.den);
                        cmp = r1num < r2num ? -1 : (r1num > r2num ? 1 : 0);
                        return cmp;
                    }
                    catch (OverflowException)
                    {
                        unchecked
                        {
                            // The signs already matched, so the 128-bit products compare the
                            // magnitudes |r1.num| * r2.den against |r2.num| * r1.den; for two
                            // negative values the larger magnitude is the smaller value.
                            long r1NumAbs = Math.Abs(r1.num);
                            ulong r2NumAbs = (ulong)Math.Abs(r2.num);
                            ulong r1Den = (ulong)r1.den;
                            ulong r2Den = (ulong)r2.den;

                            // The unsigned 128-bit products are exact, so Cmp128 orders the
                            // magnitudes without any overflow.
                            uint[] lhsProduct = UMult128((ulong)r1NumAbs, r2Den);
                            uint[] rhsProduct = UMult128(r2NumAbs, r1Den);

                            return sign1 * Cmp128(lhsProduct, rhsProduct);
                        }
                    }
                }
                else
                {
                    // Approximations this far apart in ULPs are taken as the final order.
                    return d1 < d2 ? -1 : 1;
                }
            }
            else
                return cmp;
        }

        /// <summary>
        /// Maps each double's bits to a long that grows with the value across zero: a negative
        /// pattern becomes 0x8000000000000000 minus itself, which is minus the bits of its
        /// magnitude, so -0.0 and +0.0 both map to 0. The difference then counts the representable
        /// doubles between a and b.
        /// </summary>
        static unsafe bool DoublesAreAlmostEqual(double a, double b, int maxUlps)
        {
            long aInt = *(long*)&a;
            if (aInt < 0)
            {
                unchecked
                {
                    ulong temp = (ulong)aInt;
                    aInt = (long)(0x8000000000000000 - temp);
                }
            }
            long bInt = *(long*)&b;
            if (bInt < 0)
            {
                unchecked
                {
                    ulong temp = (ulong)bInt;
                    bInt = (long)(0x8000000000000000 - temp);
                }
            }

            // Adjacent doubles differ by 1 here; Cmp allows up to 1000.
            var intDiff = Math.Abs(aInt - bInt);
            if (intDiff <= maxUlps)
                return true;
            return false;
        }

        /// <summary>
        /// Exact after the sign checks: num is compared with r2 * den, which is valid because den
        /// is positive, so 7/2 against 3 compares 7 with 6. The checked product throws
        /// OverflowException if r2 * den exceeds long range.
        /// </summary>
        private static int Cmp(Rational r1, int r2)
        {
            int sign1 = Math.Sign(r1.num);
            int sign2 = Math.Sign(r2);

            if (sign1 == 0) return -sign2;
            if (sign2 == 0) return sign1;

            int cmp = sign1 - sign2;

            if (cmp == 0)
            {
                long r1num = r1.num;
                long r2num = checked(r2 * r1.den);
                cmp = r1num < r2num ? -1 : (r1num > r2num ? 1 : 0);
                return cmp;
            }
            else
                return cmp;
        }

        /// <summary>
        /// Multiplies two 64-bit values into 128 bits, returned as four 32-bit words with index 0
        /// most significant. With halves a, b of ab and c, d of cd, the product is Q * 2^64 + (S +
        /// U) * 2^32 + T, and each partial product fits in a ulong because its factors are below
        /// 2^32.
        /// </summary>
        private static uint[] UMult128(ulong ab, ulong cd)
        {
            unchecked
            {
                //
                // By splitting at 32 bits rather than 64, we avoid the need
                // for Int128.
                //
                ulong a = ab >> 32;
                ulong b = ab & 0xFFFFFFFF;
                ulong c = cd >> 32;
                ulong d = cd & 0xFFFFFFFF;

                uint[] result = new uint[4];

                ulong T = (b * d);
                ulong S = (a * d);
                ulong U = (b * c);
                ulong Q = (a * c);

                result[3] = (uint)(T);

                // Adds the high half of T to the low halves of S and U; the sum stays below 3 *
                // 2^32, so it cannot overflow, and its upper bits carry into the next word.
                ulong outerCarry = (T >> 32) + (S & 0xFFFFFFFF) + (U & 0xFFFFFFFF);
                result[2] = (uint)(outerCarry);

                outerCarry >>= 32;
                outerCarry += (S >> 32) + (U >> 32) + (Q & 0xFFFFFFFF);
                result[1] = (uint)(outerCarry);
                // The top word takes the last carry plus the high half of Q. For 2^32 times 2^32
                // only Q is 1, giving words 0, 1, 0, 0, which is 2^64.
                result[0] = (uint)(outerCarry >> 32) + (uint)(Q >> 32);

                return result;
            }
        }

        /// <summary>
        /// Compares word by word from index 0, the most significant, so the first differing word
        /// decides.
        /// </summary>
        private static int Cmp128(uint[] first, uint[] second)
        {
            for (int i = 0; i < 4; i++)
            {
                if (first[i] < second[i])
                    return -1;
                else if (first[i] > second[i])
                    return +1;
            }
            return 0;
        }

        /// <summary>
        /// Same canonical form as in BigRational, with a non-negative denominator, the sign on the
        /// numerator and common factors removed; for instance 0/7 becomes 0/1 and 5/0 becomes 1/0.
        /// </summary>
        private void Normalize()
        {
            if (num == den)
                num = den = 1;
            if (-num == den)
            {
                num = -1;
                den = 1;
            }
            // Moving the sign to the numerator lets Cmp read each value's sign from num alone.
            if (den < 0)
            {
                den = -den;
                num = -num;
            }
            long gcd = Gcd(num, den);
            if (gcd != 1)
            {
                num /= gcd;
                den /= gcd;
            }
        }

        /// <summary>
        /// Euclid's algorithm on absolute values, returning 1 when both are zero. For 4 and 6, b
        /// first becomes 6 % 4 = 2, then 4 % 2 = 0 leaves 2.
        /// </summary>
        private long Gcd(long v1, long v2)
        {
            int sign1 = Math.Sign(v1);
            int sign2 = Math.Sign(v2);

            if (sign1 == 0)
            {
                if (sign2 == 0) return 1;
                else return Math.Abs(v2);
            }
            else if (sign2 == 0)
                return Math.Abs(v1);

            long c, a = Math.Abs(v1), b = Math.Abs(v2);
            if (a < b) { b %= a; }
            while (Math.Sign(b) != 0) { c = a % b; a = b; b = c; }
            return a;
        }

    }

}
