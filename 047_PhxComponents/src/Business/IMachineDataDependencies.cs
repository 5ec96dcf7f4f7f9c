/*
 * Declares operations that keep pattern data in step with machine data. It can check and perform a
 * machine exchange, and change the gauge or the intarsia yarn carrier drive across a pattern
 * collection. It also refreshes machine-dependent yarn carrier table data for a project, an order
 * or the own machine. Most reference arguments are marked NotNull.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business
{
	/// <summary>
	/// Handles dependencies between pattern data and machine data.
	/// </summary>
	[Guid("159EADF3-1F06-4DCC-95C0-3C821E264943")]
	public interface IMachineDataDependencies
	{
		void UpdateMachineDependendData([NotNull] IPatternProjectData patternProjectData);
		/// <summary>
		/// Returns only a bool for the target machine and takes none of the options ExchangeMachine
		/// has.
		/// </summary>
		bool CanChangeToMc([NotNull] IPatternProjectData patternProjectData, [NotNull] IMachineData machineDataToChangeTo);

		void ExchangeMachine([NotNull] IPatternCollection patternCollection, [NotNull] IMachineData newMachineData, bool reloadFloatAndLockData, bool keepStitchLengthValues);

		/// <summary>
		/// Gauges are byte ids, and both the new and the old id are passed. keepStitchLengthValues
		/// matches the flag on ExchangeMachine.
		/// </summary>
		void ChangeGauge([NotNull] IPatternCollection patternCollection, byte newGaugeId, byte oldGaugeId, bool keepStitchLengthValues);

		void ChangeIntarsiaYarnCarrierDrive([NotNull] IPatternCollection patternCollection, [NotNull] IMachineData machineData, IntarsiaYarnCarrierDriveType yarnCarrierDriveType);

		/// <summary>
		/// There are two overloads: per project with reloadTemplates, and per order with
		/// updatePatternConfiguration defaulting to true.
		/// </summary>
		bool UpdateYcTableMachineDependentData([NotNull] IPatternProjectData patternProjectData, bool reloadTemplates);

		/// <summary>
		/// This method updates the machine and head specific YC Data
		/// </summary>
		bool UpdateYcTableMachineDependentData([NotNull] IOrderData orderData, bool updatePatternConfiguration = true);

		/// <summary>
		/// Needs both the project and the single pattern whose state is affected.
		/// </summary>
		void SetYcStateToInvalidAndForceRecalculation([NotNull] IPatternProjectData patternProjectData,
													[NotNull] ISinglePatternData singlePatternDataToModify);

		void UpdateYcTableMachineDependentDataForOwnMachine([NotNull] IMachineData mc);

        void UpdateConfigurationMultiPieceKnitting([NotNull] IPatternProjectData patternProjectData, bool modeNewProject);

    }
}
