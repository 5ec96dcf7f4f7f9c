using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Phx.Components.Data
{
    /// <summary>
    /// The text form of a list of keys, numbers or positions as the data files store it in one
    /// attribute: the items in invariant culture, joined by a separator (e.g. "3,7,12").
    /// </summary>
    public static class ArrayExtension
    {
        private delegate bool ItemParser<T>(string text, out T value);

        private static readonly ConcurrentDictionary<Type, Delegate?> parsers = new();

        /// <summary>
        /// Joins the items, each written in invariant culture, with the separator.
        /// </summary>
        public static string ToString<T>(this T[] values, char separator)
        {
            return string.Join(separator, values.Select(value => value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString()));
        }

        /// <summary>
        /// Reads a list written by <see cref="ToString{T}(T[], char)"/>. An empty text gives an
        /// empty list; false if any item cannot be read (values is then null).
        /// </summary>
        public static bool TryParse<T>(this string text, char separator, out T[] values)
        {
            values = null!;
            if (text is null || parsers.GetOrAdd(typeof(T), CreateParser<T>) is not ItemParser<T> parse)
            {
                return false;
            }

            if (text.Length == 0)
            {
                values = [];
                return true;
            }

            var items = text.Split(separator);
            var result = new T[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                if (!parse(items[i].Trim(), out result[i]))
                {
                    return false;
                }
            }

            values = result;
            return true;
        }

        private static Delegate? CreateParser<T>(Type type)
        {
            if (type.IsEnum)
            {
                return new ItemParser<T>((string text, out T value) =>
                {
                    bool ok = Enum.TryParse(type, text, out object? parsed);
                    value = ok ? (T)parsed! : default!;
                    return ok;
                });
            }

            // Numbers are read in invariant culture, as ToString writes them.
            var invariant = type.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null,
                [typeof(string), typeof(NumberStyles), typeof(IFormatProvider), type.MakeByRefType()], null);
            if (invariant != null && invariant.ReturnType == typeof(bool))
            {
                var styles = type == typeof(float) || type == typeof(double) || type == typeof(decimal)
                    ? NumberStyles.Float | NumberStyles.AllowThousands
                    : NumberStyles.Integer;
                return new ItemParser<T>((string text, out T value) =>
                {
                    object?[] arguments = [text, styles, CultureInfo.InvariantCulture, null];
                    bool ok = (bool)invariant.Invoke(null, arguments)!;
                    value = ok ? (T)arguments[3]! : default!;
                    return ok;
                });
            }

            var plain = type.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null, [typeof(string), type.MakeByRefType()], null);
            if (plain != null && plain.ReturnType == typeof(bool))
            {
                return plain.CreateDelegate<ItemParser<T>>();
            }

            // A type without a text form (no TryParse) cannot be read back.
            return null;
        }
    }
}
