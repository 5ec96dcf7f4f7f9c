/*
 * Holds yarn carrier settings from pattern analysis. YcDataSetting resets them to an empty technic
 * color, an automatic carrier type and unset widths.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Business;

public class YcDataFromPatternAnalysis
{
    public Key16 TechnicColor;

    public YcType YarnCarrierType;

    public short? EngagingWidthLeft;

    public short? EngagingWidthRight;

    public void YcDataSetting()
    {
        TechnicColor = Key16.Empty;
        YarnCarrierType = YcType.Automatic;
        EngagingWidthLeft = null;
        EngagingWidthRight = null;
    }
}
