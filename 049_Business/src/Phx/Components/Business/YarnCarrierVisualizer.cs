/*
 * Fills a native machine-configuration block from the technic state and passes it to the native
 * carrier calculation, returning that calculation's pointer. Setup gathers the clamp flag, gauge
 * density, both needle counts and a bed-center column offset; the private helpers derive a start
 * index from that offset and scale tenths to needles.
 */
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Common;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	public class YarnCarrierVisualizer: IYarnCarrierVisualizer
	{
		public YarnCarrierVisualizer()
		{
		}

		/// <summary>
		/// Hands the machine configuration of the state to the native carrier calculation and returns
		/// its result block.
		/// </summary>
		public unsafe void* CalculateYarnCarriers(ITechnicStateData state)
		{
			// The block is zeroed here and lives on this stack frame, so its address is valid only
			// during this call.
			McConfigData mcConfigData = default(McConfigData);
			InitMcConfigurationDataEx(state, &mcConfigData);
			return global::Module1.CalculateYarnCarriers(&mcConfigData);
		}

		private unsafe static void InitMcConfigurationDataEx(ITechnicStateData state, McConfigData* mcPositionData)
		{
			IMachineData machineData = ((IStateDataBase)state).FindMachineData();
			int columnIndex;
			int needleTotal = ((IStateDataBase)state).NrOfNeedles;
			int needleCount = machineData.Attrib.Gauges.NeedleCount;
			int centerOffset = 0;
			columnIndex = 0;
			// Counts the columns before the first needle-bed center column; if none is marked, the
			// count ends at the needle total, and with zero needles it stays 0.
			if (0 < needleTotal)
			{
				while (!((IStateDataBase)state).Columns[columnIndex].IsNeedleBedCenter)
				{
					centerOffset++;
					columnIndex++;
					if (columnIndex >= needleTotal)
					{
						break;
					}
				}
			}
			byte isUsingClamp;
			double density;
			int nrOfNeedles;
			int needleCount2 = ((IStateDataBase)state).FindMachineData().Attrib.Gauges.NeedleCount;
			nrOfNeedles = ((IStateDataBase)state).NrOfNeedles;
			density = ((IStateDataBase)state).FindMachineData().Attrib.Gauges.Density;
			isUsingClamp = ((!((IStateDataBase)state).FindConfigurationData().UseClamp) ? ((byte)0) : ((byte)1));
			global::Module1.asq(mcPositionData, isUsingClamp != 0, density, nrOfNeedles, needleCount2, centerOffset);
		}
		private static int GetPatternStartIndexAtMachine(ITechnicStateData state, IMachineData machineData)
		{
			int needleTotal = ((IStateDataBase)state).NrOfNeedles;
			int needleCount = machineData.Attrib.Gauges.NeedleCount;
			int centerOffset = 0;
			int columnIndex = 0;
			if (0 < needleTotal)
			{
				while (!((IStateDataBase)state).Columns[columnIndex].IsNeedleBedCenter)
				{
					centerOffset++;
					columnIndex++;
					if (columnIndex >= needleTotal)
					{
						break;
					}
				}
			}
			int result;
			// Zero-based middle needle, the lower one for even counts: 200 needles gives 99, 201
			// gives 100; with a center offset of 3, 99 becomes 96.
			if (needleCount % 2 == 0)
			{
				result = needleCount / 2 - 1;
			}
			else
			{
				result = needleCount / 2;
			}
			return result - centerOffset;
		}
		private static double DeziNic2Needle(ushort dezinic, double needlesPerInch)
		{
			// Tenths times needles per inch times one sixteenth: 80 and 16 give 8 * 16 * 0.0625 =
			// 8.
			return (double)(uint)dezinic / 10.0 * needlesPerInch * 0.0625;
		}
	}
}
