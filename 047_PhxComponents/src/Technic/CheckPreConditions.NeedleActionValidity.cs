using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Checks all preconditions in a state data object
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        #region Public functions

        /// <summary>
        /// Checks if the specified state has at least two needle actions parallel to each other and can be corrected automatically.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="fromRowIndex">The index of the start row.</param>
        /// <param name="toRowIndex">The index of the end row.</param>
        /// <returns>
        /// True, if there still exists parallel needle actions that could not be corrected.
        /// </returns>
        public bool CheckAndCorrectNps(ITechnicStateData? state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // A missing state is reported as still holding uncorrectable actions, while a missing
            // machine further down is reported as clean.
            if (state == null)
                return true;

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            var machine = state.FindMachineData();
            if (machine == null)
                return false;
            // Only machines with reclaiming or second stitch length need this correction; all
            // others report nothing left to correct.
            if (!machine.Attrib.System.IsReclaiming && !machine.Attrib.System.IsSecondStitchLength)
                return false;

            int nrOfNeedles = state.NrOfNeedles;

            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                //Front and Rear
                for (int frontRear = 1; frontRear <= 2; frontRear++)
                {
                    INeedleDataNeedleAction needleActions;
                    INeedleDataStitchLengthSecondRw stitchLengthSecondFormer;
                    Key16? naKey;

                    bool hasSecondStitchLengthSplit = false;
                    bool hasSecondStitchLengthKnitting = false;
                    bool hasSplitNP = false;

                    if (frontRear == 1)
                    {
                        needleActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        stitchLengthSecondFormer =
                            row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).
                                GetWriteable();
                        naKey = row.GetOrDefault<IControlDataStitchLengthSecondFront>(
                            ControlDataKind.StitchLengthSecondFront).Key;
                    }
                    else
                    {
                        needleActions = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                        stitchLengthSecondFormer =
                            row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).
                                GetWriteable();
                        naKey = row.GetOrDefault<IControlDataStitchLengthSecondRear>(
                            ControlDataKind.StitchLengthSecondRear).Key;
                    }

                    // Sides without a stitch-length-second key skip all correction, but the array
                    // is still written back below.
                    if (naKey != null && naKey != Key16.Empty)
                    {
                        //Vorversuch für NR ohne ic_ctl setzen, wenn NAs angelegt werden mit StitchLenghtSecond = 1, next row movement = 6
                        //ist ein gegensätzliches nadel einstich angelegt, so wird dieses setzen von ic_ctl gelöscht

                        for(int i = 0; i < nrOfNeedles;i++)
                        {
                            // Plain deliveries are ignored. Split deliveries are sorted by whether
                            // their entry is Short. Knitting, clearing and DTracking count only
                            // when Short. Any other action does not affect the flags.
                            switch(needleActions[i])
                            {
                                // case NeedleActionId.BackDelivery: (other version)
                                //    continue;
                                // case NeedleActionId.FrontDelivery: (other version)
                                //    continue;
                                // case NeedleActionId.FrontDelivery2ndSplit: (other version)
                                // case NeedleActionId.BackDelivery2ndSplit: (other version)
                                //    if (false /* stitchLengthSecondFormer[i] == StitchLengthSecondKind.Short: other version */)
                                //    {
                                //        hasSecondStitchLengthSplit = true;
                                //        continue;
                                //    }
                                //    else
                                //    {
                                //        hasSplitNP = true;
                                //        continue;
                                //    }
                                // case NeedleActionId.Knitting: (other version)
                                // case NeedleActionId.Clearing: (other version)
                                // case NeedleActionId.DTracking: (other version)
                                //    if (false /* stitchLengthSecondFormer[i] == StitchLengthSecondKind.Short: other version */)
                                //    {
                                //        hasSecondStitchLengthKnitting = true;
                                //    }
                                //    break;
                            }
                        }

                        //Wenn ein gegensätztliches NP angelegt wird, wir der Parameter für die andere NR auf Short gesetzt.
                        if(naKey.HasValue && naKey.Value == (Key16)1) 
                        {
                            // && binds tighter than ||, so this branch runs for a split conflict
                            // (split entries both Short and not Short) or for any knitting-type
                            // entry marked Short, whether or not a split conflict exists.
                            if (hasSplitNP && hasSecondStitchLengthSplit || hasSecondStitchLengthKnitting)
                            {
                                if (hasSecondStitchLengthKnitting)
                                {
                                    for (int i = 0; i < nrOfNeedles; i++)
                                    {
                                        switch (needleActions[i])
                                        {
                                            // case NeedleActionId.Knitting: (other version)
                                            // case NeedleActionId.DTracking: (other version)
                                            // case NeedleActionId.Clearing: (other version)
                                            //    break;
                                            default:
                                                continue;
                                        }
                                        // stitchLengthSecondFormer[i] = StitchLengthSecondKind.Standard; (other version: StitchLengthSecondKind holds no Standard value)
                                    }
                                }
                                if(hasSplitNP && hasSecondStitchLengthSplit)
                                {
                                    for (int i = 0; i < nrOfNeedles; i++)
                                    {
                                        // stitchLengthSecondFormer[i] = StitchLengthSecondKind.Standard; (other version: StitchLengthSecondKind holds no Standard value)
                                    }
                                    hasSecondStitchLengthSplit = false;
                                }
                            }

                            // The control parameter is removed unless a Short split entry
                            // survives. Example: a side with one Short split and one non-Short
                            // split is fully reset to Standard and loses its parameter, while a
                            // side with only Short splits keeps both its entries and the
                            // parameter.
                            if (!hasSecondStitchLengthSplit)
                            {
                                row.Set(frontRear == 1 ? ControlDataKind.StitchLengthSecondFront : ControlDataKind.StitchLengthSecondRear,
                                    null);
                            }
                        }
                        //Parameter ist gesetzt
                        else if (naKey != null && naKey.Value != Key16.Empty)
                        {
                            // Any two of the three flags together count as a conflict; && binds
                            // tighter than ||, so each pair is tested separately.
                            if (hasSecondStitchLengthKnitting && hasSplitNP || hasSplitNP && hasSecondStitchLengthSplit || hasSecondStitchLengthSplit && hasSecondStitchLengthKnitting)
                            {
                                // Only a split conflict without Short knitting raises the split
                                // entries that are still at the enum's zero value to Short;
                                // entries already set keep their value.
                                if(hasSplitNP && hasSecondStitchLengthSplit && !hasSecondStitchLengthKnitting)
                                {
                                    for (int i = 0; i < nrOfNeedles; i++)
                                    {
                                        var na = needleActions[i];
                                        if (false /* na == NeedleActionId.FrontDelivery2ndSplit: other version */ || false /* na == NeedleActionId.BackDelivery2ndSplit: other version */)
                                        {
                                            // Only the enum's zero value is replaced, so an
                                            // explicit Standard or Short set earlier is left
                                            // untouched.
                                            if (stitchLengthSecondFormer[i] == 0)
                                            {
                                                // stitchLengthSecondFormer[i] = StitchLengthSecondKind.Short; (other version: StitchLengthSecondKind holds no Short value)
                                            }
                                        }
                                    }
                                }
                                // Short on a knitting, clearing or DTracking needle wins over the
                                // split handling: the whole side is reset to Standard and its
                                // parameter removed.
                                if(hasSecondStitchLengthKnitting)
                                {
                                    for (int i = 0; i < nrOfNeedles; i++)
                                    {
                                        // stitchLengthSecondFormer[i] = StitchLengthSecondKind.Standard; (other version: StitchLengthSecondKind holds no Standard value)
                                    }


                                    row.Set(frontRear == 1 ? ControlDataKind.StitchLengthSecondFront : ControlDataKind.StitchLengthSecondRear,
                                        null);
                                }
                            }
                            else if(!(hasSecondStitchLengthKnitting | hasSecondStitchLengthSplit))
                            {
                                // Without any Short entry the parameter has nothing to apply to,
                                // so it is removed and the side is reset to Standard.
                                row.Set(frontRear == 1 ? ControlDataKind.StitchLengthSecondFront : ControlDataKind.StitchLengthSecondRear,
                                    null);

                                for(int i = 0; i < nrOfNeedles; i++)
                                {
                                    // stitchLengthSecondFormer[i] = StitchLengthSecondKind.Standard; (other version: StitchLengthSecondKind holds no Standard value)
                                }
                            }
                        }
                    }

                    // The writable array is stored back for every row and side, even when nothing
                    // in it changed.
                    if (frontRear == 1)
                    {
                        row.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFormer);
                    }
                    else
                    {
                        row.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondFormer);
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Checks the invalide needle actions.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="fromRowIndex">The index of the start row.</param>
        /// <param name="toRowIndex">The index of the end row.</param>
        /// <returns></returns>
        public bool CheckInvalideNeedleActions(IStateDataBase state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckInvalideNeedleActions(state, ref errorList, fromRowIndex, toRowIndex);
        }

        public bool CheckInvalideNeedleActions(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            //Wenn State..
            if (state is ITechnicStateData retState1)
            {
                //Wenn MessageSTate --> remove Message
                {
                    // Earlier results of this check are removed from the expanded state first, so
                    // messages from a previous run do not remain alongside the new ones.
                    CheckPreConditionsMessageKind[] msgToRemove = {
                        CheckPreConditionsMessageKind.PRE_InvalidNeedleActionWarning,
                        CheckPreConditionsMessageKind.PRE_InvalidNeedleActionError,
                };
                    foreach (var msg in msgToRemove)
                    {

                        // The message array is rebuilt only when a matching code is present.
                        if (retState1.EvidenceMessagesOfExpandedState.Any(a => a.MessageCode == (int)msg))
                        {
                            var evid = retState1.EvidenceMessagesOfExpandedState.ToList();
                            if (evid.RemoveAll(a => a.MessageCode == (int)msg) > 0)
                            {
                                retState1.EvidenceMessagesOfExpandedState = evid.ToArray();
                            }
                        }
                    }
                }
            }

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            //NZ gibt nadel an,übervorletztes Element zeigt immer nadel an wo NA Fehlplächrung
            //Nadel in RowData -> NA_Index -> NZ
            List<(int rowIndex, int na_Index)> lstPinPositionlist = new();

            //Über alle Rows iteriren 
            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                //Über alle NAs iteren
                //Messages erzeugen (row, na) ==> werden die Countmäßig gleich sein
                var rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

                // Rows racked backward are skipped entirely and never produce a message.
                if (false /* rackingValue.RackingRelationInstruction == RackingRelation.Backward: other version */)
                {
                    continue;
                }

                var needleActionsFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var needleActionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                var rackingRearValue = rackingValue.Value.GetValueOrDefault();

                for (int na_index_front = 0; na_index_front < state.NrOfNeedles; na_index_front++)
                {
                    // The rear needle facing a front needle is shifted by the racking value.
                    // Example: with racking 2, front needle 5 is compared with rear needle 3.
                    var na_index_rear = na_index_front - rackingRearValue;

                    //Die NA in der Front müssen dabei die Betrachtungsgrundlage sein
                    var naFront = needleActionsFront[na_index_front];

                    var naRear = needleActionsRear[na_index_rear];

                    // Front needles whose racked partner falls outside the needle bed are not
                    // compared.
                    if (na_index_rear < 0 || na_index_rear >= state.NrOfNeedles)
                    {
                        continue;
                    }

                    bool errorFound = false;

                    // A pair conflicts when either side delivers or splits while the opposite side
                    // performs an action. The check runs in both directions, but a pair is
                    // recorded only once.
                    if (IsDeliver(naFront) || IsSplitStitch(naFront))
                    {
                        //Frontnadel liefert ab
                        if (
                            IsNeedleAction(naRear)     //Gegenseitige Nadel strickt
                            )
                        {
                            errorFound = true;
                        }
                    }
                    if (IsDeliver(naRear) || IsSplitStitch(naRear))
                    {
                        if (
                            IsNeedleAction(naFront)     //Gegenseitige Nadel strickt
                         )
                        {
                            errorFound = true;
                        }
                    }

                    if (errorFound)
                    {
                        // Positions are stored per row and front needle index; they are merged
                        // into spans before the message is built.
                        lstPinPositionlist.Add((row.RowIndex, na_index_front));
                    }
                }
            }

            bool isError = false;

            //Wenn liste größer 0; Nadeln bereitstellen und für jede MesaageErzeugen
            if (lstPinPositionlist.Any())
            {
                var lstRowsSpans = MakePinPositionsToSpans(lstPinPositionlist);
                //querries erzeugen
                var lstQuerries = CreateQueriesForSpans(state, lstRowsSpans);

                //Wenn der Typ der Messagevalidierung des Kontextmenüs auf Warnung gesetzt ist, dann auch auf Warnung setzen
                bool typeOfMessageIsWarn = messageType.ContainsKey(PreConditions.DoCheckInvalidNeedleAction) && messageType[PreConditions.DoCheckInvalidNeedleAction] == PreConditionMessageType.ShowAsWarning;

                // Only one message is added for all conflicts. It is a warning only when the
                // check's message type is explicitly ShowAsWarning; a missing setting gives an
                // error.
                errorList.Add(!typeOfMessageIsWarn
                    ? new PRE_InvalidNeedleActionErrorMessage(state, lstQuerries, MakePinPositionsForMessage(state, lstRowsSpans, false))
                    : new PRE_InvalidNeedleActionWarningMessage(state, lstQuerries, MakePinPositionsForMessage(state, lstRowsSpans, false))
                    );

                // True is returned whether the message was added as an error or as a warning.
                isError = true;
            }

            return isError;

            bool IsDeliver(NeedleActionId naID)
            {
                switch (naID)
                {
                    // case NeedleActionId.Transfer: (other version)
                    // case NeedleActionId.TransferTuck: (other version)
                    // case NeedleActionId.TransferKnit: (other version)
                    // case NeedleActionId.TransferHold: (other version)
                    // case NeedleActionId.KnitDeliver: (other version)
                    // case NeedleActionId.TuckDeliver: (other version)
                    //    return true;
                    default:
                        return false;
                }
            }

            // BackDelivery is grouped with split stitches, so a rear-side back delivery facing an
            // active needle is flagged.
            bool IsSplitStitch(NeedleActionId naID)
            {
                switch (naID)
                {
                    // case NeedleActionId.BackDelivery: (other version)
                    case NeedleActionId.SplitStitch:
                        return true;
                    default:
                        return false;
                }
            }
        }

        // FrontDelivery counts as idle here, like Miss or Empty. Any action not listed counts
        // as active, so new action ids trigger conflicts by default.
        private static bool IsNeedleAction(NeedleActionId naID)
        {
            switch (naID)
            {
                case NeedleActionId.Not:
                // case NeedleActionId.Empty: (other version)
                case NeedleActionId.Float:
                // case NeedleActionId.Ignore: (other version)
                // case NeedleActionId.FrontDelivery: (other version)
                    return false;
                default:
                    return true;
            }
        }


        /// <summary>
        /// Checks the knit and wear knitting layer.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="fromRowIndex">The index of the start row.</param>
        /// <param name="toRowIndex">The index of the end row.</param>
        /// <returns></returns>
        public bool CheckKnitAndWearKnittingLayer(IStateDataBase state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckMissingKwKnittingLayer(state, ref errorList, fromRowIndex, toRowIndex);
        }


        /// <summary>
        /// Checks for missing KW knitting layers.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="fromRowIndex">The index of the start row.</param>
        /// <param name="toRowIndex">The index of the end row.</param>
        /// <returns>True, if missing KW layers found.</returns>
        public bool CheckMissingKwKnittingLayer(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Knit-and-wear layers are only required in Kg projects; other project kinds never
            // report missing layers.
            if (state.PatternProject.ProjectKind != PatternProjectKind.PatternKw)
            {
                return false;
            }

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            List<uint> lstRowIDs = new List<uint>();

            // All rows are scanned and filtered by index here, instead of using the row range.
            foreach (var row in state.Rows)
            {
                if (row.RowIndex >= fromRowIndex && row.RowIndex <= toRowIndex)
                {
                    var kwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

                    if (!kwLayer.KnittingLayer.HasValue)
                    {
                        // Row IDs are collected, not row indexes, because the search queries look
                        // rows up by ID.
                        lstRowIDs.Add(row.RowId);
                    }
                }
            }

            if (lstRowIDs.Any())
            {
                List<string> querries = new List<string>();
                List<(uint? PatSide, uint RowIndex, ControlDataKind? CdIndex)> lstrowAndControlDataKind = new();
                foreach (var rowID in lstRowIDs)
                {
                    querries.Add(searchSyntaxGenerator.SearchRowById(rowID));
                    // Each entry carries the row ID in the RowIndex position, pattern side 0 and
                    // no control data kind.
                    lstrowAndControlDataKind.Add((0, rowID, null));
                }

                errorList.Add(new PRE_MissingKwKnittingLayerMessage(state, querries, lstrowAndControlDataKind));
            }

            // True means at least one row in the range has no knitting layer set.
            return lstRowIDs.Any();
        }

        /// <summary>
        /// Checks the possible clamp after knit in conflict.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        public ClampDisabledAfterKnitInConflict ValidateKnitInKeForClampDisabledAfterKnitIn(
            IConfigurationData configuration,
            IModuleCollection keCollection,
            ITableRefSintralPrint tableSintralPrint,
            bool isTwoPieces = false,
            bool keChanged = false,
            bool twoPieceKeChanged = false
            )
        {
            ClampDisabledAfterKnitInConflict returnValue = ClampDisabledAfterKnitInConflict.None;


            // Any missing input is reported as a data access error before the knitting element is
            // inspected.
            if (configuration == null || keCollection == null || tableSintralPrint == null)
            {
                return ClampDisabledAfterKnitInConflict.DataAccessError;
            }


            //Davor:
            //Y-CROL,Y-CR0R ist checkbox is clamping disabled after knit in nicht angeklick
            // Und die KE kein(e) Sintral Referenz enthält


            //Ausgelagerte Config verwenden
            UnionKeKeyOrId knittingElement = isTwoPieces ? configuration.KnitInTwoPartsKe : configuration.KnitInOnePartKe;
            //Seit dem Release 4517 kann man die Ke löschen,deswegen auch den String-Empty-Wert für die validierung benötigt
            if (!knittingElement.IsEmpty)
            {
                ModuleRegionKind moduleRegionKind;
                // Outside Kg projects: Multigauge selects V2v2, or Z2z2 when mirrored. Other
                // technologies select region 0, or Z2 when mirrored. Without a technology, region
                // 0 is used and mirroring is ignored.
                if (configuration.PatternProject.ProjectKind != PatternProjectKind.PatternKw)
                {
                    moduleRegionKind = 0;
                    if (knittingElement.KnittingTechnology.HasValue)
                    {
                        if (false /* knittingElement.KnittingTechnology.Value == KnittingTechnology.Multigauge: other version */)
                        {
                            // moduleRegionKind = ModuleRegionKind.V2v2; (other version: no multigauge regions here)
                            if (knittingElement.MirrorKind == MirrorKind.Mirrored)
                            {
                                // moduleRegionKind = ModuleRegionKind.Z2z2; (other version: no multigauge regions here)
                            }
                        }
                        else
                        {
                            moduleRegionKind = 0;
                            if (knittingElement.MirrorKind == MirrorKind.Mirrored)
                            {
                                moduleRegionKind = ModuleRegionKind.RegionStandardRight;
                            }
                        }
                    }
                }
                else
                {
                    // other version: the Kw key-clamping regions (KwKeyClamping, KwKeyClamping2) have
                    // no region kind here, so the knit-in element of a Kw project is not looked up.
                    return returnValue;
                    //bei key-clamping muss auch der z2_cls Hash-Wert übergeben werden,
                    //da wir die Region direkt per Hash übergeben
                    // moduleRegionKind = ModuleRegionKind.KwKeyClamping;
                    // hier die Region fest initialisieren
                    // if (knittingElement.KnittingTechnology.HasValue)
                    // {
                    //     // In Kg projects the key-clamping region is always used; the mirrored
                    //     // variant is chosen only when a technology is set.
                    //     moduleRegionKind = ModuleRegionKind.KwKeyClamping;
                    //     if (knittingElement.MirrorKind == MirrorKind.Mirrored)
                    //     {
                    //         moduleRegionKind = ModuleRegionKind.KwKeyClamping2;
                    //     }
                    // }
                }

                //Modul-Region aus ke-Repo holen
                IModuleRegionHost host = null;
                // An element given by Id is resolved through the repository, following a link to
                // its target, and placed in a new host instance. An element given by Key is
                // searched among the hosts of the element collection.
                if (knittingElement.IsId)
                {
                    var repoItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(knittingElement.Id);
                    IRepositoryModule repoModule = null;
                    if (repoItem is IRepositoryLink repoLink)
                    {
                        repoModule = repoLink.TargetItem as IRepositoryModule;
                    }
                    else if (repoItem is IRepositoryModule repoModuleTemp)
                    {
                        repoModule = repoModuleTemp;
                    }
                    if (repoModule != null)
                    {
                        host = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                        host.Module = repoModule.ModuleData;
                    }
                }
                else
                {
                    host = keCollection.ModuleRegionHosts.FirstOrDefault(x => x.Module.Key.Key == knittingElement.Key.Key);
                }
                // When no host or module is found, the result stays None and no warning is raised.
                if (host?.Module != null)
                {
                    var moduleRegionData = host.GetRegionizedModule(moduleRegionKind);
                    if (moduleRegionData == null)
                    {
                        // A host without the requested region is treated as a data access error,
                        // unlike an unresolved host.
                        return ClampDisabledAfterKnitInConflict.DataAccessError;
                    }
                    bool containsCLS = false;


                    //Items mit Y-CR0L,Y-CR0R mit den Key´s aus der Config Ke
                    var itemskeys = tableSintralPrint.Where(x => (x.Command.Equals("Y-CR0L") || x.Command.Equals("Y-CR0R"))).Select(x => x.Key).ToArray();



                    //Wenn Items ungleich leer sind
                    if (itemskeys.Length > 0)
                    {
                        //für alle Rows--> ControlDataKind.SintralPrint == TabelReferenzen asl Key16[]
                        foreach (var row in moduleRegionData.StateData.Rows.Where(x => x.UsedControlData.Contains(ControlDataKind.SintralPrint)))
                        {
                            // Only rows that list SintralPrint among their used control data are
                            // checked. The search stops at the first row referencing a Y-CR0L or
                            // Y-CR0R table key.
                            if (row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys.Any(x => itemskeys.Contains(x)))
                            {
                                containsCLS = true;
                                break;
                            }
                        }
                    }



                    // A warning is raised only when the clamp setting and the element disagree:
                    // clamping disabled but no CLS reference, or clamping enabled but a CLS
                    // reference present. keChanged selects the KE-side or config-side variant of
                    // each warning.
                    if (configuration.IsClampingDisableAfterKnitIn && !containsCLS)
                    {
                        //Warnung
                        returnValue = keChanged ? ClampDisabledAfterKnitInConflict.KeWithSinEntrySelectedClampDisabled : ClampDisabledAfterKnitInConflict.ClampDisabledKeWithSinEntry;
                    }
                    else if (!configuration.IsClampingDisableAfterKnitIn & containsCLS)
                    {
                        //Warnung
                        returnValue = keChanged ? ClampDisabledAfterKnitInConflict.KeWithoutSinEntrySelectedClampEnabled : ClampDisabledAfterKnitInConflict.ClampEnabledKeWithoutSinEntry;
                    }
                }
            }
            // An empty knitting element, or one whose module cannot be found, ends here with None.
            return returnValue;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Gets the regionized knitting element.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="knittingElement">The knitting element.</param>
        /// <returns>A regionized knitting element.</returns>
        private IRegionizedModuleData? GetRegionizedKnittingElement(ITechnicStateData state, UnionKeKeyOrId knittingElement)
        {
            if (state == null)
            {
                return null;
            }

            if (knittingElement.IsEmpty)
            {
                return null;
            }

            // Region selection matches the non-Kg branch of the clamp validation. Without a
            // knitting technology, region 0 is used and mirroring is ignored.
            ModuleRegionKind moduleRegionKind = 0;
            if (knittingElement.KnittingTechnology.HasValue)
            {
                if (false /* knittingElement.KnittingTechnology.Value == KnittingTechnology.Multigauge: other version */)
                {
                    // moduleRegionKind = (knittingElement.MirrorKind == MirrorKind.Mirrored) ? ModuleRegionKind.Z2z2 : ModuleRegionKind.V2v2; (other version: no multigauge regions here)
                }
                else
                {
                    moduleRegionKind = (knittingElement.MirrorKind == MirrorKind.Mirrored) ? ModuleRegionKind.RegionStandardRight : 0;
                }
            }

            IModuleRegionHost? host = null;
            if (knittingElement.IsId)
            {
                var repoItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(knittingElement.Id);
                IRepositoryModule? repoModule = null;
                if (repoItem is IRepositoryLink repoLink)
                {
                    repoModule = repoLink.TargetItem as IRepositoryModule;
                }
                else if (repoItem is IRepositoryModule repoModuleTemp)
                {
                    repoModule = repoModuleTemp;
                }
                if (repoModule != null)
                {
                    host = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                    host.Module = repoModule.ModuleData;
                }
            }
            else
            {
                // Key-based elements are looked up among the module hosts of the state's own
                // module presenter.
                host = state.FindModulesDataPresenter().ModuleRegionHosts.FirstOrDefault(x => x.Module.Key.Key == knittingElement.Key.Key);
            }
            // Null is returned for a missing state, an empty element, an unresolved host or a
            // missing region, so callers cannot tell these cases apart.
            if (host?.Module == null)
            {
                return null;
            }

            var moduleRegion = host.GetRegionizedModule(moduleRegionKind);
            if (moduleRegion == null)
            {
                return null;
            }

            return moduleRegion;
        }
        #endregion
    }
}
