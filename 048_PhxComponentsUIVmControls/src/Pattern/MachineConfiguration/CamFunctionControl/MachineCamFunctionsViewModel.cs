/*
 * Keeps a cam-function grid for six knitting systems in step with machine data. It reads which cam
 * functions are stored for each system, needle bed and carriage direction, marks which ones are
 * valid, and writes user toggles back. UpdateMachineData swaps the data provider, subscribes to
 * its CamFunction and CamModification change events, and runs UpdateCamFunctions. That method
 * rebuilds every system item's states and then the per-function default rows through
 * UpdateDefaultFunctionItems. Child items call back through the internal On... methods:
 * OnCamFunctionStateChanged writes one toggle inside an edit transaction and clears conflicting
 * functions, while the default-row and header callbacks spread one value to all systems. The
 * isUpdateRunning flag stops a rebuild from being written back as edits.
 */
namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    using Phx;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Extensions;
    using static Phx.Components.Data.PatternData.State.IControlDataEnums;

    #endregion

    /// <summary>
    /// Cleanup removes the event handlers that UpdateMachineData added and empties every
    /// collection. After that, refresh calls do nothing and GetIsActiveInfo answers false.
    /// </summary>
    public class MachineCamFunctionsViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Holds one SystemItemViewModel per knitting system, keyed by KnittingSystem. The
        /// constructor fills exactly six keys, Carriage1 to End, and UpdateCamFunctions indexes all
        /// six directly, so every key must be present until Cleanup clears the dictionary.
        /// </summary>
        private readonly Dictionary<KnittingSystem, SystemItemViewModel> knittingSystems = new Dictionary<KnittingSystem, SystemItemViewModel>();

        /// <summary>
        /// Backing list for DefaultCamFunctionListCollectionView, with one row per
        /// SupportedFunctions entry. Each row summarizes one function across all systems that are
        /// valid for the machine.
        /// </summary>
        private readonly List<CamFunctionDefaultItemViewModel> defaultCamFunctionItems;

        /// <summary>
        /// Column headers, one per knitting system. They are matched to system items by their
        /// KnittingSystem value when validity and the first/last flags are set.
        /// </summary>
        private readonly List<SystemHeaderItemViewModel> systemHeaderItems;

        /// <summary>
        /// Starts true, so all items begin collapsed.
        /// </summary>
        private bool isAllItemCollapsed = true;

        /// <summary>
        /// Set while UpdateCamFunctions pushes machine data into the item states.
        /// OnCamFunctionStateChanged ignores every call made while it is true, so the refresh is
        /// not written back to machine data as user edits.
        /// </summary>
        private bool isUpdateRunning;

        private bool camFunctionsEditable;

        /// <summary>
        /// List of currently supported and verified system functions and associated text for name.
        /// </summary>
        public Dictionary<SysFunction, string> SupportedFunctions { get; } = new Dictionary<SysFunction, string>() {
            { SysFunction.TuckDia,              nameof(Dictionary.TuckDiaConfigMCSystem)              },
            { SysFunction.NonLoopSunkenTuck,    nameof(Dictionary.NonLoopSunkenTuckConfigMCSystem)    },
            { SysFunction.StitchDia,            nameof(Dictionary.StitchDiaConfigMCSystem)            },
            { SysFunction.NonLoopSunkenStitch,  nameof(Dictionary.NonLoopSunkenStitchDiaConfigMCSystem) },
            { SysFunction.TakeSplitDia,         nameof(Dictionary.TakeSplitDiaConfigMCSystem)         },
            { SysFunction.SinkingDia,           nameof(Dictionary.SinkingDiaConfigMCSystem)           },
            { SysFunction.PresentToNeedleBed,   nameof(Dictionary.PresentToNeedleBedDiaConfigMCSystem)},
            { SysFunction.PresentFromAddBed,    nameof(Dictionary.PresentFromAddBedDiaConfigMCSystem) },
            { SysFunction.DividedCamDia,        nameof(Dictionary.DividedCamDiaConfigMCSystem)        },
            { SysFunction.QDriveDia,            nameof(Dictionary.QDriveDiaConfigMCSystem)            },
        };

        /// <summary>
        /// Builds in a fixed order: default rows first, then the six system items and headers, then
        /// the filtered view over the default rows. No machine data is read here, so all states
        /// keep their initial values until UpdateMachineData runs.
        /// </summary>
        public MachineCamFunctionsViewModel()
        {
            defaultCamFunctionItems = new List<CamFunctionDefaultItemViewModel>();
            // Each row receives this view model as owner, plus the function and the resource key
            // name taken from SupportedFunctions.
            foreach (var function in this.SupportedFunctions)
            {
                var defaultFunctionItemViewModel = new CamFunctionDefaultItemViewModel(this, function.Key, function.Value);
                defaultCamFunctionItems.Add(defaultFunctionItemViewModel);
            }

            // Validity of these systems is not decided here; UpdateCamFunctions sets
            // IsValidForMachine from the machine's system count.
            knittingSystems[KnittingSystem.Carriage1]  = new SystemItemViewModel(this, KnittingSystem.Carriage1);
            knittingSystems[KnittingSystem.Carriage2]  = new SystemItemViewModel(this, KnittingSystem.Carriage2);
            knittingSystems[KnittingSystem.Carriage3]  = new SystemItemViewModel(this, KnittingSystem.Carriage3);
            knittingSystems[KnittingSystem.Plating1]   = new SystemItemViewModel(this, KnittingSystem.Plating1);
            knittingSystems[KnittingSystem.Plating2]   = new SystemItemViewModel(this, KnittingSystem.Plating2);
            knittingSystems[KnittingSystem.End]        = new SystemItemViewModel(this, KnittingSystem.End);

            // Headers mirror the system items one to one. UpdateCamFunctions copies each system's
            // validity onto the header with the same KnittingSystem.
            systemHeaderItems = new List<SystemHeaderItemViewModel>
            {
                new SystemHeaderItemViewModel(this, KnittingSystem.Carriage1),
                new SystemHeaderItemViewModel(this, KnittingSystem.Carriage2),
                new SystemHeaderItemViewModel(this, KnittingSystem.Carriage3),
                new SystemHeaderItemViewModel(this, KnittingSystem.Plating1),
                new SystemHeaderItemViewModel(this, KnittingSystem.Plating2),
                new SystemHeaderItemViewModel(this, KnittingSystem.End)
            };

            // Create the view of the default cam functions and setup the filter for the functions to be displayed
            var defaultCamFunctionListCollectionView = new ListCollectionView(defaultCamFunctionItems)
            {
                Filter = DefaultCamFunctionFilter
            };
            this.DefaultCamFunctionListCollectionView = defaultCamFunctionListCollectionView;

            // Live filtering lets the view re-run DefaultCamFunctionFilter when a row's
            // IsFrontFunctionEnabled or IsRearFunctionEnabled changes, and
            // UpdateDefaultFunctionItems sets both on every refresh. If the view cannot
            // live-filter, the filter is applied only when the view itself is refreshed.
            if (defaultCamFunctionListCollectionView.CanChangeLiveFiltering)
            {
                // add live filtering on properties we want to monitor
                CamFunctionDefaultItemViewModel? dummyItem = null;
                // dummyItem stays null; it exists only so the lambdas can name the two properties,
                // and the null-forgiving operator silences the nullable warning.
                defaultCamFunctionListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem!.IsFrontFunctionEnabled));
                defaultCamFunctionListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem!.IsRearFunctionEnabled));

                // activate live filtering
                defaultCamFunctionListCollectionView.IsLiveFiltering = true;
            }
        }

        /// <summary>
        /// Keeps a default row only when its function is valid on the front or rear bed of at least
        /// one valid system, as aggregated in UpdateDefaultFunctionItems. Any object that is not a
        /// default row is hidden.
        /// </summary>
        private static bool DefaultCamFunctionFilter(object obj)
        {
            if (obj is CamFunctionDefaultItemViewModel defaultItem)
            {
                return defaultItem.IsFrontFunctionEnabled || defaultItem.IsRearFunctionEnabled;
            }

            return false;
        }

        public ListCollectionView DefaultCamFunctionListCollectionView { get; }

        /// <summary>
        /// Resolves the resource key name through Translation on every read, so OnLanguageChanged
        /// only has to raise a change notification for it.
        /// </summary>
        public string HeaderAllText => Translation[nameof(Dictionary.AllSystemsDiaConfigMCSystemColumnHead)].ToString();

        /// <summary>
        /// This setter and the CamFunctionsEditable setter compare with the current value, so
        /// assigning the same value raises no PropertyChanged.
        /// </summary>
        public bool IsAllItemCollapsed
        {
            get
            {
                return isAllItemCollapsed;
            }

            set
            {
                if (IsAllItemCollapsed != value)
                {
                    isAllItemCollapsed = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool CamFunctionsEditable
        {
            get
            {
                return camFunctionsEditable;
            }

            set
            {
                if (CamFunctionsEditable != value)
                {
                    camFunctionsEditable = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the system items.
        /// </summary>
        public IEnumerable<SystemItemViewModel> SystemItems => knittingSystems.Values;

        /// <summary>
        /// Returns the unfiltered backing list itself, including rows that the filtered view hides.
        /// </summary>
        public IList<CamFunctionDefaultItemViewModel> DefaultCamFunctionItems => defaultCamFunctionItems;

        /// <summary>
        /// Gets the system header items.
        /// </summary>
        public IEnumerable<SystemHeaderItemViewModel> SystemHeaderItems => systemHeaderItems;

        /// <summary>
        /// Order matters here. Handlers come off the old provider before the swap, the grid is
        /// rebuilt from the new provider, and only then are handlers added, so events raised during
        /// the rebuild do not reach this view model. Passing the same provider again unsubscribes
        /// and re-subscribes, so its handlers are not doubled.
        /// </summary>
        public void UpdateMachineData(IMachineData machineData)
        {
            // remove event handler from our permanent machine data provider
            if (MachineData is not null)
            {
                MachineData.Attrib.CamFunction.DataChanged -= OnCamFunctionChanged;
                MachineData.Attrib.CamModification.DataChanged -= OnCamModificationChanged;
            }

            MachineData = machineData;
            UpdateCamFunctions();

            // add event handler to our new machine data provider
            if (MachineData is not null)
            {
                MachineData.Attrib.CamFunction.DataChanged += OnCamFunctionChanged;
                MachineData.Attrib.CamModification.DataChanged += OnCamModificationChanged;
            }
        }

        /// <summary>
        /// Set only through UpdateMachineData; Cleanup leaves it assigned.
        /// </summary>
        public IMachineData? MachineData { get; private set; }

        /// <summary>
        /// Raises notifications for the bindings that show translated text and forwards the change
        /// to every default row. System items and headers are not notified here.
        /// </summary>
        public void OnLanguageChanged()
        {
            this.OnPropertyChanged(() =>
                this.Translation);
            this.OnPropertyChanged(() =>
                this.HeaderAllText);
            defaultCamFunctionItems.ForEach(itm => itm.OnLanguageChanged());

            // SupportedFunctions values are resource key names created with nameof, not translated
            // text, so this notification only makes bindings read them again.
            this.OnPropertyChanged(() =>
                this.SupportedFunctions);
        }

        /// <summary>
        /// Removes the handlers from the current provider, lets each system item clean itself up,
        /// then empties all three collections. Afterwards UpdateCamFunctions does nothing because
        /// knittingSystems is empty.
        /// </summary>
        public void Cleanup()
        {
            if (this.MachineData is not null)
            {
                MachineData.Attrib.CamFunction.DataChanged -= OnCamFunctionChanged;
                MachineData.Attrib.CamModification.DataChanged -= OnCamModificationChanged;
            }

            // clean up all System items
            knittingSystems.ForEach(itm => itm.Value.Cleanup());
            knittingSystems.Clear();

            // clean up all default Cam function items
            defaultCamFunctionItems.Clear();
            systemHeaderItems.Clear();
        }

        /// <summary>
        /// called by member needing to update the state of cam function
        /// </summary>
        /// <param name="camFunctionInfo">Info about the cam function that was changed</param>
        internal void OnCamFunctionStateChanged(CamFunctionInfo camFunctionInfo)
        {
            // Writes one toggle from a system item to machine data. Calls made during a refresh or
            // without a provider are ignored. Activation writes only when the function is not
            // already stored, then clears conflicting functions through the two helpers. Those
            // helpers call back here only with IsActive false, which takes the removal branch, so
            // the recursion stops after one level.
            if (!isUpdateRunning && MachineData is not null)
            {
                if (camFunctionInfo.IsActive)
                {
                    if (!MachineData.Attrib.CamFunction.HasCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, camFunctionInfo.SysFunction))
                    {
                        // do not activate tuck dia when there is a non loop sunken tuck cam modification
                        if (camFunctionInfo.SysFunction == SysFunction.TuckDia &&
                            MachineData.Attrib.CamModification.HasCamModification(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, CamModification.NonLoopSunkenTuck))
                        {
                            // Instead of writing, rebuild from machine data so the item the user
                            // just activated returns to its stored state. Because the guard is up
                            // during the rebuild, that reversal is not written back.
                            // UpdateCamFunctions also refreshes the default rows, which is why the
                            // method returns here.
                            this.UpdateCamFunctions();
                            return;
                        }

                        // using var keeps the edit transaction open until the end of this block,
                        // so the write and the conflict removals made by the two helpers below all
                        // fall within its scope.
                        using var modelEditTransaction = new TransactionUnit(TransactionId.Edit);
                        // On the front bed, present to needle bed is stored as
                        // PresentToNeedleBedDoubleBed, matching GetCorrespondSysFunction. The rear
                        // bed stores the function as given.
                        if (camFunctionInfo.SysFunction == SysFunction.PresentToNeedleBed &&
                            camFunctionInfo.NeedleBed == NeedleBed.Front)
                        {
                            MachineData.Attrib.CamFunction.SetCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, SysFunction.PresentToNeedleBedDoubleBed);
                        }
                        else
                        {
                            MachineData.Attrib.CamFunction.SetCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, camFunctionInfo.SysFunction);
                        }

                        // Tuck conflicts are resolved before divided-cam conflicts. Each helper
                        // returns at once for functions it does not handle.
                        TuckVsNonLoopSunkenTuck(camFunctionInfo);
                        DividedCamVsTakeSplitAndGiveToFrontNeedleBed(camFunctionInfo);
                    }
                }
                else
                {
                    // Removal first looks for the function as given. For front PresentToNeedleBed,
                    // which activation stored as PresentToNeedleBedDoubleBed, the second branch
                    // removes that stored variant. If neither is present, nothing is written.
                    if (MachineData.Attrib.CamFunction.HasCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, camFunctionInfo.SysFunction))
                    {
                        using var modelRemoveTransaction = new TransactionUnit(TransactionId.Edit);
                        MachineData.Attrib.CamFunction.RemoveCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, camFunctionInfo.SysFunction);
                    }
                    else if (camFunctionInfo.SysFunction == SysFunction.PresentToNeedleBed &&
                             camFunctionInfo.NeedleBed == NeedleBed.Front)
                    {
                        using var modelRemoveTransaction = new TransactionUnit(TransactionId.Edit);
                        MachineData.Attrib.CamFunction.RemoveCamFunction(camFunctionInfo.KnittingSystem, camFunctionInfo.NeedleBed, camFunctionInfo.CarriageDirection, SysFunction.PresentToNeedleBedDoubleBed);
                    }
                }

                // Runs after every accepted toggle, including each nested removal, so the default
                // rows match the item states after the change.
                this.UpdateDefaultFunctionItems();
            }
        }

        /// <summary>
        /// called to synchronize children Property states with header Property
        /// </summary>
        /// <param name="systemHeader">SystemHeaderItemViewModel with changed Property</param>
        internal void OnSystemHeaderItemChanged(SystemHeaderItemViewModel systemHeader)
        {
            // update all children system items
            foreach (var systemItmViewModel in knittingSystems.Values.Where(itm => itm.KnittingSystem == systemHeader.KnittingSystem))
            {
                // Only the collapsed flag is copied, onto both bed states of every cam function of
                // the matching system. The active and valid states stay as they are.
                foreach (var camFunctionItem in systemItmViewModel.CamFunctions)
                {
                    camFunctionItem.FrontState.IsCollapsed = systemHeader.IsCollapsed;
                    camFunctionItem.RearState.IsCollapsed = systemHeader.IsCollapsed;
                }
            }
        }

        /// <summary>
        /// called to synchronize children Property states with header Property
        /// </summary>
        /// <param name="defaultFunctionItemViewModel"></param>
        internal void OnCamFunctionDefaultItemChanged(CamFunctionDefaultItemViewModel defaultFunctionItemViewModel)
        {
            // update our the cam function items of all systems
            if (defaultFunctionItemViewModel.FunctionStateOfFrontSystems is not null || defaultFunctionItemViewModel.FunctionStateOfRearSystems is not null)
            {
                // Picks, from every system including those not valid for the machine, the item for
                // this row's function. First requires each system item to contain that function
                // and throws InvalidOperationException otherwise. The Select is lazy, so the
                // lookup runs while the loop below iterates.
                var camFunctionItems = knittingSystems.Values.Select(itm => itm.CamFunctions.First(itm2 => itm2.SystemFunction == defaultFunctionItemViewModel.SystemFunction));
                // A null side state means mixed and is skipped. For example, front true and rear
                // null makes both directions of the front bed active in every system and leaves
                // the rear bed untouched.
                var frontSystemsState = defaultFunctionItemViewModel.FunctionStateOfFrontSystems;
                var rearSystemsState = defaultFunctionItemViewModel.FunctionStateOfRearSystems;
                foreach (var camFunctionItem in camFunctionItems)
                {
                    if (frontSystemsState.HasValue)
                    {
                        camFunctionItem.FrontState.ToLeftState.IsActive = frontSystemsState.Value;
                        camFunctionItem.FrontState.ToRightState.IsActive = frontSystemsState.Value;
                    }

                    if (rearSystemsState.HasValue)
                    {
                        camFunctionItem.RearState.ToLeftState.IsActive = rearSystemsState.Value;
                        camFunctionItem.RearState.ToRightState.IsActive = rearSystemsState.Value;
                    }
                }
            }
        }

        /// <summary>
        /// called to synchronize children Property states with header Property
        /// </summary>
        /// <param name="defaultFunctionItemViewModel"></param>
        internal void OnCamFunctionDefaultLeftItemChanged(CamFunctionDefaultItemViewModel defaultFunctionItemViewModel)
        {
            // update our the cam function items of all systems
            if (defaultFunctionItemViewModel.FunctionStateOfFrontLeftSystems is not null || defaultFunctionItemViewModel.FunctionStateOfRearLeftSystems is not null)
            {
                // Same spread as OnCamFunctionDefaultItemChanged, but limited to ToLeftState of
                // each bed. GetIsActiveInfo maps ToLeftState to CarriageDirection.RightToLeft. The
                // values come from the row's left-side states, and a null side is skipped.
                var camFunctionItems = knittingSystems.Values.Select(itm => itm.CamFunctions.First(itm2 => itm2.SystemFunction == defaultFunctionItemViewModel.SystemFunction));
                foreach (var camFunctionItem in camFunctionItems)
                {
                    if (defaultFunctionItemViewModel.FunctionStateOfFrontLeftSystems.HasValue)
                    {
                        camFunctionItem.FrontState.ToLeftState.IsActive = defaultFunctionItemViewModel.FunctionStateOfFrontLeftSystems.Value;
                    }

                    if (defaultFunctionItemViewModel.FunctionStateOfRearLeftSystems.HasValue)
                    {
                        camFunctionItem.RearState.ToLeftState.IsActive = defaultFunctionItemViewModel.FunctionStateOfRearLeftSystems.Value;
                    }
                }
            }
        }

        /// <summary>
        /// called to synchronize children Property states with header Property
        /// </summary>
        /// <param name="defaultFunctionItemViewModel"></param>
        internal void OnCamFunctionDefaultRightItemChanged(CamFunctionDefaultItemViewModel defaultFunctionItemViewModel)
        {
            // update our the cam function items of all systems
            if (defaultFunctionItemViewModel.FunctionStateOfFrontRightSystems is not null || defaultFunctionItemViewModel.FunctionStateOfRearRightSystems is not null)
            {
                // Mirror of the left variant for ToRightState, which GetIsActiveInfo maps to
                // CarriageDirection.LeftToRight.
                var camFunctionItems = knittingSystems.Values.Select(itm => itm.CamFunctions.First(itm2 => itm2.SystemFunction == defaultFunctionItemViewModel.SystemFunction));
                foreach (var camFunctionItem in camFunctionItems)
                {
                    if (defaultFunctionItemViewModel.FunctionStateOfFrontRightSystems.HasValue)
                    {
                        camFunctionItem.FrontState.ToRightState.IsActive = defaultFunctionItemViewModel.FunctionStateOfFrontRightSystems.Value;
                    }

                    if (defaultFunctionItemViewModel.FunctionStateOfRearRightSystems.HasValue)
                    {
                        camFunctionItem.RearState.ToRightState.IsActive = defaultFunctionItemViewModel.FunctionStateOfRearRightSystems.Value;
                    }
                }

            }
        }

        /// <summary>
        /// called when cam functions need updateing
        /// </summary>
        private void UpdateCamFunctions()
        {
            // Rebuilds all item states from MachineData. The Count check makes it do nothing after
            // Cleanup has emptied knittingSystems.
            if (knittingSystems.Count > 0)
            {
                // Validity follows the system count in a fixed order. For example, SysCount 3
                // makes Carriage1 to Carriage3 valid, makes Plating1, Plating2 and End invalid,
                // and marks the Carriage3 header as last. A count of 0 or below leaves all six
                // invalid and no header marked last.
                var systemCount = MachineData!.Attrib.System.SysCount;

                knittingSystems[KnittingSystem.Carriage1].IsValidForMachine = systemCount >= 1;
                knittingSystems[KnittingSystem.Carriage2].IsValidForMachine = systemCount >= 2;
                knittingSystems[KnittingSystem.Carriage3].IsValidForMachine = systemCount >= 3;
                knittingSystems[KnittingSystem.Plating1].IsValidForMachine  = systemCount >= 4;
                knittingSystems[KnittingSystem.Plating2].IsValidForMachine  = systemCount >= 5;
                knittingSystems[KnittingSystem.End].IsValidForMachine       = systemCount >= 6;

                // The guard is raised before the states are written and lowered only after the
                // default rows are updated. Any OnCamFunctionStateChanged call caused by the
                // writes below is therefore ignored.
                isUpdateRunning = true;
                this.systemHeaderItems.ForEach(itm => itm.IsValidForMachine = knittingSystems[itm.KnittingSystem].IsValidForMachine);
                this.systemHeaderItems.First(itm => itm.KnittingSystem == KnittingSystem.Carriage1).IsFirstHeaderItem = true;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.Carriage1).IsLastHeaderItem     = systemCount == 1;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.Carriage2).IsLastHeaderItem     = systemCount == 2;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.Carriage3).IsLastHeaderItem     = systemCount == 3;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.Plating1).IsLastHeaderItem      = systemCount == 4;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.Plating2).IsLastHeaderItem      = systemCount == 5;
                this.systemHeaderItems.First(x => x.KnittingSystem == KnittingSystem.End).IsLastHeaderItem           = systemCount == 6;
                // Invalid systems are skipped, so their item states keep whatever values they had
                // before.
                foreach (var systemItem in knittingSystems.Values.Where(itm => itm.IsValidForMachine))
                {
                    // set states of all functions
                    foreach (var cfItem in systemItem.CamFunctions)
                    {
                        // Each function is visited for both main beds and both directions, four
                        // states per item. The add needle beds are not visited.
                        foreach (var needleBed in new[] { NeedleBed.Front, NeedleBed.Rear })
                        {
                            // get the correct SysFunction for the needle bed
                            // present to needle bed on the front needle bed is a special case, as 'Present to needle bed' and 'present to needle bed double bed' cam functions are mutually exclusive options
                            SysFunction sysFunction = GetCorrespondSysFunction(cfItem.SystemFunction, needleBed);

                            foreach (var direction in new[] { CarriageDirection.RightToLeft, CarriageDirection.LeftToRight })
                            {
                                // The valid list is fetched per system, bed and direction, and it
                                // is used only in the final else branch below.
                                var validFunctions = MachineData.Attrib.CamFunction.ValidCamFunctions(systemItem.KnittingSystem, needleBed, direction);
                                var camFunctionState = cfItem.GetCamFunctionState(needleBed).GetDirectionState(direction);

                                if (camFunctionState is not null)
                                {
                                    // The active state is read with the mapped function. A front
                                    // PresentToNeedleBed item shows whether
                                    // PresentToNeedleBedDoubleBed is stored, while a rear item
                                    // reads PresentToNeedleBed itself.
                                    camFunctionState.IsActive = MachineData.Attrib.CamFunction.HasCamFunction(systemItem.KnittingSystem, needleBed, direction, sysFunction);

                                    // The three modification flags are read for the same system,
                                    // bed and direction, and they decide validity in the chain
                                    // below in this order.
                                    var hasTuckDiaNonLoopSunkenTuck = MachineData.Attrib.CamModification.HasCamModification(systemItem.KnittingSystem, needleBed, direction, CamModification.NonLoopSunkenTuck);
                                    var hasNonLoopSunkenStitchDiaTuck = MachineData.Attrib.CamModification.HasCamModification(systemItem.KnittingSystem, needleBed, direction, CamModification.NonLoopSunkenStitchDia);
                                    var hasNonLoopSunkenStitchDiaStitch = MachineData.Attrib.CamModification.HasCamModification(systemItem.KnittingSystem, needleBed, direction, CamModification.NonLoopSunkenStitchDiaStitch);

                                    // check for cam modifications that make a CamFunction not valid on machine
                                    if (cfItem.SystemFunction == SysFunction.TuckDia &&
                                        hasTuckDiaNonLoopSunkenTuck)
                                    {
                                        // A NonLoopSunkenTuck modification makes only TuckDia
                                        // invalid and leaves the stored function in place.
                                        // OnCamFunctionStateChanged also refuses to activate
                                        // TuckDia while this modification exists.
                                        camFunctionState.IsValidOnMachine = false;
                                    }
                                    else if (cfItem.SystemFunction != SysFunction.StitchDia &&
                                        hasNonLoopSunkenStitchDiaTuck)
                                    {
                                        // A NonLoopSunkenStitchDia modification makes every
                                        // function except StitchDia invalid and deletes that
                                        // function from machine data. For PresentToNeedleBed, the
                                        // front double-bed variant is removed too, and both bed
                                        // states for this direction are marked invalid.
                                        camFunctionState.IsValidOnMachine = false;
                                        MachineData.Attrib.CamFunction.RemoveCamFunction(systemItem.KnittingSystem, needleBed, direction, cfItem.SystemFunction);
                                        if (cfItem.SystemFunction == SysFunction.PresentToNeedleBed)
                                        {
                                            // Present to needle bed double bed is associated with the front needle bed
                                            MachineData.Attrib.CamFunction.RemoveCamFunction(systemItem.KnittingSystem, NeedleBed.Front, direction, SysFunction.PresentToNeedleBedDoubleBed);
                                            var presentToNeedleBedRearFunctionItem = cfItem.GetCamFunctionState(NeedleBed.Rear).GetDirectionState(direction);
                                            var presentToNeedleBedFrontFunctionItem = cfItem.GetCamFunctionState(NeedleBed.Front).GetDirectionState(direction);
                                            presentToNeedleBedRearFunctionItem.IsValidOnMachine = false;
                                            presentToNeedleBedFrontFunctionItem.IsValidOnMachine = false;
                                        }
                                    }
                                    else if (cfItem.SystemFunction != SysFunction.StitchDia &&
                                             hasNonLoopSunkenStitchDiaStitch)
                                    {
                                        // Same handling as the previous branch, for the
                                        // NonLoopSunkenStitchDiaStitch modification. This branch
                                        // is reached only when NonLoopSunkenStitchDia is absent.
                                        camFunctionState.IsValidOnMachine = false;
                                        MachineData.Attrib.CamFunction.RemoveCamFunction(systemItem.KnittingSystem, needleBed, direction, cfItem.SystemFunction);
                                        if (cfItem.SystemFunction == SysFunction.PresentToNeedleBed)
                                        {
                                            // Present to needle bed double bed is associated with the front needle bed
                                            MachineData.Attrib.CamFunction.RemoveCamFunction(systemItem.KnittingSystem, NeedleBed.Front, direction, SysFunction.PresentToNeedleBedDoubleBed);
                                            var presentToNeedleBedRearFunctionItem = cfItem.GetCamFunctionState(NeedleBed.Rear).GetDirectionState(direction);
                                            var presentToNeedleBedFrontFunctionItem = cfItem.GetCamFunctionState(NeedleBed.Front).GetDirectionState(direction);
                                            presentToNeedleBedRearFunctionItem.IsValidOnMachine = false;
                                            presentToNeedleBedFrontFunctionItem.IsValidOnMachine = false;
                                        }
                                    }
                                    else
                                    {
                                        // Without a blocking modification, validity is whether the
                                        // machine lists the mapped function for this system, bed
                                        // and direction. For example, a rear PresentFromAddBed
                                        // item checks PresentFromAddBedGivingToFrontNeedleBed.
                                        camFunctionState.IsValidOnMachine = validFunctions.Contains(sysFunction);
                                    }
                                }
                            }
                        }
                    }
                }

                // Default rows are rebuilt while the guard is still up, then the guard drops.
                UpdateDefaultFunctionItems();
                isUpdateRunning = false;
            }
        }

        /// <summary>
        /// Gets triggered when a cam function changed state
        /// </summary>
        private void OnCamFunctionChanged(object? sender, EventArgs<CamFunctionProperties> e)
        {
            // Only changes to the cam function list, the table or StitchPluckFlags trigger a full
            // rebuild. Other property kinds are ignored.
            if (e.Argument == CamFunctionProperties.CamFunctions ||
                e.Argument == CamFunctionProperties.Table ||
                e.Argument == CamFunctionProperties.StitchPluckFlags)
            {
                this.UpdateCamFunctions();
            }
        }

        /// <summary>
       /// Gets triggered when a cam modification changed state
       /// </summary>
        private void OnCamModificationChanged(object? sender, EventArgs<CamModificationProperties> e)
        {
            // Same filter for cam modification changes, since modifications decide validity in
            // UpdateCamFunctions.
            if (e.Argument == CamModificationProperties.CamModifications ||
                e.Argument == CamModificationProperties.Table ||
                e.Argument == CamModificationProperties.StitchPluckFlags)
            {
                this.UpdateCamFunctions();
            }
        }

        /// <summary>
        /// Updates the default cam function items from the states of all valid systems
        /// </summary>
        private void UpdateDefaultFunctionItems()
        {
            // For each row, the On and Off flags start true and are cleared by the first valid
            // system that breaks them. The Valid flags start false and become true at the first
            // valid system whose bed state is valid. The if guards stop a later system from
            // setting a cleared flag again.
            foreach (var defaultItem in defaultCamFunctionItems)
            {
                var allFrontOn = true;
                var allFrontOff = true;
                var allRearOn = true;
                var allRearOff = true;
                var allFrontToLeftOn = true;
                var allFrontToLeftOff = true;
                var allRearToLeftOn = true;
                var allRearToLeftOff = true;
                var allFrontToRightOn = true;
                var allFrontToRightOff = true;
                var allRearToRightOn = true;
                var allRearToRightOff = true;
                var isFrontFunctionValid = false;
                var isRearFunctionValid = false;

                foreach (var systemItem in knittingSystems.Values.Where(itm => itm.IsValidForMachine))
                {
                    // FirstOrDefault skips systems that have no item for this function instead of
                    // throwing.
                    var camFunctionItem = systemItem.CamFunctions.FirstOrDefault(itm => itm.SystemFunction == defaultItem.SystemFunction);
                    if (camFunctionItem is not null)
                    {
                        if (allFrontOn)
                        {
                            // A null collective state clears both allFrontOn and allFrontOff,
                            // because of the ?? false here and the ?? true below, so the row's
                            // front state becomes null.
                            allFrontOn = camFunctionItem.FrontState.CamFunctionCollectiveState ?? false;
                        }

                        if (allFrontToLeftOn)
                        {
                            allFrontToLeftOn = camFunctionItem.FrontState.ToLeftState.IsActive;
                        }

                        if (allFrontToLeftOff)
                        {
                            allFrontToLeftOff = !camFunctionItem.FrontState.ToLeftState.IsActive;
                        }

                        if (allFrontToRightOn)
                        {
                            allFrontToRightOn = camFunctionItem.FrontState.ToRightState.IsActive;
                        }

                        if (allFrontToRightOff)
                        {
                            allFrontToRightOff = !camFunctionItem.FrontState.ToRightState.IsActive;
                        }

                        if (allFrontOff)
                        {
                            allFrontOff = !(camFunctionItem.FrontState.CamFunctionCollectiveState ?? true);
                        }

                        if (allRearOn)
                        {
                            allRearOn = camFunctionItem.RearState.CamFunctionCollectiveState ?? false;
                        }

                        if (allRearToLeftOn)
                        {
                            allRearToLeftOn = camFunctionItem.RearState.ToLeftState.IsActive;
                        }

                        if (allRearToLeftOff)
                        {
                            allRearToLeftOff = !camFunctionItem.RearState.ToLeftState.IsActive;
                        }

                        if (allRearToRightOn)
                        {
                            allRearToRightOn = camFunctionItem.RearState.ToRightState.IsActive;
                        }

                        if (allRearToRightOff)
                        {
                            allRearToRightOff = !camFunctionItem.RearState.ToRightState.IsActive;
                        }

                        if (allRearOff)
                        {
                            allRearOff = !(camFunctionItem.RearState.CamFunctionCollectiveState ?? true);
                        }

                        if (!isFrontFunctionValid)
                        {
                            isFrontFunctionValid = camFunctionItem.FrontState.IsValidOnMachine;
                        }

                        if (!isRearFunctionValid)
                        {
                            isRearFunctionValid = camFunctionItem.RearState.IsValidOnMachine;
                        }
                    }
                }

                // Example with three valid systems: front collective states true, true and false
                // give allFrontOn false and allFrontOff false, so the row's front state is null.
                // If no valid system has the function, every flag stays true, and the row shows
                // true while its front side is disabled.
                if (allFrontOn)
                {
                    defaultItem.FunctionStateOfFrontSystems = true;
                }
                else if (allFrontOff)
                {
                    defaultItem.FunctionStateOfFrontSystems = false;
                }
                else
                {
                    defaultItem.FunctionStateOfFrontSystems = null;
                }

                if (allRearOn)
                {
                    defaultItem.FunctionStateOfRearSystems = true;
                }
                else if (allRearOff)
                {
                    defaultItem.FunctionStateOfRearSystems = false;
                }
                else
                {
                    defaultItem.FunctionStateOfRearSystems = null;
                }

                // For the direction states, a mixed result is written as null only when the whole
                // bed is not all on. When allFrontOn holds but this direction is neither all on
                // nor all off, the row keeps its previous value.
                if (allFrontToLeftOn)
                {
                    defaultItem.FunctionStateOfFrontLeftSystems = true;
                }
                else if (allFrontToLeftOff)
                {
                    defaultItem.FunctionStateOfFrontLeftSystems = false;
                }
                else if (!allFrontOn)
                {
                    defaultItem.FunctionStateOfFrontLeftSystems = null;
                }

                if (allFrontToRightOn)
                {
                    defaultItem.FunctionStateOfFrontRightSystems = true;
                }
                else if (allFrontToRightOff)
                {
                    defaultItem.FunctionStateOfFrontRightSystems = false;
                }
                else if (!allFrontOn)
                {
                    defaultItem.FunctionStateOfFrontRightSystems = null;
                }

                if (allRearToLeftOn)
                {
                    defaultItem.FunctionStateOfRearLeftSystems = true;
                }
                else if (allRearToLeftOff)
                {
                    defaultItem.FunctionStateOfRearLeftSystems = false;
                }
                else if (!allRearOn)
                {
                    defaultItem.FunctionStateOfRearLeftSystems = null;
                }

                if (allRearToRightOn)
                {
                    defaultItem.FunctionStateOfRearRightSystems = true;
                }
                else if (allRearToRightOff)
                {
                    defaultItem.FunctionStateOfRearRightSystems = false;
                }
                else if (!allRearOn)
                {
                    defaultItem.FunctionStateOfRearRightSystems = null;
                }

                // These flags drive DefaultCamFunctionFilter through live filtering. A row stays
                // visible while either bed is valid in at least one valid system.
                defaultItem.IsFrontFunctionEnabled = isFrontFunctionValid;
                defaultItem.IsRearFunctionEnabled = isRearFunctionValid;
            }
        }

        /// <summary>
        /// Converts sysFunction to the correspond one for needle bed
        /// Present to needle bed and present to needle bed double bed cam functions are mutually exclusive options.
        /// Present to needle bed double bed is used for the front needle bed.
        /// </summary>
        /// <param name="sysFunction">needed function</param>
        /// <param name="needleBed">NeedleBed</param>
        /// <returns>converted function</returns>
        private static SysFunction GetCorrespondSysFunction(SysFunction sysFunction, NeedleBed needleBed)
        {
            // Front PresentToNeedleBed becomes PresentToNeedleBedDoubleBed, front TransferDia
            // becomes TransferDiaGivingToRearNeedleBed, and rear PresentFromAddBed becomes
            // PresentFromAddBedGivingToFrontNeedleBed. Every other pair falls through and returns
            // the function unchanged.
            switch (sysFunction)
            {
                case SysFunction.PresentToNeedleBed:
                    if (needleBed == NeedleBed.Front)
                    {
                        return SysFunction.PresentToNeedleBedDoubleBed;
                    }

                    break;

                case SysFunction.TransferDia:
                    if (needleBed == NeedleBed.Front)
                    {
                        return SysFunction.TransferDiaGivingToRearNeedleBed;
                    }
                    break;

                case SysFunction.PresentFromAddBed:
                    if (needleBed == NeedleBed.Rear)
                    {
                        return SysFunction.PresentFromAddBedGivingToFrontNeedleBed;
                    }

                    break;
            }

            return sysFunction;
        }

        private void TuckVsNonLoopSunkenTuck(CamFunctionInfo camFunctionInfo)
        {
            // Keeps TuckDia and NonLoopSunkenTuck exclusive. Activating one deactivates the other
            // on the same system, bed and direction.
            if (MachineData!.Attrib.BaseData.NeedleSelection == NeedleSelectionType.Pin)
            {
                // not for pin machines
                return;
            }

            if (!camFunctionInfo.IsActive ||
                (camFunctionInfo.SysFunction is not SysFunction.NonLoopSunkenTuck &&
                 camFunctionInfo.SysFunction is not SysFunction.TuckDia))
            {
                return;
            }

            switch (camFunctionInfo.SysFunction)
            {
                case SysFunction.TuckDia:
                case SysFunction.NonLoopSunkenTuck:
                    // The other function's state is read from the view items through
                    // GetIsActiveInfo, not from machine data. For example, activating TuckDia on
                    // Carriage1 front right-to-left deactivates NonLoopSunkenTuck there only if
                    // that item shows active.
                    var otherCamFunctionInfo = camFunctionInfo;
                    otherCamFunctionInfo.SysFunction = camFunctionInfo.SysFunction == SysFunction.TuckDia ?
                    SysFunction.NonLoopSunkenTuck : SysFunction.TuckDia;

                    if (this.GetIsActiveInfo(otherCamFunctionInfo))
                    {
                        otherCamFunctionInfo.IsActive = false;
                        // Passing IsActive false routes through the removal branch of
                        // OnCamFunctionStateChanged, which deletes the stored function and
                        // refreshes the default rows.
                        this.OnCamFunctionStateChanged(otherCamFunctionInfo);
                    }

                    break;
                default:
                    break;
            }
        }

        private void DividedCamVsTakeSplitAndGiveToFrontNeedleBed(CamFunctionInfo camFunctionInfo)
        {
            // Keeps DividedCamDia apart from TakeSplitDia and from present to needle bed. Other
            // functions and deactivations return at once.
            if (!camFunctionInfo.IsActive ||
                (camFunctionInfo.SysFunction is not SysFunction.DividedCamDia &&
                 camFunctionInfo.SysFunction is not SysFunction.TakeSplitDia &&
                 camFunctionInfo.SysFunction is not SysFunction.PresentToNeedleBed))
            {
                return;
            }

            switch (camFunctionInfo.SysFunction)
            {
                case SysFunction.PresentToNeedleBed:
                case SysFunction.TakeSplitDia:
                    // Activating PresentToNeedleBed or TakeSplitDia deactivates DividedCamDia on
                    // the same bed and then on the opposite bed, for the same system and
                    // direction. For example, TakeSplitDia on rear left-to-right clears
                    // DividedCamDia on rear, then on front, left-to-right.
                    var dividedCamInfo = camFunctionInfo;
                    dividedCamInfo.SysFunction = SysFunction.DividedCamDia;
                    RemoveCamFunctionInfo(dividedCamInfo);

                    var oppositeNeedleBed = GetOppositeNeedleBed(dividedCamInfo.NeedleBed);
                    dividedCamInfo.NeedleBed = oppositeNeedleBed;
                    RemoveCamFunctionInfo(dividedCamInfo);
                    break;

                case SysFunction.DividedCamDia:
                    // Activating DividedCamDia clears TakeSplitDia on both beds in the same way,
                    // then both give-to-needle-bed functions.
                    var takeSplitInfo = camFunctionInfo;
                    takeSplitInfo.SysFunction = SysFunction.TakeSplitDia;
                    RemoveCamFunctionInfo(takeSplitInfo);

                    var oppositeNeedleBedTake = GetOppositeNeedleBed(takeSplitInfo.NeedleBed);
                    takeSplitInfo.NeedleBed = oppositeNeedleBedTake;
                    RemoveCamFunctionInfo(takeSplitInfo);

                    RemoveGiveToNeedleBed(camFunctionInfo);
                    break;

            }
        }

        /// <summary>
        /// Deactivates only when the view item shows the function active, so a function that is
        /// already off causes no write and no refresh.
        /// </summary>
        private void RemoveCamFunctionInfo(CamFunctionInfo camFunctionInfo)
        {
            if (this.GetIsActiveInfo(camFunctionInfo))
            {
                camFunctionInfo.IsActive = false;
                this.OnCamFunctionStateChanged(camFunctionInfo);
            }
        }

        /// <summary>
        /// Unlike RemoveCamFunctionInfo, this sends both deactivations without checking the view
        /// state, and OnCamFunctionStateChanged removes each one only if it is stored. The front
        /// bed uses PresentToNeedleBedDoubleBed and the rear bed PresentToNeedleBed, matching how
        /// activation stores them. System and direction are kept from the argument.
        /// </summary>
        private void RemoveGiveToNeedleBed(CamFunctionInfo camFunctionInfo)
        {
            camFunctionInfo.NeedleBed = NeedleBed.Front;
            camFunctionInfo.SysFunction = SysFunction.PresentToNeedleBedDoubleBed;
            camFunctionInfo.IsActive = false;
            this.OnCamFunctionStateChanged(camFunctionInfo);

            camFunctionInfo.NeedleBed = NeedleBed.Rear;
            camFunctionInfo.SysFunction = SysFunction.PresentToNeedleBed;
            this.OnCamFunctionStateChanged(camFunctionInfo);
        }

        /// <summary>
        /// Swaps front with rear and the two add needle beds with each other. Any other value comes
        /// back unchanged, so the second removal in DividedCamVsTakeSplitAndGiveToFrontNeedleBed
        /// repeats the first for such beds.
        /// </summary>
        private NeedleBed GetOppositeNeedleBed(NeedleBed needleBed)
        {
            switch (needleBed)
            {
                case NeedleBed.Front:
                    return NeedleBed.Rear;
                case NeedleBed.Rear:
                    return NeedleBed.Front;
                case NeedleBed.FrontAddNeedleBed:
                    return NeedleBed.RearAddNeedleBed;
                case NeedleBed.RearAddNeedleBed:
                    return NeedleBed.FrontAddNeedleBed;
                default:
                    return needleBed;
            }
        }

        /// <summary>
        /// Reads the active flag from the view items, not from machine data. Returns false when the
        /// system key is missing, as after Cleanup, or when the system has no item for the
        /// function. It also returns false for add needle beds and for any direction other than the
        /// two mapped ones: right-to-left reads ToLeftState and left-to-right reads ToRightState.
        /// </summary>
        private bool GetIsActiveInfo(CamFunctionInfo camFunctionInfo)
        {
            if (knittingSystems.ContainsKey(camFunctionInfo.KnittingSystem))
            {
                var systemItem = knittingSystems[camFunctionInfo.KnittingSystem];
                var camFunction = systemItem.CamFunctions.FirstOrDefault(itm => itm.SystemFunction == camFunctionInfo.SysFunction);
                if (camFunction is not null)
                {
                    switch (camFunctionInfo.NeedleBed)
                    {
                        case NeedleBed.Front:
                            switch (camFunctionInfo.CarriageDirection)
                            {
                                case CarriageDirection.RightToLeft: return camFunction.FrontState.ToLeftState.IsActive;
                                case CarriageDirection.LeftToRight: return camFunction.FrontState.ToRightState.IsActive;
                            }

                            break;
                        case NeedleBed.Rear:
                            switch (camFunctionInfo.CarriageDirection)
                            {
                                case CarriageDirection.RightToLeft: return camFunction.RearState.ToLeftState.IsActive;
                                case CarriageDirection.LeftToRight: return camFunction.RearState.ToRightState.IsActive;
                            }

                            break;
                    }
                }
            }

            return false;
        }
    }
}
