/*
 * Represents an exact fraction as a pair of BigIntegers, kept reduced with a non-negative
 * denominator by Normalize, which every two-argument constructor calls. Arithmetic operators
 * cross-multiply and hand the raw pair to that constructor, so results come back reduced.
 * Comparisons between two values, and ordering against an int, go through the private Cmp
 * overloads. These decide by sign, then by double approximations, and fall back to exact
 * cross-multiplication when the approximations are too close to trust. A zero denominator is the
 * form PositiveInfinity and NegativeInfinity use. The double constructor uses frexp to build an
 * exact fraction, and several IConvertible targets always throw InvalidCastException.
 */
using System;
using System.Numerics;

namespace Phx.Infrastructure.Numbers
{
    public struct BigRational : IComparable<BigRational>, IEquatable<BigRational>, IConvertible
    {
        /// <summary>
        /// Numerator; after Normalize it carries the sign of the whole value, so Cmp can read the
        /// sign from it alone.
        /// </summary>
        private BigInteger num;
        /// <summary>
        /// Denominator; non-negative after Normalize, and zero in the values built by
        /// PositiveInfinity and NegativeInfinity.
        /// </summary>
        private BigInteger den;

        /// <summary>
        /// Cross-multiplies over the product of the denominators and lets the constructor reduce:
        /// 1/2 + 1/3 gives 5/6 directly, while 1/6 + 1/6 gives 12/36, reduced to 1/3.
        /// </summary>
        public static BigRational operator +(BigRational r1, BigRational r2)
        {
            return new BigRational(r1.num * r2.den + r2.num * r1.den, r1.den * r2.den);
        }
        public static BigRational operator -(BigRational r1, BigRational r2)
        {
            return new BigRational(r1.num * r2.den - r2.num * r1.den, r1.den * r2.den);
        }
        public static BigRational operator -(BigRational r1)
        {
            return new BigRational(-r1.num, r1.den);
        }

        /// <summary>
        /// Multiplies straight across; 2/3 * 3/4 gives 6/12, which Normalize reduces to 1/2.
        /// </summary>
        public static BigRational operator *(BigRational r1, BigRational r2)
        {
            return new BigRational(r1.num * r2.num, r1.den * r2.den);
        }
        /// <summary>
        /// Multiplies by the inverse; a negative r2 puts a negative number in the denominator,
        /// which Normalize moves to the numerator, so 1/2 divided by -1/3 becomes 3/-2 and then
        /// -3/2. Dividing by zero gives a zero denominator.
        /// </summary>
        public static BigRational operator /(BigRational r1, BigRational r2)
        {
            return new BigRational(r1.num * r2.den, r1.den * r2.num);
        }

