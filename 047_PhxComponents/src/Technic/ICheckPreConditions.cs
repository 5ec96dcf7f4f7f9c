using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
	/// <summary>
	/// The method checks all preconditions on the pattern in the state.
	/// If no preconditions are in the state this mehtod doesn't do anything, it doesn't return  any message.
	/// </summary>
	[Guid("35D19B12-A3E7-4CDB-8175-6AF4B296B6F7")]
	public interface ICheckPreConditions
	{
		/// <summary>
		/// Short identifier of the checker.
		/// </summary>
		string ShortSign { get; }

		/// <summary>
		/// Set the message as an error or a warning.
		/// </summary>
		void SetMessageType(PreConditions message, PreConditionMessageType messageType);

		/// <summary>
		/// Check if the property with the passed name is set.
		/// </summary>
		/// <param name="name">The name of the property to get, see all precondition names CheckPreConditions.PreCondition.*</param>
		/// <param name="value">Reference to variable which will hold the value</param>
		/// <returns>if the property exist</returns>
		bool GetProperty(string name, out bool value);

		/// <summary>
		/// Check all Pre-Conditions fro the properties
		/// </summary>
		/// <param name="state">Full-, Design- or TechnicState</param>
		/// <param name="preConditions">List of check items</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		/// <param name="isParallelOn">if the config parallel is on</param>
		bool Check(ITechnicStateData state, PreConditions[] preConditions, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1, bool isParallelOn = true);

		/// <summary>
		/// Check all Pre-Conditions fro the properties. Don't show a mesasge.
		/// </summary>
		/// <param name="state">Full-, Design- or TechnicState</param>
		/// <param name="preConditions">List of check items</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		/// <param name="isParallelOn">if the config parallel is on</param>
		bool Check(ITechnicStateData state, PreConditions[] preConditions, int fromRowIndex = -1, int toRowIndex = -1, bool isParallelOn = true);

		/// <summary>
		/// Check if the YC's is out of needle Range
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfYarnCarrierOutOfShape(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the YC's is out of needle Range. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfYarnCarrierOutOfShape(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the KN's has no YC
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfKnittingNeedleIsWithoutYarnCarrier(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the KN's has no YC. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfKnittingNeedleIsWithoutYarnCarrier(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle has a color which is not allowed
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForNotAllowedColors(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle has a color which is not allowed. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForNotAllowedColors(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle has a color which is not allowed. Also check for Beautify Rows
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForNotAllowedColorsWithBeautifyRows(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle has a color which is not allowed. Also check for Beautify Rows. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForNotAllowedColorsWithBeautifyRows(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if YC cycles overlap
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForOverlappingCycles(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if YC cycles overlap. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForOverlappingCycles(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the machine status are the same for the knit rows
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForCarriageDirectionAndKnittingSystemError([NotNull]ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the machine status are the same for the knit rows . Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckForCarriageDirectionAndKnittingSystemError(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if yarn carriers are started at the right carriage
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfInitialYcPosWrongForCarriageDirection([NotNull]ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if yarn carriers are started at the right carriage. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfInitialYcPosWrongForCarriageDirection(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the needle actions not in conflict with the select levers
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfNeedleActionsConfictWithRacking(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the needle actions not in conflict with the select levers. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfNeedleActionsConfictWithRacking(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle positions out of needle bed range
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfPatternConflictsWithNeedleBedWidth(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the knitting needle positions out of needle bed range. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfPatternConflictsWithNeedleBedWidth(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if there is a transition from Miss to Non-Working
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfAllNeedleActionsHaveColor(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if there is a transition from Miss to Non-Working. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckIfAllNeedleActionsHaveColor(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the clamp settings not fit together
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckClampConfiguration(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the clamp settings not fit together. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckClampConfiguration(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the ADF and the Carrage direction are matching together
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckADFSystemAndCarriageDir(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if the ADF and the Carrage direction are matching together. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckADFSystemAndCarriageDir(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if there number of system is correct
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckSystemCount(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if there number of system is correct. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckSystemCount(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if needle actions are not allowed in this system
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckNeedleActionInSystem(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if needle actions are not allowed in this system. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckNeedleActionInSystem(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if needle actions are not allowed in this system
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="errorList">Error-Messages</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckAuxNeedleBeds(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Check if needle actions are not allowed in this system. Don't show a mesasge.
		/// </summary>
		/// <param name="state">The State as input</param>
		/// <param name="fromRowIndex">-1 to check from start</param>
		/// <param name="toRowIndex">-1 to check till end</param>
		bool CheckAuxNeedleBeds(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Variant without messages. The overload that takes errorList collects them.
		/// </summary>
		bool CheckForClampDisabledAfterKnitIn(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckForClampDisabledAfterKnitIn(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);

		/// <summary>
		/// Validation routine, evaluates the patterns for a multi knitin conflict
		/// within a single knitting element. This preconditioncheck can be started
		/// on any ke change, the only requirement is that the ke must belong to
		/// the current pattern. This makes the function suitable for game dialogs.
		/// </summary>
		ClampDisabledAfterKnitInConflict ValidateKnitInKeForClampDisabledAfterKnitIn(
			IConfigurationData configuration,
			IModuleCollection keCollection,
			ITableRefSintralPrint tableSintralPrint,
			bool isTwoPieces,
			bool keChanged = false,
			bool twoPieceKeChanged = false);

		/// <summary>
		/// Range arguments follow the convention of the methods above: -1 means from the start or
		/// till the end.
		/// </summary>
		bool CheckMultiSystemColorInKnitRow(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckMultiGaugeColor(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		/// <summary>
		/// Works on any IStateDataBase, not only on technic states.
		/// </summary>
		bool CheckIfAllColorsHaveNeedleActions(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckInvalideNeedleActions(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckMissingKwKnittingLayer(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		/// <summary>
		/// Each Check method with two overloads follows the same pairing: one collects messages in
		/// errorList, the other reports only the bool result.
		/// </summary>
		bool CheckRRAndRacking(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckRRAndRacking(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckHangingStitches(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckHangingStitches(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckStitchLongTime(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckStitchLongTime(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckSintralFunction(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1);
		bool CheckSintralFunction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1);
	 }
}
