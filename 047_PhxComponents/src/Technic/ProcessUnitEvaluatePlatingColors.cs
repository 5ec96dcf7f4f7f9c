/*
 * Assigns presser-foot types to pattern rows and then checks them, but only on machines whose
 * presser-foot type is TypeW or TypeWK. Start runs three steps in a fixed order. First, plating
 * colors that carry a presser-foot type switch the rows that use them to a manual PresserFootW and
 * fill in its type. Next, a per-system count of the machine's rear and front presser-foot types
 * supplies defaults for manual W or E controls that still have no type. Finally, each manual row
 * is passed to the stroke-generation unit's compatibility check. Each step reads and writes the
 * shared State, and errors go to a list that is handed to AddMessage; the plating step and the
 * check both stop at their first error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Structure of class ProcessUnitEvaluatePlatingColors:
    /// 
    ///
    /// Pressfoot algortihm
    /// -----------------------------------------------------------------------------
    /// Start
    /// - machineData gehört dem zu bearbeitenden Row.
    /// - calls TakePlatingColorPressfootData
    /// - calls SetPressfootTypesByConfiguration
    /// - calls CheckUsedPresserFootTypes
    ///
    ///     SetPressfootTypesByConfiguration
    ///     - calls InitSettingOfPressfootTypesByConfiguration
    ///     - calls SettingOfPressfootTypesByConfiguration
    ///
    ///     CheckUsedPresserFootTypes
    ///     - variables foreach row
    ///     - row PresserFoot initialization
    /// </summary>
    public class ProcessUnitEvaluatePlatingColors : ProcessUnitBase, IProcessUnitEvaluatePlatingColors
    {
        #region IReport members
        /// <summary>
        ///  message prefix.
        /// </summary>
        public override string UnitAbbreviation
        {
            // Returns the name of the EPC enum member, so the prefix always matches that member's
            // name.
            get { return EvidenceMessageKind.EPC.ToString(); }
        }
        #endregion IReport members

        #region Public Methods
        /// <summary>
        /// This method tests the pressfoot type 
        /// </summary>
        public override void Start()
        {
            // Covers the whole pattern, from row 0 to NrOfRows - 1 inclusive. With zero rows the
            // upper bound is -1, so the row loops do nothing, although the final check still walks
            // State.Rows.
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Both bounds are inclusive and are used by the plating and default-setting steps.
        /// CheckUsedPresserFootTypes ignores them and scans every row in State.Rows.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // Missing machine data stops processing with an InvalidDataException before any row is
            // changed.
            IMachineData machineData = State.FindMachineData();
            if (machineData == null)
            {
                throw new InvalidDataException();
            }

            // Configuration data may be null; it is only consulted to decide whether the system
            // count is halved for tandem comb usage.
            IConfigurationData configurationData = State.FindConfigurationData();

            // On any other machine presser-foot type, Start returns without changing rows or
            // adding messages.
            if (machineData.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW || machineData.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
            {
                 List<EvidenceMessage> errorList = new();
                errorList.Clear();

                // This must run before SetPressfootTypesByConfiguration. It makes plating rows
                // manual and gives them a type, so the default-setting step sees that type as
                // already set and does not replace it.
                TakePlatingColorPressfootData(fromRowIndex, toRowIndex, errorList);

                // Plating errors are reported, but processing continues with the default-setting
                // and check steps.
                if (errorList.Any()) AddMessage(errorList);

                // This count bounds the per-system loop in
                // InitSettingOfPressfootTypesByConfiguration, feeds the mirrored-system formula
                // and configures the stroke-generation check.
                int systemCount = machineData.Attrib.System.SysCount;

                // With tandem available and enabled and comb usage Used, the count is halved by
                // integer division: 6 becomes 3, and 5 becomes 2. Without configuration data the
                // count is not halved.
                if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled)
                {
                    if (configurationData != null)
                        if (configurationData.CombUsage == FontureCombUsage.Used)
                            systemCount /= 2;
                }

                // set presserfoot types
                SetPressfootTypesByConfiguration(fromRowIndex, toRowIndex, machineData, systemCount, State);

                // The list is reused for the second step, so it is cleared to keep plating
                // messages from being reported twice.
                errorList.Clear();
                // This runs after the types have been written, so the check sees both the
                // defaulted and the plating-derived types.
                CheckUsedPresserFootTypes(errorList, machineData, systemCount);

                if (errorList.Any()) AddMessage(errorList);
            }
        }

        /// <summary>
        /// Init of configuratin of pressfoot types for all rows in pattern
        /// </summary>
        /// <param name="machineData">MachineData</param>
        /// <param name="systemCount">additional systemcount because of combusage (possible)</param>
        /// <param name="state">actual pattern data</param>
        /// <returns>configuration of pressfoot types</returns>
        public SettingOfPresserTypByConfiguration InitSettingOfPressfootTypesByConfiguration(IMachineData machineData, int systemCount, ISinglePatternStateDataBase state)
        {
            // Collects, separately for the rear and front needle beds, how many systems carry each
            // presser-foot type id, and which id occurs most often.
            SettingOfPresserTypByConfiguration presserFootConfiguration = new SettingOfPresserTypByConfiguration();

            // These hold the highest count seen so far: the W counter tracks the rear bed and the
            // E counter tracks the front bed.
            int maxPressfootTypesWCount = 0;
            int maxPressfootTypesECount = 0;

            // Init existance of pressfoot types in pattern for all available systems
            for (IControlDataEnums.KnittingSystem i = IControlDataEnums.KnittingSystem.S1; i <= (IControlDataEnums.KnittingSystem)systemCount; i++)
            {
                // The loop runs over enum values from S1 up to the value equal to systemCount,
                // inclusive. If systemCount is below S1's numeric value, nothing is counted and
                // the most-used fields keep their initial values.
                PresserFootTypeId pressfootTypIdRear = machineData.Attrib.PresserFoot.GetTypeID(i, IControlDataEnums.NeedleBed.RearNeedleBed);
                PresserFootTypeId pressfootTypIdFront = machineData.Attrib.PresserFoot.GetTypeID(i, IControlDataEnums.NeedleBed.FrontNeedleBed);

                // Systems reporting Type_Undef are not counted and cannot become the most-used
                // type.
                if (pressfootTypIdRear != PresserFootTypeId.Type_Undef)
                {
                    // The first time an id appears it is added with count 0, and the increment
                    // below makes it 1.
                    if (!presserFootConfiguration.PresserFootExistanceRear.ContainsKey(pressfootTypIdRear))
                        presserFootConfiguration.PresserFootExistanceRear.Add(pressfootTypIdRear, 0);

                    presserFootConfiguration.PresserFootExistanceRear[pressfootTypIdRear]++;

                    // The comparison is strict, so on a tie the id that reached the count first
                    // wins. Rear ids A, B, B give A=1 (max 1, A), then B=1 (no change), then B=2
                    // (max 2, B). Rear ids A, B keep A.
                    if (presserFootConfiguration.PresserFootExistanceRear[pressfootTypIdRear] > maxPressfootTypesWCount)
                    {
                        maxPressfootTypesWCount = presserFootConfiguration.PresserFootExistanceRear[pressfootTypIdRear];
                        presserFootConfiguration.MostUsedTypeRear = pressfootTypIdRear;
                    }
                }

                if (pressfootTypIdFront != PresserFootTypeId.Type_Undef)
                {
                    if (!presserFootConfiguration.PresserFootExistanceFront.ContainsKey(pressfootTypIdFront))
                        presserFootConfiguration.PresserFootExistanceFront.Add(pressfootTypIdFront, 0);

                    presserFootConfiguration.PresserFootExistanceFront[pressfootTypIdFront]++;

                    if (presserFootConfiguration.PresserFootExistanceFront[pressfootTypIdFront] > maxPressfootTypesECount)
                    {
                        maxPressfootTypesECount = presserFootConfiguration.PresserFootExistanceFront[pressfootTypIdFront];
                        presserFootConfiguration.MostUsedTypeFront = pressfootTypIdFront;
                    }
                }
            }

            // These locals get the Abweiser-to-Axially substitution and feed the most-used kinds.
            var mostUsedKindRear = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(presserFootConfiguration.MostUsedTypeRear);

            // The ids are converted to kinds here, so the substitution below acts on kinds, not
            // ids.
            var mostUsedKindFront = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(presserFootConfiguration.MostUsedTypeFront);

            // this patch removes abweiser pressfoot for six feeder.
            if (mostUsedKindRear == PresserFootTypeKind.AbweiserLeft || mostUsedKindRear == PresserFootTypeKind.AbweiserRight) mostUsedKindRear = PresserFootTypeKind.Axially;
            // Either Abweiser kind (left or right) is replaced by Axially on each bed
            // independently.
            if (mostUsedKindFront == PresserFootTypeKind.AbweiserLeft || mostUsedKindFront == PresserFootTypeKind.AbweiserRight) mostUsedKindFront = PresserFootTypeKind.Axially;


            // set the  mosty used  settings for each position
            presserFootConfiguration.MostUsedKind = mostUsedKindRear != PresserFootTypeKind.Undef ? mostUsedKindRear : mostUsedKindFront;
            // MostUsedKindRear and MostUsedKindFront take the substituted locals, so like
            // MostUsedKind they never hold an Abweiser kind.
            presserFootConfiguration.MostUsedKindRear = mostUsedKindRear;
            // MostUsedKind, set just above, takes the rear kind and falls back to the front kind
            // only when the rear kind is Undef.
            presserFootConfiguration.MostUsedKindFront = mostUsedKindFront;

            // MostUsedTypeRear and MostUsedTypeFront still hold the raw ids without the Abweiser
            // substitution. SettingOfPressfootTypesByConfiguration converts those ids directly
            // when a row's two beds disagree.
            return presserFootConfiguration;
        }

        /// <summary>
        /// Sets the pressfoot types of all rows according to presserFootConfiguration (attributes of pattern)
        /// </summary>
        /// <param name="fromRowIndex">start pattern row</param>
        /// <param name="toRowIndex">end pattern row</param>
        /// <param name="machineData">machineData</param>
        /// <param name="presserFootConfiguration">Overall pressfoot configuration of pattern</param>
        /// <param name="systemCount">SystemCount</param>
        /// <param name="state">pattern data</param>
        public void SettingOfPressfootTypesByConfiguration(int fromRowIndex, int toRowIndex, IMachineData machineData, SettingOfPresserTypByConfiguration presserFootConfiguration, int systemCount, ISinglePatternStateDataBase state)
        {
            // Only rows where W or E is manual (not IsAuto) are changed. A manual control gets a
            // type only while its type is null or Undef. The branch is chosen by whether the row
            // has a manual system instruction and whether its carriage direction is manual.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);

                // GetOrDefault supplies a control even when the row has none stored, so the IsAuto
                // and PresserFootType reads below need no null check on the control.
                IControlDataPresserFootW pressfootControlDataW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                IControlDataPresserFootE pressfootControlDataE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);

                bool isPresserFootW = !pressfootControlDataW.IsAuto; // PresserFootType is in PresserFootW locked
                bool isPresserFootE = !pressfootControlDataE.IsAuto; // PresserFootType is in PresserFootE locked

                // These record whether a writeable copy was actually modified, so row.Set is only
                // called for a control that received a type.
                bool lockedPresserFootW = false;
                bool lockedPresserFootE = false;

                // Pattern wants to decide itself
                if (isPresserFootW || isPresserFootE)
                {
                    // The row is skipped entirely when every manual control already has a
                    // non-null, non-zero type. Example: if W and E are both manual, the row is
                    // skipped only when both have a type. If only W has one, processing continues,
                    // and W is left unchanged because its type counts as available.
                    if (isPresserFootW && !isPresserFootE)
                    {
                        if (pressfootControlDataW.PresserFootType != null)
                        {
                            if (pressfootControlDataW.PresserFootType != 0)
                            {
                                continue;
                            }
                        }
                    }
                    // This is the mirror case, for a row where only E is manual.
                    if (isPresserFootE && !isPresserFootW)
                    {
                        if (pressfootControlDataE.PresserFootType != null)
                        {
                            if (pressfootControlDataE.PresserFootType != 0)
                            {
                                continue;
                            }
                        }
                    }
                    // When both controls are manual, the row is skipped only if both already carry
                    // a type.
                    if (isPresserFootW && isPresserFootE)
                    {
                        if (pressfootControlDataE.PresserFootType != null)
                        {
                            if (pressfootControlDataE.PresserFootType != 0)
                            {
                                if (pressfootControlDataW.PresserFootType != null)
                                {
                                    if (pressfootControlDataW.PresserFootType != 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    // Changes go to writeable copies and reach the row only through row.Set at the
                    // end of the iteration.
                    IControlDataPresserFootWRw pressFootW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                    IControlDataPresserFootERw pressFootE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();

                    IControlDataKnittingSystem knittingSystemData = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    // The knitting system is used only when its control is manual; an automatic
                    // control gives null, which means no system instruction.
                    IControlDataEnums.KnittingSystem? knittingSystem = (knittingSystemData.IsAuto == false) ? knittingSystemData.KnittingSystemInstruction : null;

                    IControlDataCarriageDirection carriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    // The carriage direction is likewise null unless its control is manual. Null
                    // leads to the branches that do not depend on direction.
                    CarriageDirection? direction = (carriageDirection.IsAuto == false) ? carriageDirection.CarriageDirectionInstruction : null;

                    // Only S1 through S6 count as a system instruction; any other value is treated
                    // like a missing one.
                    bool isSystemInstructionAvailable = knittingSystem != null && knittingSystem >= IControlDataEnums.KnittingSystem.S1 && knittingSystem <= IControlDataEnums.KnittingSystem.S6;
                    bool isDirectionRight = direction != null && direction == CarriageDirection.LeftToRight; // yarn feeder is right in front
                    bool isDirectionLeft = direction != null && direction == CarriageDirection.RightToLeft; // yarn feeder is left in front

                    // A type counts as available when it is non-null and not Undef. Only controls
                    // without an available type are filled below, so plating-derived types
                    // survive.
                    bool isPresserFootWtypeAvailable = pressfootControlDataW.PresserFootType != null && pressfootControlDataW.PresserFootType != PresserFootTypeKind.Undef;
                    bool isPresserFootEtypeAvailable = pressfootControlDataE.PresserFootType != null && pressfootControlDataE.PresserFootType != PresserFootTypeKind.Undef;

                    IControlDataEnums.KnittingSystem? newSystem = null;

                    // Mirrors the requested system across the system count: with systemCount 6 and
                    // a system whose numeric value is 2, the result is the system with numeric
                    // value 5. The mirrored system is used only by the right-to-left branch.
                    if (isSystemInstructionAvailable) newSystem = (IControlDataEnums.KnittingSystem)(systemCount + 1 - (int)knittingSystem!);

                    // PersserFootW knows its type -> set right wam
                    if (isSystemInstructionAvailable && isDirectionRight)
                    {
                        // For left-to-right carriage travel, W takes the rear-bed type of the
                        // requested system and E takes the front-bed type. Either Abweiser id
                        // becomes Axially; any other id is converted to its kind.
                        if (isPresserFootW && !isPresserFootWtypeAvailable)
                        {
                            PresserFootTypeId pfType = machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)knittingSystem!, IControlDataEnums.NeedleBed.RearNeedleBed);

                            if (pfType == PresserFootTypeId.Type_AbweiserRechts || pfType == PresserFootTypeId.Type_AbweiserLinks)
                            {
                                pressFootW.SetPresserFootType(PresserFootTypeKind.Axially);
                                lockedPresserFootW = true;
                            }
                            else
                            {
                                pressFootW.SetPresserFootType(presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(pfType));
                                lockedPresserFootW = true;
                            }
                        }

                        if (isPresserFootE && !isPresserFootEtypeAvailable)
                        {
                            // The E control reads the front needle bed of the same requested
                            // system.
                            PresserFootTypeId pfType = machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)knittingSystem!, IControlDataEnums.NeedleBed.FrontNeedleBed);

                            if (pfType == PresserFootTypeId.Type_AbweiserRechts || pfType == PresserFootTypeId.Type_AbweiserLinks)
                            {
                                pressFootE.SetPresserFootType(PresserFootTypeKind.Axially);
                                lockedPresserFootE = true;
                            }
                            else
                            {
                                pressFootE.SetPresserFootType(presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(pfType));
                                lockedPresserFootE = true;
                            }
                        }
                    }

                    // PersserFootW knows its type -> set left wam
                    if (isSystemInstructionAvailable && isDirectionLeft)
                    {
                        if (isPresserFootW && !isPresserFootWtypeAvailable)
                        {
                            // For right-to-left carriage travel, the beds swap and the mirrored
                            // system is used: W reads the front bed and E reads the rear bed of
                            // newSystem.
                            PresserFootTypeId pfType = machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)newSystem!, IControlDataEnums.NeedleBed.FrontNeedleBed);

                            if (pfType == PresserFootTypeId.Type_AbweiserRechts || pfType == PresserFootTypeId.Type_AbweiserLinks)
                            {
                                pressFootW.SetPresserFootType(PresserFootTypeKind.Axially);
                                lockedPresserFootW = true;
                            }
                            else
                            {
                                pressFootW.SetPresserFootType(presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(pfType));
                                lockedPresserFootW = true;
                            }
                        }

                        if (isPresserFootE && !isPresserFootEtypeAvailable)
                        {
                            // The E control reads the rear bed of the mirrored system.
                            PresserFootTypeId pfType = machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)newSystem!, IControlDataEnums.NeedleBed.RearNeedleBed);

                            if (pfType == PresserFootTypeId.Type_AbweiserRechts || pfType == PresserFootTypeId.Type_AbweiserLinks)
                            {
                                pressFootE.SetPresserFootType(PresserFootTypeKind.Axially);
                                lockedPresserFootE = true;
                            }
                            else
                            {
                                pressFootE.SetPresserFootType(presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(pfType));
                                lockedPresserFootE = true;
                            }
                        }
                    }

                    // PresserFootW and E knows its types
                    if (isSystemInstructionAvailable && (!isDirectionLeft && !isDirectionRight))
                    {
                        // With a system but no direction, both beds' kinds for the requested
                        // system are read, and one common kind is chosen for W and E.
                        PresserFootTypeKind typeRear = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)knittingSystem!, IControlDataEnums.NeedleBed.RearNeedleBed));
                        PresserFootTypeKind typeFront = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(machineData.Attrib.PresserFoot.GetTypeID((IControlDataEnums.KnittingSystem)knittingSystem!, IControlDataEnums.NeedleBed.FrontNeedleBed));

                        PresserFootTypeKind mostFoundType = PresserFootTypeKind.Undef;

                        // this patch removes abweiser pressfoot for six feeder.
                        if (typeRear == PresserFootTypeKind.AbweiserLeft || typeRear == PresserFootTypeKind.AbweiserRight) typeRear = PresserFootTypeKind.Axially;
                        if (typeFront == PresserFootTypeKind.AbweiserLeft || typeFront == PresserFootTypeKind.AbweiserRight) typeFront = PresserFootTypeKind.Axially;

                        // If both beds are defined and equal, that kind is used. If they differ,
                        // the fallback is the pattern-wide most-used front id, then the rear id,
                        // then Radially. Example: rear Axially and front Radially fall back to
                        // MostUsedTypeFront.
                        if (typeRear != PresserFootTypeKind.Undef && typeFront != PresserFootTypeKind.Undef)
                        {
                            if (typeRear == typeFront)
                            {
                                mostFoundType = typeRear;
                            }

                            if (mostFoundType == PresserFootTypeKind.Undef)
                            {
                                // if not set  set the  mosty used  setting on first position (relevant for type 2)
                                if (presserFootConfiguration.MostUsedTypeFront != PresserFootTypeId.Type_Undef)
                                {
                                    mostFoundType = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(presserFootConfiguration.MostUsedTypeFront);
                                }
                                else if (presserFootConfiguration.MostUsedTypeRear != PresserFootTypeId.Type_Undef)
                                {
                                    mostFoundType = presserFootConfiguration.PresserFootTypeConversion.ConvertEnumToPresserFootTypeKind(presserFootConfiguration.MostUsedTypeRear);
                                }
                                else
                                {
                                    mostFoundType = PresserFootTypeKind.Radially; // should never be reached.
                                }
                            }
                        }
                        else
                        {
                            // If only one bed is defined, its kind is used. If neither is,
                            // mostFoundType stays Undef.
                            if (typeFront != PresserFootTypeKind.Undef)
                            {
                                mostFoundType = typeFront;
                            }
                            else if (typeRear != PresserFootTypeKind.Undef)
                            {
                                mostFoundType = typeRear;
                            }
                        }

                        // This branch writes mostFoundType and marks the control as changed even
                        // when it is Undef.
                        if (isPresserFootW && !isPresserFootWtypeAvailable)
                        {
                            pressFootW.SetPresserFootType(mostFoundType);
                            lockedPresserFootW = true;
                        }

                        if (isPresserFootE && !isPresserFootEtypeAvailable)
                        {
                            pressFootE.SetPresserFootType(mostFoundType);
                            lockedPresserFootE = true;
                        }
                    }

                    // no system available and we have direction attribute to check...
                    if (!isSystemInstructionAvailable && (isDirectionRight || isDirectionLeft))
                    {
                        // With no system but a known direction, W takes the most-used rear kind
                        // for left-to-right travel and the most-used front kind for right-to-left
                        // travel. Nothing is written when the chosen kind is Undef.
                        if (isPresserFootW && !isPresserFootWtypeAvailable)
                        {
                            PresserFootTypeKind typeToApply = PresserFootTypeKind.Undef;

                            if (isDirectionRight && presserFootConfiguration.MostUsedKindRear != PresserFootTypeKind.Undef)
                            {
                                typeToApply = presserFootConfiguration.MostUsedKindRear;
                            }
                            else if (isDirectionLeft && presserFootConfiguration.MostUsedKindFront != PresserFootTypeKind.Undef)
                            {
                                typeToApply = presserFootConfiguration.MostUsedKindFront;
                            }

                            if (typeToApply != PresserFootTypeKind.Undef)
                            {
                                pressFootW.SetPresserFootType(typeToApply);
                                lockedPresserFootW = true;
                            }

                        }

                        // E uses the opposite bed: the front kind for left-to-right travel and the
                        // rear kind for right-to-left travel.
                        if (isPresserFootE && !isPresserFootEtypeAvailable)
                        {
                            PresserFootTypeKind typeToApply = PresserFootTypeKind.Undef;
                            if (isDirectionRight && presserFootConfiguration.MostUsedKindFront != PresserFootTypeKind.Undef)
                            {
                                typeToApply = presserFootConfiguration.MostUsedKindFront;
                            }
                            else if (isDirectionLeft && presserFootConfiguration.MostUsedKindRear != PresserFootTypeKind.Undef)
                            {
                                typeToApply = presserFootConfiguration.MostUsedKindRear;
                            }

                            if (typeToApply != PresserFootTypeKind.Undef)
                            {
                                pressFootE.SetPresserFootType(typeToApply);
                                lockedPresserFootE = true;
                            }
                        }
                    }

                    // ... carriage direction is not available ...
                    if (!isSystemInstructionAvailable && (!isDirectionLeft && !isDirectionRight))
                    {
                        // With neither a system nor a direction, both controls fall back to the
                        // single MostUsedKind, which prefers the rear bed. Nothing is written when
                        // that kind is Undef.
                        if (isPresserFootW && !isPresserFootWtypeAvailable && presserFootConfiguration.MostUsedKind != PresserFootTypeKind.Undef)
                        {
                            pressFootW.SetPresserFootType(presserFootConfiguration.MostUsedKind);
                            lockedPresserFootW = true;
                        }

                        if (isPresserFootE && !isPresserFootEtypeAvailable && presserFootConfiguration.MostUsedKind != PresserFootTypeKind.Undef)
                        {
                            pressFootE.SetPresserFootType(presserFootConfiguration.MostUsedKind);
                            lockedPresserFootE = true;
                        }
                    }

                    // Only modified controls are written back, so rows that had nothing to fill
                    // keep their stored control data.
                    if (lockedPresserFootW) row.Set(ControlDataKind.PresserFootW, pressFootW);
                    if (lockedPresserFootE) row.Set(ControlDataKind.PresserFootE, pressFootE);
                }
            }
        }

        /// <summary>
        /// Builds the pattern-wide statistics once from machine data and then applies them to the
        /// row range. The statistics do not depend on rows, so every row in the range sees the same
        /// most-used values.
        /// </summary>
        public void SetPressfootTypesByConfiguration(int fromRowIndex, int toRowIndex, IMachineData machineData, int systemCount, ISinglePatternStateDataBase state)
        {
            SettingOfPresserTypByConfiguration presserFootConfiguration = InitSettingOfPressfootTypesByConfiguration(machineData, systemCount, state);
            SettingOfPressfootTypesByConfiguration(fromRowIndex, toRowIndex, machineData, presserFootConfiguration, systemCount, state);
        }

        public void CheckUsedPresserFootTypes(List<EvidenceMessage> errorList, IMachineData machineData, int systemCount)
        {
            // The stroke-generation unit is resolved through the dependency injection factory. It
            // both judges compatibility and builds the error message.
            IProcessUnitStrokeGeneration processUnitStrokeGeneration = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>();

            // Setting necessary configuration of pressfoot
            PresserFootCarriageConfiguration presserFootCarriageConfigInfo = new();
            // The carriage presser-foot configuration is filled from machine data and the possibly
            // halved system count, then reused for every row.
            processUnitStrokeGeneration.InitPresserFootConfig(presserFootCarriageConfigInfo, machineData, systemCount);

            // Analyzing each row ...
            foreach (IRowData row in State.Rows)
            {
                // A row is checked only when at least one of its W or E controls is manual.
                IControlDataPresserFootW pressfootControlDataW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                IControlDataPresserFootE pressfootControlDataE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);

                if (!pressfootControlDataW.IsAuto || !pressfootControlDataE.IsAuto)
                {
                    IControlDataKnittingSystem knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    // Only manual system and direction instructions are passed on; automatic ones
                    // become null.
                    IControlDataEnums.KnittingSystem? system = (knittingSystem.IsAuto == false) ? knittingSystem.KnittingSystemInstruction : null;

                    IControlDataCarriageDirection carriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    CarriageDirection? direction = (carriageDirection.IsAuto == false) ? carriageDirection.CarriageDirectionInstruction : null;

                    // A fresh row-information object is initialized for each row, so flags from
                    // earlier rows do not carry over.
                    PresserFootRowInformation rowInformationForPressfoot = new();
                    rowInformationForPressfoot.Init();

                    rowInformationForPressfoot.RequestedDirection = direction;
                    rowInformationForPressfoot.RequestedSystem = system;

                    // The W and E flags mirror the manual state of each control. They also decide
                    // below whether that control's type and side are passed on.
                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootW = !pressfootControlDataW.IsAuto;
                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootE = !pressfootControlDataE.IsAuto;

                    // A type is copied only for a manual control with a non-null type; otherwise
                    // Undef is passed, so an automatic control's stored type is ignored.
                    if (pressfootControlDataW.PresserFootType != null && rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootW)
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)pressfootControlDataW.PresserFootType;
                    }
                    else
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Undef;
                    }

                    if (pressfootControlDataE.PresserFootType != null && rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootE)
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)pressfootControlDataE.PresserFootType;
                    }
                    else
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.eTypeOfRow = PresserFootTypeKind.Undef;
                    }

                    // The system side follows the same rule, falling back to Unset.
                    if (pressfootControlDataW.SystemSide != null && rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootW)
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)pressfootControlDataW.SystemSide;
                    }
                    else
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Unset;
                    }

                    if (pressfootControlDataE.SystemSide != null && rowInformationForPressfoot.presserFootInputDataOfTechnicRow.IsPresserFootE)
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)pressfootControlDataE.SystemSide;
                    }
                    else
                    {
                        rowInformationForPressfoot.presserFootInputDataOfTechnicRow.systemSideOfRowE = PresserFootSystemSide.Unset;
                    }

                    // Front and rear needle actions are checked together. The flags below are only
                    // ever set to true, so one matching action on either bed is enough and order
                    // does not matter.
                    List<NeedleActionId> tempList = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList<NeedleActionId>();
                    tempList.AddRange(row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList<NeedleActionId>());

                    foreach (NeedleActionId needleAction in tempList)
                    {
                        // Actions whose byte value is 0x20, 0x21, 0x22 or in the range 0x40–0x47
                        // set only the transfer, cast-off and loop-sinking flag. Every other
                        // action goes to the switch, where unlisted actions set no flag.
                        if((byte)needleAction is 0x20 or 0x21 or 0x22 || (byte)needleAction is >= 0x40 and <= 0x47)                            
                        {
                            rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow = true;
                        }
                        else
                        {
                            switch (needleAction)
                            {
                                // Split actions count as both split and knit.
                                case NeedleActionId.SplitStitch or NeedleActionId.SplitOffset:
                                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isSplitCurrentRow = true;
                                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isKnitCurrentRow = true;
                                    break;

                                case NeedleActionId.Stitch or NeedleActionId.KnitOffset or NeedleActionId.Tuck or NeedleActionId.TuckOffset
                                    or NeedleActionId.KnitMiss:
                                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isKnitCurrentRow = true;
                                    break;

                                // Inlay actions set the inlay flag and also the transfer, cast-off
                                // and loop-sinking flag.
                                case NeedleActionId.UnderlayBackOnly or NeedleActionId.UnderlayFrontAndBack or NeedleActionId.TuckingThreadLayInYarnGuide:
                                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow = true;
                                    rowInformationForPressfoot.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow = true;
                                    break;
                            }
                        }
                    }

                    // The compatibility check runs only when the row has a manual carriage
                    // direction. A manual row without one is not checked at all.
                    if (direction != null)
                    {
                        // Any status other than Ok turns into a Failed state that carries the row
                        // id and the error number returned by the check.
                        ErrorState result = processUnitStrokeGeneration.IsPresserFootCompatibleWithRowData(rowInformationForPressfoot, presserFootCarriageConfigInfo);

                        if (result.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                        {
                            ProcessingAndErrorState? state = new();
                            state.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            state.RowId = row.RowId;
                            state.ErrorNumber = result.ErrorNumber;

                            // If no message can be built, nothing is added, but the method still
                            // returns, so later rows are not checked.
                            EvidenceMessage? message = processUnitStrokeGeneration.BuildErrorMessage(State, state);

                            if (message != null) errorList.Add(message);
                            return; // Only the first will be reported
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transfers presser-foot types from used plating colors onto each row's PresserFootW
        /// control and reports a row whose plating colors ask for different types.
        /// </summary>
        public void TakePlatingColorPressfootData(int fromRowIndex, int toRowIndex, List<EvidenceMessage> errorList)
        {
            // Used information is refreshed first so that IsTableKeyUsed reflects the current
            // rows.
            State.UpdateUsedInformation();
            IUsedInformation usedInformation = State.UsedInformation;

            // The map holds only plating colors that the pattern uses, that exist in the plating
            // table and that have a non-null presser-foot type. Add throws if TableColor yields
            // the same key twice.
            Dictionary<Key16, PresserFootTypeKind> platingColorInfo = new Dictionary<Key16, PresserFootTypeKind>();

            foreach (ITableItemRefColor platingColor in State.PatternProject.TableColor)
            {
                if (platingColor.ColorType == TableColorTypes.PlatingColor)
                {
                    if (usedInformation.IsTableKeyUsed(TableKind.PlatingColor, platingColor.Key) &&
                        State.PatternProject.TablePlatingColor.ContainsKey(platingColor.Key))
                    {
                        ITableItemRefPlatingColor platingColorToCheck = State.PatternProject.TablePlatingColor[platingColor.Key];

                        if (platingColorToCheck.PresserFootType != null)
                        {
                            // A stored Undef type is still added. Such a color later makes W
                            // manual, but it never fills a type or triggers a conflict.
                            platingColorInfo.Add(platingColor.Key, (PresserFootTypeKind)platingColorToCheck.PresserFootType);
                        }
                    }
                }
            }



            // The row bounds are inclusive. Rows after a reported conflict are not processed
            // because the method returns.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData row = State.GetRowByIndex(rowIndex);

                // Front and rear color indexes are merged, so a plating color on either bed
                // affects the row's single W control.
                var tempList = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.ToList<Key16>();
                tempList.AddRange(row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences.ToList<Key16>());

                // This is reset for each row and marks that an earlier plating color in the row
                // has already set or confirmed the W type.
                bool firstKeyFound = false;

                foreach (Key16 colorIndex in tempList)
                {
                    if (platingColorInfo.ContainsKey(colorIndex))
                    {
                        // The control is re-read on every match. The previous match stored it with
                        // row.Set, so the comparison below sees the type that match set.
                        IControlDataPresserFootWRw pressFoot = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                        // Any plating color in a row makes W manual, even if a type is never
                        // filled in. The E control is not touched.
                        pressFoot.IsAuto = false;

                        // The first plating color in a row never raises an error, even when W
                        // already has a different manual type; that type is simply kept. Example:
                        // colors A (Axially) then B (Radially) on a row with no W type give
                        // Axially from A, then an error at B.
                        if (firstKeyFound && pressFoot.PresserFootType != platingColorInfo[colorIndex] && platingColorInfo[colorIndex] != PresserFootTypeKind.Undef)
                        {
                            ProcessingAndErrorState messageState = new ProcessingAndErrorState();
                            messageState.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            messageState.RowId = row.RowId;
                            messageState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PlatingYarnInRowWithDifferentPresserFootSetting;

                            EvidenceMessage? message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(State, messageState);
                            if (message != null) errorList.Add(message);

                            return;
                        }
                        // Only an empty type (null or Undef) is filled, so an existing manual W
                        // type is kept.
                        if (pressFoot.PresserFootType == null || pressFoot.PresserFootType == PresserFootTypeKind.Undef) pressFoot.SetPresserFootType(platingColorInfo[colorIndex]);

                        firstKeyFound = true;
                        // The control is stored back for every match, so W becomes manual even
                        // when its type was left unchanged.
                        row.Set(ControlDataKind.PresserFootW, pressFoot);
                    }
                }
            }
        }
        #endregion
    }
}
