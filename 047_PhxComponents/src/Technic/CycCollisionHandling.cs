/*
 * Converts needle indices into positions measured in 32nds of an inch, offset by where the used
 * needles start on the bed, and sets up a collision prevention unit that only checks. The
 * constructor resolves the gauge's needles per inch and the start offset, and
 * NeedlePositionToNic32 reads both; Round supplies its rounding mode. An unknown gauge id makes
 * the constructor throw, so no conversion can run without a valid density.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class CycCollisionHandling
    {
        internal enum RoundingType
        {
            eRoundUp,
            eRoundDown,
            eRoundCommercial
        }

        internal class YcStatus
        {
            internal YcType m_eType;
            internal double m_dAbsolutePosNic;

            internal YcStatus(YcType ycType, double absPosNic)
            {
                m_eType = ycType;
                m_dAbsolutePosNic = absPosNic;
            }
        }

        internal readonly double m_dNeedlesPerInch;
        internal readonly IProcessUnitCollisionPrevention collisionPrevention;
        internal readonly ITechnicStateData stateData;

        private readonly int m_nNeedleCount;
        private readonly int m_nSenStart;

        internal CycCollisionHandling(IMachineData machineData, IConfigurationData configData, ITechnicStateData stateData)
        {
            this.stateData = stateData;
            collisionPrevention = DependencyInjectionFactory.GetInstance<IProcessUnitCollisionPrevention>();
            // Check-only mode is set before Init and Initialize run with the same state data.
            collisionPrevention.CheckOnly = true;
            collisionPrevention.Init(stateData);
            collisionPrevention.Initialize();

            var mcAttrib = machineData.Attrib;
            m_nNeedleCount = stateData.NrOfNeedles;
            GaugeElement gaugeElement = GaugeDefinition.Find(mcAttrib.Gauges.GaugeId);
            if (gaugeElement == null)
            {
                // If this exception is thrown, there is a big error in file content!
                throw new Exception("Invalid gauge id found!");
            }
            m_dNeedlesPerInch = gaugeElement.NeedlesPerInch;
            // The offset counts needles from the bed's first needle. With 200 bed needles and 150
            // used, AtLastNeedle gives 50 and AtNeedleBedCenter gives 25; integer division drops
            // any half needle.
            switch (configData.Sen1StartPosition)
            {
                case Sen1StartPosition.AtFirstNeedle:
                    m_nSenStart = 0;
                    break;
                case Sen1StartPosition.AtLastNeedle:
                    m_nSenStart = mcAttrib.Gauges.NeedleCount - m_nNeedleCount;
                    break;
                case Sen1StartPosition.AtNeedleBedCenter:
                    m_nSenStart = (mcAttrib.Gauges.NeedleCount - m_nNeedleCount) / 2;
                    break;
                case Sen1StartPosition.AtNeedle:
                    m_nSenStart = (int)configData.Sen1StartAtNeedleIndex;
                    break;
                default:
                    m_nSenStart = 0;
                    break;
            }
            var ycCombineInstruction = configData.YcCombineInstruction;
        }

        internal int NeedlePositionToNic32(int nNeedlePos, RoundingType rounding = RoundingType.eRoundCommercial)
        {
            // lop is truncated to int, so the fixed shift equals exactly 60 inches only when 60
            // times the density is whole.
            var lop = (int)(60.0 * m_dNeedlesPerInch);
            // Example: 7 needles per inch, needle 0, start 0 gives lop 420, and (0+420+1)*32/7 =
            // 1924.57, which rounds to 1925 by default, 1925 up and 1924 down.
            return Round((nNeedlePos + lop + 1 + m_nSenStart) * 32.0 / m_dNeedlesPerInch, rounding);
        }


        internal int Round(double dValue, RoundingType rounding)
        {
            int nResult;
            switch (rounding)
            {
                case RoundingType.eRoundUp:
                    nResult = (int)Math.Ceiling(dValue);
                    break;
                case RoundingType.eRoundDown:
                    nResult = (int)Math.Floor(dValue);
                    break;
                case RoundingType.eRoundCommercial:
                default:
                    // Halves round toward positive infinity: 2.5 becomes 3 and -2.5 becomes -2.
                    nResult = (int)Math.Floor(dValue + 0.5);
                    break;
            }
            return nResult;
        }
    }
}
