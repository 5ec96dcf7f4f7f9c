/*
 * Maps a YarnColorRanges value to the name of a thread color in the theme, such as RibThread or
 * DrawThread, so a binding can look up the matching resource. The value may be the enum itself or
 * anything whose string form parses as one of its members. Several members share one name: every
 * rib-lock variant, including the pattern-table ones, gives RibThread, and both bind-tail variants
 * give ProtectionThread. MissingWqValue gives an empty string, and a member without a case throws
 * ArgumentOutOfRangeException, so a new enum member needs a case here.
 */
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Globalization;
using System.Windows.Data;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot.Converter;

/// <summary>
/// Converter for YarnColorRanges to string that points to the color in the theme
/// </summary>
public class YarnColorRangesToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        var convertedValue = YarnColorRanges.MissingWqValue;
        var finalValue = string.Empty;

        if (value.GetType() == typeof(YarnColorRanges))
        {
            convertedValue = (YarnColorRanges)value;
        }
        else
        {
            // If the string does not parse, TryParse leaves the enum's zero value in
            // convertedValue and its false result is ignored, so that value then goes through the
            // switch like any other.
            Enum.TryParse(value.ToString(), out convertedValue);
        }
        switch (convertedValue)
        {
            case YarnColorRanges.MissingWqValue:
                return finalValue;
            case YarnColorRanges.ThreadColor_RibLockLeft:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockMiddle:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockRight:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockAll:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_LongStitchBindTail:
                finalValue = "ProtectionThread";
                break;
            case YarnColorRanges.ThreadColor_ShortStitchBindTail:
                finalValue = "ProtectionThread";
                break;
            case YarnColorRanges.ThreadColor_DrawThreadTail:
                finalValue = "DrawThread";
                break;
            case YarnColorRanges.ThreadColor_CombThreadTail:
                finalValue = "CombThread";
                break;
            // The doubled and the simple laid cord both map to ElasticThread, just as the tail and
            // partial variants of draw and comb thread share DrawThread and CombThread.
            case YarnColorRanges.ThreadColor_ElasticCordDoubledLaid:
                finalValue = "ElasticThread";
                break;
            case YarnColorRanges.ThreadColor_DrawThreadPartial:
                finalValue = "DrawThread";
                break;
            case YarnColorRanges.ThreadColor_CombThreadPartial:
                finalValue = "CombThread";
                break;
            case YarnColorRanges.ThreadColor_ElasticCordSimpleLaid:
                finalValue = "ElasticThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockPatternTableNotUsed:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockPatternTable25:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockPatternTable16:
                finalValue = "RibThread";
                break;
            case YarnColorRanges.ThreadColor_RibLockPatternTable50:
                finalValue = "RibThread";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return finalValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        throw new NotSupportedException("ConvertBack in YarnColorRangesToUShortConverter");
    }
}
