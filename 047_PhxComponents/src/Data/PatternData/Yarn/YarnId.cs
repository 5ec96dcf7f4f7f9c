/*
 * Identifies a yarn element by a GUID, an element kind and a colour variant number, and gives it
 * value equality, a total ordering and a text form. ToString writes the three fields joined by
 * semicolons, and TryParse reads that form back; it also accepts a two-part form with no variant,
 * which yields -1. Equality, hashing and comparison all use the same three fields.
 */
using System;

namespace Phx.Components.Data.PatternData.Yarn
{
    [Serializable]
    [XmlInstantiatable]
    [TypeConverter(typeof(YarnIdTypeConverter))]
    public struct YarnId : IComparable<YarnId>
    {
        public Guid Guid;

        public YarnElementKind Kind;

        /// <summary>
        /// Set to -1 when no variant is supplied: by the constructor default, by NewId and Empty,
        /// and by two-part parsing.
        /// </summary>
        public int ColorVariant;

        public static YarnId NewId(YarnElementKind kind)
        {
            return new YarnId(Guid.NewGuid(), kind, -1);
        }

        public static YarnId Empty()
        {
            return new YarnId(Guid.Empty, YarnElementKind.Empty, -1);
        }

        public YarnId(Guid guid, YarnElementKind kind, int colorVariant = -1)
        {
            Guid = guid;
            Kind = kind;
            ColorVariant = colorVariant;
        }

        public static bool operator ==(YarnId first, YarnId second)
        {
            // object.Equals boxes both values and ends in the override below, so the operators and
            // Equals always agree.
            return Equals(first, second);
        }

        public static bool operator !=(YarnId first, YarnId second)
        {
            return !Equals(first, second);
        }

        public override bool Equals(object obj)
        {
            if (obj is YarnId)
            {
                YarnId value = (YarnId)obj;
                return (((Guid == value.Guid) && Kind == value.Kind) && ColorVariant == value.ColorVariant);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Sums the three parts, so values that are equal under Equals, having equal fields,
            // also get equal hashes.
            return Guid.GetHashCode() + (int)Kind + ColorVariant;
        }

        public override string ToString()
        {
            return Guid + ";" + (int)Kind +";"+ColorVariant;
        }

        #region TryParse


        /// <summary>
        /// Orders by Guid first, then by the kind's underlying value, then by variant; for example,
        /// two ids sharing a Guid with kinds 1 and 2 compare as less whatever their variants are.
        /// </summary>
        public int CompareTo(YarnId other)
        {
            var c = Guid.CompareTo(other.Guid);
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

        public static bool operator <(YarnId left, YarnId right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(YarnId left, YarnId right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(YarnId left, YarnId right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(YarnId left, YarnId right)
        {
            return left.CompareTo(right) >= 0;
        }

        public static bool TryParse(string text, out YarnId result)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Splits on the ';' character, so "<guid>;3" gives two segments and variant -1,
                // while "<guid>;3;2" gives three segments and variant 2; any other count fails.
                var segments = text.Split(";"[0]);
                if (segments.Length == 2)
                {
                    if (Guid.TryParse(segments[0], out var guid) && int.TryParse(segments[1], out var kind))
                    {
                        // Rejects kind numbers at or past the count of declared enum names.
                        if (Enum.GetNames(typeof(YarnElementKind)).Length > kind)
                        {
                            result = new YarnId(guid, (YarnElementKind)kind, -1);
                            return true;
                        }
                    }
                }
                else if (segments.Length == 3)
                {
                    if (Guid.TryParse(segments[0], out var guid)&&int.TryParse(segments[1], out var kind)  && int.TryParse(segments[2], out var parts))
                    {
                        if (Enum.GetNames(typeof(YarnElementKind)).Length > kind)
                        {
                            result = new YarnId(guid, (YarnElementKind)kind, parts);
                            return true;
                        }
                    }
                }
            }
            // On failure the result is the default struct, whose ColorVariant is 0, so it is not
            // equal to Empty(), whose ColorVariant is -1.
            result = new YarnId();
            return false;
        }

    #endregion
    }
}
