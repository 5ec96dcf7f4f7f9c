/*
 * Holds the needle bed info, carriage info and move time calculator together; the constructor only
 * stores the three references it is given, without checks.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
    internal class OptimData
    {
        internal OptimNeedleBedInfo nbInfo;
        internal OptimCarrierageInfo carInfo;
        internal OptimCarriageMoveTimeCalculation timeCalc;

        internal OptimData(OptimNeedleBedInfo nbInfo, OptimCarrierageInfo carInfo, OptimCarriageMoveTimeCalculation timeCalc)
        {
            this.nbInfo = nbInfo;
            this.carInfo = carInfo;
            this.timeCalc = timeCalc;
        }
    }
}
