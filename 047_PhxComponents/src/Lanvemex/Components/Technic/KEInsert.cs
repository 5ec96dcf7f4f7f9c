/*
 * Renumbers the visual rows of a knitting state, looks up module types and subtypes for module
 * keys, moves matching form-module keys within a visual row onto needles that carry colour, and
 * inserts attribute or data-mask data from module states into destination states.
 * CheckAndStraighteningFormsymbols classifies each key through GetKnittingElementType and, on
 * autarc machines, uses IsCarriageDirectionAutarc to exclude rows from receiving keys. InsertTo
 * works in three steps. It first calculates the positions for every entry, then copies needle data
 * and control data for each position. Last, it fills the default positions from a blank one-row
 * state and deletes the destination rows that end up empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    partial class KEInsert : IKEInsert
    {
        /// <summary>
        /// Umnummerieren der Zeilen.
        /// </summary>
        /// <param name="state">statedata</param>
        /// <param name="fromRowIndex">Die Zeilennummern werden ab Zeilenindex neu berechnet.</param>
        /// <param name="isSevereMode">
        /// Merkmalzeilen werden direkt bearbeitet. (Bearbeiten von Zeilennummern in 2KE-Proj. kann 
        /// dazu führen, dass in einem Modul Merkmalzeilen nicht mehr von durchgängigen Modulen getrennt sind).
        /// </param>
        public void UpdateVisualRowNumbers(IStateDataBase state, int fromRowIndex, bool isSevereMode = true)
        {
            // When true, a row that starts a new visual number may be marked as a design row. See
            // the IsDesignRow handling at the end of the loop.
            bool useDesignRow = false;

            // Returns without change for a null state, a negative start index, or any state kind
            // other than Technic, KnittingElement or ModuleArrangement.
            if (null == state || 0 > fromRowIndex || (true /* other version: (StateKind)StateKind.Order != state.StateKind */ &&
                (StateKind)StateKind.Technic != state.StateKind && (StateKind)StateKind.KnittingElement != state.StateKind &&
                (StateKind)StateKind.ModuleArrangement != state.StateKind))
            {
                return;
            }

            // Technic and ModuleArrangement states renumber themselves. Only knitting-element
            // states take the detailed path below, which treats attribute, insert and overwrite
            // rows specially.
            if ((StateKind)StateKind.KnittingElement != state.StateKind)
            {
                state.UpdateVisualRowNumbers(fromRowIndex);
                return;
            }

            // A knitting-element state that is not module state data is left unchanged.
            IModuleStateData moduleState = state as IModuleStateData;

            if (null == moduleState)
            {
                return;
            }

            // Bei diesen Modulen wird komplett neu nummeriert.
            if (false /* other version: (ModuleTypes)ModuleTypes.Subsystem == moduleState.Module.ModuleType */
                || false /* other version: (ModuleTypes)ModuleTypes.ControlModule == moduleState.Module.ModuleType */)
            {
                moduleState.UpdateVisualRowNumbers(fromRowIndex);
                return;
            }

            if (false /* other version: (ModuleTypes)ModuleTypes.MergePriorityModule == moduleState.Module.ModuleType */)
            {
                useDesignRow = true;
            }

            // Counting resumes from the visual number the start row already has. A missing row
            // yields 0.
            int cur = state.GetRowByIndex(fromRowIndex)?.VisualRowNumber ?? 0;

            // Starting from the first row, numbering restarts unless that row already shows 1. For
            // example, a first row numbered 5 sets cur to 0, so it becomes 1, while a first row
            // numbered 1 keeps 1.
            if (0 >= fromRowIndex && 1 != cur)
            {
                cur = 0;
            }

            int lastVisible = cur;

            // A lastVisible of -1 means no visual group is open, so the next row always counts as
            // a new group and advances cur.
            if (0 == cur)
            {
                lastVisible = -1;
            }

            // Counts the overwrite rows within the current visual group. A second one in the same
            // group forces a new number.
            int overWriteCounter = 0;

            foreach (IRowData rowData in state.Rows)
            {
                // Rows before the start index keep their numbers.
                if (rowData.RowIndex < fromRowIndex) continue;

                bool widenModule = false;
                bool isRowOverWriteOrRowOverwriteRef = rowData.IsExecuteRowOverwriteOrRowOverwriteRef();

                if (isRowOverWriteOrRowOverwriteRef)
                {
                    overWriteCounter += 1;
                }

                // While a group is open, an insert row takes its own old number as the group key.
                // It therefore compares equal below and shares the current number instead of
                // advancing it.
                if (-1 != lastVisible)
                {
                    if (rowData.IsExecuteRowInsert() || rowData.IsInsertModeWithRowOffset())
                    {
                        lastVisible = rowData.VisualRowNumber;
                    }
                }

                // Attribute, search and repeat rows are handled alike. In severe mode each of them
                // gets a number of its own and never shares one with a neighbour.
                bool isAttributeRow = (rowData.IsAttributeRow() || rowData.IsSearchRow() || rowData.IsRepeatRow());

                // A changed old number starts a new visual row: cur advances by one, and the
                // overwrite count restarts at 1 for an overwrite row, else at 0. For example, old
                // numbers 1,1,2 from index 0 stay 1,1,2.
                if (rowData.VisualRowNumber != lastVisible)
                {
                    overWriteCounter = isRowOverWriteOrRowOverwriteRef ? 1 : 0;
                    lastVisible = rowData.VisualRowNumber;
                    cur += 1;

                    // Closing the group after an attribute row forces the following row onto a new
                    // number.
                    if (isSevereMode && isAttributeRow)
                    {
                        lastVisible = -1;
                    }

                    widenModule = useDesignRow;
                }
                else
                {
                    // An attribute row that shares its old number with the previous row still gets
                    // a new number. The exception is the start row itself, whose number was
                    // already taken as cur.
                    if (isSevereMode && isAttributeRow)
                    {
                        if (rowData.RowIndex > fromRowIndex)
                        {
                            cur += 1;
                        }

                        lastVisible = -1;
                    }

                    // Handles a further overwrite row in one group. For example, two overwrite
                    // rows that both had number 4, reached with cur at 3, become 4 and 5.
                    if (overWriteCounter > 1)
                    {
                        cur += 1;
                        widenModule = useDesignRow;
                    }
                }

                // Clamping to 1 lets every further overwrite row in the same group also trigger a
                // new number.
                if (overWriteCounter > 1)
                {
                    overWriteCounter = 1;
                }

                rowData.VisualRowNumber = cur;

                // Attribute rows are never design rows. Other rows keep the design flag only where
                // widenModule is set; otherwise it is cleared.
                if (isAttributeRow)
                {
                    rowData.IsDesignRow = false;
                }
                else if (rowData.IsDesignRow && !widenModule)
                {
                    rowData.IsDesignRow = false;
                }
                else if (!rowData.IsDesignRow && widenModule)
                {
                    // don't change the IsDesignRow flag if there is no complete empty line
                    // if you change the IsDesignRow flag without any datas
                    // you will produce a spurious empty line at the end of the MergePriorityModule/Consolidation 
                    // first step - get all needle data one by one on one row -> every needle can has design or there should be one complete empty row -> then we don't change
                    // then we have to check if exist a complete empty row
                    // if not then we change the design row to false for non empty rows and true for a complete empty row
                    if (rowData.GetOrDefault<INeedleDataSymbolId>((NeedleDataKind)NeedleDataKind.SymbolId).Occurrences
                            .Any(a => a != SymbolId.None) || !useDesignRow)
                    {
                        rowData.IsDesignRow = true;
                    }
                }
            }
        }

        /// <summary>
        /// fetch KE type from state or from project
        /// </summary>
        public ModuleTypes GetKnittingElementType(IModuleCollection keCollection, IStateDataBase stateData, ISinglePatternData singlePattern, KeKey16 key)
        {
            // An empty key has no type. Otherwise the first non-null source answers, in this
            // order: the given collection, the state's module presenter, then the pattern's
            // project module collection. With no source given, the result is Undefined.
            if (KeKey16.Empty.Key == key.Key) return ModuleTypes.Undefined;

            if (null != keCollection) return keCollection.GetModuleType(key);

            if (null != stateData) return stateData.FindModulesDataPresenter().GetModuleType(key);

            if (null != singlePattern) return singlePattern.Order.PatternCollection.PatternProject.ModuleCollection.GetModuleType(key);

            return ModuleTypes.Undefined;
        }

        /// <summary>
        /// fetch KE subtype from state or from project
        /// </summary>
        public ModuleSubTypes GetKnittingElementSubTypes(IModuleCollection keCollection, IStateDataBase stateData, ISinglePatternData singlePattern, KeKey16 key)
        {
            // Uses the same lookup order as GetKnittingElementType. A key without a regionized
            // module yields Undefined.
            if (KeKey16.Empty.Key == key.Key) return ModuleSubTypes.Undefined;

            if (null != keCollection) return keCollection.GetRegionizedModule(key)?.ModuleSubType ?? ModuleSubTypes.Undefined;

            if (null != stateData) return stateData.FindModulesDataPresenter().GetRegionizedModule(key)?.ModuleSubType ?? ModuleSubTypes.Undefined;

            if (null != singlePattern) return singlePattern.Order.PatternCollection.PatternProject.ModuleCollection.GetRegionizedModule(key)?.ModuleSubType ?? ModuleSubTypes.Undefined;

            return ModuleSubTypes.Undefined;
        }

        /// <summary>
        /// Check and straighten all form-symbols including mirrored and move the rest of moduleojects to the rear side
        /// </summary>
        public void CheckAndStraighteningFormsymbols(IStateDataBase stateData, IList<IRowData> theRows, ModuleTypes elementTypes)
        {
            // Nothing happens for missing or empty rows, an Undefined type filter or a null state.
            if (null == theRows || !theRows.Any() || (ModuleTypes)ModuleTypes.Undefined == elementTypes || null == stateData) return;

            // The project collection is used only on machines whose YC type is autarc. Otherwise
            // keCollection stays null and GetKnittingElementType falls back to the state's module
            // presenter.
            bool isCarriageDirectionAutarc = stateData.FindMachineData()?.Attrib?.SupportedYc.IsYcTypeAutarc ?? false;
            IPatternProjectData project = isCarriageDirectionAutarc ? stateData.PatternProject : null;
            IModuleCollection keCollection = project?.ModuleCollection;
            // Rows are sorted from the highest row index down and then grouped by visual row
            // number. GroupBy keeps that order inside each group, so within a visual row the
            // highest-indexed row is visited first.
            IEnumerable<IGrouping<int, IRowData>> zwOrder = theRows.OrderByDescending(d => d.RowIndex).GroupBy(g => g.VisualRowNumber);
            // Holds one buffered key per needle. The buffer is reused for every visual row and
            // cleared at the start of each.
            KeKey16[] overWriteModules = new KeKey16[stateData.NrOfNeedles];

            foreach (var visModule in zwOrder)
            {
                // first - get all moulde elements one by one on one row 
                // ignore other modules
                for (int i = 0; i < stateData.NrOfNeedles; i++)
                {
                    overWriteModules[i].Key = KeKey16.Empty.Key; // clear
                }

                bool hit = false;
                // This first pass removes every key whose type shares a flag with elementTypes and
                // buffers it by needle. If two rows of the group hold such keys on one needle, the
                // buffer keeps the one visited later.
                foreach (var oneRow in visModule)
                {
                    bool needReplace = false;
                    INeedleDataFormModuleKeyRw fm = oneRow.GetOrDefault<INeedleDataFormModuleKey>((NeedleDataKind)NeedleDataKind.FormModuleKey).GetWriteable();
                    for (int i = 0; i < stateData.NrOfNeedles; i++)
                    {
                        if (KeKey16.Empty.Key != fm[i].Key)
                        {
                            ModuleTypes foundElemType = GetKnittingElementType(keCollection, stateData, null, fm[i]);
                            if ((foundElemType & elementTypes) != ModuleTypes.Undefined)
                            {
                                overWriteModules[i].Key = fm[i].Key;
                                fm[i] = KeKey16.Empty;
                                needReplace = true;
                                hit = true;
                            }
                        }
                    }
                    // The key data is written back only when at least one key was cleared.
                    if (needReplace)
                    {
                        oneRow.Set((NeedleDataKind)NeedleDataKind.FormModuleKey, fm);
                    }
                }

                // swap 
                if (hit)
                {
                    // foreach row in this visibleRow
                    foreach (var oneRow in visModule)
                    {
                        // This second pass runs in the same order. It puts each buffered key on
                        // the first row that has a front or rear colour on that needle and then
                        // empties the buffer slot, so each key is placed once. Keys that find no
                        // coloured position in the group are not put back.
                        bool needReplace = false;
                        // ignore other modules
                        if (isCarriageDirectionAutarc)
                        {
                            IControlDataCarriageDirection carriageDirection = oneRow.GetOrDefault<IControlDataCarriageDirection>((ControlDataKind)ControlDataKind.CarriageDirection);
                            IControlDataYpi controlDataYpi = oneRow.GetOrDefault<IControlDataYpi>((ControlDataKind)ControlDataKind.Ypi);

                            // On autarc machines, rows whose own carriage-direction or YPI data
                            // count as autarc receive no keys.
                            if (IsCarriageDirectionAutarc(project, carriageDirection, controlDataYpi))
                            {
                                continue;
                            }
                        }

                        INeedleDataFormModuleKeyRw fm = oneRow.GetOrDefault<INeedleDataFormModuleKey>((NeedleDataKind)NeedleDataKind.FormModuleKey).GetWriteable();
                        INeedleDataColorIndexFrontRw clF = oneRow.GetOrDefault<INeedleDataColorIndexFront>((NeedleDataKind)NeedleDataKind.ColorIndexFront).GetWriteable();
                        INeedleDataColorIndexRearRw clR = oneRow.GetOrDefault<INeedleDataColorIndexRear>((NeedleDataKind)NeedleDataKind.ColorIndexRear).GetWriteable();
                        for (int i = 0; i < stateData.NrOfNeedles; i++)
                        {
                            // we have collected module bricks from the visibleRow
                            if (KeKey16.Empty.Key != overWriteModules[i].Key)
                            {
                                // swap only if position holds a color
                                if (KeKey16.Empty.Key != clF[i].Key || KeKey16.Empty.Key != clR[i].Key)
                                {
                                    fm[i] = overWriteModules[i];
                                    overWriteModules[i] = KeKey16.Empty;
                                    needReplace = true;
                                }
                            }
                        }
                        if (needReplace)
                        {
                            oneRow.Set((NeedleDataKind)NeedleDataKind.FormModuleKey, fm);
                        }

                        // Stops once every buffered key has been placed.
                        if (!overWriteModules.Any(i => KeKey16.Empty.Key != i.Key)) break;
                    }
                }
            }
        }

        /// <summary>
        /// Lässt nicht zu, dass die Flanken von Wendemodulen an den unteren Rand verschoben werden.
        /// </summary>
        public bool IsCarriageDirectionAutarc(IPatternProjectData patternProject, IControlDataCarriageDirection carriageDirection, IControlDataYpi controlDataYpi)
        {
            // A null carriage direction skips this check.
            if (null != carriageDirection
                && (false /* other version: CarriageDirection.AutarcRight == carriageDirection.CarriageDirectionInstruction */
                || false /* other version: CarriageDirection.AutarcLeft == carriageDirection.CarriageDirectionInstruction */)
                )
            {
                return true;
            }

            // This check needs both YPI data and an instruction. When neither check returns true,
            // the result is false.
            if (null != controlDataYpi && null != controlDataYpi.YpiInstruction
                && (false /* other version: YpiInstructionKind.SettingYpi07InFront2Back == controlDataYpi.YpiInstruction
                || YpiInstructionKind.SettingYpi21Advanced2Mitnehmer == controlDataYpi.YpiInstruction
                || YpiInstructionKind.SettingYpi22Advanced2BackE == controlDataYpi.YpiInstruction
                || YpiInstructionKind.SettingYpi23Advanced2BacktE == controlDataYpi.YpiInstruction
                || YpiInstructionKind.SettingYpi25Advanced2LI == controlDataYpi.YpiInstruction */))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Template-Methode zum Einfügen von Attributzeilen/Datenmasken bzw. Binärcodierter Musterzeilen.
        /// </summary>
        /// <param name="ikeListData">IKEIStruct-Liste</param>
        /// <param name="insertCount">Anzahl der zeilen</param>
        /// <param name="dataKindMask">Einzufügender Datentyp vom App-Typ NeedleDataKind</param>
        protected void InsertTo(List<IKEIStruct> ikeListData, int insertCount, NeedleDataKind dataKindMask)
        {
            // A null list inserts nothing.
            if (null == ikeListData)
            {
                return; // Errorfall - keine Datenstrukur!
            }

            // Positions are calculated for all entries before the first insertion changes any
            // destination state.
            foreach (var ikeLd in ikeListData)
            {
                CalculateKEIPositions(ikeLd);
            }

            foreach (var ikeLd in ikeListData)
            {
                // Each position copies the masked span of needle data from the module state into
                // the destination, then copies the control data of the source row onto the
                // destination row.
                foreach (var kei in ikeLd.KEIPosInsert)
                {
                    // Attribut/Datenmaske in NeedleData einfügen
                    InsertTo(ikeLd.KEStateData, ikeLd.DestStateData, kei.XYFrom, kei.XYTo, kei.SpanLength, insertCount,
                        dataKindMask, false, false, EdgingType.Exact, false);

                    // Control data are copied without changing PPI.
                    bool changePPI = false;
                    // When destIsKA is set, cDK is not refreshed here and keeps its current value.
                    if (!destIsKA)
                    {
                        // Holen der Verwendeten verwendeten Controldaten
                        cDK = ikeLd.KEStateData.GetRowByIndex(kei.XYFrom.Y).UsedControlData;
                    }
                    
                    InsertControlDataTo(ikeLd.KEStateData, ikeLd.DestStateData, kei.XYFrom.Y, kei.XYTo.Y, cDK, true, false, changePPI, false);
                } // komplettes KEI-Kapitel

                // Default positions are filled from a blank state with the same needle count
                // instead of from the module's own rows.
                if (0 < ikeLd.DefKEIPosInsert.Count())
                {
                    IStateDataBase defSdata = null;
                    IModuleData kem = ikeLd.KEStateData as IModuleData;
                    bool isSettedETTM = false;

                    // A new one-row module of the same module type, or a new one-row arrangement,
                    // serves as the blank source, with undo turned off. States of any other kind
                    // skip the default positions.
                    if (null != kem)
                    {
                        IModuleData kemNew = (IModuleData) DependencyInjectionFactory.GetInstance<IModuleData>(kem.ModuleType);
                        kemNew.Create(ikeLd.KEStateData.NrOfNeedles, 1, KnittingTechnology.AllNeedles);
                        kemNew.StateData.IsUndoAbility = false;
                        isSettedETTM = true;
                        defSdata = kemNew.StateData;
                    }
                    else if (ikeLd.KEStateData is IModuleArrangementStateData arrangement)
                    {
                        IModuleArrangementData arrangementNew = (IModuleArrangementData)DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
                        arrangementNew.Create(ikeLd.KEStateData.NrOfNeedles, 1);
                        arrangementNew.StateData.IsUndoAbility = false;
                        isSettedETTM = true;
                        defSdata = arrangementNew.StateData;
                    }

                    if (isSettedETTM)
                    {
                        // Collects the destination row indices that received blank data, so that
                        // rows which end up empty can be removed.
                        List<int> visyEndList = new List<int>();
                        if (!destIsKA)
                        {
                            foreach (var kei in ikeLd.DefKEIPosInsert)
                            {
                                // Attribute/Datenmaske in NeedleData einfügen
                                InsertTo(defSdata, ikeLd.DestStateData, kei.XYFrom, kei.XYTo, kei.SpanLength, insertCount,
                                    dataKindMask, false, false, EdgingType.Exact, false);
                                visyEndList.Add(kei.XYTo.Y);
                            } // komplettes KEI-Kapitel
                        }

                        // Only the collected rows that are now completely empty are removed from
                        // the destination. When destIsKA is set the list stays empty and nothing
                        // is removed.
                        List<IRowData> eraseRowList =
                            visyEndList.Where(n => ikeLd.DestStateData.GetRowByIndex(n).IsEmptyRow)
                                .Select(item => ikeLd.DestStateData.GetRowByIndex(item)).ToList();
                        ikeLd.DestStateData.RemoveRows(eraseRowList);
                    }
                }
            }
        }
    }
}
