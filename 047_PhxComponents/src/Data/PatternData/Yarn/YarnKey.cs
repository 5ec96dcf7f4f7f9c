/*
 * Identifies a yarn element by a Key16 value, an element kind and a colour variant number.
 * Equality, hashing, ordering and the semicolon-separated text form all use those three fields in
 * that order. TryParse reads back what ToString writes, and it takes a missing variant as -1.
 */
using System;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Yarn
{
    [Serializable]
    [XmlInstantiatable]
    [TypeConverter(typeof(YarnKeyTypeConverter))]
    public struct YarnKey : IComparable<YarnKey>
    {
        public Key16 Key;

        public YarnElementKind Kind;

        public int ColorVariant;

        /// <summary>
        /// Built once and shared, with a -1 variant that matches the constructor default.
        /// </summary>
        private static readonly YarnKey empty = new YarnKey(Key16.Empty, YarnElementKind.Empty, -1);
        public static YarnKey Empty => empty;

        public YarnKey(Key16 key, YarnElementKind kind, int colorVariant = -1)
        {
            Key = key;
            Kind = kind;
            ColorVariant = colorVariant;
        }

        public static bool operator ==(YarnKey first, YarnKey second)
        {
            // Boxes both values and reaches the Equals override, so == and Equals agree.
            return Equals(first, second);
        }

        public static bool operator !=(YarnKey first, YarnKey second)
        {
            return !Equals(first, second);
        }

        public override bool Equals(object obj)
        {
            if (obj is YarnKey)
            {
                YarnKey value = (YarnKey)obj;

                return (((Key.Equals(value.Key)) && Kind == value.Kind) && ColorVariant == value.ColorVariant);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Adding the parts keeps the hash consistent with Equals, since equal keys have equal
            // parts.
            return Key.GetHashCode() + (int)Kind + ColorVariant;
        }

        public override string ToString()
        {
            return Key.ToString() + ";" + (int)Kind+";"+ColorVariant;
        }



        /// <summary>
        /// A tie on Key falls through to the kind's underlying value and then to the variant, which
        /// gives a total order over the three fields.
        /// </summary>
        public int CompareTo(YarnKey other)
        {
            var c = Key.CompareTo(other.Key);
            if (c != 0)
            {
                return c;
            }

            c = Kind.CompareTo(other.Kind);
            if (c != 0)
            {
                return c;
            }

            return ColorVariant.CompareTo(other.ColorVariant);
        }

        public static bool operator <(YarnKey left, YarnKey right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(YarnKey left, YarnKey right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(YarnKey left, YarnKey right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(YarnKey left, YarnKey right)
        {
            return left.CompareTo(right) >= 0;
        }

        public static bool TryParse(string text, out YarnKey result)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Two segments give variant -1, three give the parsed variant, and any other count
                // fails, so a Key16 text that itself contained ';' would add segments and not
                // parse.
                var segments = text.Split(";"[0]);
                if (segments.Length == 2)
                {
                    if (Key16.TryParse(segments[0],out var key16) && int.TryParse(segments[1], out var kind))
                    {
                        // Kind numbers at or past the count of declared enum names are rejected.
                        if (Enum.GetNames(typeof(YarnElementKind)).Length > kind)
                        {
                            result = new YarnKey(key16, (YarnElementKind)kind, -1);
                            return true;
                        }
                    }
                }
                else if (segments.Length == 3)
                {
                    if (Key16.TryParse(segments[0], out var key16) && int.TryParse(segments[1], out var kind)
                        && int.TryParse(segments[2], out var parts))
                    {
                        if (Enum.GetNames(typeof(YarnElementKind)).Length > kind)
                        {
                            result = new YarnKey(key16, (YarnElementKind)kind, parts);
                            return true;
                        }
                    }
                }
            }
            // A failed parse yields the default struct with variant 0, which is not equal to
            // Empty, whose variant is -1.
            result = new YarnKey();
            return false;
        }
    }
}
