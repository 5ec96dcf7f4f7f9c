/*
 * Derives needle bed geometry from the gauge table and machine settings: needle counts, parking
 * positions, the positions where every usable system is outside the knitting area (in needles and
 * in deci units), the software end switches and the starting carriage position. It takes the
 * reversal extension from OptimCarrierageInfo.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.TechnicStrokeGeneration;
using System.Linq;

namespace Phx.Components.Technic
{
    internal class OptimNeedleBedInfo
    {
        internal int NumNeedles;
        internal double needlesPerInch;
        internal double needlesPerMeter;

        internal double[] LeftParkingPositons;
        internal double[] RightParkingPositions;

        internal double swEndSwitchLeftDeciNic;
        internal double LeftAllSystemsOutsideFormPositionNeedles;
        internal double RightAllSystemsOutsideFormPositionNeedles;
        internal double LeftAllSystemsOutsideFormPositionDeciNic;
        internal double RightAllSystemsOutsideFormPositionDeciNic;

        internal double swEndSwitchRightDeciNic;

        internal double InitialCarriagePosition;

        internal bool IsGrobMaschine;
        internal int FastTurningBack;

        internal OptimNeedleBedInfo(OptimCarrierageInfo carInfo, StrokeGenMcConfigData mcConfigData)
        {
            GaugeElement gaugeElement = GaugeDefinition.GaugeElements
                .Where(gI => gI.Id == mcConfigData.MachineData.Attrib.Gauges.GaugeId)
                .FirstOrDefault();

            // If no gauge matches the configured id, every field keeps its default: zeros, false
            // and null arrays.
            if (gaugeElement == null)
            {
                return;
            }

            needlesPerInch = gaugeElement.NeedlesPerInch;
            // 39.37 inches per meter.
            needlesPerMeter = needlesPerInch * 39.370079040527344;
            NumNeedles = mcConfigData.MachineData.Attrib.Gauges.NeedleCount;
            // 160 divided by needles per inch, for example 32 at 5 needles per inch. The code
            // below multiplies needle counts by it to get deci units and divides deci units by it
            // to get needles.
            double needlesPerDeciNic = (1600 / 10) / needlesPerInch;

            // Parking positions in needles, 100 apart beyond each edge of the bed.
            LeftParkingPositons = new double[4] { -400, -300, -200, -100 };
            RightParkingPositions = new double[4]
                {
                (NumNeedles + 100),  //letztes Parkingsystem
                (NumNeedles + 200),  //vorletztes Parkingsystem
                (NumNeedles + 300),  //vor-vorletztes Parkingsystem
                (NumNeedles + 400)   //vor-vor-vorletztes Parkingsystem
                };

            // The left edge lies past the offset of the last usable system plus the extension. For
            // example, offset 50, extension 420 and factor 32 give −50 − 13.125 = −63.125 needles
            // and −(50·32) − 420 = −2020 deci units.
            LeftAllSystemsOutsideFormPositionNeedles = -mcConfigData.KnitSystemOffset[mcConfigData.MaxUsableKnitSys - 1] - carInfo.UmkehrverlaengerungNadelauswahlDeziNic / needlesPerDeciNic;
            RightAllSystemsOutsideFormPositionNeedles = NumNeedles + carInfo.UmkehrverlaengerungNadelauswahlDeziNic / needlesPerDeciNic;
            LeftAllSystemsOutsideFormPositionDeciNic = (-(mcConfigData.KnitSystemOffset[mcConfigData.MaxUsableKnitSys - 1] * needlesPerDeciNic) - carInfo.UmkehrverlaengerungNadelauswahlDeziNic);
            RightAllSystemsOutsideFormPositionDeciNic = (NumNeedles * needlesPerDeciNic + carInfo.UmkehrverlaengerungNadelauswahlDeziNic);

            swEndSwitchLeftDeciNic = mcConfigData.MachineData.Attrib.Servo.SWEndSwitchLeft * 10;
            swEndSwitchRightDeciNic = mcConfigData.MachineData.Attrib.Servo.SWEndSwitchRight * 10;
            // Right end switch converted to needles.
            InitialCarriagePosition = swEndSwitchRightDeciNic / needlesPerDeciNic;

            // Strictly greater than 7.1.
            IsGrobMaschine = mcConfigData.MachineData.Attrib.System.SysDistance > 7.1;

            FastTurningBack = mcConfigData.MachineData.Attrib.Servo.FastTurningBack;
        }
    }
}
