/*
 * Maps a bool small-visualization flag and a slot part name passed as the converter parameter to a
 * pixel width for that part. Each of slotColor, yarnColor and technicalColor has a normal and a
 * small width; for example, technicalColor gives 22 normally and 14 when the flag is true. A null
 * value or empty name yields null, and any other name falls through the switch and yields 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot.Converter;

public class SlotControlSizeConverter : IValueConverter
{
    private static double slotColorWidth = 12;
    private static double smallSlotColorWidth = 5;
    private static double yarnColorWidth = 28;
    private static double smallYarnColorWidth = 19;
    private static double technicalColorWidth = 22;
    private static double smallTechnicalColorWidth = 14;

    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        double width = 0;

        var slotControlType = parameter.ToString();
        if (value == null || string.IsNullOrEmpty(slotControlType))
            return null;

        // The value must be a boxed bool, because this direct cast throws for any other type.
        var useSmallVisualization = (bool) value;

        switch (slotControlType)
        {
            case "slotColor":
                width = useSmallVisualization ? smallSlotColorWidth : slotColorWidth;
                break;
            case "yarnColor":
                width = useSmallVisualization ? smallYarnColorWidth : yarnColorWidth;
                break;
            case "technicalColor":
                width = useSmallVisualization ? smallTechnicalColorWidth : technicalColorWidth;
                break;
        }

        return width;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
