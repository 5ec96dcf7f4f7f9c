/*
 * Checks a technic pattern state against the machine it targets. The checks append EvidenceMessage
 * entries to a caller-supplied list and return true when they found a problem. The yarn-carrier
 * check compares the carrier types the pattern uses with those the machine supports, then passes
 * carriers that share a track to CheckForTrackCompatibility. The needle-action check maps each
 * row's front and rear actions to system functions and flags rows that use too many functions, mix
 * knitting with transfer, or fall outside the machine's allowed combinations. The last two checks
 * flag clamp settings that conflict with the knit-in, and sintral-function carriers that are
 * invalid on the current machine.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Service for specification of technical/global preconditions for patterns.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Returns true and adds messages when the used carriers conflict with the machine.
        /// Unsupported carrier types are reported first and end the check. Only if every type is
        /// supported are carriers sharing a track tested against each other.
        /// </summary>
        private bool CheckYcTypeCompatibility(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The range indices are passed by ref, so the shared helper may rewrite them in place
            // before use.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            ITableRefYc currentYcTable;
            // Only the Technic state kind has a carrier table here. Any other kind throws instead
            // of returning a result.
            if (state.StateKind == StateKind.Technic)
            {
                currentYcTable = state.SinglePattern.Order.TableYc;
            }
            else
            {
                throw new NotImplementedException();
            }
            // Keeps only the table entries whose key appears in the state's used yarn carriers, so
            // unused carriers never cause a conflict.
            List<ITableItemRefYc> currentUsedYcTableEntries = currentYcTable.Where(a => state.UsedYarnCarriers.Contains(a.Key)).ToList();
            List<IMcAttribSupportedYcItem> machineSupportedYcTypes = state.FindMachineData().Attrib.SupportedYc.PossibleYcTypes.ToList();
            // A set, so a type used by several carriers is reported only once.
            HashSet<YcType> missingYcTypes = new HashSet<YcType>();
            // Each used entry's type is compared with every machine-supported type. A type
            // matching none of them is recorded as missing.
            foreach (ITableItemRefYc entry in currentUsedYcTableEntries.Where(entry => true /* entry.YarnCarrierType != YcType.None: other version */))
            {
                bool found = false;
                foreach (IMcAttribSupportedYcItem ycItem in machineSupportedYcTypes)
                {
                    if (entry.YarnCarrierType == ycItem.YcType)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    missingYcTypes.Add(entry.YarnCarrierType);
                }
            }
            // The view model supplies the display text for each carrier type, which is used to
            // build a readable list of the missing types.
            var ycTypeViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetYcTypeViewModel();
            if (missingYcTypes.Any())
            {
                StringBuilder namesBuilder = new StringBuilder();
                foreach (YcType ycItem in missingYcTypes)
                {
                    // Types without a matching view-model item are left out, so the joined text
                    // can be shorter than the set, or even empty.
                    var ycItemViewModel = ycTypeViewModel.Items.FirstOrDefault(itm => itm.Value == ycItem);
                    if (ycItemViewModel != null)
                    {
                        // Separates names with a comma, so two missing types come out as "A, B".
                        if (namesBuilder.Length > 0) namesBuilder.Append(", ");
                        namesBuilder.Append(ycItemViewModel.DisplayText);
                    }
                }
                errorList.Add(new PRE_YcTypeConflictMachineMessage(namesBuilder.ToString(), null));
                // Returns early, so the track checks below run only when every used type is
                // supported.
                return true;
            }

            // check if some of used yc entries will cause issues during scanning. e.g missing drum carrier on empty drum yc.

            Dictionary<byte, List<ITableItemRefYc>> trackCollision = new Dictionary<byte, List<ITableItemRefYc>>();
            // Groups the used entries by track. For example, entries on tracks 3, 3 and 5 give two
            // keys: 3 with two entries and 5 with one.
            foreach (byte track in currentUsedYcTableEntries.Select(a => a.Track).ToHashSet())
            {
                trackCollision.Add(track, currentUsedYcTableEntries.FindAll(a => (a.Track == track) && (true /* a.YarnCarrierType != YcType.None: other version */)));
            }
            bool returnVal = false;
            foreach (var track in trackCollision.Keys)
            {
                // Only tracks shared by more than one used carrier are checked. In the example,
                // track 3 is checked and track 5 is skipped.
                if (trackCollision[track].Count > 1)
                {
                    // The results are OR-ed together rather than returned at the first conflict,
                    // so every shared track is checked and can add its own messages.
                    returnVal |= CheckForTrackCompatibility(state, track, trackCollision[track], errorList);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Runs the full check with a list the caller never sees, so only the boolean result is
        /// exposed.
        /// </summary>
        public bool CheckCombinationsOfNeedleActions(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckCombinationsOfNeedleActions(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Walks the rows in range and collects search strings for three kinds of faulty rows. Each
        /// kind produces at most one message, placed at the first faulty row of that kind. Returns
        /// true if any message was added.
        /// </summary>
        public bool CheckCombinationsOfNeedleActions(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            IMachineData machine = state.FindMachineData();
            List<string> wrongCombinationIds = new List<string>();
            List<string> auxNeedleBedSelected = new List<string>();
            List<string> sysFuncCountExceeded = new List<string>();
            int wrongCombinationPosRowIndex = -1;
            int auxNeedleBedPosRowIndex = -1;
            int sysFuncCountExceededPosRowIndex = -1;

            // Copies the front and rear action-to-function mappings into new dictionaries, used
            // once per row for the whole walk.
            Dictionary<NeedleActionId, SysFunction> frontMapping = new Dictionary<NeedleActionId, SysFunction>(sharedMethods.GetNeedleActionToSysFuncMapping(IControlDataEnums.NeedleBed.Front));
            Dictionary<NeedleActionId, SysFunction> rearMapping = new Dictionary<NeedleActionId, SysFunction>(sharedMethods.GetNeedleActionToSysFuncMapping(IControlDataEnums.NeedleBed.Rear));

            bool isAdditionalSsl = false;
            bool useDividedAdditionalNeedleBed = false;
            bool useSharedAdditionalNeedleBed = false;
            // These three flags together choose the per-row function limit used further down.
            if (machine.Attrib.System.IsSecondStitchLength)
            {
                isAdditionalSsl = true;
            }
            // The additional-bed cases apply only to machines with more than two needle beds. A
            // divisible additional bed takes precedence over a shared one.
            if (machine.Attrib.NeedleBed.Count > 2)
            {
                if (machine.Attrib.NeedleBed.IsAdditionalBedDivisible)
                {
                    useDividedAdditionalNeedleBed = true;
                }
                else
                {
                    if (machine.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0)
                    {
                        useSharedAdditionalNeedleBed = true;
                    }
                }
            }

            // The machine's allowed system-function combinations, which CheckSysFunctions tests
            // each bed's actions against.
            IReadOnlyList<IEnumerable<SysFunction>> sysFuncCombinations = state.FindMachineData().Attrib.SystemFunction.SysFuncCombinations;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                INeedleDataNeedleActionFront frt = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear rr = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                List<NeedleActionId> frtNeedleActionIds = frt.Occurrences.ToList();
                List<NeedleActionId> rrNeedleActionIds = rr.Occurrences.ToList();

                // Union yields the distinct actions of both beds together, used for the
                // knit-plus-transfer test.
                List<NeedleActionId> nasAll = frtNeedleActionIds.Union(rrNeedleActionIds).ToList();

                List<NeedleActionId> nasFrt = frtNeedleActionIds.FindAll(entry => (true /* entry != NeedleActionId.MfkUebtr: other version */) && (true /* entry != NeedleActionId.MfkMovorn: other version */) && (true /* entry != NeedleActionId.MfkMov: other version */) && (true /* entry != NeedleActionId.MfkMveinv: other version */) && (true /* entry != NeedleActionId.MfkMveinh: other version */) && (true /* entry != NeedleActionId.MfkMovern: other version */));
                List<NeedleActionId> nasRr = rrNeedleActionIds.FindAll(entry => (true /* entry != NeedleActionId.MfkUebtr: other version */) && (true /* entry != NeedleActionId.MfkMovorn: other version */) && (true /* entry != NeedleActionId.MfkMov: other version */) && (true /* entry != NeedleActionId.MfkMveinv: other version */) && (true /* entry != NeedleActionId.MfkMveinh: other version */) && (true /* entry != NeedleActionId.MfkMovern: other version */));
                List<NeedleActionId> nasAller = nasAll.FindAll(entry => (true /* entry != NeedleActionId.MfkUebtr: other version */) && (true /* entry != NeedleActionId.MfkMovorn: other version */) && (true /* entry != NeedleActionId.MfkMov: other version */) && (true /* entry != NeedleActionId.MfkMveinv: other version */) && (true /* entry != NeedleActionId.MfkMveinh: other version */) && (true /* entry != NeedleActionId.MfkMovern: other version */));

                // Rows without any needle action are skipped entirely.
                if (nasAller.Any())
                {
                    if (nasAller.Count() != 1 || (!false /* nasAller.Contains(NeedleActionId.MfkUebtrHaupt): other version */)) // trans+main on additional lv-needlebed
                    {
                        // A set, so a function used on both beds counts once. For example, front
                        // {A, B} and rear {B, C} give a count of 3.
                        HashSet<SysFunction> sysFuncSelectedForRow = new HashSet<SysFunction>();

                        foreach (var sysFunc in GetSysFuncsFromNas(frtNeedleActionIds, frontMapping))
                        {
                            sysFuncSelectedForRow.Add(sysFunc);
                        }
                        foreach (var sysFunc in GetSysFuncsFromNas(rrNeedleActionIds, rearMapping))
                        {
                            sysFuncSelectedForRow.Add(sysFunc);
                        }

                        bool sysFuncCountExceededForRow;
                        // The limit is 6 only when the additional bed is shared, not divided, and
                        // the machine has no second stitch length. Otherwise it is 5. A row with 6
                        // distinct functions therefore fails only under the limit of 5.
                        if ((useSharedAdditionalNeedleBed == true) && (useDividedAdditionalNeedleBed == false) && (isAdditionalSsl == false))
                        {
                            // if ASL is shared between additional LV/RV Bed, all Needles will use the track
                            // found available on LV but will need more needle actions/more knitting cams.
                            sysFuncCountExceededForRow = sysFuncSelectedForRow.Count() > 6;
                        }
                        else
                        {
                            // if ASL is divided on additional LV/RV Bad or no ASL is used on additional Bed Needles will use tracks of the system func comb on LV and RV
                            sysFuncCountExceededForRow = sysFuncSelectedForRow.Count() > 5;
                        }

                        if (sysFuncCountExceededForRow)
                        {
                            // Only the first faulty row's index is kept as the message position,
                            // while every faulty row is added to the list.
                            sysFuncCountExceededPosRowIndex = sysFuncCountExceededPosRowIndex == -1 ? row.RowIndex : sysFuncCountExceededPosRowIndex;
                            sysFuncCountExceeded.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                            // A row over the limit skips the remaining checks, so it is not also
                            // reported as a wrong combination.
                            continue;
                        }

                        if (machine.Attrib.NeedleBed.Count == 2)   // knit with 1.5 LV/RV
                        {
                            if (false /* nasAller.Contains(NeedleActionId.MfkMoth): other version */)
                            {
                                auxNeedleBedPosRowIndex = auxNeedleBedPosRowIndex == -1 ? row.RowIndex : auxNeedleBedPosRowIndex;
                                // auxNeedleBedSelected.Add(searchSyntaxGenerator.SearchNeedleAction(NeedleActionId.MfkMoth, NeedleActionId.MfkMoth)); (other version)
                                continue;
                            }
                            else if (false /* nasAller.Contains(NeedleActionId.MfkMohtn): other version */)
                            {
                                auxNeedleBedPosRowIndex = auxNeedleBedPosRowIndex == -1 ? row.RowIndex : auxNeedleBedPosRowIndex;
                                // auxNeedleBedSelected.Add(searchSyntaxGenerator.SearchNeedleAction(NeedleActionId.MfkMohtn, NeedleActionId.MfkMohtn)); (other version)
                                continue;
                            }
                            else if (false /* nasAller.Contains(NeedleActionId.MfkLoto): other version */)
                            {
                                auxNeedleBedPosRowIndex = auxNeedleBedPosRowIndex == -1 ? row.RowIndex : auxNeedleBedPosRowIndex;
                                // auxNeedleBedSelected.Add(searchSyntaxGenerator.SearchNeedleAction(NeedleActionId.MfkLoto, NeedleActionId.MfkLoto)); (other version)
                                continue;
                            }
                            else if (false /* nasAller.Contains(NeedleActionId.MfkHaln): other version */)
                            {
                                auxNeedleBedPosRowIndex = auxNeedleBedPosRowIndex == -1 ? row.RowIndex : auxNeedleBedPosRowIndex;
                                // auxNeedleBedSelected.Add(searchSyntaxGenerator.SearchNeedleAction(NeedleActionId.MfkHaln, NeedleActionId.MfkHaln)); (other version)
                                continue;
                            }
                        }

                        // Knitting and transfer in the same row, on either bed, is reported as a
                        // wrong combination without checking the combination table.
                        bool needleActionsFrtIncKnittingFound = nasAll.FindAll(entry => entry.IsKnitting()).Any();
                        bool needleActionsFrtIncTx = nasAll.FindAll(entry => entry.IsTransfer()).Any();

                        if (needleActionsFrtIncKnittingFound && needleActionsFrtIncTx)
                        {
                            wrongCombinationPosRowIndex = wrongCombinationPosRowIndex == -1 ? row.RowIndex : wrongCombinationPosRowIndex;
                            wrongCombinationIds.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                        }
                        else
                        {
                            // Each bed is checked on its own against the machine combinations. A
                            // row failing on both beds adds its search string twice.
                            if (!CheckSysFunctions(nasFrt, frontMapping, sysFuncCombinations))
                            {
                                wrongCombinationPosRowIndex = wrongCombinationPosRowIndex == -1 ? row.RowIndex : wrongCombinationPosRowIndex;
                                wrongCombinationIds.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                            }
                            if (!CheckSysFunctions(nasRr, rearMapping, sysFuncCombinations))
                            {
                                wrongCombinationPosRowIndex = wrongCombinationPosRowIndex == -1 ? row.RowIndex : wrongCombinationPosRowIndex;
                                wrongCombinationIds.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                            }

                            if (false /* nasAll.Contains(NeedleActionId.MfkMoth): other version */ || false /* nasAll.Contains(NeedleActionId.MfkMohtn): other version */)
                            {
                                if (false /* nasAll.Contains(NeedleActionId.MfkLoto): other version */ || false /* nasAll.Contains(NeedleActionId.MfkHaln): other version */)  // move needles: empty stitch
                                {
                                    wrongCombinationPosRowIndex = wrongCombinationPosRowIndex == -1 ? row.RowIndex : wrongCombinationPosRowIndex;
                                    wrongCombinationIds.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                                }
                            }

                            if (false /* nasAll.Contains(NeedleActionId.MfkMoth): other version */ || false /* nasAll.Contains(NeedleActionId.MfkMohtn): other version */ || false /* nasAll.Contains(NeedleActionId.MfkLoto): other version */ || false /* nasAll.Contains(NeedleActionId.MfkHaln): other version */)  // move needles: empty stitch
                            {
                                if (false /* nasAll.Contains(NeedleActionId.MfkMovorn): other version */ || false /* nasAll.Contains(NeedleActionId.MfkMov): other version */)  // move needles: empty stitch
                                {
                                    wrongCombinationPosRowIndex = wrongCombinationPosRowIndex == -1 ? row.RowIndex : wrongCombinationPosRowIndex;
                                    wrongCombinationIds.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                                }
                            }
                        }
                    }
                }
            }

            // Despite its name, this becomes true when any problem message is added, which is what
            // the method returns.
            bool isValid = false;

            // Messages are added in a fixed order: function count exceeded first, then auxiliary
            // bed, then wrong combination.
            if (sysFuncCountExceeded.Any())
            {
                // Passes index 0 together with the first faulty row index to locate where the
                // message points.
                Position<uint> posStart = state.GetPositionIdsAtIndex(0, sysFuncCountExceededPosRowIndex);
                errorList.Add(new PRE_CountSysFuncExceededMessage(state, sysFuncCountExceeded, posStart));
                isValid = true;
            }

            if (auxNeedleBedSelected.Any())
            {
                Position<uint> posStart = state.GetPositionIdsAtIndex(0, auxNeedleBedPosRowIndex);
                errorList.Add(new PRE_NeedleActionAuxNeedleBedMessage(state, auxNeedleBedSelected, posStart));
                isValid = true;
            }

            if (wrongCombinationIds.Any())
            {
                Position<uint> posStart = state.GetPositionIdsAtIndex(0, wrongCombinationPosRowIndex);
                errorList.Add(new PRE_NeedleActionWrongCombinationMessage(state, wrongCombinationIds, posStart));
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Delegates to CheckClampConfiguration with no error list and returns only its result.
        /// </summary>
        public bool CheckForClampDisabledAfterKnitIn(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = null;
            return CheckClampConfiguration(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Returns true when a clamp and knit-in conflict message was added. Nothing is checked
        /// when the configuration does not use the clamp.
        /// </summary>
        public bool CheckForClampDisabledAfterKnitIn(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            bool isValid = false;

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            IConfigurationData configuration = state.FindConfigurationData();
            if (configuration.UseClamp)
            {
                // Two or more fabric pieces count as multi-fabric for the knit-in validation.
                var isMultiFabric = state.MultiFabricPieceCount >= 2;
                var hasClampDisableAfterKnitInConflict = ValidateKnitInKeForClampDisabledAfterKnitIn(configuration, state.FindModulesDataPresenter(), state.PatternProject.TableSintralPrint, isMultiFabric, false, false);
                switch (hasClampDisableAfterKnitInConflict)
                {
                    case ClampDisabledAfterKnitInConflict.None:
                        break;
                    // Both of these conflict kinds mean the clamp is enabled without a matching
                    // sintral entry, so they share the clamp-enabled message.
                    case ClampDisabledAfterKnitInConflict.ClampEnabledKeWithoutSinEntry:
                    case ClampDisabledAfterKnitInConflict.KeWithoutSinEntrySelectedClampEnabled:
                        PRE_ClampEnabledAfterKnitInConflictMessage msgClampEnabled = new PRE_ClampEnabledAfterKnitInConflictMessage(null);
                        errorList.Add(msgClampEnabled);
                        isValid = true;
                        break;
                    // Every other conflict kind except None gets the clamp-disabled message.
                    // Exactly one message is added per call.
                    default:
                        PRE_ClampDisabledAfterKnitInConflictMessage msg = new PRE_ClampDisabledAfterKnitInConflictMessage(null);
                        errorList.Add(msg);
                        isValid = true;
                        break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Returns true if any sintral-function carrier in the order's carrier table is not valid
        /// for the current machine. A null state also returns true, without adding a message.
        /// </summary>
        public bool CheckForSintralYcOnInvalidTrack(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            var patternState = state;
            if (patternState == null)
            {
                return true;
            }
            ITableRefYc usedYcTable = patternState.SinglePattern.Order.TableYc;
            bool errorFound = false;
            foreach (ITableItemRefYc ycEntry in usedYcTable)
            {
                // Finds the technic colour that is assigned to this same carrier key, to learn
                // whether the carrier comes from a sintral function.
                var tcCheck = ycEntry.TableTechnicColor.FirstOrDefault(e => e.AssignedYarnCarrierKey.Key == ycEntry.Key.Key);
                // Only carriers coming from a sintral function are checked. All other entries are
                // ignored whatever their validity.
                if (tcCheck != null && tcCheck.IsFromSintralFunction)
                {
                    if (!ycEntry.IsValidForCurrentMachine)
                    {
                        // One message per invalid carrier, carrying its track so the report names
                        // the track at fault.
                        PRE_CheckYcTableForSintralCarrierMessage msg = new PRE_CheckYcTableForSintralCarrierMessage(ycEntry.Track, null);
                        errorList.Add(msg);
                        errorFound = true;
                    }
                }
            }
            return errorFound;
        }
    }
}