        public static bool operator ==(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) == 0;
        }
        public static bool operator !=(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) != 0;
        }

        /// <summary>
        /// Only a value whose reduced denominator is 1 can equal an integer, so a fraction such as
        /// 3/2 is rejected before the numerator is looked at.
        /// </summary>
        public static bool operator ==(BigRational r1, int r2)
        {
            if (r1.den != 1) return false;
            return r1.num == r2;
        }
        public static bool operator !=(BigRational r1, int r2)
        {
            if (r1.den != 1) return true;
            return r1.num != r2;
        }
        public static bool operator ==(int r1, BigRational r2)
        {
            if (r2.den != 1) return false;
            return r2.num == r1;
        }
        public static bool operator !=(int r1, BigRational r2)
        {
            if (r2.den != 1) return true;
            return r2.num != r1;
        }

        public static bool operator <(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) < 0;
        }
        public static bool operator <=(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) <= 0;
        }
        public static bool operator >(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) > 0;
        }
        public static bool operator >=(BigRational r1, BigRational r2)
        {
            return BigRational.Cmp(r1, r2) >= 0;
        }

        /// <summary>
        /// Adds the integer scaled to the same denominator: 1/3 + 2 becomes (1 + 2*3)/3 = 7/3.
        /// </summary>
        public static BigRational operator +(BigRational r1, int r2)
        {
            return new BigRational(r1.num + ((BigInteger)r2) * r1.den, r1.den);
        }
        public static BigRational operator -(BigRational r1, int r2)
        {
            return new BigRational(r1.num - ((BigInteger)r2) * r1.den, r1.den);
        }

        public static BigRational operator *(BigRational r1, int r2)
        {
            return new BigRational(r1.num * ((BigInteger)r2), r1.den);
        }

        /// <summary>
        /// A zero r2 gives a zero denominator; a negative one is flipped up to the numerator by
        /// Normalize.
        /// </summary>
        public static BigRational operator /(BigRational r1, int r2)
        {
            return new BigRational(r1.num, r1.den * ((BigInteger)r2));
        }

        public static bool operator <(BigRational r1, int r2)
        {
            return BigRational.Cmp(r1, r2) < 0;
        }
        public static bool operator <=(BigRational r1, int r2)
        {
            return BigRational.Cmp(r1, r2) <= 0;
        }
        public static bool operator >(BigRational r1, int r2)
        {
            return BigRational.Cmp(r1, r2) > 0;
        }
        public static bool operator >=(BigRational r1, int r2)
        {
            return BigRational.Cmp(r1, r2) >= 0;
        }

        /// <summary>
        /// Comparing with zero always takes one of Cmp's early returns, so the result is exactly
        /// -1, 0 or 1.
        /// </summary>
        public static int Sign(BigRational r)
        {
            return BigRational.Cmp(r, new BigRational(0));
        }

        /// <summary>
        /// The denominator is already non-negative after Normalize, so only the numerator's sign
        /// needs clearing.
        /// </summary>
        public static BigRational Abs(BigRational r)
        {
            return new BigRational(BigInteger.Abs(r.num), r.den);
        }

        public static BigRational Min(BigRational r1, BigRational r2)
        {
            if (r1 < r2) return r1;
            return r2;
        }
        public static BigRational Max(BigRational r1, BigRational r2)
        {
            if (r1 > r2) return r1;
            return r2;
        }

        /// <summary>
        /// Passes Cmp's result through unchanged, so values with opposite signs give 2 or -2 rather
        /// than 1 or -1.
        /// </summary>
        public static int Compare(BigRational x, BigRational y)
        {
            return BigRational.Cmp(x, y);
        }

        /// <summary>
        /// The fraction 1/0 survives Normalize unchanged because Gcd(1, 0) is 1.
        /// </summary>
        public static BigRational PositiveInfinity()
        {
            return new BigRational(1, 0);
        }
        public static BigRational NegativeInfinity()
        {
            return new BigRational(-1, 0);
        }

        /// <summary>
        /// Builds the exact value of a double: frexp gives x = sig * 2^exp with sig in [0.5, 1),
        /// the loop moves sig into num 15 bits at a time, and what is left of the exponent becomes
        /// a shift. For 0.75, sig is 0.75 and exp is 0; one pass yields num 24576 and pexp -15, so
        /// den is 2^15 = 32768, which Normalize reduces to 3/4.
        /// </summary>
        public BigRational(double x)
        {
            num = 0;
            den = 1;
            if (x != 0.0)
            {
                // The sign is stripped here and restored at the end, so the bit extraction only
                // sees a positive significand.
                bool neg = x < 0;
                if (neg) x = -x;
                int exp;
                double sig = frexp(x, out exp);
                long pexp = exp;
                // Stops once sig has no fractional bits left or after 20 passes, which is 300
                // bits, more than the 53 a double's significand holds.
                for (int i = 0; sig != 0 && i++ < 20; )
                {
                    // Scaling by 2^15 exposes the next 15 bits as the integer part; they are
                    // appended to num while pexp drops by 15, which keeps num * 2^pexp equal to
                    // the bits read so far.
                    sig *= (1 << 15);
                    double bits = Math.Truncate(sig);
                    sig -= bits;
                    num = num << 15;
                    num += (long)bits;
                    pexp -= 15;
                }
                // A positive remaining exponent scales num up; a negative one puts the power of
                // two into den, as with the 2^15 in the 0.75 example.
                if (pexp > 0)
                    num = num << (int)pexp;
                else if (pexp < 0)
                    den = den << (int)(-pexp);
                if (neg) num = -num;
            }
            Normalize();
        }

        /// <summary>
        /// Implicit, so an int can be passed wherever a BigRational is expected.
        /// </summary>
        public static implicit operator BigRational(int n)
        {
            return new BigRational(n);
        }
        public static explicit operator float(BigRational r)
        {
            return (float)r.ToDouble(null);
        }

        /// <summary>
        /// n/1 is already reduced, so Normalize is skipped.
        /// </summary>
        public BigRational(int n)
        {
            num = n;
            den = 1;
        }
        public BigRational(BigInteger n)
        {
            num = n;
            den = 1;
        }

        /// <summary>
        /// Reduces on construction; for example (4, -6) becomes -4/6 and then -2/3.
        /// </summary>
        public BigRational(int m, int n)
        {
            num = m;
            den = n;
            Normalize();
        }
        public BigRational(long m, long n)
        {
            num = m;
            den = n;
            Normalize();
        }
        public BigRational(BigInteger m, BigInteger n)
        {
            num = m;
            den = n;
            Normalize();
        }
        /// <summary>
        /// Copies both fields as they are, without reducing them again.
        /// </summary>
        public BigRational(BigRational other)
        {
            this.num = other.num;
            this.den = other.den;
        }
        public BigInteger Numerator()
        {
            return num;
        }
        public BigInteger Denominator()
        {
            return den;
        }
        /// <summary>
        /// Swaps the fields and renormalizes, so -2/3 becomes 3/-2, stored as -3/2, and 0 becomes
        /// 1/0.
        /// </summary>
        public BigRational Inverse()
        {
            return new BigRational(den, num);
        }

        #region IComparable<BigRational> Members

        int IComparable<BigRational>.CompareTo(BigRational other)
        {
            return BigRational.Cmp(this, other);
        }

        #endregion

        #region IEquatable<BigRational> Members

        bool IEquatable<BigRational>.Equals(BigRational other)
        {
            return BigRational.Cmp(this, other) == 0;
        }
        public override bool Equals(object obj)
        {
            if (obj is BigRational)
                return BigRational.Cmp(this, (BigRational)obj) == 0;
            return false;
        }

        /// <summary>
        /// Hashes the stored fields directly; equal values in reduced form have identical fields
        /// and therefore the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return num.GetHashCode() ^ den.GetHashCode();
        }
        #endregion

        #region IConvertible Members

        /// <summary>
        /// BigInteger division truncates toward zero, so 7/2 gives 3; the explicit conversion to
        /// ulong throws OverflowException for a negative or too large quotient.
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
        /// Whole values skip the division; otherwise both parts are converted to double before
        /// dividing, so the result has only double precision.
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
        /// Casting the double quotient truncates toward zero, so -7/2 gives -3.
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

        public string ToString(IFormatProvider? provider)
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
        /// Each part is converted to long before the integer division, so the quotient truncates
        /// toward zero and a part outside long range throws OverflowException.
        /// </summary>
        public long ToInt64(IFormatProvider provider)
        {
            return (long)this.num / (long)this.den;
        }

        /// <summary>
        /// Reports Decimal, matching the decimal path that ToType takes for values that are not
        /// whole.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return TypeCode.Decimal;
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return (decimal)((double)this.num / (double)this.den);
        }

        /// <summary>
        /// Whole values go through ToInt64 so they convert exactly; others go through ToDecimal,
        /// which itself passes through double.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if (this.den == 1)
                return Convert.ChangeType(this.ToInt64(provider), conversionType, provider);
            return Convert.ChangeType(this.ToDecimal(provider), conversionType, provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return (uint)((double)this.num / (double)this.den);
        }

        #endregion

        /// <summary>
        /// Formats the double approximation, so 1/3 prints as a rounded decimal rather than as a
        /// fraction.
        /// </summary>
        public override string ToString()
        {
            return ((double)num / (double)den).ToString();
        }

        /// <summary>
        /// Splits d into a significand in [0.5, 1) and an exponent with d = significand *
        /// 2^exponent, read straight from the IEEE 754 bits; zero returns 0 with exponent 0.
        /// </summary>
        public static double frexp(double d, out int exponent)
        {
            if (d == 0)
            {
                exponent = 0;
                return 0;
            }
            long bits = BitConverter.DoubleToInt64Bits(d);
            // Takes the biased exponent field; subtracting 1022 rather than the bias of 1023
            // reflects a significand scaled into [0.5, 1) instead of [1, 2). For 8.0 the field is
            // 1026, so the exponent is 4 and 0.5 * 2^4 = 8.
            exponent = (int)(bits >> 52 & 0x7ffL);
            long mantissa = bits & 0xfffffffffffffL;
            exponent = exponent - 1022;
            // A zero mantissa field, as with an exact power of two, gives a significand of 0.5.
            if (mantissa == 0)
            {
                return d < 0 ? -0.5 : 0.5;
            }
            // Keeps the sign and fraction bits and sets the biased exponent to 1022, which places
            // the result in [0.5, 1) with the sign of d.
            bits &= unchecked((long)0x800FFFFFFFFFFFFFL);
            bits |= unchecked((long)0x3FE0000000000000L);
            return BitConverter.Int64BitsToDouble(bits);
        }

        /// <summary>
        /// Decides by sign first, then by double approximations, and cross-multiplies exactly only
        /// when those approximations are close. A zero on either side returns the other side's
        /// sign, negated when it is r2; opposite signs return sign1 - sign2, which is 2 or -2.
        /// </summary>
        private static int Cmp(BigRational r1, BigRational r2)
        {
            int sign1 = r1.num.Sign;
            int sign2 = r2.num.Sign;

            if (sign1 == 0) return -sign2;
            if (sign2 == 0) return sign1;

            int cmp = sign1 - sign2;

            if (cmp == 0)
            {
                double d1 = r1.ToDouble(null);
                double d2 = r2.ToDouble(null);

                // Approximations more than 1 apart decide the order without any BigInteger
                // multiplication.
                if (d1 + 1 < d2) return -1;
                if (d1 - 1 > d2) return 1;

                if (r1.num == r2.num && r1.den == r2.den) return 0;

                // Close approximations leave the order in doubt, so it is settled exactly by
                // comparing r1.num * r2.den with r2.num * r1.den, which keeps the order because
                // both denominators are positive; for instance 1/3 against 2/5 compares 5 with 6
                // and gives -1.
                if (DoublesAreAlmostEqual(d1, d2, 1000))
                {
                    BigInteger r1num = r1.num * r2.den;
                    BigInteger r2num = r2.num * r1.den;
                    cmp = r1num < r2num ? -1 : (r1num > r2num ? 1 : 0);
                    return cmp;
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
        /// Reinterprets each double's bits as a long; a negative pattern is mapped to
        /// 0x8000000000000000 minus itself, which is minus the bits of its magnitude, so the
        /// integers grow with the doubles across zero and both zeros map to 0. Their difference
        /// then counts the representable doubles between a and b, with adjacent doubles differing
        /// by 1.
        /// </summary>
        static unsafe bool DoublesAreAlmostEqual(double a, double b, int maxUlps)
        {
            long aInt = *(long*)&a;
            if (aInt < 0)
            {
                ulong temp = (ulong)aInt;
                aInt = (long)(0x8000000000000000 - (ulong)temp);
            }
            long bInt = *(long*)&b;
            if (bInt < 0)
            {
                ulong temp = (ulong)bInt;
                bInt = (long)(0x8000000000000000 - (ulong)temp);
            }

            var intDiff = Math.Abs(aInt - bInt);
            if (intDiff <= maxUlps)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same sign logic as the two-fraction Cmp, then tests num exactly against r2 *
        /// den, which is valid because den is positive: 7/2 against 3 compares 7 with 6 and returns
        /// 1.
        /// </summary>
        private static int Cmp(BigRational r1, int r2)
        {
            int sign1 = r1.num.Sign;
            int sign2 = Math.Sign(r2);

            if (sign1 == 0) return -sign2;
            if (sign2 == 0) return sign1;

            int cmp = sign1 - sign2;

            if (cmp == 0)
            {
                BigInteger r1num = r1.num;
                BigInteger r2num = r2 * r1.den;
                cmp = r1num < r2num ? -1 : (r1num > r2num ? 1 : 0);
                return cmp;
            }
            else
                return cmp;
        }

        /// <summary>
        /// Puts the fraction in canonical form, with a non-negative denominator, the sign on the
        /// numerator and no common factor; Cmp, the int equality operators and GetHashCode read the
        /// fields in this form. For example 3/-6 becomes -3/6 and then -1/2.
        /// </summary>
        private void Normalize()
        {
            // Shortcuts for x/x and -x/x that skip the gcd.
            if (num == den)
                num = den = 1;
            if (-num == den)
            {
                num = -1;
                den = 1;
            }
            if (den < 0)
            {
                den = -den;
                num = -num;
            }

            // Gcd(x, 0) is |x|, so a zero denominator such as 5/0 reduces to 1/0, and 0/5 reduces
            // to 0/1.
            BigInteger gcd = Gcd(num, den);
            if (gcd != 1)
            {
                num /= gcd;
                den /= gcd;
            }
        }

        /// <summary>
        /// Euclid's algorithm on absolute values, so the result is never negative, and 1 when both
        /// inputs are zero. The first step makes b smaller than a: for 4 and 6, b becomes 6 % 4 =
        /// 2, then 4 % 2 = 0 ends the loop with 2.
        /// </summary>
        private BigInteger Gcd(BigInteger v1, BigInteger v2)
        {
            int sign1 = v1.Sign;
            int sign2 = v2.Sign;

            if (sign1 == 0)
            {
                if (sign2 == 0) return 1;
                else return BigInteger.Abs(v2);
            }
            else if (sign2 == 0)
                return BigInteger.Abs(v1);

            BigInteger c, a = BigInteger.Abs(v1), b = BigInteger.Abs(v2);
            if (a < b) { b %= a; }
            while (b.Sign != 0) { c = a % b; a = b; b = c; }
            return a;
        }
    }

}
