/*
 * Keeps the project-level feeder tables TableSfo and TableSfoInit, and each order's YC and group
 * tables, in line with two things: which SFO index keys the patterns' technic rows switch to, and
 * which groups their used YCs carry. UpdateTableSfo is the central rebuild. Private scanners
 * collect usage, table items and per-pattern nodes are marked or created, and the two RemoveUnused
 * passes then prune whatever the scan no longer reaches. The group, model and comment setters edit
 * order tables and then call UpdateTableSfo. ChangingFournisseurTechnology remaps models, groups
 * and CAL instructions for a new feed wheel type, prunes both tables and refreshes the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business
{
    /// <summary>
    /// Has no fields of its own. Every method reads and writes only the project data passed in,
    /// plus the translation manager, message box and view service it calls directly.
    /// </summary>
    internal class Fournisseur : IFournisseur
    {
        /// <summary>
        /// Rebuilds the usage flags and contents of TableSfo and TableSfoInit from the current
        /// patterns. Usage is gathered first. All SFO items are then reset, and used (index, group)
        /// pairs are marked or created together with their nodes. Init items are reset except group
        /// 0 and then marked by group. Only after all of that do the two removal passes delete
        /// whatever is still unreached.
        /// </summary>
        public void UpdateTableSfo(IPatternProjectData patternProjectData)
        {
            // Without a project or pattern collection there is nothing to scan, so both tables are
            // left exactly as they are.
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            // With no active feed wheel type, every item is only flagged unused. The method
            // returns before any scan, creation or removal, so all items and their settings stay
            // in the tables.
            if (patternProjectData.PatternCollection.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() ==
                FeedWheelType.None)
            {
                foreach (ITableItemRefSfo tableItemRefSfo in patternProjectData.TableSfo)
                {
                    tableItemRefSfo.IsUsed = false;
                }

                foreach (ITableItemRefSfoInit tableItemRefSfoinit in patternProjectData.TableSfoInit)
                {
                    tableItemRefSfoinit.IsUsed = false;
                }

                return;
            }

            // Any order with a RecolorSlimState aborts the whole update after a single warning.
            // Nothing in either table is changed, not even the flags.
            foreach (IOrderData orderData in patternProjectData.PatternCollection.Orders)
            {
                if (orderData.RecolorSlimState != null)
                {
                    string caption = TranslationManager.Translation["ModifyFournisseurSetupDataNotPossibleWhileFctYcIsActivTitle"].ToString();
                    string message = TranslationManager.Translation["ModifyFournisseurSetupDataNotPossibleWhileFctYcIsActivContent"].ToString();
                    PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // Maps each SFO index key to (group, single pattern) pairs, where the pattern is null
            // when the index and group occur in every single pattern. Example: index 2 with [(5,
            // null), (7, patternB)] means group 5 is shared by all patterns, while group 7 gets a
            // node for patternB only.
            IDictionary<Key16, List<ValueTuple<Key16, ISinglePatternData>>> usedSfoIsAndGroupData =
                GetUsedSfoIsAndGroupData(patternProjectData);

            ITableRefSfo tableItemRefSfoSeries = patternProjectData.TableSfo;
            // Supplies the color for newly created SFO items, looked up by the same index key.
            ITableRefFournisseurIndex tableItemRefSfoIndex = patternProjectData.TableFournisseurIndex;

            //alle reset
            foreach (ITableItemRefSfo tableItemRefSfo in tableItemRefSfoSeries)
            {
                // Flags are cleared first so that only the pairs found in the scan are flagged
                // used again below.
                tableItemRefSfo.IsUsed = false;
            }

            //überschreiben mit den belegten
            foreach (KeyValuePair<Key16, List<ValueTuple<Key16, ISinglePatternData>>> entry in usedSfoIsAndGroupData)
            {
                foreach (ValueTuple<Key16, ISinglePatternData> groupContent in entry.Value)
                {
                    // An SFO item is identified by the pair of index key and group key, compared
                    // by their inner Key values. The same index with two groups therefore yields
                    // two separate items.
                    ITableItemRefSfo itemForValue =
                        tableItemRefSfoSeries.FirstOrDefault(s =>
                            s.TableFournisseurIndexKey.Key == entry.Key.Key && s.FournisseurGroup.Key == groupContent.Item1.Key);
                    if (itemForValue == null)
                    {
                        // New items take the next free key from the table itself and are flagged
                        // used at once.
                        itemForValue = tableItemRefSfoSeries.CreateItem();
                        itemForValue.Key = tableItemRefSfoSeries.GetNextFreeKey();
                        itemForValue.TableFournisseurIndexKey = entry.Key;
                        itemForValue.FournisseurGroup = groupContent.Item1;
                        itemForValue.IsUsed = true;
                        // Color is copied only on creation. An existing item keeps its color even
                        // if the index entry's color has since changed, and an index key missing
                        // from the index table leaves the color as CreateItem set it.
                        if (tableItemRefSfoIndex.ContainsKey(itemForValue.TableFournisseurIndexKey))
                        {
                            itemForValue.ItemColor = tableItemRefSfoIndex[itemForValue.TableFournisseurIndexKey].ItemColor;
                        }

                        tableItemRefSfoSeries.Add(itemForValue);
                    }
                    else
                    {
                        itemForValue.IsUsed = true;
                    }

                    // A null pattern marks a pair shared by all patterns, which gets no node.
                    // Otherwise one node per single pattern is kept under the item, matched by the
                    // inner key, so repeated updates do not add a second node for a pattern
                    // already listed.
                    if (groupContent.Item2 != null)
                    {
                        ITableItemRefNodeSfo ycPatternNode = itemForValue.Nodes.FirstOrDefault(s =>
                            s.SinglePatternKey.Key == groupContent.Item2.Key.Key);
                        if (ycPatternNode == null)
                        {
                            // The node is created from the pattern's key, which is what the
                            // SinglePatternKey lookup above matches on the next update.
                            ycPatternNode = itemForValue.CreateNode(groupContent.Item2.Key);

                            itemForValue.AddNode(ycPatternNode);
                        }
                    }
                }
            }

            // The same two steps for the init table, but init items are keyed by group alone.
            // Every SFO index that uses, say, group 5 therefore maps onto the single init item for
            // group 5.
            ITableRefSfoInit tableItemRefSfoInitSeries = patternProjectData.TableSfoInit;

            foreach (ITableItemRefSfoInit tableItemRefSfo in tableItemRefSfoInitSeries)
            {
                //Init SFOs werden immer angezeigt, da sie nicht von den gewählten Garnträgern abhängen sondern vom FSRec
                if (tableItemRefSfo.FournisseurGroup.Key == 0)
                {
                    tableItemRefSfo.IsUsed = true;
                }
                else
                {
                    tableItemRefSfo.IsUsed = false;
                }
            }

            foreach (KeyValuePair<Key16, List<ValueTuple<Key16, ISinglePatternData>>> entry in usedSfoIsAndGroupData)
            {
                foreach (ValueTuple<Key16, ISinglePatternData> groupContent in entry.Value)
                {
                    // Lookup by group only; the index key of the entry plays no role for init
                    // items.
                    ITableItemRefSfoInit itemForValue =
                        tableItemRefSfoInitSeries.FirstOrDefault(i => i.FournisseurGroup.Key == groupContent.Item1.Key);
                    if (itemForValue == null)
                    {
                        itemForValue = tableItemRefSfoInitSeries.CreateItem();
                        itemForValue.Key = tableItemRefSfoInitSeries.GetNextFreeKey();
                        itemForValue.FournisseurGroup = groupContent.Item1;
                        itemForValue.IsUsed = true;
                        tableItemRefSfoInitSeries.Add(itemForValue);
                    }
                    else
                    {
                        itemForValue.IsUsed = true;
                    }

                    // Nodes on init items are matched per pattern in the same way as on SFO items.
                    if (groupContent.Item2 != null)
                    {
                        ITableItemRefNodeSfoInit ycPatternNode = itemForValue.Nodes.FirstOrDefault(s =>
                            s.SinglePatternKey.Key == groupContent.Item2.Key.Key);
                        if (ycPatternNode == null)
                        {
                            ycPatternNode = itemForValue.CreateNode(groupContent.Item2.Key);

                            itemForValue.AddNode(ycPatternNode);
                        }
                    }
                }
            }

            // Passing null collects the groups of used YCs from every order. A group thus gets an
            // init item even when no technic row switches to any SFO index. Unlike the loops
            // above, this step adds no nodes.
            IList<Key16> usedGroups = GetGroupsOfUsedYc(patternProjectData, null);
            foreach (Key16 groupNr in usedGroups)
            {
                ITableItemRefSfoInit itemForValue =
                    tableItemRefSfoInitSeries.FirstOrDefault(i => i.FournisseurGroup.Key == groupNr.Key);
                if (itemForValue == null)
                {
                    itemForValue = tableItemRefSfoInitSeries.CreateItem();
                    itemForValue.Key = tableItemRefSfoInitSeries.GetNextFreeKey();
                    itemForValue.IsUsed = true;
                    itemForValue.FournisseurGroup = groupNr;
                    tableItemRefSfoInitSeries.Add(itemForValue);
                }
                else
                {
                    itemForValue.IsUsed = true;
                }
            }

            // Both removal passes recompute usage on their own and set IsUsed to true on every
            // item they keep. Afterwards each item left in either table is flagged used, so the
            // flags set above matter mainly for which items and nodes get created.
            RemoveUnusedItemsInTableSfoI(patternProjectData);
            RemoveUnusedItemsInTableSfoINIT(patternProjectData);
        }

        /// <summary>
        /// Deletes every TableSfo item whose (index key, group key) pair is not produced by
        /// GetUsedSfoIsAndGroups, and flags the rest used. It is public, so it can also run on its
        /// own, as ChangingFournisseurTechnology does after remapping groups.
        /// </summary>
        public void RemoveUnusedItemsInTableSfoI(IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            ITableRefSfo tableItemRefSfoSeries = patternProjectData.TableSfo;
            // This scan relates all SFO indexes of an order to all relevant YCs of that order,
            // which can differ from the per-pattern data UpdateTableSfo builds items from. An item
            // created there survives only if this scan yields its pair too.
            IDictionary<Key16, List<Key16>> usedSfoIsAndGroupData =
                GetUsedSfoIsAndGroups(patternProjectData);
            // Holds the Key of each item reached by the scan; an item matched by several pairs is
            // recorded once.
            List<Key16> usedItemKeys = new List<Key16>();

            foreach (KeyValuePair<Key16, List<Key16>> entry in usedSfoIsAndGroupData)
            {
                foreach (Key16 groupNr in entry.Value)
                {
                    ITableItemRefSfo itemForValue =
                        tableItemRefSfoSeries.FirstOrDefault(s =>
                            s.TableFournisseurIndexKey.Key == entry.Key.Key && s.FournisseurGroup.Key == groupNr.Key);
                    if (itemForValue != null && !usedItemKeys.Contains(itemForValue.Key))
                    {
                        usedItemKeys.Add(itemForValue.Key);
                    }
                }
            }

            // Enumerates a snapshot taken with ToList, so that Remove does not alter the sequence
            // being walked.
            foreach (ITableItemRefSfo tableItemRefSfo in tableItemRefSfoSeries.ToList())
            {
                if (usedItemKeys.Contains(tableItemRefSfo.Key))
                {
                    tableItemRefSfo.IsUsed = true;
                }
                else
                {
                    // If the pair turns up again later, UpdateTableSfo creates a new item with the
                    // next free key rather than restoring this one and its settings.
                    tableItemRefSfoSeries.Remove(tableItemRefSfo.Key);
                }
            }
        }

        /// <summary>
        /// The same pruning for TableSfoInit, matched by group key alone, with group 0 items kept
        /// in every case.
        /// </summary>
        public void RemoveUnusedItemsInTableSfoINIT(IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            ITableRefSfoInit tableItemRefSfoInitSeries = patternProjectData.TableSfoInit;
            IDictionary<Key16, List<Key16>> usedSfoIsAndGroupData =
                GetUsedSfoIsAndGroups(patternProjectData);
            List<Key16> usedItemKeys = new List<Key16>();

            foreach (KeyValuePair<Key16, List<Key16>> entry in usedSfoIsAndGroupData)
            {
                foreach (Key16 groupNr in entry.Value)
                {
                    ITableItemRefSfoInit itemForValue =
                        tableItemRefSfoInitSeries.FirstOrDefault(i => i.FournisseurGroup.Key == groupNr.Key);
                    if (itemForValue != null && !usedItemKeys.Contains(itemForValue.Key))
                    {
                        usedItemKeys.Add(itemForValue.Key);
                    }
                }
            }

            foreach (ITableItemRefSfoInit tableItemRefSfo in tableItemRefSfoInitSeries.ToList())
            {
                //Init SFOs werden immer angezeigt, da sie nicht von den gewählten Garnträgern abhängen sondern vom FSRec
                if (usedItemKeys.Contains(tableItemRefSfo.Key) || tableItemRefSfo.FournisseurGroup.Key == 0)
                {
                    tableItemRefSfo.IsUsed = true;
                }
                else
                {
                    // Init items created at the end of UpdateTableSfo for plain used-YC groups are
                    // deleted here unless that group also appears under some SFO index in the
                    // scan.
                    tableItemRefSfoInitSeries.Remove(tableItemRefSfo.Key);
                }
            }
        }

        /// <summary>
        /// Adapts the project to a new feed wheel type, working order by order. It clears YC groups
        /// and removes group rows outside the serial range, maps each group row's model onto one
        /// the new type supports, and clamps SFO settings via
        /// CheckAndCorrectFournisseuerModelLimits. It also rewrites CAL instructions in the pattern
        /// rows. Afterwards both tables are pruned and the views are told the machine changed.
        /// UpdateTableSfo is not called, so no new table items are created here.
        /// </summary>
        public void ChangingFournisseurTechnology(IPatternProjectData patternProjectData,
            FeedWheelType oldFeedWheelType, FeedWheelType newFeedWheelType)
        {
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            // One flag covers the whole call, so the invalid-group warning appears at most once,
            // however many orders and YC rows hold such groups.
            bool messageBoxAlreadyShown = false;
            foreach (IOrderData order in patternProjectData.PatternCollection.Orders)
            {
                foreach (ITableItemRefYc ycRow in order.TableYc)
                {
                    if (newFeedWheelType == FeedWheelType.Memminger_EFS_Serial)
                    {
                        if (ycRow.FournisseurGroup.HasValue)
                        {
                            // Groups above Fournisseur_Seriell_Group_Count cannot stay on a YC
                            // under the serial type. If that count were 4, a YC in group 5 would
                            // lose its group while groups 1 to 4 stay.
                            if (ycRow.FournisseurGroup.Value.Key >
                                ValueRanges.Fournisseur_Seriell_Group_Count)
                            {
                                // Only used YC rows trigger the warning, but unused rows with such
                                // a group are cleared as well.
                                if (ycRow.IsUsed && !messageBoxAlreadyShown)
                                {
                                    string caption = TranslationManager.Translation["MessageBoxCaption_ChangingFournisseurConnectionToSeriell"].ToString();
                                    string message = TranslationManager.Translation["MessageBoxContent_InvalidGroupNumbersFound"].ToString();
                                    PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    messageBoxAlreadyShown = true;
                                }

                                // Once cleared, the YC no longer contributes its group to any
                                // later scan, so the pruning passes at the end can drop SFO items
                                // that depended on it.
                                ycRow.FournisseurGroup = null;
                            }
                        }
                    }
                }

                // A snapshot via ToList lets group rows be removed from the order's table during
                // this loop.
                foreach (ITableItemRefFournisseurGroup groupRow in order.TableFournisseurGroup.ToList())
                {
                    if (newFeedWheelType == FeedWheelType.Memminger_EFS_Serial)
                    {
                        // Under the serial type, each model listed here becomes EFS920. Models not
                        // listed, such as EFS920 itself, stay untouched and trigger no clamping.
                        switch (groupRow.Model)
                        {
                            case FournisseurModel.ULTRAFEED:
                            case FournisseurModel.SPIN2:
                            case FournisseurModel.EFS820:
                            case FournisseurModel.MSF_ATC:
                                groupRow.Model = FournisseurModel.EFS920;
                                // Clamping runs over the whole project tables each time a row's
                                // model changes, so with several changed rows it repeats. A value
                                // already in range stays unchanged. Passing Memminger_EFS_CAN
                                // selects the final branch of the limit check, which holds the
                                // Memminger ranges.
                                CheckAndCorrectFournisseuerModelLimits(patternProjectData, FeedWheelType.Memminger_EFS_CAN);
                                break;
                        }
                    }

                    if (newFeedWheelType == FeedWheelType.Memminger_EFS_CAN)
                    {
                        // Under the CAN type, EFS820 is not listed and so keeps its model, unlike
                        // under the serial type.
                        switch (groupRow.Model)
                        {
                            case FournisseurModel.ULTRAFEED:
                            case FournisseurModel.MSF_ATC:
                            case FournisseurModel.SPIN2:
                                groupRow.Model = FournisseurModel.EFS920;
                                CheckAndCorrectFournisseuerModelLimits(patternProjectData, FeedWheelType.Memminger_EFS_CAN);
                                break;
                        }
                    }

                    if (newFeedWheelType == FeedWheelType.BTSR_CAN)
                    {
                        // Under BTSR, the four other models are mapped onto ULTRAFEED and the BTSR
                        // branch of the limit check is applied.
                        switch (groupRow.Model)
                        {
                            case FournisseurModel.EFS820:
                            case FournisseurModel.EFS920:
                            case FournisseurModel.MSF_ATC:
                            case FournisseurModel.SPIN2:
                                groupRow.Model = FournisseurModel.ULTRAFEED;
                                CheckAndCorrectFournisseuerModelLimits(patternProjectData, FeedWheelType.BTSR_CAN);
                                break;
                        }
                    }

                    if (newFeedWheelType == FeedWheelType.LGL_CAN)
                    {
                        // Under LGL, the four other models are mapped onto SPIN2 and the LGL
                        // branch of the limit check is applied.
                        switch (groupRow.Model)
                        {
                            case FournisseurModel.EFS820:
                            case FournisseurModel.EFS920:
                            case FournisseurModel.MSF_ATC:
                            case FournisseurModel.ULTRAFEED:
                                groupRow.Model = FournisseurModel.SPIN2;
                                CheckAndCorrectFournisseuerModelLimits(patternProjectData, FeedWheelType.LGL_CAN);
                                break;
                        }
                    }

                    if (newFeedWheelType == FeedWheelType.Memminger_EFS_Serial)
                    {
                        // Under the serial type, every group row with a key above 6 is deleted
                        // from this order's group table, after its model has already been remapped
                        // above.
                        if (groupRow.Key.Key > 6)
                        {
                            order.TableFournisseurGroup.Remove(groupRow.Key);
                        }
                    }
                }

                // Under BTSR, every CAL instruction in the technic and design rows of each ordered
                // single pattern is flagged transparent. Rows without an instruction, or with
                // another instruction, are skipped.
                if (newFeedWheelType == FeedWheelType.BTSR_CAN)
                {
                    foreach (ISinglePatternData singlePatternData in order.OrderedSinglePatterns)
                    {
                        if (singlePatternData.TechnicState != null)
                        {
                            // Technic content may not be loaded. It is loaded for the scan and
                            // unloaded again afterwards only if it was not loaded before, so the
                            // pattern's load state is restored after the scan. Every technic scan
                            // in this class follows the same pattern.
                            bool wasLoaded = true;
                            if (!singlePatternData.TechnicState.IsContentLoaded)
                            {
                                wasLoaded = false;
                                singlePatternData.TechnicState.LoadContent();
                            }

                            foreach (IRowData rowData in singlePatternData.TechnicState.Rows)
                            {
                                IControlDataFournisseur fournisseur =
                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                                if (fournisseur.Instruction.HasValue)
                                {
                                    if (fournisseur.Instruction == FournisseurInstructionKind.CAL /* ChangeFournisseurModel: the branch reads the CAL group and type, set only for CAL */)
                                    {
                                        // The writable form obtained through GetWriteable is
                                        // changed and then stored back into the row with Set under
                                        // the same data kind.
                                        IControlDataFournisseurRw fournisseurData =
                                            rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind
                                                .Fournisseur) /* FournisseurKinds: its typed read */
                                                .GetWriteable();
                                        fournisseurData.IsTransparent = true;
                                        rowData.Set(ControlDataKind.Fournisseur, fournisseurData);
                                    }
                                }
                            }

                            if (!wasLoaded)
                            {
                                singlePatternData.TechnicState.UnloadContent();
                            }
                        }

                        // Design rows are read directly, with no load or unload step around them.
                        if (singlePatternData.DesignState != null)
                        {
                            foreach (IRowData rowData in singlePatternData.DesignState.Rows)
                            {
                                IControlDataFournisseur fournisseur =
                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                                if (fournisseur.Instruction.HasValue)
                                {
                                    if (fournisseur.Instruction == FournisseurInstructionKind.CAL /* ChangeFournisseurModel: the branch reads the CAL group and type, set only for CAL */)
                                    {
                                        IControlDataFournisseurRw fournisseurData =
                                            rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind
                                                .Fournisseur) /* FournisseurKinds: its typed read */
                                                .GetWriteable();
                                        fournisseurData.IsTransparent = true;
                                        rowData.Set(ControlDataKind.Fournisseur, fournisseurData);
                                    }
                                }
                            }
                        }
                    }
                }

                // Under the serial type, CAL instructions whose group exceeds the serial group
                // count are reset to group 0 while keeping their CAL type. CAL instructions
                // without a group, or within range, are left as they are.
                if (newFeedWheelType == FeedWheelType.Memminger_EFS_Serial)
                {
                    foreach (ISinglePatternData singlePatternData in order.OrderedSinglePatterns)
                    {
                        if (singlePatternData.DesignState != null)
                        {
                            foreach (IRowData rowData in singlePatternData.DesignState.Rows)
                            {
                                IControlDataFournisseur fournisseur =
                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                                if (fournisseur.Instruction.HasValue)
                                {
                                    if (fournisseur.Instruction == FournisseurInstructionKind.CAL /* ChangeFournisseurModel: the branch reads the CAL group and type, set only for CAL */)
                                    {
                                        if (fournisseur.CalFournisseurGroup.HasValue)
                                        {
                                            if (fournisseur.CalFournisseurGroup.Value >
                                                ValueRanges.Fournisseur_Seriell_Group_Count)
                                            {
                                                IControlDataFournisseurRw fournisseurData =
                                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind
                                                        .Fournisseur) /* FournisseurKinds: its typed read */
                                                        .GetWriteable();
                                                // The type comes from the read-only value read
                                                // above. Calling Value on it requires every such CAL
                                                // with a group to carry a type; otherwise
                                                // InvalidOperationException is thrown.
                                                fournisseurData.SetCal(fournisseur.CalFournisseurType.Value, 0);
                                                rowData.Set(ControlDataKind.Fournisseur, fournisseurData);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The same reset for technic rows, with the content loaded only for the
                        // duration of the scan.
                        if (singlePatternData.TechnicState != null)
                        {
                            bool wasLoaded = true;
                            if (!singlePatternData.TechnicState.IsContentLoaded)
                            {
                                wasLoaded = false;
                                singlePatternData.TechnicState.LoadContent();
                            }

                            foreach (IRowData rowData in singlePatternData.TechnicState.Rows)
                            {
                                IControlDataFournisseur fournisseur =
                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                                if (fournisseur.Instruction.HasValue)
                                {
                                    if (fournisseur.Instruction == FournisseurInstructionKind.CAL /* ChangeFournisseurModel: the branch reads the CAL group and type, set only for CAL */)
                                    {
                                        if (fournisseur.CalFournisseurGroup.HasValue)
                                        {
                                            if (fournisseur.CalFournisseurGroup.Value >
                                                ValueRanges.Fournisseur_Seriell_Group_Count)
                                            {
                                                IControlDataFournisseurRw fournisseurData =
                                                    rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind
                                                        .Fournisseur) /* FournisseurKinds: its typed read */
                                                        .GetWriteable();
                                                fournisseurData.SetCal(fournisseur.CalFournisseurType.Value, 0);
                                                rowData.Set(ControlDataKind.Fournisseur, fournisseurData);
                                            }
                                        }
                                    }
                                }
                            }

                            if (!wasLoaded)
                            {
                                singlePatternData.TechnicState.UnloadContent();
                            }
                        }
                    }
                }
            }

            // For None, both tables are first flagged unused. The removal passes below still run,
            // deleting every item their scan does not reach and setting IsUsed back to true on the
            // items they keep.
            if (newFeedWheelType == FeedWheelType.None)
            {
                foreach (ITableItemRefSfo tableItemRefSfo in patternProjectData.TableSfo)
                {
                    tableItemRefSfo.IsUsed = false;
                }

                foreach (ITableItemRefSfoInit tableItemRefSfoinit in patternProjectData.TableSfoInit)
                {
                    tableItemRefSfoinit.IsUsed = false;
                }
            }

            // Pruning runs for every new type, after all group and model changes, so the scans see
            // the updated YC groups.
            RemoveUnusedItemsInTableSfoI(patternProjectData);
            RemoveUnusedItemsInTableSfoINIT(patternProjectData);

            // The view service is resolved from the container at call time and asked to refresh
            // its views after the machine change.
            IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            applicationService.ViewManagerService.UpdateViewsAfterMachineChange();
        }

        /// <summary>
        /// Builds the rows for a YC-to-group display. A YC gets one common row when all its entries
        /// share group and model and their count equals the number of orders. Otherwise it gets one
        /// row per entry, tagged with its order or single pattern. External setup editor mode
        /// ignores both the active feed wheel type and the usage filter on YCs.
        /// </summary>
        public IList<YcFournisseurGroupAssignement> GetYcToGroupRelation(IPatternProjectData patternProjectData,
            bool isExternalSetupEditor)
        {
            IList<YcFournisseurGroupAssignement> ycFournisseurGroupAssignements =
                new List<YcFournisseurGroupAssignement>();

            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return ycFournisseurGroupAssignements;
            }

            // Outside the external editor, having no active feed wheel type yields an empty list.
            if (!isExternalSetupEditor && patternProjectData.PatternCollection.MachineData.Attrib.FeedWheel
                    .GetCurrentActiveFeedWheelType() ==
                FeedWheelType.None)
            {
                return ycFournisseurGroupAssignements;
            }

            // Collects, per YC key, one entry for each single pattern whose order gives the YC a
            // group. YC keys of different orders with the same value land in the same list.
            Dictionary<Key16, List<YcFournisseurGroupAssignement>> dirtyOrderdYcKeys =
                new Dictionary<Key16, List<YcFournisseurGroupAssignement>>(); //allesEntries

            foreach (IOrderData singlePattern in patternProjectData.PatternCollection.Orders)
            {
                ITableRefYc ycRefs = singlePattern.TableYc;

                foreach (ISinglePatternData singlePatternData in singlePattern.OrderedSinglePatterns)
                {
                    // The YC table belongs to the order, not the pattern. An order with three
                    // single patterns therefore adds three entries per qualifying YC, differing
                    // only in SinglePattern.
                    foreach (ITableItemRefYc ycItem in ycRefs)
                    {
                        // The && operator binds tighter than ||. The external editor takes every
                        // YC; otherwise only used YCs on track 1 or higher qualify.
                        if (isExternalSetupEditor || ycItem.IsUsed && ycItem.Track >= 1)
                        {
                            Key16 ycKey = ycItem.Key;
                            if (ycRefs[ycKey].FournisseurGroup.HasValue)
                            {
                                // Group key 0 counts as no group and yields no entry.
                                if (ycRefs[ycKey].FournisseurGroup.Value.Key > 0)
                                {
                                    // The list is created before the group-table check, so a YC
                                    // whose group row is missing still gets a key. An empty list
                                    // later produces no row.
                                    if (!dirtyOrderdYcKeys.ContainsKey(ycKey))
                                    {
                                        dirtyOrderdYcKeys.Add(ycKey, new List<YcFournisseurGroupAssignement>());
                                    }

                                    ITableRefFournisseurGroup groupRefs = singlePattern.TableFournisseurGroup;
                                    //zur Sicherheit wird geprüft ob auch in der FSG Tabelle für den YC ein Eintrag existiert
                                    if (groupRefs.ContainsKey(ycRefs[ycKey].FournisseurGroup.Value))
                                    {
                                        // The model is read from the order's group table by the
                                        // YC's group key, so YCs in the same group of one order
                                        // report the same model.
                                        YcFournisseurGroupAssignement yfga = default(YcFournisseurGroupAssignement);
                                        yfga.FournisseurGroupKey = ycRefs[ycKey].FournisseurGroup.Value;
                                        yfga.Comment = ycRefs[ycKey].FournisseurComment;
                                        yfga.SinglePattern = singlePatternData;
                                        yfga.YcKey = ycKey;
                                        yfga.FourniModel = singlePattern.TableFournisseurGroup[yfga.FournisseurGroupKey].Model;
                                        dirtyOrderdYcKeys[ycKey].Add(yfga);
                                    }
                                    else //Folge von "alten" Data (ehe das Splitten von Tables entstanden ist)
                                    {
                                        // Reading the relation also repairs data: a group key
                                        // without a row in the order's group table is cleared on
                                        // the YC itself.
                                        ycRefs[ycKey].FournisseurGroup = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //wenn in allen Patterns der YC mit einer gemeinsamen Group vorkommt dann kommt diese Group auch in die Liste, wenn nicht dann erfolgt die Darstellung in extra Zeilen
            foreach (KeyValuePair<Key16, List<YcFournisseurGroupAssignement>> entry in dirtyOrderdYcKeys)
            {
                // Example: two orders, each with one single pattern, and YC 3 in group 5 with
                // EFS920 in both. That gives two entries with the same group and model, and a
                // count of 2 equal to 2 orders, so one row without order or pattern results. If
                // the second order used group 6, two tagged rows would result instead.
                bool useAsCommonSfoisparameter = true;

                // Compares every entry against the first; any difference in group key or model
                // ends the check.
                for (int index = 1; index < entry.Value.Count; index++)
                {
                    if (entry.Value[index].FournisseurGroupKey.Key != entry.Value[0].FournisseurGroupKey.Key ||
                        entry.Value[index].FourniModel != entry.Value[0].FourniModel)
                    {
                        useAsCommonSfoisparameter = false;
                        break;
                    }
                }

                // The entry count must also equal the order count, so a YC that qualifies in only
                // some orders is shown per entry.
                if (entry.Value.Count != patternProjectData.PatternCollection.Orders.Count)
                {
                    useAsCommonSfoisparameter = false;
                }

                for (int index = 0; index < entry.Value.Count; index++)
                {
                    // In the common case only the first entry is emitted; otherwise each entry is.
                    if (useAsCommonSfoisparameter && index > 0)
                    {
                        break;
                    }

                    // A fresh assignment is built instead of reusing the collected one, so a
                    // common row carries neither order nor single pattern.
                    YcFournisseurGroupAssignement yfga = default(YcFournisseurGroupAssignement);
                    yfga.YcKey = entry.Key;
                    yfga.FournisseurGroupKey = entry.Value[index].FournisseurGroupKey;
                    yfga.Comment = entry.Value[index].Comment;
                    yfga.FourniModel = entry.Value[index].FourniModel;

                    // Tagged rows carry the order when the collection works with orders, and the
                    // single pattern otherwise.
                    if (!useAsCommonSfoisparameter)
                    {
                        if (patternProjectData.PatternCollection.IsWorkingWithOrders)
                        {
                            yfga.Order = entry.Value[index].SinglePattern.Order;
                        }
                        else
                        {
                            yfga.SinglePattern = entry.Value[index].SinglePattern;
                        }
                    }

                    // Each new row is checked against the rows already added using the
                    // assignment's equality. A row equal to an earlier one, such as one from
                    // another single pattern of the same order in order mode, is added only once.
                    if (!ycFournisseurGroupAssignements.Contains(yfga))
                    {
                        ycFournisseurGroupAssignements.Add(yfga);
                    }
                }
            }

            return ycFournisseurGroupAssignements;
        }

        /// <summary>
        /// Sets or clears (null) the group of one YC in one order, or in every order when order is
        /// null, and then rebuilds the SFO tables. patternProjectData is dereferenced directly
        /// here, so it must not be null. The rebuild runs even when no YC was changed.
        /// </summary>
        public void SetFournisseurGroupForGroupRelation(IPatternProjectData patternProjectData, Key16 yarnCarrierKey,
            IOrderData order, Key16? group)
        {
            if (order == null)
            {
                // With order null and no collection, nothing is set, but UpdateTableSfo still runs
                // and returns at its own guard.
                if (patternProjectData.PatternCollection != null)
                {
                    foreach (IOrderData singlePattern in patternProjectData.PatternCollection.Orders)
                    {
                        SetFournisseurGroupForGroupRelationInternal(yarnCarrierKey, singlePattern, group);
                    }
                }
            }
            else
            {
                SetFournisseurGroupForGroupRelationInternal(yarnCarrierKey, order, group);
            }

            // The rebuild is what creates SFO and init items for a newly assigned group and drops
            // those no longer reached.
            UpdateTableSfo(patternProjectData);
        }

        /// <summary>
        /// Sets the model on the group row that the YC points to. That row is shared, so every YC
        /// of the order in the same group sees the new model before the tables are rebuilt.
        /// </summary>
        public void SetFournisseurModelForGroupRelation(IPatternProjectData patternProjectData, Key16 yarnCarrierKey,
            IOrderData order, FournisseurModel fourniModel)
        {
            if (order == null)
            {
                if (patternProjectData.PatternCollection != null)
                {
                    foreach (IOrderData singlePattern in patternProjectData.PatternCollection.Orders)
                    {
                        SetFournisseurModelForGroupRelationInternal(yarnCarrierKey, singlePattern, fourniModel);
                    }
                }
            }
            else
            {
                SetFournisseurModelForGroupRelationInternal(yarnCarrierKey, order, fourniModel);
            }

            UpdateTableSfo(patternProjectData);
        }

        /// <summary>
        /// Stores the comment on the YC row itself, not on the group, and only when the YC's group
        /// has a row in the group table; the tables are rebuilt afterwards.
        /// </summary>
        public void SetFournisseurCommentForGroupRelation(IPatternProjectData patternProjectData, Key16 yarnCarrierKey,
            IOrderData order, string comment)
        {
            if (order == null)
            {
                if (patternProjectData.PatternCollection != null)
                {
                    foreach (IOrderData singlePattern in patternProjectData.PatternCollection.Orders)
                    {
                        SetFournisseurCommentForGroupRelationInternal(yarnCarrierKey, singlePattern, comment);
                    }
                }
            }
            else
            {
                SetFournisseurCommentForGroupRelationInternal(yarnCarrierKey, order, comment);
            }

            UpdateTableSfo(patternProjectData);
        }

        /// <summary>
        /// Maps each SFO index key to the distinct group keys of YCs, working order by order.
        /// Within one order, every index switched to in any technic row is paired with every YC
        /// seen on such rows plus every used YC on a track. Each pairing contributes that YC's
        /// group. The removal passes use this map to decide which items stay.
        /// </summary>
        private IDictionary<Key16, List<Key16>> GetUsedSfoIsAndGroups(
            IPatternProjectData patternProjectData)
        {
            IDictionary<Key16, List<Key16>> returnSfoIndexAndGroupNr = new Dictionary<Key16, List<Key16>>();

            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return returnSfoIndexAndGroupNr;
            }

            foreach (IOrderData orderData in patternProjectData.PatternCollection.Orders)
            {
                // Per-order collections; the results of all orders are merged into the returned
                // dictionary.
                IDictionary<Key16, List<Key16>> localUsedSfoIndexes = new Dictionary<Key16, List<Key16>>();
                List<Key16> localUsedYcs = new List<Key16>();

                foreach (ISinglePatternData singlePatternData in orderData.SinglePatterns)
                {
                    if (singlePatternData.TechnicState != null)
                    {
                        bool wasLoaded = true;
                        if (!singlePatternData.TechnicState.IsContentLoaded)
                        {
                            wasLoaded = false;
                            singlePatternData.TechnicState.LoadContent();
                        }

                        foreach (IRowData rowData in singlePatternData.TechnicState.Rows)
                        {
                            IControlDataFournisseur fournisseur =
                                rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                            if (fournisseur.Instruction.HasValue)
                            {
                                // Only Key instructions that have a key set count here. The YCs of
                                // those rows are collected as well, no matter which index the row
                                // switches to.
                                if (fournisseur.Instruction == FournisseurInstructionKind.Key /* SfoisSwitch: the branch reads the key, set only for Key */)
                                {
                                    if (fournisseur.Key.HasValue)
                                    {
                                        Key16 keyToCheck = fournisseur.Key.Value;
                                        if (!localUsedSfoIndexes.ContainsKey(keyToCheck))
                                        {
                                            localUsedSfoIndexes.Add(keyToCheck, new List<Key16>());
                                        }

                                        // Row YCs are identified by YcColorKey and later looked up
                                        // in the order's YC table by that key.
                                        foreach (IControlDataYc ycItem in rowData.GetOrDefault<IControlDataYcs>(
                                                     ControlDataKind.Ycs))
                                        {
                                            if (!localUsedYcs.Contains(ycItem.YcColorKey))
                                            {
                                                localUsedYcs.Add(ycItem.YcColorKey);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (!wasLoaded)
                        {
                            singlePatternData.TechnicState.UnloadContent();
                        }
                    }
                }

                ITableRefYc tableRefYc = orderData.TableYc;
                foreach (ITableItemRefYc ycItem in tableRefYc)
                {
                    // Used YCs on track 1 or higher are added even when no row names them.
                    if (ycItem.IsUsed && ycItem.Track >= 1 && !localUsedYcs.Contains(ycItem.Key))
                    {
                        localUsedYcs.Add(ycItem.Key);
                    }
                }

                // Cross product per order. Example: rows switch to index 2 with YC 1 and to index
                // 4 with YC 3, and YC 5 is used on track 1. Then both index 2 and index 4 get YCs
                // 1, 3 and 5.
                foreach (Key16 keyToSfo in localUsedSfoIndexes.Keys)
                {
                    foreach (Key16 ycKey in localUsedYcs)
                    {
                        if (!localUsedSfoIndexes[keyToSfo].Contains(ycKey))
                        {
                            localUsedSfoIndexes[keyToSfo].Add(ycKey);
                        }
                    }
                }

                // Continuing the example: if YC 1 is in group 7, YC 3 has no group and YC 5 is in
                // group 2, then both index 2 and index 4 map to groups 7 and 2. YCs missing from
                // the table or without a group add nothing, and a group key of 0 is not filtered
                // out here.
                foreach (KeyValuePair<Key16, List<Key16>> entry in localUsedSfoIndexes)
                {
                    foreach (Key16 ycKey in entry.Value)
                    {
                        if (tableRefYc.ContainsKey(ycKey))
                        {
                            if (tableRefYc[ycKey].FournisseurGroup.HasValue)
                            {
                                if (!returnSfoIndexAndGroupNr.ContainsKey(entry.Key))
                                {
                                    returnSfoIndexAndGroupNr.Add(entry.Key, new List<Key16>());
                                }

                                if (!returnSfoIndexAndGroupNr[entry.Key].Contains(tableRefYc[ycKey].FournisseurGroup.Value))
                                {
                                    returnSfoIndexAndGroupNr[entry.Key].Add(tableRefYc[ycKey].FournisseurGroup.Value);
                                }
                            }
                        }
                    }
                }
            }

            return returnSfoIndexAndGroupNr;
        }

        /// <summary>
        /// Builds the per-pattern map used by UpdateTableSfo. Each SFO index key maps to (group,
        /// pattern) pairs. The pattern is null when every single pattern of the collection both
        /// switches to that index and has that group among its order's used YCs. Otherwise the pair
        /// names each pattern that has it.
        /// </summary>
        private IDictionary<Key16, List<ValueTuple<Key16, ISinglePatternData>>> GetUsedSfoIsAndGroupData(
            IPatternProjectData patternProjectData)
        {
            IDictionary<Key16, List<ValueTuple<Key16, ISinglePatternData>>> returnSfoIndexAndGroupNr =
                new Dictionary<Key16, List<ValueTuple<Key16, ISinglePatternData>>>();

            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return returnSfoIndexAndGroupNr;
            }

            // All single patterns of all orders, in sequence. The two dictionaries give each
            // pattern its index keys and its order's group keys, and Dictionary.Add throws if the
            // same pattern is added twice.
            List<ISinglePatternData> singlePatternList = new List<ISinglePatternData>();

            IDictionary<ISinglePatternData, List<Key16>> sfoisSinglePatternDic =
                new Dictionary<ISinglePatternData, List<Key16>>();

            IDictionary<ISinglePatternData, List<Key16>> groupsSinglePatternDic =
                new Dictionary<ISinglePatternData, List<Key16>>();

            foreach (IOrderData orderData in patternProjectData.PatternCollection.Orders)
            {
                foreach (ISinglePatternData singlePatternData in orderData.SinglePatterns)
                {
                    // Groups come from the pattern's whole order, so patterns of one order share
                    // the same group list.
                    groupsSinglePatternDic.Add(singlePatternData, GetGroupsOfUsedYc(patternProjectData, singlePatternData));
                    singlePatternList.Add(singlePatternData);
                    sfoisSinglePatternDic.Add(singlePatternData, GetSfoisFromPattern(singlePatternData));
                }
            }

            foreach (ISinglePatternData singlePatternData in singlePatternList)
            {
                if (sfoisSinglePatternDic.ContainsKey(singlePatternData))
                {
                    // Example: patterns A and B, where A switches to index 2, B to indexes 2 and
                    // 3, and both orders have group 5 in use. For (2, 5) both qualify, giving (5,
                    // null). For (3, 5) A lacks index 3, giving (5, B). Result: 2 maps to [(5,
                    // null)] and 3 maps to [(5, B)].
                    foreach (Key16 fournisseurKey in sfoisSinglePatternDic[singlePatternData])
                    {
                        foreach (Key16 groupKey in groupsSinglePatternDic[singlePatternData])
                        {
                            // A pair already stored as shared needs no further check. This also
                            // keeps later patterns from adding a pattern-specific tuple next to
                            // it.
                            if (returnSfoIndexAndGroupNr.ContainsKey(fournisseurKey) && returnSfoIndexAndGroupNr[fournisseurKey]
                                    .Contains(new ValueTuple<Key16, ISinglePatternData>(groupKey, null)))
                            {
                                continue;
                            }

                            // The pair is shared only if every pattern has both the index and the
                            // group; a single miss makes it pattern-specific.
                            bool showGlobalSfoI = true;
                            foreach (ISinglePatternData singlePatternDataSecond in singlePatternList)
                            {
                                if (sfoisSinglePatternDic.ContainsKey(singlePatternDataSecond))
                                {
                                    if (!sfoisSinglePatternDic[singlePatternDataSecond].Contains(fournisseurKey) ||
                                        !groupsSinglePatternDic[singlePatternDataSecond].Contains(groupKey))
                                    {
                                        showGlobalSfoI = false;
                                        break;
                                    }
                                }
                            }

                            // The list is created before the branch so that both outcomes can add
                            // to it.
                            if (!returnSfoIndexAndGroupNr.ContainsKey(fournisseurKey))
                            {
                                returnSfoIndexAndGroupNr.Add(fournisseurKey,
                                    new List<ValueTuple<Key16, ISinglePatternData>>());
                            }

                            if (showGlobalSfoI)
                            {
                                if (!returnSfoIndexAndGroupNr[fournisseurKey]
                                        .Contains(new ValueTuple<Key16, ISinglePatternData>(groupKey, null)))
                                {
                                    returnSfoIndexAndGroupNr[fournisseurKey]
                                        .Add(new ValueTuple<Key16, ISinglePatternData>(groupKey, null));
                                }

                                continue;
                            }

                            //sonst für jeden Muster ein SFOi zum Einstellen
                            if (!returnSfoIndexAndGroupNr[fournisseurKey]
                                    .Contains(new ValueTuple<Key16, ISinglePatternData>(groupKey, singlePatternData)))
                            {
                                // Each qualifying pattern adds its own tuple once; patterns
                                // lacking the pair add nothing.
                                returnSfoIndexAndGroupNr[fournisseurKey]
                                    .Add(new ValueTuple<Key16, ISinglePatternData>(groupKey, singlePatternData));
                            }
                        }
                    }
                }
            }

            return returnSfoIndexAndGroupNr;
        }

        /// <summary>
        /// Clamps the main-node values of every item in TableSfo and TableSfoInit into the ranges
        /// for the given type. BTSR_CAN uses the BTSR ranges, LGL_CAN a mix of ranges, and any
        /// other type the Memminger ranges. Each value is checked only when set, first against its
        /// minimum and then against its maximum.
        /// </summary>
        private void CheckAndCorrectFournisseuerModelLimits(IPatternProjectData patternProjectData, FeedWheelType newFeedWheelType)
        {
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            foreach (ITableItemRefSfo tableItemRefSfo in patternProjectData.TableSfo)
            {
                // Correction and REC bounds for this table are multiplied by 10 before comparing
                // and before writing back. For example, a range minimum of 1.5 becomes a floor of
                // 15.
                if (newFeedWheelType == FeedWheelType.BTSR_CAN)
                {
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_REC_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_REC_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue * 10);
                        }
                    }

                    // PREC bounds are used unscaled and written back as a byte.
                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        }
                    }
                }

                else if (newFeedWheelType == FeedWheelType.LGL_CAN)
                {
                    // For LGL, the lower correction bounds come from the BTSR ranges and the upper
                    // correction bounds from the LGL ranges. REC uses the Memminger range and PREC
                    // the BTSR range.
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_REC_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        }
                    }
                }
                else
                {
                    // Any type other than BTSR_CAN and LGL_CAN, including None and both Memminger
                    // types, is clamped with the Memminger ranges.
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_REC_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
                        }
                    }
                }
            }

            // The same clamping for init items, with one difference: REC bounds here are not
            // multiplied by 10 and are assigned without a cast. The corrections are still scaled
            // by 10.
            foreach (ITableItemRefSfoInit tableItemRefSfo in patternProjectData.TableSfoInit)
            {
                if (newFeedWheelType == FeedWheelType.BTSR_CAN)
                {
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        // For example, a REC range minimum of 40 is compared as 40 here, but as
                        // 400 in TableSfo.
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_REC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_BTSR_REC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_BTSR_REC_MaxValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        }
                    }
                }

                else if (newFeedWheelType == FeedWheelType.LGL_CAN)
                {
                    // The same mix of ranges as for LGL in TableSfo, with REC unscaled.
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_BTSR_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_LGL_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_BTSR_PREC_MaxValue;
                        }
                    }
                }
                else
                {
                    // Memminger ranges for all other types, with REC unscaled as in the branches
                    // above.
                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.WorkingCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.WorkingCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.WorkingCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_WorkingCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.LoweringCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.LoweringCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.LoweringCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_LoweringCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue * 10;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MinValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.CommuteCorrection.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.CommuteCorrection;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue * 10;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.CommuteCorrection =
                                (short)(ValueRanges.Table_Fournisseur_Memminger_CommuteCorrection_MaxValue * 10);
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_Memminger_REC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.REC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.REC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.REC =
                                ValueRanges.Table_Fournisseur_Memminger_REC_MaxValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double minValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
                        if (value < minValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_Memminger_PREC_MinValue;
                        }
                    }

                    if (tableItemRefSfo.MainNode.PREC.HasValue)
                    {
                        double value = (double)tableItemRefSfo.MainNode.PREC;
                        double maxValue = ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
                        if (value > maxValue)
                        {
                            tableItemRefSfo.MainNode.PREC =
                                (byte)ValueRanges.Table_Fournisseur_Memminger_PREC_MaxValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a group to one YC of one order and makes sure the order's group table has a row
        /// for it. A missing YC, an unused YC or a missing pattern collection leaves everything
        /// unchanged.
        /// </summary>
        private void SetFournisseurGroupForGroupRelationInternal(Key16 yarnCarrierKey, IOrderData order,
            Key16? group)
        {
            ITableRefYc ycRef = order.TableYc;
            // The collection is needed further down to read the machine's feed wheel types for a
            // new group row.
            if (!ycRef.ContainsKey(yarnCarrierKey) || order.PatternProject.PatternCollection == null)
            {
                return;
            }

            // Unused YCs keep their previous group.
            if (!ycRef[yarnCarrierKey].IsUsed)
            {
                return;
            }

            // A null group clears the assignment. The group row stays in the table even if no YC
            // uses it any more.
            ycRef[yarnCarrierKey].FournisseurGroup = group;

            if (ycRef[yarnCarrierKey].FournisseurGroup.HasValue)
            {
                // An existing group row keeps its model; only a new row gets a model chosen from
                // the machine.
                if (!order.TableFournisseurGroup.ContainsKey(ycRef[yarnCarrierKey].FournisseurGroup.Value))
                {
                    ITableItemRefFournisseurGroup newGroup = order.TableFournisseurGroup.CreateItem();
                    newGroup.Key = ycRef[yarnCarrierKey].FournisseurGroup.Value;

                    // Checks which types the machine has, not which is active, in a fixed
                    // precedence. Either Memminger type gives EFS920, then BTSR gives ULTRAFEED,
                    // then LGL gives SPIN2. With none of them, the model stays as CreateItem left
                    // it.
                    if (order.PatternProject.PatternCollection.MachineData.Attrib.FeedWheel
                        .HasFeedWheelType(FeedWheelType.Memminger_EFS_Serial) || order.PatternProject.PatternCollection.MachineData.Attrib.FeedWheel
                        .HasFeedWheelType(FeedWheelType.Memminger_EFS_CAN))
                    {
                        newGroup.Model = FournisseurModel.EFS920;
                    }
                    else if (order.PatternProject.PatternCollection.MachineData.Attrib.FeedWheel
                        .HasFeedWheelType(FeedWheelType.BTSR_CAN))
                    {
                        newGroup.Model = FournisseurModel.ULTRAFEED;
                    }
                    else if (order.PatternProject.PatternCollection.MachineData.Attrib.FeedWheel
                        .HasFeedWheelType(FeedWheelType.LGL_CAN))
                    {
                        newGroup.Model = FournisseurModel.SPIN2;
                    }

                    newGroup.IsUsed = true;

                    order.TableFournisseurGroup.Add(newGroup);
                }
            }
        }

        /// <summary>
        /// Applies only if the YC has a group with a row in the table. Unlike the group setter, it
        /// does not check whether the YC is used.
        /// </summary>
        private void SetFournisseurModelForGroupRelationInternal(Key16 yarnCarrierKey, IOrderData order,
            FournisseurModel fourniModel)
        {
            ITableRefYc ycRef = order.TableYc;
            if (!ycRef.ContainsKey(yarnCarrierKey))
            {
                return;
            }

            if (ycRef[yarnCarrierKey].FournisseurGroup.HasValue)
            {
                if (order.TableFournisseurGroup.ContainsKey(ycRef[yarnCarrierKey].FournisseurGroup.Value))
                {
                    order.TableFournisseurGroup[ycRef[yarnCarrierKey].FournisseurGroup.Value].Model = fourniModel;
                }
            }
        }

        private void SetFournisseurCommentForGroupRelationInternal(Key16 yarnCarrierKey, IOrderData order,
            string comment)
        {
            ITableRefYc ycRef = order.TableYc;
            if (!ycRef.ContainsKey(yarnCarrierKey))
            {
                return;
            }

            if (ycRef[yarnCarrierKey].FournisseurGroup.HasValue)
            {
                if (order.TableFournisseurGroup.ContainsKey(ycRef[yarnCarrierKey].FournisseurGroup.Value))
                {
                    ycRef[yarnCarrierKey].FournisseurComment = comment;
                }
            }
        }

        /// <summary>
        /// Returns the distinct group keys above 0 of used YCs, in the order first met; the track
        /// is not checked. With a null pattern, all orders are scanned; otherwise only the
        /// pattern's own order.
        /// </summary>
        private List<Key16> GetGroupsOfUsedYc(IPatternProjectData patternProjectData, ISinglePatternData singlepattern)
        {
            List<Key16> retList = new List<Key16>();
            if (patternProjectData == null || patternProjectData.PatternCollection == null)
            {
                return retList;
            }

            if (singlepattern == null)
            {
                foreach (IOrderData order in patternProjectData.PatternCollection.Orders)
                {
                    foreach (ITableItemRefYc ycRow in order.TableYc)
                    {
                        if (ycRow.IsUsed)
                        {
                            if (ycRow.FournisseurGroup.HasValue)
                            {
                                if (ycRow.FournisseurGroup.Value > 0)
                                {
                                    if (!retList.Contains(ycRow.FournisseurGroup.Value))
                                    {
                                        retList.Add(ycRow.FournisseurGroup.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The pattern's own rows are not read; only its order's YC table counts.
                foreach (ITableItemRefYc ycRow in singlepattern.Order.TableYc)
                {
                    if (ycRow.IsUsed)
                    {
                        if (ycRow.FournisseurGroup.HasValue)
                        {
                            if (ycRow.FournisseurGroup.Value > 0)
                            {
                                if (!retList.Contains(ycRow.FournisseurGroup.Value))
                                {
                                    retList.Add(ycRow.FournisseurGroup.Value);
                                }
                            }
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Returns the distinct SFO index keys named by Key instructions in the pattern's technic
        /// rows, in first-seen order. A null pattern, or one without technic state, gives an empty
        /// list.
        /// </summary>
        private List<Key16> GetSfoisFromPattern(ISinglePatternData singlePattern)
        {
            List<Key16> returnSfoIndex = new List<Key16>();
            if (singlePattern == null)
            {
                return returnSfoIndex;
            }

            if (singlePattern.TechnicState != null)
            {
                bool wasLoaded = true;
                if (!singlePattern.TechnicState.IsContentLoaded)
                {
                    wasLoaded = false;
                    singlePattern.TechnicState.LoadContent();
                }

                foreach (IRowData rowData in singlePattern.TechnicState.Rows)
                {
                    IControlDataFournisseur fournisseur =
                        rowData.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                    if (fournisseur.Instruction.HasValue)
                    {
                        if (fournisseur.Instruction == FournisseurInstructionKind.Key /* SfoisSwitch: the branch reads the key, set only for Key */)
                        {
                            if (fournisseur.Key.HasValue)
                            {
                                Key16 keyToCheck = fournisseur.Key.Value;
                                if (!returnSfoIndex.Contains(keyToCheck))
                                {
                                    returnSfoIndex.Add(keyToCheck);
                                }
                            }
                        }
                    }
                }

                if (!wasLoaded)
                {
                    singlePattern.TechnicState.UnloadContent();
                }
            }

            return returnSfoIndex;
        }
    }
}
