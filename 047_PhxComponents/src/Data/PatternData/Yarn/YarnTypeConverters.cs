/*
 * Converts YarnKey and YarnId values to and from strings for the component model. Each converter
 * adds string as a source and target type, parses with the type's TryParse, formats with its
 * ToString, and hands every other type to the base TypeConverter. An empty marker attribute for
 * types that are built from text sits beside them.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Marks a value type whose instances the XML serialization creates from their text form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, Inherited = false)]
    public sealed class XmlInstantiatableAttribute : Attribute
    {
    }

    /// <summary>
    /// Converts a <see cref="YarnKey"/> from and to its text form (<see cref="YarnKey.ToString"/>,
    /// <see cref="YarnKey.TryParse"/>).
    /// </summary>
    public class YarnKeyTypeConverter : TypeConverter
    {
        /// <summary>
        /// String is accepted on top of whatever the base converter already accepts, so every other
        /// source type keeps the default behaviour.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text that TryParse rejects throws a FormatException carrying the rejected text,
                // rather than returning null or a default key, so bad input stops the conversion.
                return YarnKey.TryParse(text, out YarnKey key) ? key : throw new FormatException(text);
            }

            // Non-string values go to the base converter, which throws NotSupportedException for
            // types it cannot handle.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Only a value that really is a YarnKey is formatted through ToString; a string target
        /// with any other value, null included, falls through to the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is YarnKey key ? key.ToString() : base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Converts a <see cref="YarnId"/> from and to its text form (<see cref="YarnId.ToString"/>,
    /// <see cref="YarnId.TryParse"/>).
    /// </summary>
    public class YarnIdTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // The rule is the same as for the key: unparsable text throws FormatException, so
                // a round trip needs ToString output that TryParse accepts again.
                return YarnId.TryParse(text, out YarnId id) ? id : throw new FormatException(text);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is YarnId id ? id.ToString() : base.ConvertTo(context, culture, value, destinationType);
    }
}
