/*
 * Builds, once at construction, a map from each yarn carrier's color key to a clamp position
 * measured in 32 increments per needle, and answers lookups from that map. The constructor gets
 * configuration and machine data from the state, works out the start needle and builds a needle
 * position converter. It then sends each carrier through GetClampPosition, which turns track and
 * base position into a clamp number, asks GetClampOrParkPosOfTrack for the raw position and adds a
 * plating offset. If any input is missing, construction stops early, IsValid stays false and
 * callers must not look positions up.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    internal class ClampPositions
    {
        private const int Nic32 = 32;  // resolution of 32 needlebed-increments in 1 needle

        private readonly IStateDataBase stateData;
        private readonly IConfigurationData configData;
        private readonly IMachineData machineData;
        private readonly NeedlePositionConverter converterNeedlePos;
        private readonly ITableRefYc ycTable;

        private bool isValid;
        /// <summary>
        /// Keyed by the carrier table item's key. It stays null if the constructor returns before
        /// the table loop.
        /// </summary>
        private Dictionary<int, int> clampPosPerYcColor;

        internal ClampPositions(IStateDataBase stateData, ITableRefYc currentYcTable)
        {
            // Set to true only after every carrier in the table has a position.
            this.isValid = false;

            if (stateData == null)
                return;

            this.stateData = stateData;
            this.configData = stateData.FindConfigurationData();
            this.machineData = stateData.FindMachineData();
            this.ycTable = currentYcTable;

            if (configData == null || machineData == null || ycTable == null)
                return;

            // The start needle and the gauge's needles per inch configure the converter, which
            // GetClampOrParkPosOfTrack uses to express the needle count in Nic32.
            int startNeedle = this.GetSenStartNeedle();
            var gauge = Phx.Components.Data.PatternData.GaugeDefinition.Find(this.machineData.Attrib.Gauges.GaugeId);
            this.converterNeedlePos = new NeedlePositionConverter(startNeedle, gauge.NeedlesPerInch);

            this.clampPosPerYcColor = new Dictionary<int, int>();
            foreach (ITableItemRefYc ycItem in ycTable)
            {
                int position;
                // Only these five base positions count as the left side. Every other base position
                // is placed on the right.
                if (ycItem.BasePosition == BasePosition.L ||
                    ycItem.BasePosition == BasePosition.LL ||
                    ycItem.BasePosition == BasePosition.LLL ||
                    ycItem.BasePosition == BasePosition.LLLL ||
					ycItem.BasePosition == BasePosition.Left)
                {
                    position = this.GetClampPosition(ycItem, true);
                }
                else
                {
                    position = this.GetClampPosition(ycItem, false);
                }

                // Add throws on a duplicate key, so two carriers with the same key end
                // construction before isValid is set.
                this.clampPosPerYcColor.Add((int)((ITableItemRefBase)ycItem).Key.Key, position);
            }

            this.isValid = true;
        }

        // Get Clamp Position.
        // Use GetClampPosition(...) to get the correct clamp
        internal int GetClampPosition(ColorEntry ycColor)
        {
            // Looks the carrier up by its color index with the subcolor removed. A key that is not
            // in the table throws KeyNotFoundException.
            return this.clampPosPerYcColor[ycColor.ColorIndexWithoutSubcolor];
        }

        internal int GetClampPosition(int ycColor)
        {
            return this.clampPosPerYcColor[ycColor];
        }

        internal bool IsValid() { return this.isValid; }

        #region privateFunctions

        /// <summary>
        /// Spare needles are those not used by the pattern. With NeedleCount 200 and NrOfNeedles
        /// 100, AtLastNeedle gives 100 and AtNeedleBedCenter gives 50 (integer division). An
        /// unknown setting falls back to 0.
        /// </summary>
        private int GetSenStartNeedle()
        {
            switch (this.configData.Sen1StartPosition)
            {
                case Sen1StartPosition.AtFirstNeedle:
                    return 0;
                case Sen1StartPosition.AtLastNeedle:
                    return this.machineData.Attrib.Gauges.NeedleCount - this.stateData.NrOfNeedles;
                case Sen1StartPosition.AtNeedleBedCenter:
                    return (this.machineData.Attrib.Gauges.NeedleCount - this.stateData.NrOfNeedles) / 2;
                case Sen1StartPosition.AtNeedle:
                    return (int)this.configData.Sen1StartAtNeedleIndex;
                default:
                    return 0;
            }
        }

        // the returned value is in Nic32 (32 on standard machines)
        // the maximum value is 24*56=1344 on 24 gauge machines
        private int GetClampOrParkPosOfTrack(int clampNumber, bool isLeftSide)
        { // track here includes both halves
            int clampPos = 0;
            int moveOverMax = 0;

            IMcAttribClampItem clampConfiguration = this.machineData.Attrib.Clamp.UsedConfig;

            int dNic32useableLength = this.converterNeedlePos.NeedleRangeToNic32(this.machineData.Attrib.Gauges.NeedleCount,
                                                                                RoundingType.RoundCommercial);
            // The bed width plus three needles, truncated to a whole number and scaled to Nic32. A
            // width of 50.5 gives 53 * 32 = 1696.
            int dWidth3 = ((int)(this.machineData.Attrib.NeedleBed.Width + 3.0)) * Nic32;

            if (clampConfiguration.IsMotorDrivenClamp)
            {
                // For motor clamps the offset grows outward from the gap between clamps 4 and 5.
                // Clamp 4 gives 24, clamp 1 gives 96, clamp 5 gives 36 and clamp 9 gives 132.
                if (clampNumber < 5)
                {
                    moveOverMax = (5 - clampNumber) * 24;
                }
                else
                {
                    moveOverMax = (clampNumber - 4) * 24 + 12;
                }

                if (isLeftSide == false)
                {
                    // With MotorClampPosRight 1000 and clamp 4, this is 2000 + 60 + 24 = 2084.
                    clampPos = clampConfiguration.MotorClampPosRight * 2 + 60 + moveOverMax; // Alignment for 11 Clamp
                }
                else
                {
                    clampPos = clampConfiguration.MotorClampPosLeft * 2 - 60 - moveOverMax - 2; // Alignment for 11 Clamp
                }
            }
            // 8/8 and special machines with count of clamps(16/16)
            else if (((clampConfiguration.CountClampPosLeft == 8) && (clampConfiguration.CountClampPosRight == 8)) ||
                    (clampConfiguration.UseOnlyEverySecondClamp && ((clampConfiguration.CountClampPosLeft == 16) &&
                    (clampConfiguration.CountClampPosRight == 16))))
            {
                // In this layout each clamp number moves the position by one full needle (32). The
                // left side also subtracts the widened bed length dWidth3.
                if (isLeftSide == false)
                {
                    clampPos = 60 * Nic32 + dNic32useableLength + 96 + clampNumber * Nic32 + 18;  // Converting resolution 40 Nic to 32 NIC (Nic32 = 32 resolution of 32 needlebed-increments in 1 needle)   // 32*(3+3+30*2)+96 =4800
                }
                else
                {
                    clampPos = 60 * Nic32 + dNic32useableLength - (dWidth3 + clampNumber * Nic32 + 16);   // 32*(60)+96 = 3744
                }
            }
            else
            {
                // In other layouts each clamp step is 16, half a needle. On the right side, clamp
                // 1 is 1920 + dNic32useableLength + 32 + 96 + 0 + 8, which is dNic32useableLength
                // + 2056.
                if (isLeftSide == false)
                {
                    clampPos = 60 * Nic32 + dNic32useableLength + Nic32 + 96 + (clampNumber - 1) * 16 + 8;  // Converting resolution 40 NIC to 32 NIC (Nic32 = 32 resolution of 32 needlebed-increments in 1 needle)   // 32*(3+3+30*2)+96 =4800
                }
                else
                {
                    // This mirrors the right-side formula but measures back from the same base by
                    // dWidth3. It adds 16 for each clamp step and uses 6 instead of 8 as the final
                    // term.
                    clampPos = 60 * Nic32 + dNic32useableLength - (dWidth3 + Nic32 + (clampNumber - 1) * 16 + 8 - 2); // (5-1)  ==1  (1-1)==0   32*(60)+96+32+(8-1)*16+8-2
                }
            }

            return clampPos;
        }

        private int GetClampPosition(ITableItemRefYc ycItem, bool isLeftSide)
        {
            IMcAttribClampItem clampConfiguration = this.machineData.Attrib.Clamp.UsedConfig;
            // Without a clamp configuration no position can be derived. The exception leaves the
            // constructor before isValid is set.
            if (clampConfiguration == null)
                throw new System.NullReferenceException("mcClampConfiguration");
            bool isLeftOrRight = false;
            BasePosition position = ycItem.BasePosition; // track can be L,R or LL,RR

            // L and R use the track number as it is. Deeper positions such as LL or RR move to the
            // second bank of clamps, so track 3 on LL becomes clamp 11.
            if (BasePosition.L == position || BasePosition.R == position)
                isLeftOrRight = true;
            int clampNumToUse = ycItem.Track;
            if (isLeftOrRight == false)
            {
                clampNumToUse += 8;
            }
            int dClampPos = this.GetClampOrParkPosOfTrack(clampNumToUse, isLeftSide);
            int ycOffset = 0;
            YcType type = ycItem.YarnCarrierType;
            // Plating carriers with double arms are moved to the middle of their clamp pair. The
            // shift is 14 when only every second clamp is used and 6 otherwise.
            if (YcType.PlatingDoubleArms == type)
            {
                // setting the middle of the new mcPlatYc 2 Clamp on machines 10g15-30g40
                if (clampConfiguration.UseOnlyEverySecondClamp)
                {
                    ycOffset = 14;
                }
                else
                {
                    ycOffset = 6;
                }
            }
            // The offset is added on the right side and subtracted on the left. For other carrier
            // types it is 0, so the position is left as it was.
            if (isLeftSide == false)
            {
                dClampPos += ycOffset;
            }
            else
            {
                dClampPos -= ycOffset;
            }

            return dClampPos;
        }

        #endregion

    }
}
