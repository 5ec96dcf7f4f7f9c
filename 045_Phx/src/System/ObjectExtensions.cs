using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
// ReSharper disable once CheckNamespace
namespace System;

public static class ObjectExtensions
{
    #region object reflection and cloning

    /// <summary>
    /// Only public properties are looked up, and a missing name throws instead of returning null.
    /// </summary>
    public static object GetPropertyValue(this object value, string propertyName)
    {
        if (value.GetType().GetProperty(propertyName) is not {} prop) {
            throw new ArgumentException("Object.GetPropertyValue: Instance has no property with this name");
        }
        return prop.GetGetMethod()!.Invoke(value, null)!;
    }


    /// <summary>
    /// Creates a dictionary from the public fields and properties of an object. Exceptions thrown by
    /// getters are stored as values without breaking the reflection. This can be used in Exception.Data
    /// </summary>
    public static SortedDictionary<string, object> ToDictionary4Dump(this object? value)
    {
        var content = new SortedDictionary<string, object>();

        if (value == null)
            return content;

        var type = value.GetType();

        // Field reads run no user code and are not guarded; property getters below can throw, so
        // each one is wrapped.
        foreach (var field in type.GetFields()) {
            var fval = field.GetValue(value);
            AddToDictionary(content, field.Name, fval);
        }

        foreach (var property in type.GetProperties()) {
            try {
                var pval = property.GetValue(value, null);
                AddToDictionary(content, property.Name, pval);
            }
            catch (Exception ex) {
                // The exception itself becomes the value, so one failing getter does not stop the
                // dump.
                AddToDictionary(content, property.Name, ex);
            }
        }
        return content;
    }

    static void AddToDictionary(SortedDictionary<string, object> content, string name, object? value)
    {
        // Strings are excluded so they stay whole rather than being split into characters; a list
        // {1, null, 3} becomes "1,(null),3".
        if (value is IEnumerable enumerable and not string) {
            var sb = new StringBuilder();
            foreach (var item in enumerable)
                sb.Append((sb.Length > 0 ? "," : string.Empty) + (item?.ToString() ?? "(null)"));
            content.Add(name, sb.ToString());
        }
        else {
            content.Add(name, value ?? "(null)");
        }
    }
    #endregion

    /// <summary>
    /// Only a boxed true gives true; "true" or 1 give false.
    /// </summary>
    public static bool ToBool(this object value)
    {
        return value is true;
    }

    /// <summary>
    ///  Parse double value
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>He double value.</returns>
    public static double ToDouble(this object? source)
    {
        // Only a boxed double is returned; an int 5 or the string "5" give 0.0.
        return source switch
        {
            null => 0.0,
            double value => value,
            _ => 0.0
        };
    }
}
