/*
 * Behavior that, on a left double-click of its element, replaces the value held in PropertyToReset
 * with ResetValue converted to that value's runtime type. ResetValue is first parsed as a string
 * with the matching TryParse; if that fails but it is already a boxed value of the type, it is
 * used as is; otherwise the type's default is written. String and DBNull values can become null,
 * and values of any other object type are left alone.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.BasicControls.Behavior;

public class
    ResetValueWithOnLeftMouseDoubleClickBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Holds the value to be reset itself, not a property name; its current runtime type selects
    /// the conversion, and the result is written back into this property.
    /// </summary>
    public static readonly DependencyProperty PropertyToResetProperty =
        DependencyProperty.Register(
            "PropertyToReset",
            typeof(object),
            typeof(ResetValueWithOnLeftMouseDoubleClickBehavior),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// Replacement value, either text to parse or an already typed value.
    /// </summary>
    public static readonly DependencyProperty ResetValueProperty =
        DependencyProperty.Register(
            "ResetValue",
            typeof(object),
            typeof(ResetValueWithOnLeftMouseDoubleClickBehavior),
            new PropertyMetadata(null)
        );

    public static bool DebugSettings { get; } = false;

    public object? PropertyToReset
    {
        get => GetValue(PropertyToResetProperty);
        set => SetValue(PropertyToResetProperty, value);
    }

    public object? ResetValue
    {
        get => GetValue(ResetValueProperty);
        set => SetValue(ResetValueProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
    }


    private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        // Every left press arrives here, but only the second press of a double-click acts; a
        // triple click (ClickCount 3) does nothing.
        if (mouseButtonEventArgs.ClickCount == 2)
        {
            // Null whenever ResetValue is not a string, so every TryParse below fails and only the
            // typed-value fallback can apply.
            var convertedValue = ResetValue as string;

            // With PropertyToReset null there is no runtime type to inspect, so the ushort branch
            // handles it: a parsable string or a boxed ushort is used, anything else writes 0.
            var typeCode = TypeCode.UInt16;

            // Type.GetTypeCode reports an enum as its underlying integer type, so an enum value
            // goes through that integer branch and is replaced by a plain integer.
            if (PropertyToReset != null) typeCode = Type.GetTypeCode(PropertyToReset.GetType());

            var valueCouldBeParsed = false;

            switch (typeCode)
            {
                case TypeCode.Byte:
                {
                    // The same pattern holds for every numeric, bool, char and DateTime branch:
                    // with a byte property, ResetValue "12" writes 12, a boxed byte 7 writes 7,
                    // while "abc" or a boxed int 7 keeps the default the failed TryParse assigned,
                    // so 0 is written.
                    if (!byte.TryParse(convertedValue, out var newValue))
                        if (ResetValue is byte resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.SByte:
                {
                    if (!sbyte.TryParse(convertedValue, out var newValue))
                        if (ResetValue is sbyte resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.UInt16:
                {
                    if (!ushort.TryParse(convertedValue, out var newValue))
                        if (ResetValue is ushort resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.UInt32:
                {
                    if (!uint.TryParse(convertedValue, out var newValue))
                        if (ResetValue is uint resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.UInt64:
                {
                    if (!ulong.TryParse(convertedValue, out var newValue))
                        if (ResetValue is ulong resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Int16:
                {
                    if (!short.TryParse(convertedValue, out var newValue))
                        if (ResetValue is short resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Int32:
                {
                    if (!int.TryParse(convertedValue, out var newValue))
                        if (ResetValue is int resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Int64:
                {
                    if (!long.TryParse(convertedValue, out var newValue))
                        if (ResetValue is long resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Decimal:
                {
                    if (!decimal.TryParse(convertedValue, out var newValue))
                        if (ResetValue is decimal resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;
                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Double:
                {
                    // TryParse without a format provider uses the current culture, so whether
                    // "1.5" parses depends on the decimal separator in effect.
                    if (!double.TryParse(convertedValue, out var newValue))
                        if (ResetValue is double resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;

                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Single:
                {
                    if (!float.TryParse(convertedValue, out var newValue))
                        if (ResetValue is float resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;

                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.DBNull:
                {
                    // A DBNull value is reset to null whatever ResetValue holds.
                    PropertyToReset = null;
                    break;
                }

                case TypeCode.Boolean:
                {
                    // bool.TryParse accepts "true" or "false" in any letter case; anything else
                    // falls back, and failing that writes false.
                    if (!bool.TryParse(convertedValue, out var newValue))
                        if (ResetValue is bool resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;

                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.Char:
                {
                    // char.TryParse succeeds only for a string of exactly one character, so "ab"
                    // falls back and can write '\0'.
                    if (!char.TryParse(convertedValue, out var newValue))
                        if (ResetValue is char resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;

                    PropertyToReset = newValue;
                    break;
                }

                case TypeCode.DateTime:
                {
                    // Parsing uses the current culture; a failed parse without a DateTime fallback
                    // writes DateTime.MinValue.
                    if (!DateTime.TryParse(convertedValue, out var newValue))
                        if (ResetValue is DateTime resetValue)
                            newValue = resetValue;
                        else if (ResetValue != null)
                            // ResetValue is not correct type for PropertyToReset
                            valueCouldBeParsed = true;

                    PropertyToReset = newValue;
                    break;
                }
                case TypeCode.String:
                    string? newString = null;
                    // An empty string and a non-string ResetValue both reset a string property to
                    // null, not to an empty string.
                    if (string.IsNullOrEmpty(convertedValue) == false) newString = convertedValue;
                    PropertyToReset = newString;
                    break;

                // Empty only comes from a null type, which GetType never returns, so nothing
                // happens here.
                case TypeCode.Empty:
                    break;

                // Any other type, for example a Point or a Brush, is left unchanged.
                case TypeCode.Object:
                    break;

                // Every defined TypeCode has a case above, so only an undefined value reaches this
                // throw.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;
    }
}
