/*
 * Turns a track position and a slot index from the converter parameter into that slot's margin, so
 * a 22-unit gap opens beside the slot the position points at. Each band of the position picks one
 * slot: 3.5 and above shifts slot 0, 2.5 to 3.5 slot 1, 1.5 to 2.5 slot 2, and 0.5 to 1.5 slot 3.
 * Null inputs, negative indexes and slots outside their band get a zero margin, and ProvideValue
 * lets the converter be written inline in XAML.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot.Converter;

/// <summary>
/// Positions the slots in the track to make space at defined positions
/// </summary>
public class TrackPositionMarginConverter : MarkupExtension, IValueConverter
{
    private static Thickness trackPlaceHolderThickness = new(22, 0, 0, 0);

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var margin = new Thickness();
        if (value == null)
            return margin;

        if (parameter == null)
            return margin;

        var numberOfSlot = System.Convert.ToInt16(parameter);

        if (numberOfSlot < 0)
            return margin;

        var trackPosition = value.ToDouble();
        if (trackPosition >= 3.5 && numberOfSlot == 0)
            return trackPlaceHolderThickness;

        if (trackPosition >= 2.5 && trackPosition < 3.5 && numberOfSlot == 1)
            return new Thickness(22, 0, 0, 0);

        if (trackPosition >= 1.5 && trackPosition < 2.5 && numberOfSlot == 2)
            return new Thickness(22, 0, 0, 0);

        if (trackPosition >= 0.5 && trackPosition < 1.5 && numberOfSlot == 3)
            return new Thickness(22, 0, 0, 0);

        // Below 0.5 the gap moves to the right of slot 3 instead; for example, position 0.2 with
        // parameter 3 gives Thickness(0, 0, 22, 0), while parameters 0 to 2 get zero.
        if (trackPosition >= 0 && trackPosition < 0.5 && numberOfSlot == 3)
            return new Thickness(0, 0, 22, 0);

        return margin;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
