/*
 * Declares one call that creates switchable cycles in a cycle table from a description, counter
 * name and minimum repetition count.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
	[Guid("4D9F1EC4-9CE6-4EA8-ACCF-37310C46C516")]
	public interface IMultiplySwitchableCycles
	{
		void CreateSwitchableCycles(string description, string selectedCycleCounter, int repetitionCountMin, ITableRefCycle tableCycle);
	}
}
