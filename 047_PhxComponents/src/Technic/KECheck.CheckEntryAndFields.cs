/*
 * Validates a module's knitting data in memory. A caller sets Module, then calls Check or
 * CheckWithKwLayerInfo; both lead to CheckInternal. CheckInternal clears the collected messages
 * and resets the per-run flags. It then runs the region check, picks the checks for the module
 * type, and adds connection point, data-entry and needle-action checks. Last, it turns the
 * collected messages into the module's evidence messages and its ValidOfVersion stamp. The private
 * checks share kecErrorMessages, keyed by message kind, so repeated findings of one kind merge
 * into one message that gathers more pin positions and selection queries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic;

// Description:  This class is used to check MotifTechnic modules in memory.

public partial class KECheck : IKECheck
{
    #region fields

    /// <summary>
    /// Symbols accepted in a repeat row. CheckInternal resets this from possibleSymbolsInRepeatRow
    /// on every run. CheckSubType replaces it with the colours of the module subtype when that
    /// check succeeds.
    /// </summary>
    private SymbolId[] allowedSymbolsInRepeatRow;
    /// <summary>
    /// Per-run switch for the search-attribute-out-of-tiles check. CheckInternal sets it to false
    /// at the start of every run and reads it after the module-type checks.
    /// </summary>
    private bool doCheckSearchAttribsOutOfTiles;
    /// <summary>
    /// Per-run switch set to true for technic and design technic modules, so needle range marks are
    /// checked for them. It is reset to false on each run, so one module's setting never carries
    /// over to the next.
    /// </summary>
    private bool doCheckNeedleRangeMarks;
    /// <summary>
    /// Per-run switch for the delayed cast-off check. CheckInternal resets it to false on every
    /// run.
    /// </summary>
    private bool doCheckDelayedCastOff;
    /// <summary>
    /// Per-run switch for repeat and search range checks. CheckInternal turns it on for jacquard
    /// elements before running their checks.
    /// </summary>
    private bool doCheckRepeatAndSearchRanges;
    /// <summary>
    /// Per-run switch for jac fade-out property checks. CheckInternal resets it to false on every
    /// run.
    /// </summary>
    private bool doCheckJacFadeOutProperties;
    /// <summary>
    /// The only flag whose reset value is true. Technic and design technic modules turn it off, so
    /// the definition colour check with the connection symbol stays on for every other module type.
    /// </summary>
    private bool doCheckDefinitionColorWithUseOfConnectionSymbol;

    #endregion

    #region methods

    // Checks the current KE of the module which must be set by the caller (s. property Module).
    // Returns true/false which means valid/invalid
    public bool CheckWithKwLayerInfo(bool showMismatchMessages = true)
    {
        // Same run as Check, except that drawing modules also have their KW layer info checked,
        // through CheckRegionSizesAndKwLayerInfo.
        return CheckInternal(showMismatchMessages, doCheckKwLayerInfo: true);
    }

    /// <summary>
    /// Checks the module set in Module without the KW layer info check. Returns true when the
    /// resulting ValidOfVersion is positive. With showMismatchMessages false, the module's evidence
    /// messages are emptied even when problems are found.
    /// </summary>
    public bool Check(bool showMismatchMessages = true)
    {
        return CheckInternal(showMismatchMessages, doCheckKwLayerInfo: false);
    }

    /// <summary>
    /// Drives one full validation run. The early exits for a missing, shadow or empty module return
    /// false and leave ValidOfVersion and EvidenceMessages as they were. Every other path
    /// overwrites both fields.
    /// </summary>
    private bool CheckInternal(bool showMismatchMessages = true, bool doCheckKwLayerInfo = false)
    {
        // Messages of the previous run are dropped first, because every check below adds to this
        // dictionary and merges into entries that already exist.
        kecErrorMessages.Clear();

        if (Module == null)
        {
            Trace.TraceError("No data set to check");
            return false;
        }


        // A shadow module is refused outright. The trace text names it a regionized KE.
        if (Module.IsShadow)
        {
            Trace.TraceError("Call with RegionizedKe is invalid!");
            return false;
        }

        // Avoid crash when nothing to check
        if (Module.StateData.Rows.Count == 0 || Module.StateData.Columns.Count == 0)
        {
            // With no rows or no columns there is nothing to scan. The result is false, although
            // no message is recorded and the module's stamps stay untouched.
            return false;
        }

        // reset members
        this.doCheckSearchAttribsOutOfTiles = false;
        // The flags are instance state shared with the check methods. They are reset before each
        // run so settings for a previously checked module do not leak into this one.
        this.doCheckNeedleRangeMarks = false;
        this.doCheckDelayedCastOff = false;
        this.doCheckRepeatAndSearchRanges = false;
        this.doCheckJacFadeOutProperties = false;
        this.doCheckDefinitionColorWithUseOfConnectionSymbol = true;
        // Restores the full symbol set. CheckSubType may narrow it later for a subtype.
        this.allowedSymbolsInRepeatRow = this.possibleSymbolsInRepeatRow;

        // Set up meta data
        SetConnectionMetaData();

        // This is done for all modules, because we use the region checks for counters ......
        bool errorsDetected = !CheckRegions();

        // Checks start here
        if (!errorsDetected)
        {
            // Reached only when the region check passed. If it failed, no type-specific check runs
            // and the result section reports only what CheckRegions recorded.
            switch (Module.ModuleType)
            {
                // empty module
                case ModuleTypes.Undefined:
                {
                    // An undefined module counts as failed without adding a message of its own.
                    errorsDetected = true;
                    break;
                }
                case ModuleTypes.DrawingModule:
                {
                    // Both drawing checks run even when the first one fails, so the user gets
                    // messages from both in one pass.
                    if (!CheckRegionSizesAndKwLayerInfo(doCheckKwLayerInfo))
                    {
                        errorsDetected = true;
                    }

                    if (!CheckDrawingElement())
                    {
                        errorsDetected = true;
                    }
                }
                    break;
                // only used for drawings
                case ModuleTypes.TechnicModule:
                case ModuleTypes.DesignTechnicModule:
                {
                    // Turned on before CheckTechnicElement runs, so the technic checks see the
                    // flags for this module type.
                    this.doCheckNeedleRangeMarks = true;
                    this.doCheckDefinitionColorWithUseOfConnectionSymbol = false;

                    if (false /* Module.ModuleSubType == ModuleSubTypes.JacFadeOut: other version */)
                    {
                        this.doCheckJacFadeOutProperties = true;

                        if (!CheckSubType())
                        {
                            errorsDetected = true;
                            break;
                        }
                    }

                    // The technic element check and the technic-rows-in-visual-row check are
                    // independent, and both run so that all findings are collected.
                    if (!CheckTechnicElement())
                    {
                        errorsDetected = true;
                    }

                    // currently only relevant for transfer
                    if (!CheckTechnicRowsInVisualRow())
                    {
                        errorsDetected = true;
                    }
                }
                    break;
                /* other version (module types this version does not have):
                case ModuleTypes.KE_Function:
                {
                    // CheckSubType must run before CheckTechnicElement, because it narrows
                    // allowedSymbolsInRepeatRow to the colours of the subtype.
                    if (!CheckSubType())
                    {
                        errorsDetected = true;
                    }
                    else
                    {
                        this.doCheckNeedleRangeMarks = true;
                        this.doCheckRepeatAndSearchRanges =
                            Module.ModuleSubType == ModuleSubTypes.KnitLayer ||
                            Module.ModuleSubType == ModuleSubTypes.KnitLayerWithColorBorder;

                        // errorsDetected is still false at this point, so assigning it gives the
                        // same result as setting it on failure.
                        errorsDetected = !CheckTechnicElement();

                        if (Module.ModuleSubType == ModuleSubTypes.TextFunc)
                        {
                            if (!CheckCarriageDirection())
                            {
                                errorsDetected = true;
                            }
                        }
                        else if (Module.ModuleSubType == ModuleSubTypes.J_Comb ||
                                 Module.ModuleSubType == ModuleSubTypes.J_CombWithNWaveKnitLayer)
                        {
                            if (!CheckCombThreadYarnId())
                            {
                                errorsDetected = true;
                            }
                        }
                    }
                }
                    break;
                case ModuleTypes.KE_MaskingCounters:
                {
                    this.doCheckNeedleRangeMarks = true;
                    this.doCheckDelayedCastOff = true;

                    errorsDetected = !CheckTechnicElement();
                }
                    break;
                case ModuleTypes.KE_Partition:
                case ModuleTypes.KE_NoConLess:
                case ModuleTypes.KE_NoConLessSetting:
                case ModuleTypes.KE_FlatCounters:
                {

                    errorsDetected = !CheckTechnicElement();
                }
                    break;
                */
                case ModuleTypes.MultiWideningFormModule:
                {
                    // Multi widening form modules get the general technic check and then their own
                    // form check. A failure in either marks the run as failed.
                    if (!CheckTechnicElement())
                    {
                        errorsDetected = true;
                    }

                    if (!CheckMultiWideningFormElement())
                    {
                        errorsDetected = true;
                    }
                }
                    break;
                case ModuleTypes.StartElement:
                {
                    // Assigning directly is the same as setting on failure here, because
                    // errorsDetected is still false when the switch is entered.
                    errorsDetected = !CheckStartElement();
                }
                    break;
                case ModuleTypes.JacquardElement:
                {
                    // Set before the calls below so the checks they run see repeat and search
                    // ranges switched on for jacquard elements.
                    this.doCheckRepeatAndSearchRanges = true;

                    if (!CheckTechnicElement())
                    {
                        errorsDetected = true;
                    }

                    if (!CheckJacquardElement())
                    {
                        errorsDetected = true;
                    }
                }
                    break;
                case ModuleTypes.JacquardSymbol:
                {
                    // Jacquard symbols are checked only by the McJac element check, not by
                    // CheckTechnicElement.
                    if (!CheckMcJacElement())
                    {
                        errorsDetected = true;
                    }
                }
                    break;
                // Add new modules here!!!!
                default:
                {
                    // Adds the unknown-type message only once per run. The run fails either way.
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_UnknownModuleType))
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_UnknownModuleType] =
                            new KEC_UnknownModuleTypeMessage(null);
                    }

                    errorsDetected = true;
                    break;
                }
            }

            // Check connection points
            if (Module.MetaData.HasConnections)
            {
                // Connection points are checked only when the module's meta data reports
                // connections.
                if (!CheckConnectionPoints())
                {
                    errorsDetected = true;
                }
            }

            if (doCheckSearchAttribsOutOfTiles)
            {
                // Runs only if doCheckSearchAttribsOutOfTiles has been switched on during this
                // run.
                if (!CheckSearchAttribsOutOfTiles())
                {
                    errorsDetected = true;
                }
            }

            // The data-entry scan runs only when the process runs under one of three fixed user
            // names. Under any other user this check is skipped entirely.
            if (Environment.UserName == "devuser1" || Environment.UserName == "devuser2" || Environment.UserName == "devuser3")
            {
                // check for valid data entries
                foreach (IRowData row in Module.StateData.Rows)
                {
                    // The five per-needle buffers of the row are fetched and handed to
                    // CheckValidDataEntries together with the row id. The TryGetInternalBuffer
                    // results are not checked here.
                    row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdsOnFront);
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActionOnFront);
                    row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] needleActionOnRear);
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] needleColorOnFront);
                    row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] needleColorOnRear);

                    if (!CheckValidDataEntries(row.RowId, symbolIdsOnFront, needleActionOnFront, needleActionOnRear, needleColorOnFront, needleColorOnRear))
                    {
                        errorsDetected = true;
                    }
                }
            }

            // The precondition checker comes from the dependency injection factory. Invalid needle
            // actions are set to be reported as errors before the check runs.
            ICheckPreConditions checkPreConditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
            List<EvidenceMessage> evidenceMessages = [];

            checkPreConditions.SetMessageType(PreConditions.DoCheckInvalidNeedleAction, PreConditionMessageType.ShowAsError);

            // A true return means invalid needle actions were found, and the whole run then counts
            // as failed.
            if (checkPreConditions.CheckInvalideNeedleActions(Module.StateData, ref evidenceMessages))
            {
                foreach (EvidenceMessage message in evidenceMessages)
                {
                    if (message != null)
                    {
                        // The first evidence message creates the entry, with its queries and pin
                        // positions. Later messages only add their selection queries to it, so
                        // their pin positions are not copied.
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidNeedleActionCombination))
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidNeedleActionCombination] = new KEC_InvalidNeedleActionCombinationMessage(Module.StateData, message.SelectionQueries, message.PinPositions);
                        }
                        else
                        {
                            foreach (string query in message.SelectionQueries)
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_InvalidNeedleActionCombination].SelectionQueries.Add(query);
                            }
                        }
                    }
                }
                errorsDetected = true;
            }
        }
        // Check done!

        // clean up and prepare result
        if (errorsDetected)
        {
            // Collects the data of every non-null keyed message, then every additional message,
            // into the list stored on the module.
            List<IEvidenceMessageData> messageList = [];

            foreach (KeyValuePair<KECheckMessageKind, EvidenceMessage> messagePair in kecErrorMessages)
            {
                if (messagePair.Value != null)
                {
                    messageList.Add(messagePair.Value.Data);
                }
            }
            foreach (EvidenceMessage additionalMessage in additionalMessages)
            {
                messageList.Add(additionalMessage.Data);
            }
            // KE is invalid
            Module.MetaData.ValidOfVersion = messageList.Any(a => a.IsError) ? -1 : this.KECheckVersion;

            // ValidOfVersion is computed from the messages either way. This flag only decides
            // whether they are shown. If no collected message is an error, for example only
            // warnings, the module still gets KECheckVersion. Example: one warning and no error
            // gives KECheckVersion, not -1.
            if (showMismatchMessages)
            {
                Module.StateData.EvidenceMessages = messageList.ToArray();
            }
            else
            {
                Module.StateData.EvidenceMessages = new IEvidenceMessageData[] { };
            }
        }
        else
        {
            // KE is valid
            Module.MetaData.ValidOfVersion = this.KECheckVersion;
            // A clean run stamps the current check version and clears any earlier evidence
            // messages.
            Module.StateData.EvidenceMessages = new IEvidenceMessageData[] { };
        }

        // The result depends on the stamp, not directly on errorsDetected. -1 yields false, and
        // KECheckVersion yields true when that version is above zero.
        return Module.MetaData.ValidOfVersion > 0;
    }

    private IModuleData module;

    /// <summary>
    /// Plain accessor for the module under test. It must be set before Check or
    /// CheckWithKwLayerInfo; a null module makes CheckInternal trace an error and return false.
    /// </summary>
    public IModuleData Module
    {
        get
        {
            return module;
        }

        set
        {
            module = value;
        }
    }

    #endregion

    #region private KE region method

    /// <summary>
    /// Scans every row that is both a knit row and a technical row and reports each one that has no
    /// carriage direction instruction. All such rows go into one message with a row-wide pin
    /// position (null column) and a row search query each.
    /// </summary>
    private bool CheckCarriageDirection()
    {
        bool result = true;

        for (int i = 0; i < Module.StateData.NrOfRows; i++)
        {
            IRowData row = Module.StateData.GetRowByIndex(i);

            // Rows that are not knit technical rows are skipped, so they may lack a carriage
            // direction without being reported.
            if (row.IsKnitRow && row.IsTechnicalRow)
            {
                if (!row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.HasValue)
                {
                    (uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) pos = (null, row.RowId, ControlDataKind.CarriageDirection);
                    string searchRowQuery = searchSyntaxGenerator.SearchRowById(row.RowId);

                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoCarriageDirInKnitRow))
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_NoCarriageDirInKnitRow] = new KEC_NoCarriageDirInKnitRowMessage(Module.StateData, [searchRowQuery], [pos]);
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_NoCarriageDirInKnitRow].PinPositions.Add(pos);
                        kecErrorMessages[KECheckMessageKind.KEC_NoCarriageDirInKnitRow].SelectionQueries.Add(searchRowQuery);
                    }

                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// For each knit technical row, checks the front and rear colour index of every needle. A
    /// needle is invalid when either side holds a key other than 0, 208 or 211. Example: front 208
    /// and rear 0 is accepted, while front 5 on any rear value is invalid.
    /// </summary>
    private bool CheckCombThreadYarnId()
    {
        bool result = true;

        // First check all valid entries for erroneous differences
        for (int i = 0; i < Module.StateData.NrOfRows; i++)
        {
            IRowData row = Module.StateData.GetRowByIndex(i);

            if (row.IsKnitRow && row.IsTechnicalRow)
            {
                // Both buffers are indexed up to NrOfNeedles - 1 below, so each must hold at least
                // NrOfNeedles entries.
                row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] needleColorInternalBufferFront);
                row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] needleColorInternalBufferRear);

                // Each needle constellation can set up to 2 different color indexes no more (front and rear).
                // No matter over which of this indexes the comb threading point color and the yarn id can be transported.
                // But it is not allowed to store the same needle bed twice with diferent color indexes in one line.
                // First check all valid entries for erroneous differences
                PhxSpan<int> combOccupiedNeedleSelectionSpan = PhxSpan<int>.Empty;

                // The selection span is recreated for each row, so runs of invalid needles never
                // reach across row boundaries.
                for (int needle = 0; needle < Module.StateData.NrOfNeedles; needle++)
                {
                    bool isInvalid = false;

                    if ((needleColorInternalBufferFront[needle].Key != 0 &&
                         needleColorInternalBufferFront[needle].Key != 208 &&
                         needleColorInternalBufferFront[needle].Key != 211) || (needleColorInternalBufferRear[needle].Key != 0 &&
                                                                                needleColorInternalBufferRear[needle].Key != 208 &&
                                                                                needleColorInternalBufferRear[needle].Key != 211))
                    {
                        isInvalid = true;
                        result = false;
                       
                    }

                    // The span helper is called for an invalid needle, or while a span from an
                    // earlier needle is still open. This lets it close a run of invalid needles
                    // once a valid one follows.
                    if (isInvalid || combOccupiedNeedleSelectionSpan != PhxSpan<int>.Empty)
                    {
                        // The span is passed by reference so it carries over from one needle to
                        // the next. The last needle index is passed along with the template
                        // message that receives the selection.
                        AdjustSelectionSpanOfMessage(ref combOccupiedNeedleSelectionSpan,
                                                     this.Module.StateData.NrOfNeedles - 1,
                                                     needle,
                                                     row.RowId,
                                                     isInvalid,
                                                     new KEC_InvalidColorUsedMessage(this.Module.StateData, Array.Empty<string>(), null),
                                                     false);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Maps the module subtype to the knit colours allowed in a repeat row. An undefined subtype
    /// gets a missing-subtype message, and any other unlisted subtype gets a not-supported message
    /// naming the subtype.
    /// </summary>
    private bool CheckSubType()
    {
        List<SymbolId> possibleColorsInRepeatRow = [];
        bool result = true;

        switch (Module.ModuleSubType)
        {
            case ModuleSubTypes.Undefined:
            {
                // Written by key without a ContainsKey test, so an existing entry of this kind
                // would be replaced.
                kecErrorMessages[KECheckMessageKind.KEC_SubTypeMissing] = new KEC_SubTypeMissingMessage(null);
                result = false;
                break;
            }
            /* other version (subtypes this version does not have):
            case ModuleSubTypes.StandardFunc:
            case ModuleSubTypes.NargStandard_HMSKey_FS:
            case ModuleSubTypes.FourWithKnitLayer:
            case ModuleSubTypes.TwentyFourWithKnitLayer:
            case ModuleSubTypes.TwentyFourWithKnitLayerAndTransferLayer:
            case ModuleSubTypes.XA2:
            case ModuleSubTypes.XA_Allround:
            case ModuleSubTypes.XA2_ApexNV:
            case ModuleSubTypes.XACountD:
            case ModuleSubTypes.KnitLayer:
            case ModuleSubTypes.KnitLayerWithColorBorder:
            case ModuleSubTypes.J_Comb:
            case ModuleSubTypes.J_CombWithNWaveKnitLayer:
            case ModuleSubTypes.JacFadeOut:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1,
                                                    SymbolId.KnitColor2,
                                                    SymbolId.KnitColor3,
                                                    SymbolId.KnitColor4,
                                                    SymbolId.KnitColor5]);
                break;
            }
            case ModuleSubTypes.TextFunc:
            case ModuleSubTypes.StandardThreeLayers:
            case ModuleSubTypes.Thread:
            case ModuleSubTypes.TextFuncFG:
            {
                possibleColorsInRepeatRow.Add(SymbolId.KnitColor1);
                break;
            }
            case ModuleSubTypes.Counter_6_Colors:
            case ModuleSubTypes.PrimarySecondaryCounter:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1,
                                                    SymbolId.KnitColor2,
                                                    SymbolId.KnitColor3,
                                                    SymbolId.KnitColor4,
                                                    SymbolId.KnitColor5,
                                                    SymbolId.KnitColor6]);

                break;
            }
            case ModuleSubTypes.OneColor:
            case ModuleSubTypes.XA1:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1, SymbolId.KnitColor2]);
                break;
            }
            case ModuleSubTypes.Video4:
            case ModuleSubTypes.XA4:
            case ModuleSubTypes.Video4_1Layer:
            case ModuleSubTypes.XAFourFuncIntarsia:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1,
                                                    SymbolId.KnitColor4,
                                                    SymbolId.KnitColor5,
                                                    SymbolId.KnitColor6]);
                break;
            }
            case ModuleSubTypes.StandardOneHandlingColor:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1,
                                                    SymbolId.KnitColor4,
                                                    SymbolId.KnitColor5]);
                break;
            }
            case ModuleSubTypes.XA_SDS42:
            case ModuleSubTypes.XA_SDS42W:
            {
                possibleColorsInRepeatRow.AddRange([SymbolId.KnitColor1,
                                                    SymbolId.KnitColor2,
                                                    SymbolId.KnitColor3]);
                break;
            }
            case ModuleSubTypes.STW_McJac:
            case ModuleSubTypes.McJac:
            case ModuleSubTypes.EXZ_Static:
            case ModuleSubTypes.Block_outlining:
            case ModuleSubTypes.EXZ_Dynamic:
            case ModuleSubTypes.QuilterMcJac:
            case ModuleSubTypes.FixedColor:
            case ModuleSubTypes.MaskingCounter:
            case ModuleSubTypes.MultiWideningFormInternalUse:
            case ModuleSubTypes.WithSubKnitLayer:
            {
                kecErrorMessages[KECheckMessageKind.KEC_KeSubTypeNotSupported] =
                    new KEC_KeSubTypeNotSupportedMessage(Module.ModuleSubType.ToString(), null);
                result = false;
                break;
            }
            */
            /* other version (subtypes this version does not have):
            // This subtype is accepted with an empty list, so allowedSymbolsInRepeatRow becomes an
            // empty array.
            case ModuleSubTypes.StandardThreeLayersWithSearchOriginRow:
            {
                break;
            }
            */
            default:
            {
                kecErrorMessages[KECheckMessageKind.KEC_KeSubTypeNotSupported] =
                    new KEC_KeSubTypeNotSupportedMessage(Module.ModuleSubType.ToString(), null);

                result = false;
                break;
            }
        }

        // On failure allowedSymbolsInRepeatRow keeps the value CheckInternal set at the start of
        // the run.
        if (!result)
        {
            return false;
        }

        // On success the collected colours replace the allowed symbol set that later repeat row
        // checks use.
        allowedSymbolsInRepeatRow = possibleColorsInRepeatRow.ToArray();

        return true;
    }

    /// <summary>
    /// Scans design rows that are not empty or NA rows. Any needle whose front or rear action
    /// differs from Not is invalid, because design rows may not carry needle actions.
    /// </summary>
    private bool CheckNeedleActionInDesignRow()
    {
        bool result = true;

        foreach (IRowData row in Module.StateData.Rows)
        {
            if (row.IsDesignRow && !row.IsEmptyOrNANotRow)
            {
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActionOnFront);
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] needleActionOnRear);

                PhxSpan<int> needleActionSelectionSpan = PhxSpan<int>.Empty;

                // The rear buffer is indexed with the front buffer's length, so both buffers are
                // expected to be the same size.
                for (int needle = 0; needle < needleActionOnFront.Length; needle++)
                {
                    bool isInvalid = false;

                    if (needleActionOnFront[needle] != NeedleActionId.Not || needleActionOnRear[needle] != NeedleActionId.Not)
                    {
                        isInvalid = true;
                        result = false;
                    }

                    // Unlike the comb thread check, the span helper is called for every needle,
                    // valid or not. This way it sees every needle position in the row.
                    AdjustSelectionSpanOfMessage(ref needleActionSelectionSpan,
                                                 needleActionOnFront.Length - 1,
                                                 needle,
                                                 row.RowId,
                                                 isInvalid,
                                                 new KEC_NeedleActionInDesignRowMessage(this.Module.StateData, Array.Empty<string>(), null),
                                                 false);
                }
            }
        }

        return result;
    }

    #region check visual row

    /// <summary>
    /// Checks the function column of one tile inside the row range given by searchFromRowIndex and
    /// searchToRowIndex. A tile without a function column passes immediately.
    /// </summary>
    private bool CheckVisualRowsOfFunctionColumns(int searchFromRowIndex, int searchToRowIndex, KeTile actKeTile)
    {
        // only check when a function column is available
        if (!actKeTile.IsFunctionColumnAvailable)
        {
            return true;
        }

        bool result = true;

        // Each visual row range is walked from its first to its last row index, inclusive.
        foreach (var rowRange in Module.StateData.GetVisualRowRanges(searchFromRowIndex, searchToRowIndex))
        {
            int tmpRowIndex = rowRange.From;

            while (tmpRowIndex <= rowRange.To)
            {
                // Looks up the tile row with this row index. A row index with no tile row is
                // skipped.
                KeTile.RowData tmpRow = actKeTile.RowList.FirstOrDefault(a => a.RowIndex == tmpRowIndex);

                if (tmpRow != null)
                {
                    if (tmpRow.SymbolId == SymbolId.VisualkRowNoTechCarServ ||
                        tmpRow.SymbolId == SymbolId.VisualRowNoTechServ ||
                        tmpRow.SymbolId == SymbolId.VisualRowDummyStrongService)
                    {
                        // The three visual-row symbols are allowed only when the visual row range
                        // covers a single row. Example: a range 4 to 6 with such a symbol on row 5
                        // is reported, while a range 5 to 5 is not.
                        if (rowRange.From != rowRange.To)
                        {
                            IRowData visualRow = Module.StateData.Rows[tmpRowIndex];
                            // FromNeedle is treated as one-based, so FromNeedle - 1 gives the
                            // column index of the function column. Example: FromNeedle 1 selects
                            // column index 0.
                            uint needleId = Module.StateData.GetColumnByIndex(actKeTile.FromNeedle - 1).ColumnId;
                            (uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) pos = (needleId, visualRow.RowId, null);
                            string searchPointQuery = searchSyntaxGenerator.SearchPointById(needleId, visualRow.RowId);

                            // All invalid entries of this kind share one message. Each offending
                            // row adds its pin position and a point query at the function column.
                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidVisualRowEntry))
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_InvalidVisualRowEntry] = new KEC_InvalidVisualRowEntryMessage(Module.StateData, [searchPointQuery], [pos]);
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_InvalidVisualRowEntry].PinPositions.Add(pos);
                                kecErrorMessages[KECheckMessageKind.KEC_InvalidVisualRowEntry].SelectionQueries.Add(searchPointQuery);
                            }

                            result = false;
                        }
                    }
                }

                tmpRowIndex++;
            }
        }

        return result;
    }
    #endregion
    #endregion

}
