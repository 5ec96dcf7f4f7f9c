/*
 * Checks every row in the requested range for a Devore one-system or FlexPly system function and
 * reports rows whose machine lacks the matching cam modification. The machine data is read once,
 * and each row is then checked against its cam-modification flags for the front bed, the rear bed
 * and FlexPly. Failing rows are collected into one list per error kind. Each non-empty list then
 * adds a single message to the caller's error list, together with a search query for the affected
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Tools;

namespace Phx.Components.Technic
{
	public partial class CheckPreConditions : ICheckPreConditions
	{
		#region Devore/FlexPly


		/// <inheritdoc />
		public bool CheckDevoreFlexPlySysFunction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
		{
			// One list per error kind; every entry stores the row id with a null section id and
			// SystemFunction as the flank parameter.
			var devore1SysFrontRowIndices = new List<(uint? SectionId, uint RowIndex, ControlDataKind? flankParameter)>();
			var devore1SysRearRowIndices = new List<(uint? SectionId, uint RowIndex, ControlDataKind? flankParameter)>();
			var onlyDevore1SysFrontOrRearRowIndices = new List<(uint? SectionId, uint RowIndex, ControlDataKind? flankParameter)>();
			var flexPlyRowIndices = new List<(uint? SectionId, uint RowIndex, ControlDataKind? flankParameter)>();

			// The machine data is fetched once before the loop, and every row reads its
			// cam-modification flags from it.
			var machineState = state.FindMachineData();

			foreach (var currentRow in state.GetRowRange(fromRowIndex, toRowIndex))
			{
				var knittingSystem = currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
				var isKnittingSystem = false;
				// Only systems S3 to S6 count as a specific knitting system; a missing instruction
				// or any other system falls back to the machine-wide "any modification" checks
				// below.
				if (knittingSystem!=null &&
					(knittingSystem == IControlDataEnums.KnittingSystem.S3 ||
					 knittingSystem == IControlDataEnums.KnittingSystem.S4 ||
					 knittingSystem == IControlDataEnums.KnittingSystem.S5 ||
					 knittingSystem == IControlDataEnums.KnittingSystem.S6 ||
					 false /* knittingSystem == IControlDataEnums.KnittingSystem.Seventh: other version */ ||
					 false /* knittingSystem == IControlDataEnums.KnittingSystem.Eighth: other version */))
				{
					isKnittingSystem = true;
				}

				var hasCamModification = false;
				// For example, a row with no system instruction passes if the machine has a Devore
				// one-system front modification on any system, but a row set to S4 passes only if
				// S4 itself has that modification on the front bed.
				if (!isKnittingSystem && machineState.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront)
				{
					hasCamModification = true;
				}
				else if (isKnittingSystem && machineState.Attrib.CamModification.HasCamModification((IControlDataEnums.KnittingSystem)knittingSystem!,
						 IControlDataEnums.NeedleBed.Front, CamModification.DevoreOneSystem))
				{
					hasCamModification = true;
				}

				var secondHasCamModification = false;
				if (!isKnittingSystem && machineState.Attrib.CamModification.HasAnyDevoreOneSystemModificationRear)
				{
					secondHasCamModification = true;
				}
				else if (isKnittingSystem && machineState.Attrib.CamModification.HasCamModification((IControlDataEnums.KnittingSystem)knittingSystem!,
							 IControlDataEnums.NeedleBed.Rear, CamModification.DevoreOneSystem))
				{
					secondHasCamModification = true;
				}

				// FlexPly is checked against the rear bed only, even though the row function
				// covers front and rear.
				var thirdHasCamModification = false;
				if (!isKnittingSystem && machineState.Attrib.CamModification.HasAnyFlexPlySystemModification)
				{
					thirdHasCamModification = true;
				}
				else if (isKnittingSystem && machineState.Attrib.CamModification.HasCamModification((IControlDataEnums.KnittingSystem)knittingSystem!,
							 IControlDataEnums.NeedleBed.Rear, CamModification.FlexPly))
				{
					thirdHasCamModification = true;
				}

				var systemFunction = currentRow.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
				var isDevoreOneSysFront = false;
				var isDevoreOneSysRear = false;
				var isDevoreOneSysFrontOrRear = false;
				var isFlexPly = false;
				// Any system function other than these four leaves every flag false, so such a row
				// is never recorded.
				if (systemFunction != null)
				{
					switch (systemFunction)
					{
						case SystemFunctionKind.DevoreeOneSystemFront:
							isDevoreOneSysFront = true;
							break;
						case SystemFunctionKind.DevoreeOneSystemRear:
							isDevoreOneSysRear = true;
							break;
						case SystemFunctionKind.DevoreeOneSystemFrontAndRear:
							isDevoreOneSysFrontOrRear = true;
							break;
						case SystemFunctionKind.FlexPlyFrontAndRear:
							isFlexPly = true;
							break;
					}
				}

				// The branches are exclusive, so each row lands in at most one list, and only when
				// its required modification is absent.
				if (isDevoreOneSysFront)
				{
					if (!hasCamModification)
					{
						devore1SysFrontRowIndices.Add((null!, currentRow.RowId, ControlDataKind.SystemFunction));
					}
				}
				else if (isDevoreOneSysRear)
				{
					if (!secondHasCamModification)
					{
						devore1SysRearRowIndices.Add((null!, currentRow.RowId, ControlDataKind.SystemFunction));
					}
				}
				else if (isDevoreOneSysFrontOrRear)
				{
					// Front-and-rear needs both beds: a row passes only if both the front and rear
					// checks succeeded, so missing either one records it.
					if (!hasCamModification || !secondHasCamModification)
					{
						onlyDevore1SysFrontOrRearRowIndices.Add((null!, currentRow.RowId, ControlDataKind.SystemFunction));
					}
				}
				else if (isFlexPly)
				{
					if (!thirdHasCamModification)
					{
						flexPlyRowIndices.Add((null!, currentRow.RowId, ControlDataKind.SystemFunction));
					}
				}
			}

			// Set to true as soon as any message is appended and returned as the method's result;
			// it is not a count.
			var errorCount = false;
			if (devore1SysFrontRowIndices.Any())
			{
				var devore1SysFrontSearchQuery = new List<string>();
				// Only the row ids go into the search query; the full tuples are passed to the
				// message so it keeps the flank parameter.
				var devore1SysFrontRowIndicesArray = devore1SysFrontRowIndices.Select(e => e.RowIndex).ToArray();

				devore1SysFrontSearchQuery.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(devore1SysFrontRowIndicesArray, ControlDataKind.SystemFunction));

				// Each error kind adds at most one message, which covers all of its rows at once.
				errorList.Add(new PRE_Devore1SysFrontWithoutCamModificationMessage(state, devore1SysFrontSearchQuery, devore1SysFrontRowIndices));
				errorCount = true;
			}

			if (devore1SysRearRowIndices.Any())
			{
				var devore1SysRearSearchQuery = new List<string>();
				var devore1SysRearRowIndicesArray = devore1SysRearRowIndices.Select(e => e.RowIndex).ToArray();

				devore1SysRearSearchQuery.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(devore1SysRearRowIndicesArray, ControlDataKind.SystemFunction));

				errorList.Add(new PRE_Devore1SysRearWithoutCamModificationMessage(state, devore1SysRearSearchQuery, devore1SysRearRowIndices));
				errorCount = true;
			}

			if (onlyDevore1SysFrontOrRearRowIndices.Any())
			{
				var onlyDevore1SysFrontOrRearSearchQuery = new List<string>();
				var onlyDevore1SysFrontOrRearRowIndicesArray = onlyDevore1SysFrontOrRearRowIndices.Select(e => e.RowIndex).ToArray();

				onlyDevore1SysFrontOrRearSearchQuery.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(onlyDevore1SysFrontOrRearRowIndicesArray, ControlDataKind.SystemFunction));

				errorList.Add(new PRE_Devore1SysFrontRearWithoutCamModificationMessage(state, onlyDevore1SysFrontOrRearSearchQuery, onlyDevore1SysFrontOrRearRowIndices));
				errorCount = true;
			}

			if (flexPlyRowIndices.Any())
			{
				var flexPlySearchQuery = new List<string>();
				var flexPlyRowIndicesArray = flexPlyRowIndices.Select(e => e.RowIndex).ToArray();

				flexPlySearchQuery.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(flexPlyRowIndicesArray, ControlDataKind.SystemFunction));

				errorList.Add(new PRE_FlexPlyWithoutCamModificationMessage(state, flexPlySearchQuery, flexPlyRowIndices));
				errorCount = true;
			}

			// Returns true if at least one message was added in this call. Messages already in
			// errorList before the call do not affect the result.
			return errorCount;
		}
#endregion Devore/FlexPly
	}
}
