/*
 * Manages the orders, single patterns and groups of a pattern collection: it creates, duplicates,
 * moves and removes them, and presets a set of configuration values. New patterns are built
 * through CreateFirstOrderWithNewSinglePattern or CreateNewSinglePattern. Both hand the pattern to
 * InitNewCreatedSinglePattern, which sets comb data, picks a fill routine by the kind of filling
 * element and by whether the project is of kind PatternKw, inserts start and pickup, marks the bed
 * centre and stores the choices as collection defaults. Duplication copies a pattern's nodes in
 * the project parameter tables through AdjustPatternParameterTableAfterDuplicatePattern, while
 * removal prunes them. Several paths switch the shared IoStatus flags or DesignState.IsUndoAbility
 * off around bulk edits and switch them back on afterwards, so those pairs must stay balanced when
 * steps are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Position = Phx.Components.Data.Position<int>;
using KnittingElements = Phx.Components.Data.PatternData.KnittingElements;
using Localization = Phx.Translation.TranslationManager;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds no instance state of its own apart from constants; every effect lands on the passed
    /// data objects or on the shared IoStatus flags. Public methods call each other: RemoveGroup
    /// uses RemoveSinglePattern, DuplicateGroup uses DuplicateOrder, and the order-setting change
    /// uses CreateNewOrder and MovePatternBetweenOrders, so a change to one of these changes the
    /// others' results.
    /// </summary>
    internal class OrderManagement : IOrderManagement
    {
        // The "no layer" of another version (KwLayer.Undefined): the per-file "no layer" mark.
        private const KwLayer NoLayer = (KwLayer)0xFE;

        // Another version's insert masks, each by the kinds its name names: needle actions
        // (NeedleActionSymbolMask), needle states (NeedleStateSymbolMask: the symbols) and colours
        // (ColorSymbolMask); the optional one takes the actions and colours.
        private const NeedleDataKind ActionStateAndColorMask = NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear
            | NeedleDataKind.SymbolId | NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear;

        /// <summary>
        /// Same as ActionStateAndColorMask minus NeedleDataKind.SymbolId. The knitting-element
        /// fills (both plain and KW) insert with this mask, while the pattern-element fills use the
        /// mask that also carries symbols.
        /// </summary>
        private const NeedleDataKind ActionAndColorMask = NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear
            | NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear;

        /// <summary>
        /// Runs up to three independent steps, each gated by its flag, in a fixed order: reset the
        /// technic colour table and assign two carriers, pick the knit-in element IDs per pattern,
        /// then set IsClampingDisableAfterKnitIn on every pattern. The ID step runs before the last
        /// step writes the flag, so it ORs setDeactivateClampAfterKnitIn into its test to reach the
        /// same choice that the flag will later imply.
        /// </summary>
        public void PresetArgyleConfigurationData(IList<ISinglePatternData> singlePatterns, bool setTechnicColorPreset, bool setDeactivateClampAfterKnitIn, bool setFloatAndLockClampWith2YPerSide)
        {
            // An empty list returns at once; the steps below call First() on the list, which would
            // throw on an empty sequence.
            if (!singlePatterns.Any())
                return;
            if (setTechnicColorPreset)
            {
                // Machine data is reached through the first pattern only; every pattern in the
                // list is then configured against that one machine.
                IMachineData machineData = singlePatterns.First().PatternProject.PatternCollection.MachineData;
                // The colour preset applies only when the used clamp configuration reports exactly
                // 8 yarn-carrier tracks; any other count leaves the table untouched.
                if (machineData.Attrib.Clamp.UsedConfig.CountYcTracks == 8)
                {
                    ITableRefTechnicColor tableTechnicColor = machineData.Attrib.BaseData.TableTechnicColor;
                    //set Yarn carier Nr 
                    foreach (var item in tableTechnicColor)
                    {
                        // Every item is reset first, so after this step only the two items below
                        // carry an assigned carrier and all earlier assignments in the table are
                        // gone.
                        item.Reset();
                    }
                    // The item keyed 207 gets carrier 95 and the one keyed 208 gets carrier 96;
                    // when either key is missing FirstOrDefault yields null and that assignment is
                    // skipped without error.
                    ITableItemRefTechnicColor item95 = tableTechnicColor.FirstOrDefault(item => item.Key.Key == 207);
                    if (item95 != null)
                    {
                        item95.AssignedYarnCarrierKey = (Key16)95;
                    }
                    ITableItemRefTechnicColor item96 = tableTechnicColor.FirstOrDefault(item => item.Key.Key == 208);
                    if (item96 != null)
                    {
                        item96.AssignedYarnCarrierKey = (Key16)96;
                    }
                }
            }

            if (setFloatAndLockClampWith2YPerSide)
            {
                foreach (ISinglePatternData singlePattern in singlePatterns)
                {
                    string knitInPart1Id;
                    string knitInPart2Id;
                    // Six ID pairs are selected by three tests in turn: clamping disabled after
                    // knit-in (pattern flag or method flag) together with UseClamp, then band
                    // take-down enabled, then CombUsage == Comb. Example: UseClamp true, flag set,
                    // band take-down enabled, no comb gives the second pair of the first branch;
                    // UseClamp false always falls to the else branch whatever the flags.
                    if ((singlePattern.Configuration.IsClampingDisableAfterKnitIn || setDeactivateClampAfterKnitIn) && singlePattern.Configuration.UseClamp)
                    {
                        // The band take-down state is read from the first pattern's machine data
                        // for every pattern, matching the colour step above.
                        if (singlePatterns.First().PatternProject.PatternCollection.MachineData.Attrib.BandTakeDown.IsEnabled)
                        {
                            if (singlePattern.Configuration.CombUsage == CombUsage.Comb)
                            {
                                knitInPart1Id = "71038F64-19D6-4D0C-860E-4C1EDA9150F7";
                                knitInPart2Id = "D7BC6A30-9F82-4B93-AC90-3C9D56370A57";
                            }
                            else
                            {
                                knitInPart1Id = "76BD35F5-F0F4-41F1-A6BA-CC0254AB3CB2";
                                knitInPart2Id = "05C7E4B9-FD77-4813-BA35-9D14E15FBF6B";
                            }
                        }
                        else
                        {
                            knitInPart1Id = "CBD888C5-4743-4345-9071-FD7E06AE562B";
                            knitInPart2Id = "4868FCE3-91F3-47EC-A96A-6E32E13D986F";
                        }
                    }
                    else
                    {
                        if (singlePatterns.First().PatternProject.PatternCollection.MachineData.Attrib.BandTakeDown.IsEnabled)
                        {
                            if (singlePattern.Configuration.CombUsage == CombUsage.Comb)
                            {
                                knitInPart1Id = "8FEF8AF2-3094-4B5E-BD61-565C2F8C40A1";
                                knitInPart2Id = "31CDDDC3-C9DD-41EF-9B7E-1B550ACA9B0F";
                            }
                            else
                            {
                                knitInPart1Id = "2741D530-8ADD-4B8D-B9D1-E089F8A73980";
                                knitInPart2Id = "B68AD644-747A-4D63-AB92-95C0B77FA19C";
                            }
                        }
                        else
                        {
                            knitInPart1Id = "1D2B3118-F726-4456-8DE8-7AA40CE20A18";
                            knitInPart2Id = "2D19FE71-2F18-4852-B11F-1320F6324D37";
                        }
                    }

                    if (knitInPart1Id != string.Empty)
                    {
                        // The fixed GUID text is parsed and wrapped as an Id-form UnionKeKeyOrId;
                        // the value goes to the pattern's own configuration, not to the project
                        // configuration.
                        Guid.TryParse(knitInPart1Id, out Guid id);
                        singlePattern.Configuration.KnitInOnePartKe = new UnionKeKeyOrId(id);
                    }
                    if (knitInPart2Id != string.Empty)
                    {
                        Guid.TryParse(knitInPart2Id, out Guid id);
                        singlePattern.Configuration.KnitInTwoPartsKe = new UnionKeKeyOrId(id);
                    }
                }
            }

            // Runs after the ID loop; swapping the two steps would let the ID choice see the new
            // flag on its own, which already matches because of the OR above.
            if (setDeactivateClampAfterKnitIn)
            {
                foreach (ISinglePatternData singlePattern in singlePatterns)
                {
                    singlePattern.Configuration.IsClampingDisableAfterKnitIn = true;
                }
            }
        }

        /// <summary>
        /// Project-level preset with two independent options: put the GiveSplitt cam function on
        /// the front bed wherever it is valid, and point both knit-in elements of colour-parameter
        /// entry 65535 at fixed module IDs. CanSplitSystemfunctionSet and CanSplitModulInFPTableSet
        /// test the states this method produces. A null project does nothing.
        /// </summary>
        public void PresetArgyleConfigurationData(IPatternProjectData patternProjectData, bool setSystemFunctionSplit, bool setKnitInKnitOutWithKnotSplit)
        {
            if (patternProjectData == null)
                return;
            if (setSystemFunctionSplit)
            {
                IMachineData machineData = patternProjectData.PatternCollection.MachineData;
                // Systems are numbered from 1 to SysCount inclusive and cast to the KnittingSystem
                // enum; the inner loop casts 0 and 1 to CarriageDirection, so each system is
                // handled for two directions. Example: SysCount 3 gives 6 checks.
                for (int sys = 1; sys <= machineData.Attrib.System.SysCount; sys++)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // The function is set only where ValidCamFunctions lists it; a system or
                        // direction without it keeps its current cam function.
                        if (machineData.Attrib.CamFunction.ValidCamFunctions((IControlDataEnums.KnittingSystem)sys, IControlDataEnums.NeedleBed.Front, (CarriageDirection)i).Contains(SysFunction.GiveSplitt))
                        {
                            machineData.Attrib.CamFunction.SetCamFunction((IControlDataEnums.KnittingSystem)sys, IControlDataEnums.NeedleBed.Front, (CarriageDirection)i, SysFunction.GiveSplitt);
                        }
                    }
                }
            }

            if (setKnitInKnitOutWithKnotSplit)
            {
                ITableRefColorParameter tableColorParameter = patternProjectData.TableColorParameter;
                // Entry key ushort.MaxValue (65535) must already exist; when it is missing neither
                // element is written. The two GUIDs here are the same ones
                // CanSplitModulInFPTableSet compares against.
                if (tableColorParameter.ContainsKey((Key16)ushort.MaxValue))
                {
                    Guid.TryParse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2", out Guid knitInKnitOutFirstStitch);
                    tableColorParameter[(Key16)ushort.MaxValue].KnitIn.KnittingElement = new UnionKeKeyOrId(knitInKnitOutFirstStitch);
                    Guid.TryParse("BCE06E7E-576B-4803-93D6-65CE5C8CC0D1", out Guid knitInKnitOutSecondStitch);
                    tableColorParameter[(Key16)ushort.MaxValue].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(knitInKnitOutSecondStitch);
                }
            }
        }

        /// <summary>
        /// Counts how often GiveSplitt appears in PossibleCamFunctions over every system and both
        /// carriage directions, and returns true when that count is below SysCount * 2. Example: 2
        /// systems give a threshold of 4; three occurrences return true, four return false. A null
        /// project returns false. Unlike the preset, it asks PossibleCamFunctions, not
        /// ValidCamFunctions.
        /// </summary>
        public bool CanSplitSystemfunctionSet(IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null)
                return false;
            IMachineData machineData = patternProjectData.PatternCollection.MachineData;
            int countSystemfunctionSplitts = 0;
            for (int sys = 1; sys <= machineData.Attrib.System.SysCount; sys++)
            {
                for (int i = 0; i < 2; i++)
                {
                    foreach (SysFunction sysFunction in machineData.Attrib.CamFunction.PossibleCamFunctions((IControlDataEnums.KnittingSystem)sys, IControlDataEnums.NeedleBed.Front, (CarriageDirection)i))
                    {
                        if (sysFunction == SysFunction.GiveSplitt)
                        {
                            countSystemfunctionSplitts++;
                        }
                    }
                }
            }
            if (countSystemfunctionSplitts < (machineData.Attrib.System.SysCount * 2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when either knit-in element of colour-parameter entry 65535 is set to
        /// something other than the GUID that PresetArgyleConfigurationData writes for it. It
        /// returns false when the project is null, the entry is missing, both elements are unset,
        /// or both already match.
        /// </summary>
        public bool CanSplitModulInFPTableSet(IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null)
                return false;
            var tableColorParameter = patternProjectData.TableColorParameter;
            if (tableColorParameter.ContainsKey((Key16)ushort.MaxValue))
            {
                // An unset element is treated as matching and is not checked; only set values can
                // make the result true.
                if (tableColorParameter[(Key16)ushort.MaxValue].KnitIn.KnittingElement.HasValue)
                {
                    Guid.TryParse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2", out Guid id1);
                    if (tableColorParameter[(Key16)ushort.MaxValue].KnitIn.KnittingElement.Value.IsId)
                    {
                        if (!id1.Equals(tableColorParameter[(Key16)ushort.MaxValue].KnitIn.KnittingElement.Value.Id))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // A Key-form value is resolved through the module collection; a key with
                        // no module host counts as different, otherwise the host's Id is compared
                        // with the expected GUID.
                        var moduleHost = patternProjectData.ModuleCollection.GetModuleRegionHost(tableColorParameter[(Key16)ushort.MaxValue].KnitIn.KnittingElement.Value.Key);
                        if (moduleHost == null)
                        {
                            return true;
                        }
                        else
                        {
                            if (!moduleHost.Id.Equals(id1))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Same test for the second element against the second GUID; it is reached only
                // when the first element did not already return true.
                if (tableColorParameter[(Key16)ushort.MaxValue].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.HasValue)
                {
                    Guid.TryParse("BCE06E7E-576B-4803-93D6-65CE5C8CC0D1", out Guid id1);
                    if (tableColorParameter[(Key16)ushort.MaxValue].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.IsId)
                    {
                        if (!id1.Equals(tableColorParameter[(Key16)ushort.MaxValue].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.Id))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var moduleHost = patternProjectData.ModuleCollection.GetModuleRegionHost(tableColorParameter[(Key16)ushort.MaxValue].KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.Key);
                        if (moduleHost == null)
                        {
                            return true;
                        }
                        else
                        {
                            if (!moduleHost.Id.Equals(id1))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the change from working with orders to working without them restructures data:
        /// empty orders are removed, then every order holding several patterns is split so each
        /// order keeps one pattern. Switching orders on only sets the flag. The flag is written
        /// last, so the helper calls below still run while the collection works with orders.
        /// </summary>
        public void ChangeProjectSettingOrders(IPatternCollection patternCollection, bool withOrders)
        {
            if (patternCollection.IsWorkingWithOrders == withOrders)
            {
                return;
            }

            if (patternCollection.IsWorkingWithOrders)
            {
                // The order list is copied with ToList because RemoveOrder changes Orders during
                // the loop.
                foreach (var order in patternCollection.Orders.ToList())
                {
                    if (order.SinglePatterns.Count == 0)
                    {
                        patternCollection.RemoveOrder(order);
                    }
                }

                // Orders to split are gathered first because CreateNewOrder adds to Orders, which
                // must not change while it is being enumerated.
                IList<IOrderData> ordersWithSeveralPatterns = new List<IOrderData>();
                foreach (IOrderData orderData in patternCollection.Orders)
                {
                    if (orderData.SinglePatterns.Count > 1)
                    {
                        ordersWithSeveralPatterns.Add(orderData);
                    }
                }

                foreach (var singlePatternsInOrder in ordersWithSeveralPatterns)
                {
                    // Each pass moves the current first pattern into a brand-new order until one
                    // pattern is left. Example: an order with three patterns yields two new orders
                    // with one pattern each, and the original keeps its last pattern.
                    while (singlePatternsInOrder.SinglePatterns.Count > 1)
                    {
                        // copy is needed for each move, otherwise setting to other order will fail... NC-272
                        IOrderData order = CreateNewOrder(patternCollection);
                        // The target order is new and empty, so MovePatternBetweenOrders also
                        // copies the source order's yarn and colour tables into it.
                        MovePatternBetweenOrders(singlePatternsInOrder.SinglePatterns.First(), order);
                    }
                }
            }

            patternCollection.IsWorkingWithOrders = withOrders;
        }

        /// <summary>
        /// Only flips the flag when it differs; existing groups and the patterns' group keys are
        /// left as they are.
        /// </summary>
        public void ChangeProjectSettingGroups(IPatternCollection patternCollection, bool withGroups)
        {
            if (patternCollection.IsWorkingWithGroups == withGroups)
            {
                return;
            }
            patternCollection.IsWorkingWithGroups = withGroups;
        }

        /// <summary>
        /// The order name is the translated order caption plus the lowest free number: with orders
        /// "Order 1" and "Order 3" present the new one is "Order 2". CreateOrder adds the order to
        /// the collection, and InitNewCreatedOrder then fills its yarn-carrier tables and
        /// machine-dependent data.
        /// </summary>
        public IOrderData CreateNewOrder(IPatternCollection patternCollection)
        {
            List<string> existingOrderNames = patternCollection.Orders.Select(itm => itm.Name).ToList();
            var localizedOrderPatternName = Localization.Translation["RegionManagement_Column_Order"].ToString() ?? "";
            localizedOrderPatternName = CreateUniqueName(localizedOrderPatternName, existingOrderNames);
            IOrderData order = patternCollection.CreateOrder();
            order.Name = localizedOrderPatternName;
            InitNewCreatedOrder(order);

            return order;
        }

        /// <summary>
        /// Adds one pattern to an existing order and prepares it completely. A PatternKw project
        /// creates the pattern at twice the requested size: 120 needles by 80 rows becomes 240 by
        /// 160. The code returns the error code from InitNewCreatedSinglePattern but finishes the
        /// remaining setup steps even when start insertion failed.
        /// </summary>
        [PublicAPI]
        public OrderErrorCode CreateNewSinglePattern(IOrderData order, ref SinglePatternCreatingInfo creatingInfo, out ISinglePatternData newSinglePattern, Key16 groupKey)
        {
            if (false /* other version: order.PatternCollection.PatternProject.ProjectKind ==
                PatternProjectKind.KwJacquardProject */)
            {
                newSinglePattern = order.CreateSinglePattern(creatingInfo.NrOfNeedles, creatingInfo.NrOfRows);
            }
            else if (order.PatternCollection.PatternProject.ProjectKind ==
                PatternProjectKind.PatternKw /* other version: KwGenerator */)
            {
                newSinglePattern = order.CreateSinglePattern(creatingInfo.NrOfNeedles * 2, creatingInfo.NrOfRows * 2);
            }
            else//normal generator
            {
                newSinglePattern = order.CreateSinglePattern(creatingInfo.NrOfNeedles, creatingInfo.NrOfRows);
            }
            // Undo ability is off for the whole setup sequence and is switched back on near the
            // end; an early exit added between those points would leave it off.
            newSinglePattern.DesignState.IsUndoAbility = false;
            // The name is made unique before initialisation so that the defaults saved later refer
            // to the final name.
            CreateUniquePatternName(newSinglePattern, order);
            OrderErrorCode result = InitNewCreatedSinglePattern(newSinglePattern, ref creatingInfo);

            // When the collection holds initialized default control data, the new pattern takes a
            // copy, its references are checked against the project, and the transaction client is
            // updated so later edits build on the copied values.
            if (order.PatternCollection.SinglePatternDefaults.DefaultControlDataOfState.IsInitialized)
            {
                newSinglePattern.DesignState.DefaultControlData.InitFrom(order.PatternCollection.SinglePatternDefaults.DefaultControlDataOfState);
                newSinglePattern.DesignState.DefaultControlData.CheckValidReferences();
                newSinglePattern.DesignState.UpdateTransactionClient();
            }

            ISinglePatternConfigurationData singlePatternConfiguration = newSinglePattern.Configuration;
            // The pattern's own IsClampingAtCastOff is written only when the requested value
            // differs from the project value, so a matching request adds no pattern-level value.
            if (newSinglePattern.Order.PatternCollection.PatternConfiguration.IsClampingAtCastOff !=
                creatingInfo.IsClampingAtCastOff)
            {
                singlePatternConfiguration.IsClampingAtCastOff = creatingInfo.IsClampingAtCastOff;
            }
            // IsCombThreadModule true selects KnittingElement as comb thread type, false selects
            // SintralFunction; the setter runs only on a change.
            var combThreadType = creatingInfo.IsCombThreadModule ? CombThreadType.KnittingElement : CombThreadType.SintralFunction;
            if (singlePatternConfiguration.UsedCombThreadType != combThreadType)
            {
                singlePatternConfiguration.UsedCombThreadType = combThreadType;
            }
            ConfigurationDependency.UpdateYcTableForYgnf(singlePatternConfiguration, newSinglePattern.Order.TableYc);

            // Item key 1 of the Yci and Ycli tables receives a node for the new pattern unless one
            // with its key already exists. InitNewCreatedSinglePattern adds the same nodes, and
            // the FirstOrDefault check keeps the second attempt from adding a duplicate.
            var defaultTableItemKey = new Key16(1);
            // yci table update for artwork and preview
            ITableRefYci tableRefYci = order.PatternCollection.PatternProject.TableYci;
            var singePatternKey = newSinglePattern.Key;
            if (tableRefYci.ContainsKey(defaultTableItemKey))
            {
                var item = tableRefYci[defaultTableItemKey].Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singePatternKey.Key);
                if (item == null)
                {
                    var node = tableRefYci[defaultTableItemKey].CreateNode(newSinglePattern);
                    tableRefYci[defaultTableItemKey].AddNode(node);
                }
            }
            // ycli table update for artwork and preview
            ITableRefYcli tableRefYcli = order.PatternCollection.PatternProject.TableYcli;
            if (tableRefYcli.ContainsKey(defaultTableItemKey))
            {
                var item = tableRefYcli[defaultTableItemKey].Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singePatternKey.Key);
                if (item == null)
                {
                    var node = tableRefYcli[defaultTableItemKey].CreateNode(newSinglePattern);
                    tableRefYcli[defaultTableItemKey].AddNode(node);
                }
            }
            // An empty group key leaves the pattern's GroupKey as the creation code set it.
            if (groupKey.Key != Key16.Empty.Key)
            {
                newSinglePattern.GroupKey = groupKey;
            }
            newSinglePattern.DesignState.IsUndoAbility = true;
            // The global functions are rebuilt when the pattern uses the function-based comb
            // thread or the project has no comb at all; other cases skip this update.
            if (newSinglePattern.Configuration.UsedCombThreadType == CombThreadType.SintralFunction || order.PatternCollection.PatternConfiguration.CombUsage == CombUsage.None)
            {
                DependencyInjectionFactory.GetInstance<ISintralFunctions>().UpdateGlobalFunction(order.PatternCollection.PatternProject);
            }
            // Used information is refreshed last, after the fill, the tables and the group key are
            // all in place.
            newSinglePattern.DesignState.UpdateUsedInformation();
            return result;
        }

        /// <summary>
        /// Sets up a collection's first order and pattern from creation info. It validates the
        /// machine, creates the pattern, writes comb and clamp data to the project, loads templates
        /// and gauge, and initialises the pattern with project-level configuration. It then syncs
        /// six global function keys between project and pattern after loading a configuration or
        /// parameter template. ValidateMachineData throws before anything is changed when no
        /// machine is set.
        /// </summary>
        public OrderErrorCode CreateFirstOrderWithNewSinglePattern(IPatternCollection patternCollection, ref SinglePatternCreatingInfo creatingInfo, out ISinglePatternData newSinglePattern)
        {
            var orderErrorCode = OrderErrorCode.Ok;
            ValidateMachineData(patternCollection.PatternProject);
            if (false /* other version: patternCollection.PatternProject.ProjectKind ==
                PatternProjectKind.KwJacquardProject */)
            {
                patternCollection.CreateDesignPattern(creatingInfo.NrOfNeedles, creatingInfo.NrOfRows);
            }
            else if (patternCollection.PatternProject.ProjectKind ==
                PatternProjectKind.PatternKw /* other version: KwGenerator */)
            {
                // A PatternKw project doubles both sizes, as in CreateNewSinglePattern.
                patternCollection.CreatePattern(creatingInfo.NrOfNeedles * 2, creatingInfo.NrOfRows * 2);
            }
            else//normal generator
            {
                patternCollection.CreatePattern(creatingInfo.NrOfNeedles, creatingInfo.NrOfRows);
            }

          
            // Relies on CreatePattern having created at least one order; First() throws otherwise.
            // The first order is named with the translated caption and " 1".
            patternCollection.Orders.First().Name = Localization.Translation["RegionManagement_Column_Order"].ToString() + " 1";
            InsertCombAndClampData(patternCollection.PatternProject, ref creatingInfo);
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            templateManager.LoadTemplates(patternCollection);
            templateManager.ChangeGauge(patternCollection.PatternProject, patternCollection.MachineData.Attrib.Gauges.GaugeId);

            // The new pattern is taken as the first pattern of the first order, which the
            // CreatePattern call above created.
            newSinglePattern = patternCollection.Orders.First().SinglePatterns.First();
            newSinglePattern.DesignState.IsUndoAbility = false;

            // The true argument makes InitNewCreatedSinglePattern write comb and module settings
            // into the project configuration instead of the pattern's.
            InitNewCreatedSinglePattern(newSinglePattern, ref creatingInfo, true);

            // The fill's fade-out value is copied up to the project before the pattern value is
            // reset to its parent; reversing the two lines would copy the parent's value instead.
            patternCollection.PatternConfiguration.FillingCuttedModuleFadeout =
                newSinglePattern.Configuration.FillingCuttedModuleFadeout;

            newSinglePattern.Configuration.ResetToParent(ConfigurationProperties.FillingCuttedModuleFadeout);
            InitNewCreatedOrder(patternCollection.Orders.First());

            ConfigurationDependency.UpdateYcTableForYgnf(patternCollection.PatternConfiguration, patternCollection.Orders.First().TableYc);

            // A null SelectedKnittingTechnology becomes the enum's default value through
            // GetValueOrDefault.
            newSinglePattern.KnittingTechnology = creatingInfo.SelectedKnittingTechnology.GetValueOrDefault();
            // Clears the change record left by the setup edits, so the fresh pattern starts
            // unmodified.
            newSinglePattern.DesignState.ResetChanges();

            IProjectConfigurationData patternConfiguration = newSinglePattern.Order.PatternCollection.PatternConfiguration;
            // The default float width is the gauge density cast to ushort.
            patternConfiguration.JacquardDefaultFloatWidth = (ushort)patternCollection.MachineData.Attrib.Gauges.Density;
            // Exactly one of the two take-down views is shown: WMF data when band take-down is not
            // available on the machine, WBF data when it is.
            if (!patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable)
            {
                patternCollection.PatternProject.TableTakeDownMain.IsShowWMFData = true;
                patternCollection.PatternProject.TableTakeDownMain.IsShowWBFData = false;
            }
            else
            {
                patternCollection.PatternProject.TableTakeDownMain.IsShowWMFData = false;
                patternCollection.PatternProject.TableTakeDownMain.IsShowWBFData = true;
            }

            //set clamp positions
            if (!patternConfiguration.UseClamp)
            {
                // Without a clamp, knit-in before start is switched off; with a clamp the existing
                // value is kept and only the opposite-side flag below may change.
                patternConfiguration.KnitInBeforeStart = KnitInBeforeStartKind.Off;
            }
            else
            {
                // Knit-in from the opposite side is switched on in two cases: tandem available and
                // enabled while a comb is used, or a clamp configuration with no left positions.
                // Example: 0 left clamp positions enables it even without tandem. Otherwise the
                // flag is left unchanged, not set to false.
                bool doBottomToTopKnitIn = false;
                if (patternCollection.MachineData.Attrib.Tandem.IsAvailable &&
                    patternCollection.MachineData.Attrib.Tandem.IsEnabled &&
                    patternConfiguration.CombUsage != CombUsage.None)
                {
                    doBottomToTopKnitIn = true;
                }
                if (patternCollection.MachineData.Attrib.Clamp.UsedConfig.CountClampPosLeft == 0)
                {
                    doBottomToTopKnitIn = true;
                }
                if (doBottomToTopKnitIn)
                {
                    patternCollection.PatternConfiguration.IsAutomaticKnitInFromOppositeSide = true;
                }
            }
            DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateConfigurationMultiPieceKnitting(patternCollection.PatternProject, true);

            // The global functions are built once here and once more after the templates below are
            // loaded, so the second call sees the template data.
            CreatePatternLoadGlobalSintralFunction(patternCollection.PatternProject);

            var userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
            bool loadedCT = false;
            bool isComb3x1 = (
                                ((patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombSpecialClass)) ||
                                ((patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown))
                             );

            if ((patternCollection.PatternConfiguration.CombUsage == CombUsage.Comb) && isComb3x1)
            {
                // other version: patternCollection.PatternConfiguration.SetValue(ConfigurationProperties.UsePrefeed, true);
            }
            // A configuration template is loaded only when it is compatible with the machine and
            // project kind; an incompatible one shows a message and leaves loadedCT false, so the
            // parameter-table load below becomes the fallback.
            if (creatingInfo != null && !string.IsNullOrEmpty(creatingInfo.ConfigurationTemplateFileName))
            {
                if (userTemplates.IsConfigurationTemplateCompatibleWithMachine(creatingInfo.ConfigurationTemplateFileName, patternCollection.MachineData, patternCollection.PatternProject.ProjectKind == PatternProjectKind.PatternKw /* other version: KwGenerator */))
                {
                    loadedCT = userTemplates.LoadConfigurationTemplate(patternCollection.PatternProject, creatingInfo.ConfigurationTemplateFileName, true);
                }
                else
                {
                    PhxMessageBox.Show(Localization.Translation["ORD_ConfigTemplateNotValidForCurrentMachine"].ToString());
                }
            }
            // loadedCT ends true when either the configuration template or, as fallback, the
            // parameter-table template loaded. After a configuration template the parameter tables
            // are still loaded, but that result is not used.
            if (!loadedCT)
            {
                loadedCT = userTemplates.LoadParameterTableData(patternCollection.PatternProject, creatingInfo.SetupTemplateFileName, false);
            }
            else
            {
                userTemplates.LoadParameterTableData(patternCollection.PatternProject, creatingInfo.SetupTemplateFileName, false);
            }

            // This and the five blocks below use one rule per key: after a successful template
            // load, a non-empty project key that exists in the global function call table is
            // copied to the pattern; in every other case the project takes the pattern's key.
            // Example: template loaded with transfer key 4 present, so the pattern gets 4; key 4
            // absent, so the project gets the pattern's key.
            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionTransferKey.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionTransferKey))
                newSinglePattern.Configuration.SintralFunctionTransferKey = patternCollection.PatternConfiguration.SintralFunctionTransferKey;
            else
                patternCollection.PatternConfiguration.SintralFunctionTransferKey = newSinglePattern.Configuration.SintralFunctionTransferKey;


            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionCombTheadKey.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionCombTheadKey))
                newSinglePattern.Configuration.SintralFunctionCombTheadKey = patternCollection.PatternConfiguration.SintralFunctionCombTheadKey;
            else
                patternCollection.PatternConfiguration.SintralFunctionCombTheadKey = newSinglePattern.Configuration.SintralFunctionCombTheadKey;


            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionCombThead2PieceKey.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionCombThead2PieceKey))
                newSinglePattern.Configuration.SintralFunctionCombThead2PieceKey = patternCollection.PatternConfiguration.SintralFunctionCombThead2PieceKey;
            else
                patternCollection.PatternConfiguration.SintralFunctionCombThead2PieceKey = newSinglePattern.Configuration.SintralFunctionCombThead2PieceKey;


            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey))
                newSinglePattern.Configuration.SintralFunctionBeforeStartKey = patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey;
            else
                patternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = newSinglePattern.Configuration.SintralFunctionBeforeStartKey;


            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition))
                newSinglePattern.Configuration.SintralFunctionKnittingPieceTransition = patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition;
            else
                patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition = newSinglePattern.Configuration.SintralFunctionKnittingPieceTransition;


            if (loadedCT && patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition2Pieces.Key != Key16.Empty.Key && patternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition2Pieces))
                newSinglePattern.Configuration.SintralFunctionKnittingPieceTransition2Pieces = patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition2Pieces;
            else
                patternCollection.PatternConfiguration.SintralFunctionKnittingPieceTransition2Pieces = newSinglePattern.Configuration.SintralFunctionKnittingPieceTransition2Pieces;

            // Only when no template loaded: machines with DkNo 860 or 863 and 8 left clamp
            // positions get a fixed knit-in element ID in the project configuration.
            if (!loadedCT)
            {
                if ((((patternCollection.MachineData.Attrib.BaseData.DkNo == 860) || (patternCollection.MachineData.Attrib.BaseData.DkNo == 863)) && patternCollection.MachineData.Attrib.Clamp.UsedConfig.CountClampPosLeft == 8))
                {
                    Guid.TryParse("533A2431-3F3E-408E-A736-DEB959AF941C", out Guid id1);
                    Guid id = id1;
                    patternCollection.PatternConfiguration.KnitInOnePartKe = new UnionKeKeyOrId(id);
                }
            }

            CreatePatternLoadGlobalSintralFunction(patternCollection.PatternProject);

            // Undo ability is restored here, matching the switch-off after pattern creation;
            // CombUsage is then reset on the pattern so it follows the project value.
            newSinglePattern.DesignState.IsUndoAbility = true;
            newSinglePattern.DesignState.UpdateUsedInformation();
            newSinglePattern.Configuration.ResetToParent(ConfigurationProperties.CombUsage);

            // A non-empty logo string is decoded from Base64 into the collection metadata;
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            var imagedatastring = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetOptionsCompanyLogoImageData();
            if (imagedatastring != string.Empty)
            {
                patternCollection.MetaData.ImageCompanyLogoAsData = Convert.FromBase64String(imagedatastring);
            }

            return orderErrorCode;
        }

        /// <summary>
        /// Names the collection "Noname" plus the next pattern number, e.g. 7 gives "Noname7". A
        /// collection without orders stops after naming; otherwise the first pattern of the first
        /// order, if any, refreshes its used information.
        /// </summary>
        public void InitNewPatternData(IPatternCollection patternCollection, ref PatternDataInitInfo patternCreatingInfo)
        {
            patternCollection.MetaData.Name = "Noname" + patternCreatingInfo.IncreasedNextPatternNumber.ToString();
            IOrderData firstOrder = patternCollection.Orders.FirstOrDefault();
            if (firstOrder == null)
            {
                return;
            }
            ISinglePatternData firstSinglePattern = firstOrder.SinglePatterns.FirstOrDefault();
            firstSinglePattern?.DesignState.UpdateUsedInformation();
        }

        /// <summary>
        /// Copies an order into a new one. CreateNewOrder names and initialises the target, then
        /// CopyTo transfers the source content. The name is then passed through CreateUniqueName,
        /// which appends a number to whatever name the target holds at that point. SortIndex is the
        /// order count after the new order was added, e.g. 4 when three orders existed before.
        /// </summary>
        public IOrderData DuplicateOrder(IOrderData sourceOrder)
        {
            IOrderData targetOrder = CreateNewOrder(sourceOrder.PatternCollection);
            sourceOrder.CopyTo(targetOrder);

            List<string> nameList = sourceOrder.PatternCollection.Orders.Select(itm => itm.Name).ToList();
            targetOrder.Name = CreateUniqueName(targetOrder.Name, nameList);
            targetOrder.SortIndex = (ushort)sourceOrder.PatternCollection.Orders.Count;

            foreach (ISinglePatternData sourceSinglePattern in sourceOrder.SinglePatterns)
            {
                // Copied patterns are matched to their sources by name; a source whose name has no
                // match in the target gets no parameter-table nodes.
                ISinglePatternData targetSinglePattern = targetOrder.SinglePatterns.FirstOrDefault(sp => sp.Name == sourceSinglePattern.Name);
                if (targetSinglePattern != null)
                {
                    AdjustPatternParameterTableAfterDuplicatePattern(sourceOrder, sourceSinglePattern, targetSinglePattern);
                }
            }

            // Without order mode, pattern names must be unique across the whole collection, so the
            // first copied pattern is renamed.
            if (!sourceOrder.PatternCollection.IsWorkingWithOrders && targetOrder.SinglePatterns.Any())
            {
                CreateUniquePatternName(targetOrder.SinglePatterns.First(), targetOrder);
            }

            return targetOrder;
        }

        /// <summary>
        /// Moves a pattern to another order. Whether the target was empty is read before the move,
        /// because afterwards it always holds the moved pattern. An empty target inherits six yarn
        /// and colour tables from the source order. A non-empty target keeps its own tables, so the
        /// moved pattern's technic state is marked out of date and its yarn-carrier state is
        /// dropped.
        /// </summary>
        public void MovePatternBetweenOrders(ISinglePatternData singlePattern, IOrderData targetOrder)
        {
            IOrderData singlePatternOrder = singlePattern.Order;
            bool isNewSinglePatternOrder = !targetOrder.OrderedSinglePatterns.Any();

            singlePatternOrder.MoveSinglePattern(singlePattern, targetOrder);

            foreach (ISinglePatternData patternData in targetOrder.SinglePatterns)
            {
                // On a name clash with another pattern in the target, only the moved pattern is
                // renamed to its localized name, the translated marker and the source order's
                // name, joined by spaces; the loop stops at the first clash.
                if (patternData.Name == singlePattern.Name && !ReferenceEquals(patternData, singlePattern))
                {
                    string snipped = Localization.Translation["SinglePattern_MoveToOtherOrder_Of_Snipped"].ToString();
                    string gID = Localization.GetTextByGID(singlePattern.Name);
                    singlePattern.Name = gID + " " + snipped + " " + singlePatternOrder.Name;
                    break;
                }
            }

            if (isNewSinglePatternOrder)
            {
                singlePatternOrder.TableYc.CopyTo(targetOrder.TableYc);
                singlePatternOrder.TableTechnicColor.CopyTo(targetOrder.TableTechnicColor);
                singlePatternOrder.TableMultiSystemYarnCarrier.CopyTo(targetOrder.TableMultiSystemYarnCarrier);
                singlePatternOrder.TablePlatingYarnCarrier.CopyTo(targetOrder.TablePlatingYarnCarrier);
                singlePatternOrder.TableFournisseurGroup.CopyTo(targetOrder.TableFournisseurGroup);
                singlePatternOrder.TableYarnFeeding.CopyTo(targetOrder.TableYarnFeeding);
            }
            else
            {
                if (singlePattern.TechnicState != null)
                {
                    singlePattern.TechnicState.IsOutOfDate = true;
                }

                if (singlePattern.YcState != null)
                {
                    singlePattern.RemoveYcState();
                }
            }
        }

        /// <summary>
        /// Duplicates a pattern inside its own order. Out-of-date notifications are suppressed from
        /// duplication until the end, and the loading-or-cloning flag covers the parameter-table
        /// copy. In order mode the copy is placed right after its source; without order mode it is
        /// moved into a new order of its own. The copy gets a cleared function name, a unique name,
        /// the source's group and the source's parameter-table nodes.
        /// </summary>
        public ISinglePatternData DuplicateSinglePattern(ISinglePatternData sourceSinglePattern)
        {
            IOrderData sourceOrder = sourceSinglePattern.Order;
            ISinglePatternData targetSinglePattern = sourceOrder.DuplicateSinglePattern(sourceSinglePattern);

            IoStatus.IsSendModificationToOutOfDate = false;
            if (sourceOrder.PatternCollection.IsWorkingWithOrders)
            {
                foreach (ISinglePatternData patternData in sourceOrder.SinglePatterns)
                {
                    // Later patterns shift up by one to make room: source at index 2 with others
                    // at 3 and 4 leaves them at 4 and 5, and the copy gets 3. The copy's own index
                    // is overwritten after the loop, so the loop touching it has no effect.
                    if ((patternData.SortIndexInOrder > sourceSinglePattern.SortIndexInOrder))
                    {
                        patternData.SortIndexInOrder++;
                    }
                }
                targetSinglePattern.SortIndexInOrder = (ushort)(sourceSinglePattern.SortIndexInOrder + 1);
            }
            else
            {
                IOrderData newOrder = CreateNewOrder(sourceOrder.PatternCollection);
                MovePatternBetweenOrders(targetSinglePattern, newOrder);
            }

            targetSinglePattern.SintralName = string.Empty;
            CreateUniquePatternName(targetSinglePattern, sourceOrder);

            targetSinglePattern.GroupKey = sourceSinglePattern.GroupKey;

            IoStatus.IsLoadingOrCloningActive = true;
            AdjustPatternParameterTableAfterDuplicatePattern(sourceOrder, sourceSinglePattern, targetSinglePattern);

            targetSinglePattern.DesignState.ResetChanges();
            IoStatus.IsLoadingOrCloningActive = false;
            IoStatus.IsSendModificationToOutOfDate = true;
            return targetSinglePattern;
        }

        /// <summary>
        /// Removes a pattern together with every parameter-table node that refers to it. Each
        /// TableKind is tried, and tables implementing ITableRefParameterBase drop nodes whose
        /// pattern is not in the list of remaining patterns. Pending forms are detached from a copy
        /// of the list, because detaching changes it. The order removes the pattern last, and
        /// notifications are suppressed throughout.
        /// </summary>
        public void RemoveSinglePattern(ISinglePatternData singlePatternToRemove)
        {
            IPatternProjectData patternProjectData = singlePatternToRemove.Order.PatternCollection.PatternProject;

            IoStatus.IsSendModificationToOutOfDate = false;
            List<ISinglePatternData> listOfSinglePatterns = singlePatternToRemove.Order.PatternCollection.Orders.SelectMany((IOrderData o) => o.SinglePatterns).ToList();
            listOfSinglePatterns.Remove(singlePatternToRemove);

            foreach (TableKind key in Enum.GetValues(typeof(TableKind)))
            {
                if (patternProjectData.GetTable(key) is ITableRefParameterBase table)
                {
                    foreach (ITableItemRefNodesProviderBase item in table)
                    {
                        // The collection expression builds the argument from the
                        // remaining-patterns list; nodes of patterns removed earlier are dropped
                        // as well, not just this one.
                        item.RemoveInvalidNodes([.. listOfSinglePatterns]);
                    }
                }
            }

            foreach (var pendingForm in singlePatternToRemove.PendingForms.ToList())
            {
                singlePatternToRemove.DetachPendingForm(pendingForm);
            }

            singlePatternToRemove.Order.RemoveSinglePattern(singlePatternToRemove);
            IoStatus.IsSendModificationToOutOfDate = true;
        }

        /// <summary>
        /// Gives the target pattern the same per-pattern nodes as the source in 17 project
        /// parameter tables. Each table item is handled in two passes: nodes already keyed to the
        /// target are removed, then every node keyed to the source is cloned for the target.
        /// Removing first means running it twice still leaves one set of target nodes. The last two
        /// tables call CopyTo with a single argument.
        /// </summary>
        private void AdjustPatternParameterTableAfterDuplicatePattern(IOrderData sourceOrder, ISinglePatternData sourceSinglePattern, ISinglePatternData singlePatternTarget)
        {
            // TakeDownMain
            foreach (ITableItemRefTakeDownMain tableItemRefTakeDownMain in sourceOrder.PatternProject.TableTakeDownMain)
            {
                // Nodes are snapshotted with ToList because RemoveNode and AddNode change the live
                // collection during the loop.
                foreach (ITableItemRefNodeTakeDownMain nodeTakeDownMain in tableItemRefTakeDownMain.Nodes.ToList())
                {
                    if (nodeTakeDownMain.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefTakeDownMain.RemoveNode(nodeTakeDownMain);
                    }
                }
                foreach (ITableItemRefNodeTakeDownMain nodeTakeDownMain in tableItemRefTakeDownMain.Nodes.ToList())
                {
                    if (nodeTakeDownMain.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        // CreateNode binds the new node to the target pattern, CopyTo fills it
                        // from the source node with the flag true, and AddNode attaches it to the
                        // same table item.
                        ITableItemRefNodeTakeDownMain tableItemRefNodeTakeDownMain = tableItemRefTakeDownMain.CreateNode(singlePatternTarget);
                        nodeTakeDownMain.CopyTo(tableItemRefNodeTakeDownMain, true);
                        tableItemRefTakeDownMain.AddNode(tableItemRefNodeTakeDownMain);
                    }
                }
            }

            // YCI 
            foreach (ITableItemRefYci tableItemRefYci in sourceOrder.PatternProject.TableYci)
            {
                foreach (ITableItemRefNodeYci nodeYci in tableItemRefYci.Nodes.ToList())
                {
                    if (nodeYci.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefYci.RemoveNode(nodeYci);
                    }
                }
                foreach (ITableItemRefNodeYci nodeYci in tableItemRefYci.Nodes.ToList())
                {
                    if (nodeYci.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeYci tableItemRefNodeYci = tableItemRefYci.CreateNode(singlePatternTarget);
                        nodeYci.CopyTo(tableItemRefNodeYci, true);
                        tableItemRefYci.AddNode(tableItemRefNodeYci);
                    }
                }
            }

            // CarriageSpeed
            foreach (ITableItemRefCarriageSpeed tableItemRefCarriageSpeed in sourceOrder.PatternProject.TableCarriageSpeed)
            {
                foreach (ITableItemRefNodeCarriageSpeed nodeCarriageSpeed in tableItemRefCarriageSpeed.Nodes.ToList())
                {
                    if (nodeCarriageSpeed.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefCarriageSpeed.RemoveNode(nodeCarriageSpeed);
                    }
                }
                foreach (ITableItemRefNodeCarriageSpeed nodeCarriageSpeed in tableItemRefCarriageSpeed.Nodes.ToList())
                {
                    if (nodeCarriageSpeed.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeCarriageSpeed tableItemRefNodeCarriageSpeed = tableItemRefCarriageSpeed.CreateNode(singlePatternTarget);
                        nodeCarriageSpeed.CopyTo(tableItemRefNodeCarriageSpeed, true);
                        tableItemRefCarriageSpeed.AddNode(tableItemRefNodeCarriageSpeed);
                    }
                }
            }

            // Cycle
            foreach (ITableItemRefCycle tableItemRefCycle in sourceOrder.PatternProject.TableCycle)
            {
                foreach (ITableItemRefNodeCycle nodeCycle in tableItemRefCycle.Nodes.ToList())
                {
                    if (nodeCycle.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefCycle.RemoveNode(nodeCycle);
                    }
                }

                foreach (ITableItemRefNodeCycle nodeCycle in tableItemRefCycle.Nodes.ToList())
                {
                    if (nodeCycle.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeCycle tableItemRefNodeCycle = tableItemRefCycle.CreateNode(singlePatternTarget);
                        nodeCycle.CopyTo(tableItemRefNodeCycle, true);
                        tableItemRefCycle.AddNode(tableItemRefNodeCycle);
                    }
                }
            }

            // RackingCorrection
            foreach (ITableItemRefRackingCorrection tableItemRefRackingCorrection in sourceOrder.PatternProject.TableRackingCorrection)
            {
                foreach (ITableItemRefNodeRackingCorrection nodeRackingCorrection in tableItemRefRackingCorrection.Nodes.ToList())
                {
                    if (nodeRackingCorrection.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefRackingCorrection.RemoveNode(nodeRackingCorrection);
                    }
                }

                foreach (ITableItemRefNodeRackingCorrection nodeRackingCorrection in tableItemRefRackingCorrection.Nodes.ToList())
                {
                    if (nodeRackingCorrection.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeRackingCorrection tableItemRefNodeRackingCorrection = tableItemRefRackingCorrection.CreateNode(singlePatternTarget);
                        nodeRackingCorrection.CopyTo(tableItemRefNodeRackingCorrection, true);
                        tableItemRefRackingCorrection.AddNode(tableItemRefNodeRackingCorrection);
                    }
                }
            }

            // YDi 
            foreach (ITableItemRefYdi tableItemRefYdi in sourceOrder.PatternProject.TableYdi)
            {
                foreach (ITableItemRefNodeYdi nodeYdi in tableItemRefYdi.Nodes.ToList())
                {
                    if (nodeYdi.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefYdi.RemoveNode(nodeYdi);
                    }
                }

                foreach (ITableItemRefNodeYdi nodeYdi in tableItemRefYdi.Nodes.ToList())
                {
                    if (nodeYdi.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeYdi tableItemRefNodeYdi = tableItemRefYdi.CreateNode(singlePatternTarget);
                        nodeYdi.CopyTo(tableItemRefNodeYdi, true);
                        tableItemRefYdi.AddNode(tableItemRefNodeYdi);
                    }
                }
            }

            // YPI Table
            foreach (ITableItemRefYpi tableItemRefParameter in sourceOrder.PatternProject.TableYpi)
            {
                foreach (ITableItemRefNodeYpi nodeYpi in tableItemRefParameter.Nodes.ToList())
                {
                    if (nodeYpi.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefParameter.RemoveNode(nodeYpi);
                    }
                }

                foreach (ITableItemRefNodeYpi nodeYpi in tableItemRefParameter.Nodes.ToList())
                {
                    if (nodeYpi.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeYpi tableItemRefNodeYpi = tableItemRefParameter.CreateNode(singlePatternTarget);
                        nodeYpi.CopyTo(tableItemRefNodeYpi, true);
                        tableItemRefParameter.AddNode(tableItemRefNodeYpi);
                    }
                }
            }

            // TakeDownAuxiliary
            foreach (ITableItemRefTakeDownAuxiliary tableItemRefTakeDownAuxiliary in sourceOrder.PatternProject.TableTakeDownAuxiliary)
            {
                foreach (ITableItemRefNodeTakeDownAuxiliary nodeTakeDownAuxiliary in tableItemRefTakeDownAuxiliary.Nodes.ToList())
                {
                    if (nodeTakeDownAuxiliary.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefTakeDownAuxiliary.RemoveNode(nodeTakeDownAuxiliary);
                    }
                }

                foreach (ITableItemRefNodeTakeDownAuxiliary nodeTakeDownAuxiliary in tableItemRefTakeDownAuxiliary.Nodes.ToList())
                {
                    if (nodeTakeDownAuxiliary.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeTakeDownAuxiliary tableItemRefNodeTakeDownAuxiliary = tableItemRefTakeDownAuxiliary.CreateNode(singlePatternTarget);
                        nodeTakeDownAuxiliary.CopyTo(tableItemRefNodeTakeDownAuxiliary, true);
                        tableItemRefTakeDownAuxiliary.AddNode(tableItemRefNodeTakeDownAuxiliary);
                    }
                }
            }

            // Stitch Length Table
            foreach (ITableItemRefStitchLength tableItemRefStitchLength in sourceOrder.PatternProject.TableStitchLength)
            {
                foreach (ITableItemRefNodeStitchLength nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefStitchLength.RemoveNode(nodeStitchLength);
                    }
                }

                foreach (ITableItemRefNodeStitchLength nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeStitchLength tableItemRefNodeStitchLength = tableItemRefStitchLength.CreateNode(singlePatternTarget);
                        nodeStitchLength.CopyTo(tableItemRefNodeStitchLength, true);
                        tableItemRefStitchLength.AddNode(tableItemRefNodeStitchLength);
                    }
                }
            }

            // Stitch Length 2th
            foreach (ITableItemRefStitchLengthSecond tableItemRefStitchLength in sourceOrder.PatternProject.TableStitchLengthSecond)
            {
                foreach (ITableItemRefNodeStitchLengthSecond nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefStitchLength.RemoveNode(nodeStitchLength);
                    }
                }

                foreach (ITableItemRefNodeStitchLengthSecond nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeStitchLengthSecond tableItemRefNodeStitchLength = tableItemRefStitchLength.CreateNode(singlePatternTarget);
                        nodeStitchLength.CopyTo(tableItemRefNodeStitchLength, true);
                        tableItemRefStitchLength.AddNode(tableItemRefNodeStitchLength);
                    }
                }
            }

            // Presserfoot Pressure
            foreach (ITableItemRefPresserFootCorrection tableItemRefParameter in sourceOrder.PatternProject.TablePresserFootCorrection)
            {
                foreach (ITableItemRefNodePresserFootCorrection nodePresserFoot in tableItemRefParameter.Nodes.ToList())
                {
                    if (nodePresserFoot.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefParameter.RemoveNode(nodePresserFoot);
                    }
                }

                foreach (ITableItemRefNodePresserFootCorrection nodePresserFoot in tableItemRefParameter.Nodes.ToList())
                {
                    if (nodePresserFoot.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodePresserFootCorrection tableItemRefNodePresserFoot = tableItemRefParameter.CreateNode(singlePatternTarget);
                        nodePresserFoot.CopyTo(tableItemRefNodePresserFoot, true);
                        tableItemRefParameter.AddNode(tableItemRefNodePresserFoot);
                    }
                }
            }

            // Reclaiming
            foreach (ITableItemRefReclaiming tableItemRefReclaiming in sourceOrder.PatternProject.TableReclaiming)
            {
                foreach (ITableItemRefNodeReclaiming nodeReclaiming in tableItemRefReclaiming.Nodes.ToList())
                {
                    if (nodeReclaiming.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefReclaiming.RemoveNode(nodeReclaiming);
                    }
                }

                foreach (ITableItemRefNodeReclaiming nodeReclaiming in tableItemRefReclaiming.Nodes.ToList())
                {
                    if (nodeReclaiming.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeReclaiming tableItemRefNodeReclaiming = tableItemRefReclaiming.CreateNode(singlePatternTarget);
                        nodeReclaiming.CopyTo(tableItemRefNodeReclaiming, true);
                        tableItemRefReclaiming.AddNode(tableItemRefNodeReclaiming);
                    }
                }
            }

            // Sfo 
            foreach (ITableItemRefSfo tableItemRefSfo in sourceOrder.PatternProject.TableSfo)
            {
                foreach (ITableItemRefNodeSfo nodeSfo in tableItemRefSfo.Nodes.ToList())
                {
                    if (nodeSfo.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefSfo.RemoveNode(nodeSfo);
                    }
                }

                foreach (ITableItemRefNodeSfo nodeSfo in tableItemRefSfo.Nodes.ToList())
                {
                    if (nodeSfo.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeSfo tableItemRefNodeSfo = tableItemRefSfo.CreateNode(singlePatternTarget);
                        nodeSfo.CopyTo(tableItemRefNodeSfo, true);
                        tableItemRefSfo.AddNode(tableItemRefNodeSfo);
                    }
                }
            }

            // Sfo Init
            foreach (ITableItemRefSfoInit tableItemRefSfoInit in sourceOrder.PatternProject.TableSfoInit)
            {
                foreach (ITableItemRefNodeSfoInit nodeSfoInit in tableItemRefSfoInit.Nodes.ToList())
                {
                    if (nodeSfoInit.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefSfoInit.RemoveNode(nodeSfoInit);
                    }
                }

                foreach (ITableItemRefNodeSfoInit nodeSfoInit in tableItemRefSfoInit.Nodes.ToList())
                {
                    if (nodeSfoInit.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeSfoInit tableItemRefNodeSfoInit = tableItemRefSfoInit.CreateNode(singlePatternTarget);
                        nodeSfoInit.CopyTo(tableItemRefNodeSfoInit, true);
                        tableItemRefSfoInit.AddNode(tableItemRefNodeSfoInit);
                    }
                }
            }

            // StitchLengthGroup
            foreach (ITableItemRefStitchLengthGroup tableItemRefStitchLength in sourceOrder.PatternProject.TableStitchLengthGroup)
            {
                foreach (ITableItemRefNodeStitchLengthGroup nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        tableItemRefStitchLength.RemoveNode(nodeStitchLength);
                    }
                }

                foreach (ITableItemRefNodeStitchLengthGroup nodeStitchLength in tableItemRefStitchLength.Nodes.ToList())
                {
                    if (nodeStitchLength.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeStitchLengthGroup tableItemRefNodeStitchLength = tableItemRefStitchLength.CreateNode(singlePatternTarget);
                        nodeStitchLength.CopyTo(tableItemRefNodeStitchLength, true);
                        tableItemRefStitchLength.AddNode(tableItemRefNodeStitchLength);
                    }
                }
            }

            // YarnMeasureNp
            foreach (ITableItemRefYarnMeasureNp item in sourceOrder.PatternProject.TableYarnMeasureNp)
            {
                // Same two-pass pattern; here CopyTo is called without the extra flag that the
                // tables above pass.
                foreach (ITableItemRefNodeYarnMeasureNp node in item.Nodes.ToList())
                {
                    if (node.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        item.RemoveNode(node);
                    }
                }
                foreach (ITableItemRefNodeYarnMeasureNp node in item.Nodes.ToList())
                {
                    if (node.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeYarnMeasureNp tableItemRefNodeStitchLength = item.CreateNode(singlePatternTarget);
                        node.CopyTo(tableItemRefNodeStitchLength);
                        item.AddNode(tableItemRefNodeStitchLength);
                    }
                }
            }

            // YarnMeasureWheel
            foreach (ITableItemRefYarnMeasureWheel item in sourceOrder.PatternProject.TableYarnMeasureWheel)
            {
                foreach (ITableItemRefNodeYarnMeasureWheel node in item.Nodes.ToList())
                {
                    if (node.SinglePatternKey.Key == singlePatternTarget.Key.Key)
                    {
                        item.RemoveNode(node);
                    }
                }
                foreach (ITableItemRefNodeYarnMeasureWheel node in item.Nodes.ToList())
                {
                    if (node.SinglePatternKey.Key == sourceSinglePattern.Key.Key)
                    {
                        ITableItemRefNodeYarnMeasureWheel tableItemRefNodeStitchLength = item.CreateNode(singlePatternTarget);
                        node.CopyTo(tableItemRefNodeStitchLength);
                        item.AddNode(tableItemRefNodeStitchLength);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the items of all yarn-carrier tables for the collection, clears secure-yarn
        /// recolouring on the order, then updates machine-dependent data. isFirstOrder compares
        /// references with the collection's first order, so it is true only for that exact object.
        /// </summary>
        private void InitNewCreatedOrder(IOrderData order)
        {
            DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfAllYcTables(order.PatternCollection);
            order.IsRecolorSecureYarnInsertion = false;
            // other version: order.RecolorFancyMode = FancyStitchMode.UseFancyKnitting;

            bool isFirstOrder = order == order.PatternCollection.Orders.First();
            DependencyInjectionFactory.GetInstance<IMachineDataDependencies>()
                .UpdateYcTableMachineDependentData(order, isFirstOrder);
        }

        /// <summary>
        /// Configures a freshly created pattern and fills its design. Comb settings go to the
        /// pattern configuration, or to the project configuration when
        /// firstOrderWithNewSinglePattern is true. The filling element selects one of six fill
        /// routines, and the start, pickup, bed centre and defaults are added. Yci and Ycli nodes
        /// close the sequence. The only error it reports is StartCanNotBeInserted; the rest of the
        /// setup still runs after that failure.
        /// </summary>
        private OrderErrorCode InitNewCreatedSinglePattern(ISinglePatternData singlePattern, ref SinglePatternCreatingInfo creatingInfo, bool firstOrderWithNewSinglePattern = false)
        {
            OrderErrorCode orderErrorCode = OrderErrorCode.Ok;
            IConfigurationData configurationData;
            if (!firstOrderWithNewSinglePattern)
            {
                configurationData = singlePattern.Configuration;
            }
            else
            {
                configurationData = singlePattern.PatternProject.PatternCollection.PatternConfiguration;
            }

            var combThreadType = creatingInfo.IsCombThreadModule ? CombThreadType.KnittingElement : CombThreadType.SintralFunction;
            if (configurationData.UsedCombThreadType != combThreadType)
            {
                configurationData.UsedCombThreadType = combThreadType;
            }
            // With a comb, the transition-module flag mirrors IsCombThreadModule. Without a comb,
            // the flag is forced true and the thread type forced to KnittingElement whatever was
            // requested. Example: CombUsage None with IsCombThreadModule false first sets
            // SintralFunction above and then KnittingElement here.
            if (creatingInfo.CombUsage != CombUsage.None)
            {
                if (configurationData.IsKnittingPieceTransitionModule != creatingInfo.IsCombThreadModule)
                {
                    configurationData.IsKnittingPieceTransitionModule = creatingInfo.IsCombThreadModule;
                }

                if (creatingInfo.IsCombThreadModule &&
                    configurationData.UsedCombThreadType != CombThreadType.KnittingElement)
                {
                    configurationData.UsedCombThreadType = CombThreadType.KnittingElement;
                }
                else if (!creatingInfo.IsCombThreadModule &&
                         configurationData.UsedCombThreadType != CombThreadType.SintralFunction)
                {
                    configurationData.UsedCombThreadType = CombThreadType.SintralFunction;
                }
            }
            else
            {
                if (!configurationData.IsKnittingPieceTransitionModule)
                {
                    configurationData.IsKnittingPieceTransitionModule = true;
                }

                if (configurationData.UsedCombThreadType != CombThreadType.KnittingElement)
                {
                    configurationData.UsedCombThreadType = CombThreadType.KnittingElement;
                }
            }
            
            // A non-empty default colour from the filling is applied to both front and rear; an
            // empty key keeps the existing defaults.
            if (creatingInfo.SinglePatternFilling.DefaultColorIndex.Key != Key16.Empty.Key)
            {
                singlePattern.DesignState.DefaultNeedleData.DefaultColorIndexFrontValue = creatingInfo.SinglePatternFilling.DefaultColorIndex;
                singlePattern.DesignState.DefaultNeedleData.DefaultColorIndexRearValue = creatingInfo.SinglePatternFilling.DefaultColorIndex;
            }
            // Default front action is Stitch for ordinary projects and Tuck for PatternKw
            // projects; the rear default is Tuck in both.
            if (singlePattern.PatternProject.ProjectKind !=
                PatternProjectKind.PatternKw /* other version: KwGenerator */)
            {
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionFrontValue =
                    NeedleActionId.Stitch /* other version: StitchFront */;
            }
            else
            {
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionFrontValue =
                    NeedleActionId.Tuck /* other version: TuckRear */;
            }
            singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Tuck /* other version: TuckRear */;
            
            // insert filling
            var patternFillingElement = GetPatternFillingElement(singlePattern, creatingInfo.SinglePatternFilling);

            // Fill dispatch: local or repository knitting elements use the module fill, local or
            // repository pattern elements use the pattern-element fill, and repository needle
            // actions use the needle-action fill, each with its KW variant in the else branch. No
            // filling element means no fill. Only the needle-action case sets the fade-out value
            // here; the other fills set it themselves under size conditions.
            if (singlePattern.PatternProject.ProjectKind != PatternProjectKind.PatternKw /* other version: KwGenerator */)
            {
                if (patternFillingElement != null)
                {
                    switch (patternFillingElement.KnittingActionKind)
                    {
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.LocalKnittingElement:
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryKnittingElement:
                            FillPatternWithKnittingElement(patternFillingElement, singlePattern, creatingInfo);
                            break;

                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.LocalPatternElement:
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryPatternElement:
                            FillPatternWidthPatternElement(patternFillingElement, singlePattern, creatingInfo);
                            break;

                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryNeedleAction:
                            FillPatternWidthNeedleAction(patternFillingElement, singlePattern, creatingInfo);
                            if (singlePattern.Configuration.FillingCuttedModuleFadeout != patternFillingElement.KeyOrId)
                            {
                                singlePattern.Configuration.FillingCuttedModuleFadeout = patternFillingElement.KeyOrId;
                            }
                            break;
                    }
                }
            }
            else
            {
                if (patternFillingElement != null)
                {
                    switch (patternFillingElement.KnittingActionKind)
                    {
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.LocalKnittingElement:
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryKnittingElement:
                            FillPatternWithKnittingElementKw(patternFillingElement, singlePattern, creatingInfo);
                            break;

                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.LocalPatternElement:
                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryPatternElement:
                            FillPatternWithPatternElementKw(patternFillingElement, singlePattern, creatingInfo);
                            break;

                        case ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingActionKind.RepositoryNeedleAction:
                            FillPatternWidthNeedleActionKw(patternFillingElement, singlePattern, creatingInfo);
                            if (singlePattern.Configuration.FillingCuttedModuleFadeout !=
                                patternFillingElement.KeyOrId)
                            {
                                singlePattern.Configuration.FillingCuttedModuleFadeout =
                                    patternFillingElement.KeyOrId;
                            }
                            break;
                    }                    
                }
            }

            // PatternKw projects get a body-sleeve distance from the gauge and a form-piece entry
            // 65535 captioned with the translated start text and CaFormPiece 31, when that entry
            // is missing. Other projects get the 1x1 conversion and the optional start instead.
            if (singlePattern.PatternProject.ProjectKind ==
                PatternProjectKind.PatternKw /* other version: KwGenerator */)
            {
                configurationData.KwDistanceSleeveBody = GetDistanceBodySleeve(singlePattern);
                if (!singlePattern.TableFormPiece.ContainsKey((Key16)ushort.MaxValue))
                {
                    ITableItemRefFormPiece tableItemRefFormPiece = singlePattern.TableFormPiece.CreateItem((Key16)ushort.MaxValue);
                    tableItemRefFormPiece.Name = Localization.Translation["PatternProperties_Start"].ToString();
                    tableItemRefFormPiece.CaFormPiece = 31;
                }
            }
            else
            {
                if (creatingInfo.SelectedKnittingTechnology == KnittingTechnology.OneXOne /* other version: ICTechnic */)
                {
                    DependencyInjectionFactory.GetInstance<ITechnic1x1>().ConvertDesignRegion(singlePattern, KnittingTechnology.OneXOne /* other version: ICTechnic */, false, creatingInfo.UnevenNeedleCount);
                }

                // InsertStart runs only when UseStart is set; a false return marks the result but
                // does not stop the remaining steps.
                if (creatingInfo.UseStart && !InsertStart(singlePattern, creatingInfo.StartData, creatingInfo.RowRangeMarkKeys))
                {
                    orderErrorCode = OrderErrorCode.StartCanNotBeInserted;
                }
            }
            
            // Pickup, bed-centre marking, row-number updates and saving the defaults follow the
            // fill, so the defaults record the pattern as filled.
            CreatePatternInsertPickupAfterPressOff(singlePattern, ref creatingInfo);
            CreatePatternSetNeedleBedCenter(singlePattern);
            singlePattern.DesignState.EnableUpdateRowNumbers();
            SaveNewSinglePatternForUi(singlePattern.Order.PatternCollection.PatternProject, singlePattern, ref creatingInfo);
            singlePattern.KnittingTechnology = creatingInfo.SelectedKnittingTechnology.GetValueOrDefault();

            // create node in Yci table for preview and artwork
            var defaultTableItemKey = new Key16(1);
            // Adds the preview nodes for item key 1; out-of-date notifications are suppressed only
            // around each AddNode call, and a node already keyed to this pattern is not added
            // again.
            ITableRefYci tableRefYci = singlePattern.PatternProject.TableYci;
            var singePatternKey = singlePattern.Key;
            if (tableRefYci.ContainsKey(defaultTableItemKey))
            {
                var item = tableRefYci[defaultTableItemKey].Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singePatternKey.Key);
                if (item == null)
                {
                    var node = tableRefYci[defaultTableItemKey].CreateNode(singlePattern);
                    IoStatus.IsSendModificationToOutOfDate = false;
                    tableRefYci[defaultTableItemKey].AddNode(node);
                    IoStatus.IsSendModificationToOutOfDate = true;
                }
            }
            ITableRefYcli tableRefYcli = singlePattern.PatternProject.TableYcli;
            if (tableRefYcli.ContainsKey(defaultTableItemKey))
            {
                var item = tableRefYcli[defaultTableItemKey].Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singePatternKey.Key);
                if (item == null)
                {
                    var node = tableRefYcli[defaultTableItemKey].CreateNode(singlePattern);
                    IoStatus.IsSendModificationToOutOfDate = false;
                    tableRefYcli[defaultTableItemKey].AddNode(node);
                    IoStatus.IsSendModificationToOutOfDate = true;
                }
            }
            return orderErrorCode;
        }

        /// <summary>
        /// Returns null when the filling names no element; otherwise it resolves the key or ID
        /// through the project's repository view model, as a pattern element or as a
        /// knitting-action item according to IsPatternElement.
        /// </summary>
        private static IKnittingActionViewModelBase GetPatternFillingElement(ISinglePatternData singlePattern, SinglePatternFilling singlePatternFilling)
        {
            if (!singlePatternFilling.DefaultNeedleData.HasValue)
            {
                return null;
            }

            var vm = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(singlePattern.Order.PatternCollection.PatternProject);

            if (singlePatternFilling.IsPatternElement)
            {
                return vm.RepositoryCollectionViewModel.GetPatternElementViewModelBase(singlePatternFilling.DefaultNeedleData.Value);
            }

            return vm.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(singlePatternFilling.DefaultNeedleData.Value);
        }

        /// <summary>
        /// Applies a repository needle-action pair as the pattern's defaults and, for some
        /// technologies, sets default stitch-length keys. Knittings other than AllNeedles and
        /// OneXOne leave stitch lengths untouched. A view model of another type does nothing.
        /// </summary>
        private static void FillPatternWidthNeedleAction(IKnittingActionViewModelBase knittingActionViewModelBase, ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
            {
                NeedleActionId frontNeedleAction = needleActionRepositoryViewModel.FrontNeedleAction;
                NeedleActionId rearNeedleAction = needleActionRepositoryViewModel.RearNeedleAction;

                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionFrontValue = frontNeedleAction;
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionRearValue = rearNeedleAction;

                SymbolId symbolId = NeedleDataConverter.CreateSymbolId(frontNeedleAction, rearNeedleAction);
                ushort? stitchLengthIndexFront = null;
                ushort? stitchLengthIndexRear = null;
                // AllNeedles sets keys only for the Knit symbol (front 5100, rear 5200). OneXOne
                // sets 5100/5200 for Knit and 5300/5400 for any other symbol. Example: OneXOne
                // with Tuck/Tuck yields 5300 front and 5400 rear.
                switch (creatingInfo.SelectedKnittingTechnology)
                {
                    case KnittingTechnology.AllNeedles: // other version: Default
                        if (symbolId == SymbolId.Knit)
                        {
                            stitchLengthIndexFront = 5100;

                            stitchLengthIndexRear = 5200;
                        }
                        break;
                    case KnittingTechnology.OneXOne /* other version: ICTechnic */:
                        // after the initialisation of the design region it is necessary to change the needle data 
                        // and not only the defaults of the needle data

                        if (symbolId == SymbolId.Knit)
                        {
                            stitchLengthIndexFront = 5100;

                            stitchLengthIndexRear = 5200;
                        }
                        else
                        {
                            stitchLengthIndexFront = 5300;

                            stitchLengthIndexRear = 5400;
                        }
                        break;
                }

                if (stitchLengthIndexFront.HasValue)
                {
                    // Control data are changed by read, copy and write-back: Get returns the
                    // stored value, GetWriteable gives an editable copy, and Set stores it;
                    // without Set the new key would not reach the defaults.
                    IControlDataStitchLengthFrontRw stitchLengthFrontRw = singlePattern.DesignState.DefaultControlData.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                    stitchLengthFrontRw.SetKey(new Key16(stitchLengthIndexFront.Value));
                    singlePattern.DesignState.DefaultControlData.Set(stitchLengthFrontRw);
                }
                if (stitchLengthIndexRear.HasValue)
                {
                    IControlDataStitchLengthRearRw stitchLengthRearRw = singlePattern.DesignState.DefaultControlData.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                    stitchLengthRearRw.SetKey(new Key16(stitchLengthIndexRear.Value));
                    singlePattern.DesignState.DefaultControlData.Set(stitchLengthRearRw);
                }

                if (symbolId == SymbolId.Knit)
                {
                    // set rear control data to manual racking
                    IControlDataRackingRearTypeRw controlData = singlePattern.DesignState.DefaultControlData.Get<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                    // other version: controlData.SetRackingType(RackingTypeKind.Manual);
                    singlePattern.DesignState.DefaultControlData.Set(controlData);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null project and InvalidOperationException when the
        /// machine id is 0 or the type name is empty. It is the first call in
        /// CreateFirstOrderWithNewSinglePattern, so a failure leaves the collection unchanged.
        /// </summary>
        private static void ValidateMachineData([NotNull] IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null)
            {
                throw new ArgumentNullException(nameof(patternProjectData));
            }
            if (patternProjectData.PatternCollection.MachineData.Attrib.BaseData.DalranixMcId == 0 ||
                string.IsNullOrEmpty(patternProjectData.PatternCollection.MachineData.Attrib.BaseData.TypeName))
            {
                throw new InvalidOperationException("Machine needs to be set at this time!");
            }
        }

        /// <summary>
        /// Writes comb usage, clamp use and clamp-at-cast-off from the creation info into the
        /// project configuration, then refreshes machine-dependent yarn-carrier data for the whole
        /// project.
        /// </summary>
        public void InsertCombAndClampData(IPatternProjectData patternProjectData, ref SinglePatternCreatingInfo creatingInfo)
        {
            var useClamp = creatingInfo.UseClamp;
            IProjectConfigurationData patternConfiguration = patternProjectData.PatternCollection.PatternConfiguration;
            patternConfiguration.CombUsage = creatingInfo.CombUsage;
            patternConfiguration.UseClamp = useClamp;
            patternConfiguration.IsClampingAtCastOff = creatingInfo.IsClampingAtCastOff;
            DependencyInjectionFactory.GetInstance<IMachineDataDependencies>()
                .UpdateYcTableMachineDependentData(patternProjectData, false);
        }

        /// <summary>
        /// Tiles a pattern element over the design. The element is first localized into the
        /// project's pattern-element collection and its visual row numbers updated. It is then
        /// inserted in bands of its height, each band repeated across the width, and finally
        /// default stitch lengths are filled from the element's rows. A 1x1 element also becomes
        /// the fade-out element.
        /// </summary>
        private static void FillPatternWidthPatternElement(IKnittingActionViewModelBase knittingActionViewModelBase, ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IPatternElementViewModelBase patternElementViewModelBase)
            {
                KnittingElements.IPatternElementData localPatternElement;
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(patternElementViewModelBase.PatternElementData,
                                                                                                singlePattern.PatternProject.PatternElementCollection,
                                                                                                out localPatternElement, true);
                localPatternElement.StateData.UpdateVisualRowNumbers();

                // insert
                IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                insert.IsTechnicMode = false;
                insert.UseTransparency = false;
                insert.HasHandleSourceAsPatternElement = true;
                insert.HasWriteXYSrcOffsetData = true;
                insert.UseSrcColorOnEmpty = false;

                // data
                IKEIStruct ikeis = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                ikeis.DestStateData = singlePattern.DesignState;
                ikeis.KEStateData = localPatternElement.StateData;

                int indexX = 0;

                // Bands start every element-height rows, and the NrOfRows > 0 test stops a
                // zero-height element from looping forever. Example: 50 rows with a 4-row element
                // insert at rows 0, 4, ..., 48, which is 13 bands.
                for (int row = 0; row < creatingInfo.NrOfRows && localPatternElement.StateData.NrOfRows > 0; row += localPatternElement.StateData.NrOfRows)
                {
                    // Insert pattern element at XY starting from there
                    IKEIPositions posInsert = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                    posInsert.XYFrom = new Position(0, 0);
                    posInsert.XYTo = new Position(-1, -1);
                    posInsert.SpanLength = localPatternElement.StateData.NrOfNeedles;

                    ikeis.KEIPosInsert = new List<IKEIPositions>() { posInsert };
                    ikeis.DefKEIPosInsert = new List<IKEIPositions>();

                    ikeis.XYTo = new Position(indexX, row);

                    // The repeat count rounds up: 100 needles with an 8-needle element gives
                    // ceil(12.5) = 13 copies. The count comes from creatingInfo.NrOfNeedles, which
                    // equals the design width here.
                    insert.InsertTo(
                        ikeis,
                        (int)Math.Ceiling((double)creatingInfo.NrOfNeedles / localPatternElement.StateData.NrOfNeedles),
                        ActionStateAndColorMask /* other version: NeedleActionSymbolMask | NeedleStateSymbolMask | ColorSymbolMask */, false, EdgingType.Exact);
                }

                var designrows = localPatternElement.StateData.Rows.ToArray();
                // Design rows are walked in blocks of the element's height, and row i of each
                // block takes element row i. Only a stitch length still at its default is
                // replaced, so values already written by the insert stay. Indices past the last
                // design row give null rows, which are skipped.
                for (int designRowIndex = 0; designRowIndex < singlePattern.DesignState.NrOfRows && designrows.Length != 0; designRowIndex += designrows.Length)
                {
                    for (int i = 0; i < designrows.Length; i++)
                    {
                        IRowData currentrow = singlePattern.DesignState.GetRowByIndex(designRowIndex + i);
                        if (currentrow != null)
                        {
                            if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) ||
                                currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                            {
                                IControlDataStitchLengthFront cdStitchLengthFront = designrows[i].GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                                IControlDataStitchLengthRear cdStitchLengthRear = designrows[i].GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

                                if (currentrow.IsDefault(ControlDataKind.StitchLengthFront))
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthFront, cdStitchLengthFront.GetWriteable());
                                }
                                if (currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthRear, cdStitchLengthRear.GetWriteable());
                                }
                            }
                        }
                    }
                }

                //if no pickup is checked, and nob is size 1x1, then cut off path....
                if ((localPatternElement.StateData.NrOfRows == 1) && (localPatternElement.StateData.NrOfNeedles == 1))
                {
                    // A single-needle, single-row element becomes the fade-out element of the
                    // pattern configuration.
                    singlePattern.Configuration.FillingCuttedModuleFadeout = knittingActionViewModelBase.KeyOrId;
                }
            }
        }

        /// <summary>
        /// Tiles a module (knitting element) over the design and then fills default stitch lengths
        /// from the module's technical rows. The region kind decides which variant of the module is
        /// inserted. A module without design rows inserts nothing and adds an evidence message
        /// instead.
        /// </summary>
        private static void FillPatternWithKnittingElement(IKnittingActionViewModelBase knittingActionViewModelBase, ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is IModuleViewModelBase moduleViewModelBase)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

                // The first guess uses the pattern's current KnittingTechnology, which
                // InitNewCreatedSinglePattern assigns from creatingInfo only after the fill. A
                // technology given with the filling's needle data overrides it below.
                KnittingElements.ModuleRegionKind moduleRegionKindDefault = singlePattern.KnittingTechnology == KnittingTechnology.OneXOne /* other version: ICTechnic */ ? KnittingElements.ModuleRegionKind.Region1x1L1Left /* other version: TechnicalProductFront */ : KnittingElements.ModuleRegionKind.RegionStandardLeft /* other version: DesignFront */;

                // With a technology in the filling: OneXOne selects Region1x1L1Left, or
                // Region1x1L1Right when mirrored; any other technology selects RegionStandardLeft,
                // or RegionStandardRight when mirrored.
                if (creatingInfo.SinglePatternFilling.DefaultNeedleData.HasValue && creatingInfo.SinglePatternFilling.DefaultNeedleData.Value.KnittingTechnology.HasValue)
                {
                    // check technology and mirror
                    if (creatingInfo.SinglePatternFilling.DefaultNeedleData.Value.KnittingTechnology.Value == KnittingTechnology.OneXOne /* other version: ICTechnic */)
                    {
                        moduleRegionKindDefault = KnittingElements.ModuleRegionKind.Region1x1L1Left; // other version: TechnicalProductFront
                        if (creatingInfo.SinglePatternFilling.DefaultNeedleData.Value.MirrorKind.GetValueOrDefault() == MirrorKind.Mirrored)
                        {
                            moduleRegionKindDefault = KnittingElements.ModuleRegionKind.Region1x1L1Right; // other version: TechnicalProductFrontMirrored
                        }
                    }
                    else
                    {
                        moduleRegionKindDefault = KnittingElements.ModuleRegionKind.RegionStandardLeft; // other version: DesignFront
                        if (creatingInfo.SinglePatternFilling.DefaultNeedleData.Value.MirrorKind.GetValueOrDefault() == MirrorKind.Mirrored)
                        {
                            moduleRegionKindDefault = KnittingElements.ModuleRegionKind.RegionStandardRight; // other version: DesignFrontMirrored
                        }
                    }
                }

                // fill the pattern with copy of the knitting element
                KnittingElements.IModuleRegionHost moduleRegionHost;
                // The module is localized into the project's module collection first; the region
                // is taken from the resulting host, not from the repository copy.
                localizer.LocalizeKnittingElement(moduleViewModelBase.ModuleData,
                    singlePattern.PatternProject.ModuleCollection,
                    out moduleRegionHost);
                KnittingElements.IRegionizedModuleData moduleData = moduleRegionHost.GetRegionizedModule(moduleRegionKindDefault);

                IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                insert.IsTechnicMode = false;
                insert.UseTransparency = false;

                IKEIStruct ikeis = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                ikeis.DestStateData = singlePattern.DesignState;
                ikeis.KEStateData = moduleData.StateData;

                int indexX = 0;
                // The evidence message points at the middle needle and at row index NrOfRows - 11,
                // clamped to 0. Example: 50 rows and 120 needles give needle 60, row 39; 8 rows
                // give row 0.
                if (moduleData.StateData.NrOfDesignRows <= 0)
                {
                    int indexY = singlePattern.DesignState.NrOfRows - 10 - 1;
                    if (indexY < 0)
                    {
                        indexY = 0;
                    }
                    Phx.Components.Data.Position<uint> posIds = singlePattern.DesignState.GetPositionIdsAtIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);
                    var position = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);
                    EvidenceMessage message = new ORD_InvalidKnittingElementMessage(moduleData.MetaData.Name, singlePattern.DesignState, position, posIds);
                    singlePattern.DesignState.AddEvidenceMessage(message.Data);
                }
                else
                {
                    // Bands start every NrOfDesignRows rows from row 0; the count per band rounds
                    // up as in the pattern-element fill, using creatingInfo sizes.
                    for (int row = 0; row < creatingInfo.NrOfRows; row += moduleData.StateData.NrOfDesignRows)
                    {
                        if (moduleData.StateData.NrOfDesignRows > 0)
                        {
                            ikeis.XYTo = new Position(indexX, row);

                            insert.InsertTo(
                                ikeis,
                                (int)Math.Ceiling((double)creatingInfo.NrOfNeedles / moduleData.StateData.NrOfNeedles),
                                ActionAndColorMask /* other version: OptionalNeedleActionAndColorSymbolMask */, false, EdgingType.Exact);
                        }
                    }
                }

                var designrows = moduleData.StateData.DesignRows.ToArray();
                var technicrows = moduleData.StateData.TechnicalRows.ToArray();

                // Finds stitch lengths for design row designRowIndex only when that design row has
                // both lengths at default. It then scans the technical knit rows with the same
                // visual row number and keeps the first non-default front and rear value it meets.
                // A design row with its own lengths returns two nulls, so nothing is copied for
                // it.
                void LoadStitchLengths(int designRowIndex, out IControlDataStitchLengthFront cdStitchLengthFront, out IControlDataStitchLengthRear cdStitchLengthRear)
                {
                    cdStitchLengthFront = null;
                    cdStitchLengthRear = null;
                    if (designrows[designRowIndex].IsDefault(ControlDataKind.StitchLengthFront) &&
                        designrows[designRowIndex].IsDefault(ControlDataKind.StitchLengthRear))
                    {
                        var matchingTechnicRows = technicrows.Where(a => a.IsKnitRow && a.VisualRowNumber == designrows[designRowIndex].VisualRowNumber);
                        foreach (IRowData item in matchingTechnicRows)
                        {
                            if (cdStitchLengthFront == null && !item.IsDefault(ControlDataKind.StitchLengthFront))
                            {
                                cdStitchLengthFront = item.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                            }

                            if (cdStitchLengthRear == null && !item.IsDefault(ControlDataKind.StitchLengthRear))
                            {
                                cdStitchLengthRear = item.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                            }
                        }
                    }
                }

                // Walks the design in blocks of the module's design-row count; a target row gets a
                // value only where its own entry is default and a technical value was found.
                for (int designRowIndex = 0; designRowIndex < singlePattern.DesignState.NrOfRows && designrows.Length != 0; designRowIndex += designrows.Length)
                {
                    for (int i = 0; i < designrows.Length; i++)
                    {
                        IRowData currentrow = singlePattern.DesignState.GetRowByIndex(designRowIndex + i);
                        if (currentrow != null)
                        {
                            if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) ||
                                currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                            {
                                LoadStitchLengths(i, out IControlDataStitchLengthFront cdStitchLengthFront, out IControlDataStitchLengthRear cdStitchLengthRear); // NC-172
                                if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) && cdStitchLengthFront != null)
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthFront, cdStitchLengthFront.GetWriteable());
                                }
                                if (currentrow.IsDefault(ControlDataKind.StitchLengthRear) && cdStitchLengthRear != null)
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthRear, cdStitchLengthRear.GetWriteable());
                                }
                            }
                        }
                    }
                }

                //if no pickup is checked, cut off path;
                if (moduleData.StateData.NrOfDesignRows == 1 && moduleData.StateData.NrOfNeedles == 1 && knittingActionViewModelBase.KeyOrId != singlePattern.Configuration.FillingCuttedModuleFadeout)
                {
                    // A module of one design row and one needle becomes the fade-out element,
                    // written only when it differs.
                    singlePattern.Configuration.FillingCuttedModuleFadeout = knittingActionViewModelBase.KeyOrId;
                }
            }
        }

        /// <summary>
        /// Returns false for a null pattern and true when no start element is chosen, so an unused
        /// start counts as success. It writes the row-range keys into the passed start data before
        /// insertion, and reports success only when the insertion produced no evidence messages.
        /// </summary>
        private static bool InsertStart(ISinglePatternData singlePattern, IStartData startData, Key16[] rowRangeMarkKeys)
        {
            if (singlePattern == null)
            {
                return false;
            }

            if (startData.StartElementKeyOrId.IsEmpty)
            {
                return true;
            }

            //create the start
            IReplaceStart replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();

            startData.StartRowRangeMarkKeys = rowRangeMarkKeys;
            replaceStart.InsertStart(singlePattern.DesignState, startData);



            return !replaceStart.EvidenceMessages.Any();
        }

        /// <summary>
        /// A pickup is inserted only when it is requested, no comb is used and a pickup element is
        /// named; any other combination leaves the design unchanged.
        /// </summary>
        private static void CreatePatternInsertPickupAfterPressOff(ISinglePatternData singlePattern,
            ref SinglePatternCreatingInfo creatingInfo)
        {
            IReplaceStart replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();

            // pickup 
            if (creatingInfo.UsePickupAfterPressOff && creatingInfo.CombUsage == CombUsage.None)
            {
                if (!creatingInfo.PickupAfterPressOffKnittingElement.IsEmpty)
                {
                    replaceStart.InsertPickingUp(singlePattern.DesignState, creatingInfo.PickupAfterPressOffKnittingElement);
                }
            }
        }

        /// <summary>
        /// Marks the column whose ColumnNumber equals half the needle count rounded away from zero:
        /// 100 needles give 50, 101 needles give round(50.5) = 51. Designs with fewer than 2
        /// needles, or with no column of that number, get no mark.
        /// </summary>
        private static void CreatePatternSetNeedleBedCenter(ISinglePatternData singlePattern)
        {
            //mid of bed ...
            if (singlePattern.DesignState.NrOfNeedles >= 2)
            {
                int middle = (int)Math.Round(singlePattern.DesignState.NrOfNeedles / 2.0, MidpointRounding.AwayFromZero);
                var centerColumnData = singlePattern.DesignState.Columns.FirstOrDefault(column => (column.ColumnNumber == middle));
                if (centerColumnData != null)
                {
                    centerColumnData.IsNeedleBedCenter = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the project's global functions; CreateFirstOrderWithNewSinglePattern calls this
        /// before and after loading templates.
        /// </summary>
        private static void CreatePatternLoadGlobalSintralFunction(IPatternProjectData patternProjectData)
        {
            DependencyInjectionFactory.GetInstance<ISintralFunctions>().UpdateGlobalFunction(patternProjectData);
        }

        /// <summary>
        /// Stores the choices just used as collection defaults for the next creation. Comb and
        /// clamp values are read from the project configuration, not from the pattern's. Key-form
        /// references to modules and elements are turned into Id form, and an unresolvable key
        /// becomes an empty Guid. Width and height are the requested sizes, unscaled for KW
        /// projects.
        /// </summary>
        private static void SaveNewSinglePatternForUi(IPatternProjectData patternProjectData, ISinglePatternData singlePattern, ref SinglePatternCreatingInfo creatingInfo)
        {
            ISinglePatternDefaultData singlePatternDefaults = patternProjectData.PatternCollection.SinglePatternDefaults;
            singlePatternDefaults.Color = singlePattern.DesignState.DefaultNeedleData.DefaultColorIndexFrontValue;
            IConfigurationData singlePatternConfiguration = patternProjectData.PatternCollection.PatternConfiguration;
            singlePatternDefaults.CombAndClampData.IsCombthreadModule = singlePatternConfiguration.UsedCombThreadType == CombThreadType.KnittingElement;
            singlePatternDefaults.CombAndClampData.IsClampingAtCastOff = singlePatternConfiguration.IsClampingAtCastOff;
            singlePatternDefaults.CombAndClampData.PickupAfterPressOffModule = GetIdForKnittingElement(patternProjectData, singlePattern.PickingUpElementKeyOrId);
            singlePatternDefaults.CombAndClampData.UseClamp = singlePatternConfiguration.UseClamp;

            // On the nullable value, != null is the same test as HasValue; without filling data
            // the stored filling default keeps its previous value.
            if (creatingInfo.SinglePatternFilling.DefaultNeedleData != null)
            {
                if (creatingInfo.SinglePatternFilling.IsPatternElement)
                {
                    singlePatternDefaults.FillingPatternElement =
                        GetIdForPatternElement(patternProjectData, creatingInfo.SinglePatternFilling.DefaultNeedleData.Value);
                }
                else
                {
                    singlePatternDefaults.FillingPatternElement = GetIdForKnittingElement(patternProjectData,
                        creatingInfo.SinglePatternFilling.DefaultNeedleData.Value);
                }
            }

            singlePatternDefaults.Height = creatingInfo.NrOfRows;
            singlePatternDefaults.Width = creatingInfo.NrOfNeedles;
            singlePatternDefaults.UnevenNeedleCount = creatingInfo.UnevenNeedleCount;
            singlePatternDefaults.KnittingTechnology = singlePattern.KnittingTechnology;

            //start
            IStartData startData = singlePatternDefaults.StartData;
            // The start element comes from the pattern; the dialog's start is passed only as a
            // fallback for modules that are not from the database.
            startData.StartElementKeyOrId =
                GetIdForKnittingElementStart(patternProjectData, singlePattern.StartData.StartElementKeyOrId, creatingInfo.StartData?.StartElementKeyOrId);

            startData.StartRowRangeMarkKeys = singlePattern.StartData.StartRowRangeMarkKeys;

            startData.UseDoubling = singlePattern.StartData.UseDoubling;
            startData.UseInverseDoubling = singlePattern.StartData.UseInverseDoubling;

            startData.DoublingElementKeyOrId =
                GetIdForKnittingElement(patternProjectData, singlePattern.StartData.DoublingElementKeyOrId);
            startData.InverseDoublingElementKeyOrId = GetIdForKnittingElement(patternProjectData,
                singlePattern.StartData.InverseDoublingElementKeyOrId);

            startData.DoublingWidthLeft = singlePattern.StartData.DoublingWidthLeft;
            startData.DoublingWidthRight = singlePattern.StartData.DoublingWidthRight;

            startData.InverseDoublingWidthLeft = singlePattern.StartData.InverseDoublingWidthLeft;
            startData.InverseDoublingWidthRight = singlePattern.StartData.InverseDoublingWidthRight;

            startData.DoublingDistanceToEachOtherMode = singlePattern.StartData.DoublingDistanceToEachOtherMode;
            startData.DoublingDistanceToEachOtherFixedValue =
                singlePattern.StartData.DoublingDistanceToEachOtherFixedValue;

            startData.DoublingDistanceToMiddleMode = singlePattern.StartData.DoublingDistanceToMiddleMode;
            startData.DoublingDistanceToMiddleFixedValue =
                singlePattern.StartData.DoublingDistanceToMiddleFixedValue;

            startData.DoublingShapeNarrowingLook = singlePattern.StartData.DoublingShapeNarrowingLook;
            startData.DoublingShapeOverlapWidthNarrowing =
                singlePattern.StartData.DoublingShapeOverlapWidthNarrowing;

            startData.DoublingStepAutoMoveMode = singlePattern.StartData.DoublingStepAutoMoveMode;

            // Design height is copied only when the creation info carries start data.
            if (creatingInfo.StartData != null)
            {
                startData.DesignHeightInRows = creatingInfo.StartData.DesignHeightInRows;
            }
        }

        /// <summary>
        /// Resolves a start reference to Id form through ordered rules. Empty and Id-form values
        /// are returned as given; a key without a module host becomes an empty Guid. A database
        /// start module with a non-empty MinimizedStartOriginalId returns that id, any other
        /// database module returns its host Id. A local module falls back to the dialog value
        /// resolved by GetIdForKnittingElement, or to an empty Guid without one.
        /// </summary>
        private static UnionKeKeyOrId GetIdForKnittingElementStart(IPatternProjectData patternProjectData,
            UnionKeKeyOrId startKeyOrIdFromSinglePattern, UnionKeKeyOrId? startKeyOrIdFromDialog)
        {
            if (startKeyOrIdFromSinglePattern.IsEmpty)
            {
                return startKeyOrIdFromSinglePattern;
            }

            if (startKeyOrIdFromSinglePattern.IsId)
            {
                return startKeyOrIdFromSinglePattern;
            }

            var moduleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(startKeyOrIdFromSinglePattern.Key);
            if (moduleRegionHost == null)
            {
                startKeyOrIdFromSinglePattern = new UnionKeKeyOrId(Guid.Empty);

                return startKeyOrIdFromSinglePattern;
            }

            if (moduleRegionHost.Module.MetaData.IsFromDb)
            {
                if (moduleRegionHost.Module is KnittingElements.IStartModuleData startModuleData)
                {
                    if (startModuleData.MinimizedStartOriginalId != Guid.Empty)
                    {
                        return new UnionKeKeyOrId(startModuleData.MinimizedStartOriginalId);
                    }
                }
            }

            if (moduleRegionHost.Module.MetaData.IsFromDb)
            {
                return new UnionKeKeyOrId(moduleRegionHost.Id);
            }

            if (startKeyOrIdFromDialog.HasValue)
            {
                return GetIdForKnittingElement(patternProjectData, startKeyOrIdFromDialog.Value);
            }

            return new UnionKeKeyOrId(Guid.Empty);
        }

        /// <summary>
        /// Turns a Key-form module reference into the Id of its module host; empty and Id-form
        /// values pass through, and an unknown key yields an empty-Guid Id.
        /// </summary>
        private static UnionKeKeyOrId GetIdForKnittingElement(IPatternProjectData patternProjectData, UnionKeKeyOrId unionKeKeyOrIdToResolve)
        {
            if (unionKeKeyOrIdToResolve.IsEmpty)
            {
                return unionKeKeyOrIdToResolve;
            }

            if (unionKeKeyOrIdToResolve.IsId)
            {
                return unionKeKeyOrIdToResolve;
            }

            var moduleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(unionKeKeyOrIdToResolve.Key);
            if (moduleRegionHost == null)
            {
                unionKeKeyOrIdToResolve = new UnionKeKeyOrId(Guid.Empty);
                return unionKeKeyOrIdToResolve;
            }

            return new UnionKeKeyOrId(moduleRegionHost.Id);
        }

        /// <summary>
        /// Same resolution against the pattern-element collection, returning the element's Id.
        /// </summary>
        private static UnionKeKeyOrId GetIdForPatternElement(IPatternProjectData patternProjectData, UnionKeKeyOrId unionKeKeyOrIdToResolve)
        {
            if (unionKeKeyOrIdToResolve.IsEmpty)
            {
                return unionKeKeyOrIdToResolve;
            }

            if (unionKeKeyOrIdToResolve.IsId)
            {
                return unionKeKeyOrIdToResolve;
            }

            var patternElement = patternProjectData.PatternElementCollection.GetPatternElement(unionKeKeyOrIdToResolve.Key);
            if (patternElement == null)
            {
                unionKeKeyOrIdToResolve = new UnionKeKeyOrId(Guid.Empty);
                return unionKeKeyOrIdToResolve;
            }

            return new UnionKeKeyOrId(patternElement.Id);
        }

        /// <summary>
        /// Names are compared within the order in order mode and across the whole collection
        /// otherwise. With fewer than 2 patterns in scope the name is kept. Otherwise the localized
        /// name plus the lowest free number is used; the pattern's own name is part of the list.
        /// Example: base "Pattern" with "Pattern 1" taken gives "Pattern 2".
        /// </summary>
        private static void CreateUniquePatternName(ISinglePatternData singlePattern, IOrderData order)
        {
            IList<ISinglePatternData> allSinglePatterns = new List<ISinglePatternData>();
            if (!order.PatternCollection.IsWorkingWithOrders)
            {
                foreach (IOrderData currentOrder in order.PatternCollection.Orders)
                {
                    foreach (ISinglePatternData currentSinglePattern in currentOrder.SinglePatterns)
                    {
                        allSinglePatterns.Add(currentSinglePattern);
                    }
                }
            }
            else
            {
                foreach (ISinglePatternData currentSinglePattern in order.SinglePatterns)
                {
                    allSinglePatterns.Add(currentSinglePattern);
                }
            }

            if (allSinglePatterns.Count < 2)
            {
                return;
            }

            string localizedOrderPatternName = Localization.GetTextByGID(singlePattern.Name);
            List<string> nameList = new List<string>();
            foreach (ISinglePatternData currentSinglePattern in allSinglePatterns)
            {
                var name = Localization.GetTextByGID(currentSinglePattern.Name);
                nameList.Add(name);
            }

            // NC-502
            singlePattern.Name = CreateUniqueName(localizedOrderPatternName, nameList);
        }

        /// <summary>
        /// Appends " 1", " 2" and so on until the result is not in the list, so the original name
        /// is never returned as it was. Example: "Group" with {"Group 1", "Group 2"} gives "Group
        /// 3"; an empty list gives "Group 1". Comparison is exact and case-sensitive through
        /// List.Contains.
        /// </summary>
        private static string CreateUniqueName(string originalName, List<string> nameList)
        {
            int index = 0;
            string newName;
            do
            {
                index++;
                newName = originalName + " " + index;
            } while (nameList.Contains(newName));

            return newName;
        }

        /// <summary>
        /// Returns null when the table offers no free key. Otherwise it builds a group named with
        /// the translated caption plus a number and adds it to the table. For the first group both
        /// branches give caption + " 1"; later groups take the lowest free number.
        /// </summary>
        public ITableItemRefSinglePatternGroup CreateNewGroup(IPatternCollection patternCollection)
        {
            ITableRefSinglePatternGroup tableRefSinglePatternGroup = patternCollection.PatternProject.TableSinglePatternGroup;
            Key16 key = tableRefSinglePatternGroup.GetNextFreeKey();
            if (key.Key == Key16.Empty.Key)
            {
                return null;
            }

            ITableItemRefSinglePatternGroup group = tableRefSinglePatternGroup.CreateItem();
            group.Key = key;

            //create a proper group caption
            group.Name = Localization.Translation["RegionManagement_Column_Group"].ToString() ?? "";
            if (tableRefSinglePatternGroup.Any())
            {
                List<string> nameList = tableRefSinglePatternGroup.Select(itm => itm.Name).ToList();
                group.Name = CreateUniqueName(group.Name, nameList);
            }
            else
            {
                group.Name += " 1"; // NC-557
            }

            tableRefSinglePatternGroup.Add(group);

            return group;
        }

        /// <summary>
        /// Returns null without changes in order mode, for an unknown group or when no key is free.
        /// For each order holding a pattern of the group, DuplicateOrder creates a copy, and the
        /// copied patterns move to the new group. The name passes through CreateUniqueName, so
        /// "Group 1" becomes "Group 1 1" unless taken.
        /// </summary>
        public ITableItemRefSinglePatternGroup DuplicateGroup(IPatternCollection patternCollection, Key16 groupToDuplicate)
        {
            if (patternCollection.IsWorkingWithOrders)
                return null;

            ITableRefSinglePatternGroup tableRefSinglePatternGroup = patternCollection.PatternProject.TableSinglePatternGroup;
            if (!tableRefSinglePatternGroup.ContainsKey(groupToDuplicate))
            {
                return null;
            }
            Key16 key = tableRefSinglePatternGroup.GetNextFreeKey();
            if (key.Key == Key16.Empty.Key)
            {
                return null;
            }
            string groupName = tableRefSinglePatternGroup[groupToDuplicate].Name;
            List<string> nameList = tableRefSinglePatternGroup.Select(itm => itm.Name).ToList();
            groupName = CreateUniqueName(groupName, nameList);

            ITableItemRefSinglePatternGroup newGroup = tableRefSinglePatternGroup.CreateItem();
            tableRefSinglePatternGroup[groupToDuplicate].CopyTo(newGroup, false);
            newGroup.Key = key;
            newGroup.Name = groupName;

            IList<IOrderData> ordersToDuplicate = new List<IOrderData>();
            foreach (IOrderData order in patternCollection.Orders)
            {
                // This return comes after the new item is created but before it is added to the
                // table, so a rejected duplication leaves the group table unchanged.
                if (order.SinglePatterns.Count > 1)
                {
                    // each order is allowed to have only one pattern
                    return null;
                }
                foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                {
                    if (singlePattern.GroupKey.Key == groupToDuplicate.Key)
                    {
                        ordersToDuplicate.Add(order);
                        break;
                    }
                }
            }

            tableRefSinglePatternGroup.Add(newGroup);

            // Duplicated patterns get the new group key and the source's sort indexes in group and
            // order, so they keep the same positions within the new group.
            foreach (IOrderData order in ordersToDuplicate)
            {
                IOrderData newOrder = DuplicateOrder(order);
                // setting the groups plus the sort indexes, there is just one single pattern in the order atm
                for (int i = 0; i < order.SinglePatterns.Count; i++)
                {
                    newOrder.SinglePatterns[i].GroupKey = key;
                    newOrder.SinglePatterns[i].SortIndexInGroup = order.SinglePatterns[i].SortIndexInGroup;
                    newOrder.SinglePatterns[i].SortIndexInOrder = order.SinglePatterns[i].SortIndexInOrder;
                }
            }

            return newGroup;
        }

        /// <summary>
        /// Returns false for an unknown key. Otherwise every pattern of the group is removed with
        /// RemoveSinglePattern, which also prunes its table nodes. Then the orders that held them
        /// are removed if they became empty, and finally the group entry itself. Orders still
        /// holding patterns of other groups are kept.
        /// </summary>
        public bool RemoveGroup(IPatternCollection patternCollection, Key16 groupToRemove)
        {
            var result = true;

            ITableRefSinglePatternGroup tableRefSinglePatternGroup = patternCollection.PatternProject.TableSinglePatternGroup;
            if (result && !tableRefSinglePatternGroup.ContainsKey(groupToRemove))
            {
                result = false;
            }
            if (result)
            {
                var ordersToDelete = new List<IOrderData>();
                var singlePatternsToDelete = new List<ISinglePatternData>();
                // Patterns and orders are gathered first because removing patterns while iterating
                // the orders would change the collections being enumerated.
                foreach (IOrderData iorder in patternCollection.Orders)
                {
                    foreach (ISinglePatternData ipat in iorder.SinglePatterns)
                    {
                        if (ipat.GroupKey.Key == groupToRemove.Key)
                        {
                            singlePatternsToDelete.Add(ipat);
                            if (!ordersToDelete.Contains(iorder))
                            {
                                ordersToDelete.Add(iorder);
                            }
                        }
                    }
                }
                foreach (var ipat in singlePatternsToDelete)
                {
                    RemoveSinglePattern(ipat);
                }
                foreach (var iorder in ordersToDelete)
                {
                    if (iorder.SinglePatterns.Count < 1)
                    {
                        patternCollection.RemoveOrder(iorder);
                    }
                }

                tableRefSinglePatternGroup.Remove(tableRefSinglePatternGroup[groupToRemove]);
            }

            return result;
        }

        /// <summary>
        /// An empty key or a key missing from the group table leaves the pattern without a group;
        /// otherwise the key is assigned. Nothing else about the pattern changes.
        /// </summary>
        public void MovePatternBetweenGroups(IPatternCollection patternCollection, ISinglePatternData singlePattern, Key16 groupToAssigne)
        {
            ITableRefSinglePatternGroup tableGroups = patternCollection.PatternProject.TableSinglePatternGroup;
            if (groupToAssigne.Key == Key16.Empty.Key || !tableGroups.ContainsKey(groupToAssigne))
            {
                singlePattern.GroupKey = Key16.Empty;
                return;
            }
            singlePattern.GroupKey = groupToAssigne;
        }

        /// <summary>
        /// KW needle-action fill: Stitch front with Tuck rear sets the filling data with false,
        /// Tuck front with Stitch rear with true, and both cases copy the pair into the defaults.
        /// Any other pair shows a message and falls back to false with defaults unchanged. Every
        /// row is then written over the full width, and column layers alternate.
        /// </summary>
        private void FillPatternWidthNeedleActionKw(IKnittingActionViewModelBase knittingActionViewModelBase,
            ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is not
                ViewModelFactory.PatternProject.RepositoryCollection.Elements.INeedleActionRepositoryViewModel
                    needleActionRepositoryViewModel)
            {
                return;
            }

            var fillingData = new KwBasePatternFillingData();
            fillingData.Init(false);
            //only stitch tuck stitch tuck horizontal or stitch stitch tuck tuck horizontal filling
            if (needleActionRepositoryViewModel.FrontNeedleAction == NeedleActionId.Stitch /* other version: StitchFront */ &&
                needleActionRepositoryViewModel.RearNeedleAction == NeedleActionId.Tuck /* other version: TuckRear */)
            {
                fillingData.Init(false);

                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionFrontValue =
                    needleActionRepositoryViewModel.FrontNeedleAction;
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionRearValue =
                    needleActionRepositoryViewModel.RearNeedleAction;
            }
            else if (needleActionRepositoryViewModel.FrontNeedleAction == NeedleActionId.Tuck /* other version: TuckRear */ &&
                     needleActionRepositoryViewModel.RearNeedleAction == NeedleActionId.Stitch /* other version: StitchFront */)
            {
                fillingData.Init(true);
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionFrontValue =
                    needleActionRepositoryViewModel.FrontNeedleAction;
                singlePattern.DesignState.DefaultNeedleData.DefaultNeedleActionRearValue =
                    needleActionRepositoryViewModel.RearNeedleAction;
            }
            else
            {
                PhxMessageBox.Show("Not implemented: Other Needleaction than stitch front/ stitch rear not supported for kw base pattern");
                fillingData.Init(false);
            }
            
            for (var i = 0; i < singlePattern.DesignState.NrOfRows; i++)
            {
                var row = singlePattern.DesignState.GetRowByIndex(i);
                SetKwNeedleData(row,
                    0,
                    singlePattern.DesignState.NrOfNeedles,
                    fillingData
                );
            }
            SetKwColumnData(singlePattern.DesignState,
                0,
                singlePattern.DesignState.NrOfNeedles
            );
        }

        /// <summary>
        /// Writes one row of KW needle actions over a needle range and sets the row's layer and
        /// stitch-length keys. A null or NoLayer layer is derived from the row index: even rows get
        /// L1, odd rows L0. The range is walked in needle pairs, and each needle in a pair takes
        /// the filling value for the row layer and its column layer. Control data missing from the
        /// row are skipped; nothing is stored until the Set calls at the end.
        /// </summary>
        public void SetKwNeedleData(IRowData row, int startNeedleIndex, int width, KwBasePatternFillingData fillingData, KwLayer? kwLayer = null)
        {
            var rowNr = row.RowIndex;
            var designKwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer) as IControlDataKwLayer;
            var designKwSl1 = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront) as IControlDataStitchLengthFront;
            var designKwSl2 = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear) as IControlDataStitchLengthRear;
            IControlDataKwLayerRw cdkl = null;
            if (designKwLayer != null)
                cdkl = designKwLayer.GetWriteable();
            IControlDataStitchLengthFrontRw cdksl1 = null;
            if (designKwSl1 != null)
                cdksl1 = designKwSl1.GetWriteable();
            IControlDataStitchLengthRearRw cdksl2 = null;
            if (designKwSl2 != null)
                cdksl2 = designKwSl2.GetWriteable();

            var kwNaRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var kwNaFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            if (kwLayer == null || kwLayer == NoLayer) // other version: KwLayer.Undefined
            {
                if (rowNr % 2 == 0)
                {
                    kwLayer = KwLayer.L1;
                }
                else
                {
                    kwLayer = KwLayer.L0;
                }
            }

            // L1 rows use stitch-length keys 750 front and 850 rear, L0 rows 550 and 650. Example:
            // row 3 with no layer given is odd, so it becomes L0 with 550/650.
            if (kwLayer == KwLayer.L1)
            {
                if (cdkl != null)
                    cdkl.SetKnittingLayer(KwLayer.L1);
                if (cdksl1 != null)
                    cdksl1.SetKey(new Key16(750));
                if (cdksl2 != null)
                    cdksl2.SetKey(new Key16(850));
                // Needle j takes the ColumnLayer1 values and j+1 the ColumnLayer0 values. This
                // matches SetKwColumnData, which gives even columns L1, when the range starts at
                // an even index. Example: start 0, width 6 writes pairs (0,1), (2,3), (4,5).
                for (var j = startNeedleIndex; j < startNeedleIndex + width; j+=2)
                {
                    kwNaRear[j] = fillingData.naL1ColumnLayer1Rear;
                    kwNaFront[j] = fillingData.naL1ColumnLayer1Front;
                    kwNaRear[j+1] = fillingData.naL1ColumnLayer0Rear;
                    kwNaFront[j+1] = fillingData.naL1ColumnLayer0Front;
                }
            }
            else
            {
                if (cdkl != null)
                    cdkl.SetKnittingLayer(KwLayer.L0);
                if (cdksl1 != null)
                    cdksl1.SetKey(new Key16(550));
                if (cdksl2 != null)
                    cdksl2.SetKey(new Key16(650));
                for (var j = startNeedleIndex; j < startNeedleIndex + width; j+=2)
                {
                    kwNaRear[j ] = fillingData.naL0ColumnLayer1Rear;
                    kwNaFront[j ] = fillingData.naL0ColumnLayer1Front;
                    kwNaRear[j+1 ] = fillingData.naL0ColumnLayer0Rear;
                    kwNaFront[j+1 ] = fillingData.naL0ColumnLayer0Front;
                }
            }
            row.Set(NeedleDataKind.NeedleActionRear, kwNaRear);
            row.Set(NeedleDataKind.NeedleActionFront, kwNaFront);
            if (cdkl != null)
                row.Set(ControlDataKind.KwLayer, cdkl);
            if (cdksl1 != null)
                row.Set(ControlDataKind.StitchLengthFront, cdksl1);
            if (cdksl2 != null)
                row.Set(ControlDataKind.StitchLengthRear, cdksl2);

        }

        /// <summary>
        /// Sets the KW layer of each column in the range by index parity, even to L1 and odd to L0,
        /// with the same read, copy and write-back steps used for rows. Example: columns 0..3
        /// become L1, L0, L1, L0.
        /// </summary>
        public void SetKwColumnData(IStateDataBase state, int startColumnIndex, int width)
        {
            for (var j = startColumnIndex; j < startColumnIndex + width; j++)
            {
                var colData = state.GetColumnByIndex(j).GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
                if (j % 2 == 0)
                {
                    colData.SetKnittingLayer(KwLayer.L1);
                }
                else
                {
                    colData.SetKnittingLayer(KwLayer.L0);
                }
                state.GetColumnByIndex(j).Set(ControlDataKind.ColumnKwLayer, colData);

            }
        }

        /// <summary>
        /// Maps the machine's gauge id to a body-sleeve distance through the fixed table below; ids
        /// not listed use the gauge density cast to byte, which keeps only the low 8 bits in the
        /// default unchecked context. Without machine data the result is 0. Example: gauge id 14
        /// gives 8.
        /// </summary>
        private static byte GetDistanceBodySleeve(ISinglePatternData singlePattern)
        {
            byte distance = 0;
            IMachineData machineData = singlePattern.DesignState.FindMachineData();
            if (machineData != null)
            {
                switch (machineData.Attrib.Gauges.GaugeId)
                {
                    case 5:
                    case 6:
                    case 17:
                    case 18:
                    case 20:
                    case 21:
                    case 26:
                    case 27:
                        distance = 4;
                        break;

                    case 8:
                    case 14:
                    case 22:
                    case 28:
                        distance = 8;
                        break;

                    case 9:
                    case 15:
                    case 23:
                    case 29:
                        distance = 10;
                        break;

                    case 10:
                    case 16:
                    case 24:
                    case 30:
                        distance = 12;
                        break;

                    case 11:
                    case 32:
                        distance = 14;
                        break;

                    case 12:
                    case 19:
                    case 25:
                    case 31:
                        distance = 16;
                        break;

                    case 13:
                    case 39:
                    case 40:
                    case 41:
                        distance = 20;
                        break;

                    default:
                        distance = (byte)machineData.Attrib.Gauges.Density;
                        break;
                }
            }
            return distance;
        }


        /// <summary>
        /// KW module fill. First every row gets a layer by index parity and every column by the
        /// same rule. Then the module's RegionKwL0Left and RegionKwL1Left variants are inserted in
        /// KW mode in interleaved bands, and default stitch lengths are filled from the L0
        /// variant's rows. A region without design rows adds an evidence message instead of
        /// inserting.
        /// </summary>
        private void FillPatternWithKnittingElementKw(IKnittingActionViewModelBase knittingActionViewModelBase,
            ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is not IModuleViewModelBase moduleViewModelBase) return;
            ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

            //set kwlayer plus strick lenghts
            for (var i = 0; i < singlePattern.DesignState.NrOfRows; i++)
            {
                var row = singlePattern.DesignState.GetRowByIndex(i);
                var designKwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                if (designKwLayer != null)
                {
                    if (i % 2 == 0)
                    {
                        designKwLayer.SetKnittingLayer(KwLayer.L1);
                    }
                    else
                    {
                        designKwLayer.SetKnittingLayer(KwLayer.L0);
                    }
                    row.Set(ControlDataKind.KwLayer, designKwLayer);

                }
            }

            SetKwColumnData(singlePattern.DesignState, 
                0, 
                singlePattern.DesignState.NrOfNeedles
                );

            // fill the pattern with copy of the knitting element
            localizer.LocalizeKnittingElement(moduleViewModelBase.ModuleData,
                singlePattern.PatternProject.ModuleCollection, out KnittingElements.IModuleRegionHost moduleRegionHost);
            // Both regions come from the same localized host; moduleData drives the first
            // insertion and the stitch-length pass, moduleDataBack the second insertion.
            KnittingElements.IRegionizedModuleData moduleData =
                moduleRegionHost.GetRegionizedModule(KnittingElements.ModuleRegionKind.RegionKwL0Left); // other version: KwFront
            KnittingElements.IRegionizedModuleData moduleDataBack =
                moduleRegionHost.GetRegionizedModule(KnittingElements.ModuleRegionKind.RegionKwL1Left); // other version: KwRear

            // insert pattern
            IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            insert.IsTechnicMode = false;
            insert.UseTransparency = false;
            insert.IsKwMode = true;

            IKEIStruct ikeis = DependencyInjectionFactory.GetInstance<IKEIStruct>();
            ikeis.DestStateData = singlePattern.DesignState;
            ikeis.KEStateData = moduleData.StateData;

            if (moduleData.StateData.NrOfDesignRows <= 0)
            {
                int indexY = singlePattern.DesignState.NrOfRows - 10 - 1;
                if (indexY < 0)
                {
                    indexY = 0;
                }
                Phx.Components.Data.Position<uint> posIds = singlePattern.DesignState.GetPositionIdsAtIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);
                var position = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);
                EvidenceMessage message = new ORD_InvalidKnittingElementMessage(moduleData.MetaData.Name, singlePattern.DesignState, position, posIds);
                singlePattern.DesignState.AddEvidenceMessage(message.Data);
            }
            else
            {
                // The width is covered by whole copies plus one extra copy at the remainder
                // offset. Example: 100 needles with an 8-needle region give 12 copies at 0..88 and
                // one more at 96.
                var howManyKnittingElementsFit = singlePattern.DesignState.NrOfNeedles / moduleData.StateData.NrOfNeedles;
                var restNeedles = singlePattern.DesignState.NrOfNeedles % moduleData.StateData.NrOfNeedles;
                // L0-region bands start at row 1 and step by twice the design-row count; the
                // L1-region loop below starts at row 0 with the same step. Example: 3 design rows
                // over 12 rows put L0 bands at rows 1 and 7, L1 bands at 0 and 6.
                for (var k = 1; k < singlePattern.DesignState.NrOfRows;
                     k += 2 * moduleData.StateData.NrOfDesignRows)
                {
                    ikeis.XYTo = new Position(0, k);

                    insert.InsertTo(
                        ikeis,
                        howManyKnittingElementsFit,
                        ActionAndColorMask /* other version: OptionalNeedleActionAndColorSymbolMask */, false, EdgingType.Exact);
                    if (0 < restNeedles)
                    {
                        ikeis.XYTo = new Position(
                            howManyKnittingElementsFit * moduleData.StateData.NrOfNeedles, k);

                        insert.InsertTo(ikeis,
                            1,
                            ActionAndColorMask /* other version: OptionalNeedleActionAndColorSymbolMask */, false, EdgingType.Exact);
                    }
                }
            }
            // insert backside pattern
            ikeis.KEStateData = moduleDataBack.StateData;
            if (moduleDataBack.StateData.NrOfDesignRows <= 0)
            {
                int indexY = singlePattern.DesignState.NrOfRows - 10 - 1;
                if (indexY < 0)
                {
                    indexY = 0;
                }
                Phx.Components.Data.Position<uint> posIds = singlePattern.DesignState.GetPositionIdsAtIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);

                var position = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(singlePattern.DesignState.NrOfNeedles / 2, indexY);
                EvidenceMessage message = new ORD_InvalidKnittingElementMessage(moduleDataBack.MetaData.Name, singlePattern.DesignState, position, posIds);
                singlePattern.DesignState.AddEvidenceMessage(message.Data);
            }
            else
            {
                var howManyKnittingElementsFitBack = singlePattern.DesignState.NrOfNeedles / moduleDataBack.StateData.NrOfNeedles;
                var restNeedlesBack = singlePattern.DesignState.NrOfNeedles % moduleDataBack.StateData.NrOfNeedles;
                for (var k = 0; k < singlePattern.DesignState.NrOfRows;
                     k += 2 * moduleDataBack.StateData.NrOfDesignRows)
                {
                    ikeis.XYTo = new Position(0, k);

                    insert.InsertTo(
                        ikeis,
                        howManyKnittingElementsFitBack,
                        ActionAndColorMask /* other version: OptionalNeedleActionAndColorSymbolMask */, false, EdgingType.Exact);
                    if (0 < restNeedlesBack)
                    {
                        ikeis.XYTo = new Position(
                            howManyKnittingElementsFitBack * moduleDataBack.StateData.NrOfNeedles, k);

                        insert.InsertTo(ikeis,
                            1,
                            ActionAndColorMask /* other version: OptionalNeedleActionAndColorSymbolMask */, false, EdgingType.Exact);
                    }

                }
            }
            
            // Stitch lengths come only from the L0 region's rows, applied in blocks of its
            // design-row count over the whole design, with the same both-default rule as the
            // non-KW version.
            var designrows = moduleData.StateData.DesignRows.ToArray();
            var technicrows = moduleData.StateData.TechnicalRows.ToArray();

            void LoadStitchLengths(int designRowIndex, out IControlDataStitchLengthFront cdStitchLengthFront, out IControlDataStitchLengthRear cdStitchLengthRear)
            {
                cdStitchLengthFront = null;
                cdStitchLengthRear = null;
                if (designrows[designRowIndex].IsDefault(ControlDataKind.StitchLengthFront) &&
                    designrows[designRowIndex].IsDefault(ControlDataKind.StitchLengthRear))
                {
                    var technicrowsbackside = technicrows.Where(a => a.IsKnitRow && a.VisualRowNumber == designrows[designRowIndex].VisualRowNumber);
                    foreach (IRowData item in technicrowsbackside)
                    {
                        if (cdStitchLengthFront == null && !item.IsDefault(ControlDataKind.StitchLengthFront))
                        {
                            cdStitchLengthFront = item.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                        }

                        if (cdStitchLengthRear == null && !item.IsDefault(ControlDataKind.StitchLengthRear))
                        {
                            cdStitchLengthRear = item.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                        }
                    }
                }
            }

            for (int designRowIndex = 0; designRowIndex < singlePattern.DesignState.NrOfRows && designrows.Length != 0; designRowIndex += designrows.Length)
            {
                for (int i = 0; i < designrows.Length; i++)
                {
                    IRowData currentrow = singlePattern.DesignState.GetRowByIndex(designRowIndex + i);
                    if (currentrow != null)
                    {
                        if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) ||
                            currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                        {
                            LoadStitchLengths(i, out IControlDataStitchLengthFront cdStitchLengthFront, out IControlDataStitchLengthRear cdStitchLengthRear); // NC-172

                            if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) && cdStitchLengthFront != null)
                            {
                                currentrow.Set(ControlDataKind.StitchLengthFront, cdStitchLengthFront.GetWriteable());
                            }
                            if (currentrow.IsDefault(ControlDataKind.StitchLengthRear) && cdStitchLengthRear != null)
                            {
                                currentrow.Set(ControlDataKind.StitchLengthRear, cdStitchLengthRear.GetWriteable());
                            }


                        }
                    }
                }
            }

            //if no pickup is checked, cut off path;
            if (moduleData.StateData.NrOfDesignRows == 1 && moduleData.StateData.NrOfNeedles == 2)
            {
                // A region of one design row and two needles becomes the fade-out element, without
                // the inequality check used in the non-KW fill.
                singlePattern.Configuration.FillingCuttedModuleFadeout = knittingActionViewModelBase.KeyOrId;
            }
            

        }


        /// <summary>
        /// KW pattern-element fill. It follows the non-KW version, but sizes come from the design
        /// itself, already doubled for KW. The width is covered by whole copies plus one copy at
        /// the remainder offset instead of rounding up. A zero-needle element gives 0 copies and no
        /// remainder rather than dividing by zero. A 2x2 element becomes the fade-out element.
        /// </summary>
        private static void FillPatternWithPatternElementKw(IKnittingActionViewModelBase knittingActionViewModelBase,
            ISinglePatternData singlePattern, SinglePatternCreatingInfo creatingInfo)
        {
            if (knittingActionViewModelBase is Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IPatternElementViewModelBase patternElementViewModelBase)
            {
                KnittingElements.IPatternElementData localPatternElement;
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(patternElementViewModelBase.PatternElementData,
                                                                                                singlePattern.PatternProject.PatternElementCollection,
                                                                                                out localPatternElement, true);
                localPatternElement.StateData.UpdateVisualRowNumbers();

                // insert
                IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                insert.IsTechnicMode = false;
                insert.UseTransparency = false;
                insert.HasHandleSourceAsPatternElement = true;
                insert.HasWriteXYSrcOffsetData = true;
                insert.UseSrcColorOnEmpty = false;

                // data
                IKEIStruct ikeis = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                ikeis.DestStateData = singlePattern.DesignState;
                ikeis.KEStateData = localPatternElement.StateData;

                int indexX = 0;

                // Example: 200 needles with a 12-needle element give 16 copies at offsets 0..180
                // and, for the remainder of 8, one more copy at 192.
                var howManyPatternElementsFit1 = localPatternElement.StateData.NrOfNeedles > 0 ? singlePattern.DesignState.NrOfNeedles / localPatternElement.StateData.NrOfNeedles : 0;
                var restNeedles1 = localPatternElement.StateData.NrOfNeedles > 0 ? singlePattern.DesignState.NrOfNeedles % localPatternElement.StateData.NrOfNeedles : 0;
                // The loop advances by the element's row count; the NrOfRows > 0 condition keeps
                // an empty element from looping forever, as in the non-KW version.
                for (int row = 0; row < singlePattern.DesignState.NrOfRows && localPatternElement.StateData.NrOfRows > 0; row += localPatternElement.StateData.NrOfRows)
                {
                    // Insert pattern element at XY starting from there
                    IKEIPositions posInsert = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                    posInsert.XYFrom = new Position(0, 0);
                    posInsert.XYTo = new Position(-1, -1);
                    posInsert.SpanLength = localPatternElement.StateData.NrOfNeedles;

                    ikeis.KEIPosInsert = new List<IKEIPositions>() { posInsert };
                    ikeis.DefKEIPosInsert = new List<IKEIPositions>();

                    ikeis.XYTo = new Position(indexX, row);

                    insert.InsertTo(
                        ikeis,
                        howManyPatternElementsFit1,
                        ActionStateAndColorMask /* other version: NeedleActionSymbolMask | NeedleStateSymbolMask | ColorSymbolMask */, false, EdgingType.Exact);
                    if (0 < restNeedles1)
                    {
                        ikeis.XYTo = new Position(howManyPatternElementsFit1 * localPatternElement.StateData.NrOfNeedles, row);

                        insert.InsertTo(ikeis,
                            1,
                            ActionStateAndColorMask /* other version: NeedleActionSymbolMask | NeedleStateSymbolMask | ColorSymbolMask */, false, EdgingType.Exact);
                    }
                }


                var designrows = localPatternElement.StateData.Rows.ToArray();
                // The designrows.Length check stops an endless loop when the element has no
                // rows.
                for (int designRowIndex = 0; designRowIndex < singlePattern.DesignState.NrOfRows && designrows.Length != 0; designRowIndex += designrows.Length)
                {
                    for (int i = 0; i < designrows.Length; i++)
                    {
                        IRowData currentrow = singlePattern.DesignState.GetRowByIndex(designRowIndex + i);
                        if (currentrow != null)
                        {
                            if (currentrow.IsDefault(ControlDataKind.StitchLengthFront) ||
                                currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                            {
                                // Unlike the module fills, element row i's stitch lengths are
                                // taken as they are, default or not, and written only where the
                                // design row still holds its default.
                                IControlDataStitchLengthFront cdStitchLengthFront = designrows[i].GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                                IControlDataStitchLengthRear cdStitchLengthRear = designrows[i].GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

                                if (currentrow.IsDefault(ControlDataKind.StitchLengthFront))
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthFront, cdStitchLengthFront.GetWriteable());
                                }
                                if (currentrow.IsDefault(ControlDataKind.StitchLengthRear))
                                {
                                    currentrow.Set(ControlDataKind.StitchLengthRear, cdStitchLengthRear.GetWriteable());
                                }
                            }
                        }
                    }
                }

                //if no pickup is checked, cut off path;
                if ((localPatternElement.StateData.NrOfRows == 2) && (localPatternElement.StateData.NrOfNeedles == 2))
                {
                    singlePattern.Configuration.FillingCuttedModuleFadeout = knittingActionViewModelBase.KeyOrId;
                }
            }
        }
    }
}
