/*
 * Runs a dialog that turns a shape collection into a pattern. It lists the collection's shapes and
 * sizes as checkable items, lets the user pick a machine and start, comb and clamp settings, and
 * exposes the checked items and settings to the caller. The constructor restores the last machine,
 * the two grouping flags and the comb and clamp settings from InterProcessData. OnOk writes the
 * comb and clamp settings back, and the machine is written back on every assignment to
 * MachineDataToBind. Each SizeToPatternItem calls UpdateCheckedFlags when toggled, which re-raises
 * the tri-state "all checked" properties and so feeds the Ok check. Machine changes go through a
 * modal selection dialog that works on a deep copy, so the bound machine is replaced only on Ok.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.Dialogs.Pattern.MachineSelection;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.ShapeToPattern
{
    [HelpTopic(HelpTopicId.ShapeToPattern)]
    public class ShapeToPatternDialogViewModel :
        DialogViewModelBase,
        ISizeToPatternDialog
    {
        /// <summary>
        /// Only the field's initial value; the constructor overwrites ProjectName with
        /// ShapeCollection.MetaData.Name straight away.
        /// </summary>
        private const string DefaultProjectName = "Noname1";
        private readonly StartConfigRefControlViewModel startConfigControlViewModel;

        /// <summary>
        /// Holds the last computed tri-state; both getters recompute it from the items on every
        /// read, so these fields are never read back.
        /// </summary>
        private bool? areAllShapesChecked;
        private bool? areAllSizesChecked;
        private IMachineData machineDataToBind;
        private string machineTypeNameWidthAnnotations;
        /// <summary>
        /// Set while the machine selection dialog is open, so a second ChangeMachineCommand
        /// execution returns at once.
        /// </summary>
        private bool isMachineChangeDialogOpen;
        private bool isTandemAvailableIconVisible;
        private bool isTandemEnabledIconVisible;
        /// <summary>
        /// Machine passed to SetTandemIcon when its tandem mode is available; it keeps its previous
        /// value for machines without tandem.
        /// </summary>
        private IMachineData machineDataAttributes;
        private bool isEqualDalranixMachine;
        private bool isClientMachine;
        private string projectName = DefaultProjectName;

        /// <summary>
        /// Order matters: the temporary project view model must exist before the start config view
        /// model, which takes it as an argument, and the machine must be bound before its clamp and
        /// comb data configure the start settings.
        /// </summary>
        public ShapeToPatternDialogViewModel(IShapeCollection shapeCollection)
        {
            ShapeCollection = shapeCollection;
            ProjectName = ShapeCollection.MetaData.Name;

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // Loads the template for the project's table color before any view model for the
            // project is created.
            templateManager.LoadSpezificTemplate(ShapeCollection.PatternProject.TableColor);

            // This view model is not kept in a repository; OnOk removes it from the factory again.
            PatternProjectDataViewModel = ViewModel.Factory.GetTemporaryPatternProjectViewModel(ShapeCollection.PatternProject);

            InitShapes();
            InitSizes();
            ChangeMachineCommand = new ActionCommand(OnChangeMachineCommandExecute);

            var machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            // Starts from a default machine; the same Init call runs again below if no stored
            // machine exists or Load reports failure, so a partly loaded machine is reset to the
            // defaults.
            machineData.Init(0xff, 8, 8, SetupType.Setup2 /* SetupType.Cylinder (other version) */, false, 0.0, true);
            // Reads back the XML that the MachineDataToBind setter stores with
            // SetShapeToPatternV2LastMachine.
            System.Xml.Linq.XElement machineSetup = InterProcessData.GetShapeToPatternV2LastMachine();
            bool lastUseGroupsForShapeKinds = InterProcessData.GetShapeToPatternLastValueForUseGroupsForShapeKinds();
            bool lastUseOrdersForSizes = InterProcessData.GetShapeToPatternLastValueForUseOrdersForSizes();

            UseGroupsForShapeKinds = lastUseGroupsForShapeKinds;
            UseOrdersForSizes = lastUseOrdersForSizes;

            // The stored XElement becomes a YElement by round-tripping through its string form
            // before Load.
            if (machineSetup == null || !machineData.Load(System.Xml.Linq.YElement.Parse(machineSetup.ToString())))
            {
                machineData.Init(0xff, 8, 8, SetupType.Setup2 /* SetupType.Cylinder (other version) */, false, 0.0, true);
            }

            // The setter also refreshes the machine name text and writes this machine straight
            // back to InterProcessData.
            MachineDataToBind = machineData;

            var startData = DependencyInjectionFactory.GetInstance<IStartData>();
            // Start, doubling and inverse doubling elements begin at their default ids; the start
            // element itself is not offered because IsStartAvailable is false.
            startData.StartElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultStartId);
            startData.DoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingId);
            startData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultInverseDoublingId);
            startConfigControlViewModel = new StartConfigRefControlViewModel(PatternProjectDataViewModel, startData) { IsStartAvailable = false };
            StartConfigControlViewModel.CombAndClampSettingsViewModel.CanChangeCombSetting = true;
            StartConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = true;
            StartConfigControlViewModel.StartKnittingActionSelectorViewModel.CanLocalizeElements = false;
            StartConfigControlViewModel.DoublingKnittingActionSelectorViewModel.CanLocalizeElements = false;
            StartConfigControlViewModel.InverseDoublingKnittingActionSelectorViewModel.CanLocalizeElements = false;
            // Aligns the comb and clamp options with the bound machine's clamp config and comb
            // type; this runs before the stored settings below, so those are applied last.
            startConfigControlViewModel.SetMachineConfiguration(machineData.Attrib.Clamp.UsedConfig, machineData.Attrib.Comb.TypeId);

            // Same format OnOk writes: "<CombUsage>,True,False,True" for CombUsage,
            // IsCombThreadModule, IsClampingAtCastOff and UseClamp.
            string settings = InterProcessData.GetShapeToPatternCombClampSettings();
            if (!string.IsNullOrEmpty(settings))
            {
                string[] fields = settings.Split(",".ToCharArray());
                // Applied only when at least four fields exist and the first parses as a
                // CombUsage; bool.Parse accepts "True" or "False" in any case and throws on other
                // text.
                if (fields.Length >= 4 && Enum.TryParse(fields[0], out CombUsage combUsage))
                {
                    startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage = combUsage;
                    startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = bool.Parse(fields[1]);
                    startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff = bool.Parse(fields[2]);
                    startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp = bool.Parse(fields[3]);
                }
            }

            // Tandem icons and the two flags below come from the machine in effect after loading.
            SetTandemIcon(machineData);

            IsEqualDalranixMachine = machineData.CompareClientDalranix();
            IsClientMachine = machineData.Attrib.BaseData.IsClientMachine;
        }

        /// <summary>
        /// Same project-kind test that InitShapes and Title use to choose the grading layout.
        /// </summary>
        public bool IsGradingShape => ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes;
        /// <summary>
        /// Plain auto-properties without change notification; the constructor sets both from the
        /// last stored values.
        /// </summary>
        public bool UseOrdersForSizes { get; set; }
        public bool UseGroupsForShapeKinds { get; set; }

        /// <summary>
        /// Tri-state select-all for shapes: true when every item is checked, false when none is,
        /// null when mixed. Setting true or false pushes that value onto every item, and setting
        /// null inverts each item.
        /// </summary>
        public bool? AreAllShapesChecked
        {
            get
            {
                areAllShapesChecked = CheckIfAllAreSelected(Shapes);
                return areAllShapesChecked;
            }
            set
            {
                areAllShapesChecked = value;
                // Each item change calls UpdateCheckedFlags, so one assignment raises
                // notifications once per item and once more below.
                UpdateAllItems(Shapes, value);
                OnAutoPropertyChanged(nameof(AreAllShapesChecked));
            }
        }

        public bool? AreAllSizesChecked
        {
            get
            {
                areAllSizesChecked = CheckIfAllAreSelected(Sizes);
                return areAllSizesChecked;
            }
            set
            {
                areAllSizesChecked = value;
                UpdateAllItems(Sizes, value);
                OnAutoPropertyChanged(nameof(AreAllSizesChecked));
            }
        }

        /// <summary>
        /// Called by each SizeToPatternItem after its construction whenever IsChecked changes, so
        /// both header checkboxes re-read their state.
        /// </summary>
        public void UpdateCheckedFlags()
        {
            OnPropertyChanged(() => AreAllShapesChecked);
            OnPropertyChanged(() => AreAllSizesChecked);
        }

        public ActionCommand ChangeMachineCommand { get; }
        /// <summary>
        /// Built from the start config view model on each read.
        /// </summary>
        public ICombAndClampData CombAndClampData => startConfigControlViewModel.GetCombAndClampData();

        public string ProjectName
        {
            get { return projectName; }
            set
            {
                if (projectName != value)
                {
                    projectName = value;
                    OnAutoPropertyChanged(nameof(ProjectName));
                }
            }
        }

        /// <summary>
        /// A new validator is built on every read; it rejects an empty name and any name containing
        /// one of the listed characters.
        /// </summary>
        public Validator ProjectNameValidator
        {
            get
            {
                var validator = new Validator();
                var checkEmptyRule = new DenyEmptyValueRule();
                validator.AddRule(checkEmptyRule);

                var bannedCharsRule = new BannedStringRule { BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°" };
                validator.AddRule(bannedCharsRule);

                return validator;
            }
        }

        public IMachineData MachineDataToBind
        {
            get => machineDataToBind;
            set
            {
                machineDataToBind = value;
                // Refreshes MachineTypeNameWidthAnnotations before the change notification.
                UpdateMachineIdentifier();

                // Serializes the machine with the latest storage schema and stores it as XML, so
                // every assignment, including the constructor's, persists the current machine.
                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();
                InterProcessData.SetShapeToPatternV2LastMachine(machineDataToBind.Save(storageSchema, new System.Xml.Linq.YElement("MachineData")).ToXElement());
                OnAutoPropertyChanged(nameof(MachineDataToBind));
            }
        }
        public string MachineTypeNameWidthAnnotations
        {
            get => machineTypeNameWidthAnnotations;
            set
            {
                if (machineTypeNameWidthAnnotations != value)
                {
                    machineTypeNameWidthAnnotations = value;
                    OnAutoPropertyChanged(nameof(MachineTypeNameWidthAnnotations));
                }
            }
        }
        public bool IsEqualDalranixMachine
        {
            get => isEqualDalranixMachine;
            set
            {
                if (IsEqualDalranixMachine != value)
                {
                    isEqualDalranixMachine = value;
                    OnAutoPropertyChanged(nameof(IsEqualDalranixMachine));
                }
            }
        }
        public bool IsClientMachine
        {
            get => isClientMachine;
            set
            {
                if (IsClientMachine != value)
                {
                    isClientMachine = value;
                    OnAutoPropertyChanged(nameof(IsClientMachine));
                }
            }
        }

        /// <summary>
        /// A new ActionCommand is created on each read, unlike ChangeMachineCommand, which is
        /// created once.
        /// </summary>
        public ActionCommand ResetMachineCommand => new(OnResetMachineCommandExecute);
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        /// <summary>
        /// Evaluated lazily on each enumeration, so it reflects the check states at that moment.
        /// </summary>
        public IEnumerable<IShapeSizeData> SelectedShapeSizes => Sizes.Where(size => size.IsChecked).Select(size => size.DataObject).Cast<IShapeSizeData>();
        /// <summary>
        /// Evaluated lazily over the current shape check states, like SelectedShapeSizes.
        /// </summary>
        public IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes => Shapes.Where(shape => shape.IsChecked).Select(shape => shape.DataObject).Cast<ITableItemRefFabricPiece>();
        public IShapeCollection ShapeCollection { get; }
        public ObservableCollection<SizeToPatternItem> Shapes { get; private set; }
        public ObservableCollection<SizeToPatternItem> Sizes { get; private set; }

        public StartConfigRefControlViewModel StartConfigControlViewModel => startConfigControlViewModel;
        /// <summary>
        /// Text chosen by project kind; OnLanguageChanged re-raises it after a language switch.
        /// </summary>
        public string Title
        {
            get
            {
                if (ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
                {
                    return Translation["GradingShapeToPatternDialog_Title"].ToString();
                }
                return Translation["LineShapeToPatternDialog_Title"].ToString();
            }
        }

        public CombUsage CombUsage => startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage;

        public bool IsTandemAvailableIconVisible
        {
            get { return isTandemAvailableIconVisible; }
            set
            {
                if (isTandemAvailableIconVisible != value)
                {
                    isTandemAvailableIconVisible = value;
                    OnAutoPropertyChanged(nameof(IsTandemAvailableIconVisible));
                }
            }
        }

        /// <summary>
        ///     Wird der Tandem Modus angezeigt.
        /// </summary>
        public bool IsTandemEnabledIconVisible
        {
            get { return isTandemEnabledIconVisible; }
            set
            {
                if (isTandemEnabledIconVisible != value)
                {
                    isTandemEnabledIconVisible = value;
                    OnAutoPropertyChanged(nameof(IsTandemEnabledIconVisible));
                }
            }
        }

        /// <summary>
        /// Set only through SetTandemIcon when the machine has tandem mode available.
        /// </summary>
        public IMachineData MachineDataAttributes => machineDataAttributes;
        /// <summary>
        /// Visible only when the bound machine names a configuration template file; SetTandemIcon
        /// re-raises this and ConfigurationFileName after each machine change.
        /// </summary>
        public bool IsConfigurationFileVisible => !string.IsNullOrEmpty(MachineDataToBind.Attrib.BaseData.FileNameConfigurationTemplate);
        /// <summary>
        /// Wrapped in brackets: a template "a.cfg" gives "[a.cfg]", and a null machine gives "[]".
        /// </summary>
        public string ConfigurationFileName => "[" + MachineDataToBind?.Attrib.BaseData.FileNameConfigurationTemplate + "]";

        public string DalranixBrandName =>
            "[" + Translation["DalranixBrandName"] + "]";

        /// <summary>
        /// This event is called if the application language has been changed.
        /// Within the called method all translations should be refreshed manually.
        /// </summary>
        public override void OnLanguageChanged()
        {
            // Base internally implements a language callback for the
            // normal translation of the DialogViewModel.
            base.OnLanguageChanged();

            // Title is computed, so it has to be re-raised explicitly after the base class
            // refreshes its translations.
            OnPropertyChanged(() => Title);
        }

        protected override bool OnOk()
        {
            // Not properly element pointer destruction because of TemporaryPatternProjectViewModel, which is not a repository.
            // Only for cleanup the link to underlying elements...
            ViewModel.Factory.RemoveViewModel(PatternProjectDataViewModel);

            // Stores the four comb and clamp values, comma-separated, in the order the constructor
            // parses them back; the enum and the booleans are written in their ToString forms.
            InterProcessData.SetShapeToPatternCombClampSettings(string.Format("{0},{1},{2},{3}",
                startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage,
                startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule,
                startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff,
                startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp));
            return true;
        }

        /// <summary>
        /// Ok is enabled only when at least one shape and at least one size are checked; while
        /// either list is still null, Ok stays disabled.
        /// </summary>
        protected override bool OnOkCommandCanExecute(object obj)
        {
            if (Shapes != null && Sizes != null)
            {
                return Shapes.Any(shape => shape.IsChecked) && Sizes.Any(size => size.IsChecked);
            }
            return false;
        }

        /// <summary>
        /// Maps item states to a tri-state. With three items and two checked it returns null; with
        /// none checked, false; with all checked, true. A null list gives false, but an empty list
        /// gives true, because neither test above the final return matches.
        /// </summary>
        private bool? CheckIfAllAreSelected(ObservableCollection<SizeToPatternItem> items)
        {
            if (items == null)
            {
                return false;
            }

            var isAnyUnchecked = items.Any(item => !item.IsChecked);
            var isAnyChecked = items.Any(item => item.IsChecked);

            if (isAnyChecked && isAnyUnchecked)
            {
                return null;
            }

            if (!isAnyChecked && isAnyUnchecked)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces Shapes with a new collection in which every item starts checked.
        /// </summary>
        private void InitShapes()
        {
            Shapes = new ObservableCollection<SizeToPatternItem>();
            if (ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
            {
                // Grading projects list the grading table's fabric pieces directly, each with its
                // translated name.
                var shapes = ShapeCollection.Grading.TableFabricPiece;
                if (shapes.Any())
                {
                    foreach (var shape in shapes)
                    {
                        Shapes.Add(new SizeToPatternItem(shape, true, this) { Description = TranslationManager.GetTextByGID(shape.Name) });
                    }
                }
            }
            else
            {
                // Line projects list the single shapes of each size, with sizes and shapes both
                // ordered by SortIndex. A piece appears once per size, and its description gets
                // the size name appended, for example "Front (M)".
                foreach (var shapeSizeData in ShapeCollection.ShapeSizes.OrderBy(itm => itm.SortIndex))
                {
                    foreach (var singleShapeData in shapeSizeData.SingleShapes.OrderBy(itm => itm.SortIndex))
                    {
                        var itm = singleShapeData.TableItemFabricPiece;
                        var description = TranslationManager.GetTextByGID(itm.Name);
                        description += " (" + shapeSizeData.Name + ")";
                        Shapes.Add(new SizeToPatternItem(itm, true, this) { Description = description });
                    }
                }
            }

            // The collection is replaced rather than cleared, so the binding has to be told about
            // the new instance and the recomputed select-all state.
            OnPropertyChanged(() => Shapes);
            OnPropertyChanged(() => AreAllShapesChecked);
        }

        /// <summary>
        /// Every size starts checked, in SortIndex order; sizes are listed for both project kinds.
        /// </summary>
        private void InitSizes()
        {
            Sizes = [];
            if (ShapeCollection.ShapeSizes.Any())
            {
                foreach (var itm in ShapeCollection.ShapeSizes.OrderBy(itm => itm.SortIndex))
                {
                    Sizes.Add(new SizeToPatternItem(itm, true, this) { Description = itm.Name });
                }
            }

            OnPropertyChanged(() => Sizes);
            OnPropertyChanged(() => AreAllSizesChecked);
        }

        private void OnChangeMachineCommandExecute()
        {
            // To prevent the dialog to be called twice when still waiting for dialog exit (MultiThreading).
            if (isMachineChangeDialogOpen)
            {
                return;
            }

            // Set before the modal dialog opens and cleared only at the end of this method.
            isMachineChangeDialogOpen = true;
            var machineSelectionModel = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();

            var machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            // Saving the bound machine and loading that into a fresh instance gives the selection
            // dialog a separate copy, so cancelling leaves MachineDataToBind untouched.
            machineData.Load(machineDataToBind.Save(storageSchema, new System.Xml.Linq.YElement("MachineData"))); // Deep copy

            machineSelectionModel.Init(PatternProjectDataViewModel, machineData, true);
            machineSelectionModel.DoModal(Dialog, true);
            // On success
            if (machineSelectionModel.ExitState == DialogExitState.Ok)
            {
                // There seem to be no machine dependent run file settings, we do an initialize of the yarn carrier table
                if (machineData.Attrib.BaseData.TableYc.Count == 0)
                {
                    var descr = YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(machineData, PatternProjectDataViewModel.ProjectKind == PatternProjectKind.LineShapes);

                    var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    templateManager.CreateItemsOfYcTable(machineData.Attrib.BaseData.TableYc, true);

                    var machineDataDependenciesService = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                    YarnCarrierDescription.SetTechnicYarnPresets(descr, machineData.Attrib.BaseData.TableYc);
                    machineDataDependenciesService.UpdateYcTableMachineDependentDataForOwnMachine(machineData);
                }
                // Assigning the copy persists it through the setter; the start config is then
                // aligned with the new clamp config and comb type.
                MachineDataToBind = machineData;
                startConfigControlViewModel.SetMachineConfiguration(machineData.Attrib.Clamp.UsedConfig, machineData.Attrib.Comb.TypeId);
            }
            // These steps run whether or not the user confirmed, and they read from the copy that
            // was passed to the selection dialog.
            machineSelectionModel.Cleanup();
            SetTandemIcon(machineData);
            IsEqualDalranixMachine = machineData.CompareClientDalranix();
            IsClientMachine = machineData.Attrib.BaseData.IsClientMachine;
            isMachineChangeDialogOpen = false;
        }

        /// <summary>
        /// Shared by both select-all setters.
        /// </summary>
        private static void UpdateAllItems(IEnumerable<SizeToPatternItem> items, bool? isChecked)
        {
            if (isChecked != null)
            {
                foreach (var item in items)
                {
                    item.IsChecked = isChecked.Value;
                }
            }
            else
            {
                foreach (var item in items)
                {
                    // Null inverts each item on its own, so a mixed selection stays mixed with
                    // every state swapped.
                    item.IsChecked = !item.IsChecked;
                }
            }
        }

        /// <summary>
        /// Falls back to a placeholder text when no machine is bound.
        /// </summary>
        private void UpdateMachineIdentifier() => MachineTypeNameWidthAnnotations = machineDataToBind != null ? machineDataToBind.Attrib.BaseData.FullName : "<MachineTypeName>";

        /// <summary>
        /// The three checks run in order. If tandem is only available, the available icon shows. If
        /// it is also enabled, the second block overrides the first and the enabled icon shows. If
        /// it is unavailable, both icons are hidden and machineDataAttributes keeps its old value.
        /// </summary>
        private void SetTandemIcon(IMachineData machineData)
        {
            // Tandem mode is available
            if (machineData.Attrib.Tandem.IsAvailable)
            {
                IsTandemAvailableIconVisible = true;
                IsTandemEnabledIconVisible = false;
                machineDataAttributes = machineData;
                OnPropertyChanged(() => MachineDataAttributes);
            }

            // Tandem mode is available and enabled
            if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled)
            {
                IsTandemAvailableIconVisible = false;
                IsTandemEnabledIconVisible = true;
                machineDataAttributes = machineData;
                OnPropertyChanged(() => MachineDataAttributes);
            }

            // Tandem mode is not available
            if (!machineData.Attrib.Tandem.IsAvailable)
            {
                IsTandemAvailableIconVisible = false;
                IsTandemEnabledIconVisible = false;
            }

            // Both configuration file properties read MachineDataToBind, so they are re-raised
            // after every machine change.
            OnPropertyChanged(() => IsConfigurationFileVisible);
            OnPropertyChanged(() => ConfigurationFileName);
        }

        private void OnResetMachineCommandExecute()
        {
            // We reload the machine data to reset configuration, hook gauge, etc...
            MachineDataToBind.Read(MachineDataToBind.Attrib.BaseData.DalranixMcId, MachineDataToBind.Attrib.Gauges.GaugeId, MachineDataToBind.Attrib.Gauges.NeedleHookGaugeId);
            // IsEqualDalranixMachine has to be refreshed
            IsEqualDalranixMachine = MachineDataToBind.CompareClientDalranix();
            // Re-reads the bound machine in place from its own id, gauge and needle hook gauge,
            // then refreshes the two flags derived from it.
            IsClientMachine = MachineDataToBind.Attrib.BaseData.IsClientMachine;
        }
    }
}
