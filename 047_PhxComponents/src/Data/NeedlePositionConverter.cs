using System;

namespace Phx.Components.Data;

/// <summary>
/// Converter performing needle position conversions.
/// </summary>
public class NeedlePositionConverter
{
    private int machineNeedleOffset;

    private int senNeedleOffset;
    private double gauge;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="senNeedleOffset"></param>
    /// <param name="gauge"></param>
    public NeedlePositionConverter(int senNeedleOffset, double gauge)
    {
        this.senNeedleOffset = senNeedleOffset;
        this.gauge = gauge;
        // The fixed machine offset is 60 times the gauge, truncated toward zero. For example gauge
        // 2.5 gives 150.
        this.machineNeedleOffset = (int)(60 * gauge);
    }

    /// <summary>
    /// Sen needle offset (additional needle offset).
    /// </summary>
    public int SenNeedleOffset
    {
        get { return senNeedleOffset; }
        set { senNeedleOffset = value; }
    }

    /// <summary>
    /// Gauge of the handknitting machine.
    /// </summary>
    public double Gauge
    {
        get { return gauge; }
        set
        {
            gauge = value;
            // The machine offset is recomputed here so it always follows the current gauge.
            machineNeedleOffset = (int)(60 * gauge);
        }
    }

    /// <summary>
    /// Converts the logical needle position in the pattern to the machine coding position (NIC32 position).
    /// </summary>
    /// <param name="needleIndex"></param>
    /// <param name="rounding"></param>
    /// <returns></returns>
    public int NeedlePositionToNic32(int needleIndex, RoundingType rounding)
    {
        // Position 0 maps to needle number offset + 1, scaled to units of 1/32 gauge. For example
        // gauge 2, offset 120, sen 0 and index 0 give 121 / (2/32) = 1936.
        return Round((needleIndex + machineNeedleOffset + senNeedleOffset + 1) / (gauge / 32), rounding);
    }

    /// <summary>
    /// Converts the logical needle position in the pattern to the machine coding position (NIC32 position).
    /// </summary>
    /// <param name="needleIndex"></param>
    /// <returns></returns>
    public double NeedlePositionToNic32(int needleIndex)
    {
        // A gauge of 0 divides by zero and gives infinity or NaN here.
        return (needleIndex + machineNeedleOffset + senNeedleOffset + 1) / (gauge / 32);
    }

    /// <summary>
    /// Converts the machine coding position (NIC32 position) to the logical needle position.
    /// </summary>
    /// <param name="valueNIC32"></param>
    /// <param name="rounding"></param>
    /// <returns></returns>
    public int Nic32PositionToNeedle(double valueNIC32, RoundingType rounding = RoundingType.RoundCommercial)
    {
        // The reverse of NeedlePositionToNic32: the value is rounded before the offsets and the +1
        // are subtracted, so the offsets are never rounded. For example 1936 at gauge 2 gives 121
        // - 120 - 0 - 1 = 0.
        return Round(valueNIC32 * gauge / 32, rounding) - machineNeedleOffset - senNeedleOffset - 1;
    }

    /// <summary>
    /// Converts the machine coding range (NIC32 position) to the logical range. Basic round error is corrected.
    /// </summary>
    /// <param name="valueNIC32"></param>
    /// <param name="rounding"></param>
    /// <returns></returns>
    public int Nic32RangeToNeedle(double valueNIC32, RoundingType rounding = RoundingType.RoundCommercial)
    {
        // Ranges are widths, so no offset is applied, only the gauge scale.
        return Round(valueNIC32 * gauge / 32, rounding);
    }

    /// <summary>
    /// Converts the logical needle range in the pattern to the machine coding range (NIC32 position).
    /// </summary>
    /// <param name="needleRange"></param>
    /// <param name="rounding"></param>
    /// <returns></returns>
    public int NeedleRangeToNic32(int needleRange, RoundingType rounding)
    {
        return Round(needleRange / (gauge / 32), rounding);
    }

    /// <summary>
    /// Converts the logical needle range in the pattern to the machine coding range (NIC32 position).
    /// </summary>
    /// <param name="needleRange"></param>
    /// <returns></returns>
    public double NeedleRangeToNic32(int needleRange)
    {
        return needleRange / (gauge / 32);
    }

    /// <summary>
    /// Applies rounding norm of type RoundingType.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="rounding"></param>
    /// <returns></returns>
    public int Round(double value, RoundingType rounding)
    {
        int returnValue = 0;
        switch (rounding)
        {
            case RoundingType.RoundUp:
                returnValue = (int)Math.Ceiling(value);
                break;
            case RoundingType.RoundDown:
                returnValue = (int)Math.Floor(value);
                break;
            case RoundingType.RoundCommercial:
                // Adding 0.5 then truncating rounds halves up only for non-negative values; for
                // negatives truncation moves toward zero, so -2.7 gives -2.
                returnValue = (int)(value + 0.5);
                break;
        }

        // An unhandled RoundingType gives 0.
        return returnValue;
    }
}
