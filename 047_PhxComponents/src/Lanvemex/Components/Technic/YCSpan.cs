using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// A YC span describes a YC start and stop range within one row. YC's spans were named color span in earlier versions.
    /// </summary>
    internal class YCSpan
    {
        /// <summary> <para>The LeftCol and RightCol differ from the POC entry, because the</para>
        /// <para>LeftCol is the narrow side of the yarn span</para>
        /// <para>RightCol is the wide side of the yarn span</para>
        /// </summary>
        internal readonly int
            LeftCol,
            RightCol;

        // Sintral can have offsets to the yarn carrier.
        internal readonly short offsetPosLeftDeziNic, offsetPosRightDeziNic, ydOptimizeLeftDeziNic, ydOptimizeRightDeziNic;
        /// <summary>
        /// Clamp limits start at int.MaxValue on the left and int.MinValue on the right, so an
        /// unclamped span never wins the Min/Max merge in YCSpanRow.UpdateBorders.
        /// </summary>
        internal readonly int leftYCClampNic32, rightYCClampNic32;
        internal readonly int colorIndex;
        
        /// <summary>
        /// These stay 0 when machine info or its clamp positions are missing, because
        /// CalculateYCRange is then never called.
        /// </summary>
        internal readonly double knittingToTheLeftleftPosDeziNic, knittingToTheLeftRightPosDeziNic, knittingToTheRightLeftPosDeziNic, knittingToTheRightRightPosDeziNic;

        public override string ToString()
        {
            return "(" + LeftCol.ToString() + "..." + RightCol.ToString() + ")";
        }
        internal YCSpan(MachineInfoCache machineInfo, IControlDataYc yc, ITableItemRefYc ycEntry) 
        {
            LeftCol = yc.ColorPosLeftNeedle;
            RightCol = yc.ColorPosRightNeedle;

            offsetPosLeftDeziNic = yc.OffsetPosLeftDeziNic;
            offsetPosRightDeziNic = yc.OffsetPosRightDeziNic;
            ydOptimizeLeftDeziNic = yc.YdOptimizeLeftDeziNic;
            ydOptimizeRightDeziNic = yc.YdOptimizeRightDeziNic;
            
            colorIndex = (int)yc.YcColorKey.Key;
            leftYCClampNic32 = int.MaxValue;
            rightYCClampNic32 = int.MinValue;

            if (machineInfo != null && machineInfo.ClampPositions != null)
            {
                if (yc.Clamp == ClampInstruction.Clamp)
                {
                    // Any of the left base positions clamps on the left side; every other base
                    // position clamps on the right.
                    if (ycEntry.BasePosition == BasePosition.L || ycEntry.BasePosition == BasePosition.LL || ycEntry.BasePosition == BasePosition.LLL || ycEntry.BasePosition == BasePosition.LLLL || ycEntry.BasePosition == BasePosition.Left)
                    {
                        leftYCClampNic32 = (int)machineInfo.ClampPositions.GetClampPosition(colorIndex);
                    }
                    else
                    {
                        rightYCClampNic32 = (int)machineInfo.ClampPositions.GetClampPosition(colorIndex);
                    }
                }
                // currently no ifferent character values
                CalculateYCRange(machineInfo, true, out knittingToTheLeftleftPosDeziNic, out knittingToTheLeftRightPosDeziNic);
                // Computed once per knitting direction, because the rounding at the end adds or
                // takes off 80 depending on the direction.
                CalculateYCRange(machineInfo, false, out knittingToTheRightLeftPosDeziNic, out knittingToTheRightRightPosDeziNic);
            }
        }

        internal enum Schwenkenzustand
        {
            NichtGeschwenkt,
            NachLinksGeschwenkt,
            NachRechtsGeschwenkt,
        }

        private void CalculateYCRange(MachineInfoCache machineInfo, bool rightToLeft, out double correctedLeftYCPosInDeziNics, out double correctedRightYCPosInDeziNics)
        {
            // Scales needle columns to the machine gauge, for example 160 / 8 needles per inch
            // gives 20.
            double needlesFactor = 160.0 / machineInfo.needlesPerInch;

            // the LEZ in this method contain the distance from orignal needle position (design) to the clamping needle position.
            // The Left to right distance (in nic32) because of LEZ = Left + n * PI
            int needlesLEZRight = 0;
            int needlesLEZLeft = 0;

            // This factor is used when swiveling is used.
            Schwenkenzustand RightSwiviling = Schwenkenzustand.NichtGeschwenkt;
            Schwenkenzustand LeftSwiviling = Schwenkenzustand.NichtGeschwenkt;

            if (rightToLeft)
            {
                if (RightSwiviling == Schwenkenzustand.NachLinksGeschwenkt)
                    needlesLEZRight = 148; //verschoben um 74

                if (LeftSwiviling == Schwenkenzustand.NachRechtsGeschwenkt)
                    needlesLEZLeft = 102; //verschoben um 51

                // A 5 inch system distance adds 50, anything else adds 80; the same choice is
                // applied to the opposite side when the direction is reversed.
                if (machineInfo.sysDistanceInch == 5)
                    needlesLEZRight += 50;
                else
                    needlesLEZRight += 80;

                if (machineInfo.IsGrobMaschine)
                    needlesLEZLeft += 32;
                else
                    needlesLEZLeft += 22;
            }
            else
            {
                if (RightSwiviling == Schwenkenzustand.NachRechtsGeschwenkt)
                    needlesLEZLeft = 148;

                if (LeftSwiviling == Schwenkenzustand.NachLinksGeschwenkt)
                    needlesLEZRight = 102;

                if (machineInfo.sysDistanceInch == 5)
                    needlesLEZLeft += 50;
                else
                    needlesLEZLeft += 80;

                if (machineInfo.IsGrobMaschine)
                    needlesLEZRight += 32;
                else
                    needlesLEZRight += 22;
            }

            //In tausendstel Zoll
            int newLeftYCPossibleInNeedlesDeziNic = (int)(System.Math.Floor((double)LeftCol * needlesFactor / 5));
            // Example with factor 20: column 100 gives floor(100 * 20 / 5) = 400.
            int newRightYCPossibleInNeedlesDeziNic = (int)(System.Math.Floor((double)RightCol * needlesFactor / 5));

            newLeftYCPossibleInNeedlesDeziNic -= needlesLEZLeft;
            newRightYCPossibleInNeedlesDeziNic += needlesLEZRight;

            // Integer division happens before the assignment to double, so odd values lose their
            // half, for example 401 / 2 = 200.
            correctedLeftYCPosInDeziNics = (newLeftYCPossibleInNeedlesDeziNic / 2);
            correctedRightYCPosInDeziNics = (newRightYCPossibleInNeedlesDeziNic / 2);

            // Die bisherige Annahme in 2Zoll/100, 3Zoll/100 oder 5Zoll/100 stimmt nicht. Im alten Skeeter wurde hier immer 10 gerechnet. 
            // So wurde das Ergebnis in Zehner-Zoll gerechnet, nun jedoch in Milionen-Zoll. Daher wird nun um 10 multipliziert.
            correctedLeftYCPosInDeziNics *= 10;
            correctedRightYCPosInDeziNics *= 10;

            // The offsets widen the range outward: subtracted on the left and added on the right.
            correctedLeftYCPosInDeziNics -= offsetPosLeftDeziNic;
            correctedRightYCPosInDeziNics += offsetPosRightDeziNic;

            // Only the left yarn optimise value is applied; the right one is stored in the span
            // but not used here.
            correctedLeftYCPosInDeziNics -= ydOptimizeLeftDeziNic;

            if (rightToLeft)
                correctedRightYCPosInDeziNics += 80;
            else
                correctedRightYCPosInDeziNics -= 80;
        }
    }
}
