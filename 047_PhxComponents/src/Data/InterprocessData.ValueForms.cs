/*
 * Routes generic reads and writes of interprocess values to the typed GetValue/SetValue overloads,
 * choosing the overload from the value's runtime type for value types and from T for string,
 * XElement and DataColor. The shorter forms fix version independence to false and pass through to
 * the full generic forms. Any T outside the supported set raises NotSupportedException carrying
 * the type name.
 */
using System;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.Data
{
    /// <summary>
    /// The other forms in which the pieces of this class read and write their values: with the
    /// value type named (<c>GetValue&lt;bool&gt;(key, false, true)</c>), and without the
    /// version independence, which then is false (the value belongs to this release). They go
    /// to the typed GetValue/SetValue of the value's type.
    /// </summary>
    public partial class InterprocessData
    {
        /// <summary>
        /// Same as the three-argument read with isVersionIndependend false, so the value is looked
        /// up as belonging to this release.
        /// </summary>
        private T GetValue<T>(InterProcessDataKey key, T defaultValue) => GetValue<T>(key, false, defaultValue);

        private void SetValue<T>(InterProcessDataKey key, T value) => SetValue<T>(key, value, false);

        private bool ExistsValue(InterProcessDataKey key) => ExistsValue(key, false);

        private T GetValue<T>(InterProcessDataKey key, bool isVersionIndependend, T defaultValue)
        {
            // The default value picks the overload, so it must be of the type to read. For string,
            // XElement and DataColor the choice is made by T rather than by the value, so a null
            // default still reaches the right overload instead of falling through to the
            // exception.
            object value = defaultValue switch
            {
                bool boolValue => GetValue(key, isVersionIndependend, boolValue),
                Guid guidValue => GetValue(key, isVersionIndependend, guidValue),
                int intValue => GetValue(key, isVersionIndependend, intValue),
                double doubleValue => GetValue(key, isVersionIndependend, doubleValue),
                Int32Rect rectValue => GetValue(key, isVersionIndependend, rectValue),
                WindowState windowStateValue => GetValue(key, isVersionIndependend, windowStateValue),
                Position<double> positionValue => GetValue(key, isVersionIndependend, positionValue),
                _ when typeof(T) == typeof(string) => GetValue(key, isVersionIndependend, (string)(object)defaultValue),
                _ when typeof(T) == typeof(XElement) => GetValue(key, isVersionIndependend, (XElement)(object)defaultValue),
                _ when typeof(T) == typeof(DataColor) => GetValue(key, isVersionIndependend, (DataColor)(object)defaultValue),
                _ => throw new NotSupportedException(typeof(T).Name)
            };
            // The switch boxes every result as object, and this cast unboxes or converts it back
            // to the caller's T.
            return (T)value;
        }

        private void SetValue<T>(InterProcessDataKey key, T value, bool isVersionIndependend)
        {
            // Dispatch mirrors the generic GetValue: value types match on the boxed value, and the
            // default branch uses T so that a null string, XElement or DataColor is still written
            // by its own overload.
            switch (value)
            {
                case bool boolValue: SetValue(key, boolValue, isVersionIndependend); break;
                case Guid guidValue: SetValue(key, guidValue, isVersionIndependend); break;
                case int intValue: SetValue(key, intValue, isVersionIndependend); break;
                case double doubleValue: SetValue(key, doubleValue, isVersionIndependend); break;
                case Int32Rect rectValue: SetValue(key, rectValue, isVersionIndependend); break;
                case WindowState windowStateValue: SetValue(key, windowStateValue, isVersionIndependend); break;
                case Position<double> positionValue: SetValue(key, positionValue, isVersionIndependend); break;
                default:
                    if (typeof(T) == typeof(string))
                        SetValue(key, (string)(object)value, isVersionIndependend);
                    else if (typeof(T) == typeof(XElement))
                        SetValue(key, (XElement)(object)value, isVersionIndependend);
                    else if (typeof(T) == typeof(DataColor))
                        SetValue(key, (DataColor)(object)value, isVersionIndependend);
                    else
                        throw new NotSupportedException(typeof(T).Name);
                    break;
            }
        }
    }
}
