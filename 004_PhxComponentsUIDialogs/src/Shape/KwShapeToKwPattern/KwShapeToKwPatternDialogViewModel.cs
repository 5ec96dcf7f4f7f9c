/*
 * Backs a dialog in which the user picks which shapes and sizes of a shape collection go into a
 * new pattern, chooses a machine and sets start, comb and clamp options. The constructor builds
 * both checkbox lists with every item checked and restores the last machine, width, height,
 * size-order flag and comb/clamp settings from InterProcessData. When nothing was stored, or the
 * stored machine fails to load, it falls back to a machine initialised with fixed defaults. Every
 * assignment to MachineDataToBind writes the machine back to InterProcessData at once, while the
 * comb/clamp string, width and height are stored only in OnOk. The change-machine command lets the
 * user edit a copy of the current machine, swaps the copy in only on Ok, and then refreshes the
 * tandem icons and machine flags.
 */
namespace Phx.Components.UI.Dialogs.Shape.KwShapeToKwPattern
{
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
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Enums;
    using Phx.Components.UI.BasicControls.Validation;
    using Phx.Components.UI.BasicControls.Validation.Rules;
    using Phx.Components.UI.Dialogs.Pattern.MachineSelection;
    using Phx.Components.UI.Dialogs.Shape.ShapeToPattern;
    using Phx.Components.UI.VmControls.Common.StartConfig;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Translation;

    /// <summary>
    /// Implements ISizeToPatternDialog and exposes the user's choices through SelectedShapeSizes,
    /// SelectedSingleShapes, MachineDataToBind, CombAndClampData, CombUsage and the pattern width
    /// and height.
    /// </summary>
    [HelpTopic(HelpTopicId.KwShapesToKwPattern)]
    public class KwShapeToKwPatternDialogViewModel
        : DialogViewModelBase, ISizeToPatternDialog
    {
        #region Constant

        /// <summary>
        /// Initial value of projectName only; the constructor replaces it at once with the
        /// collection's metadata name.
        /// </summary>
        private const string DefaultProjectName = "Noname1";

        #endregion Constant

        #region Variables

        private readonly StartConfigRefControlViewModel startConfigControlViewModel;

        /// <summary>
        /// Cache of the last value computed or set for the shape header checkbox; the getter always
        /// recomputes it from the items, so this field never decides what is shown.
        /// </summary>
        private bool? areAllShapesChecked;

        /// <summary>
        /// Same role as areAllShapesChecked, for the size list.
        /// </summary>
        private bool? areAllSizesChecked;

        /// <summary>
        /// The current machine. Each assignment through MachineDataToBind persists it, and the
        /// machine-selection dialog works on a copy loaded from it.
        /// </summary>
        private IMachineData machineDataToBind;

        private string machineTypeNameWidthAnnotations;

        private string projectName = DefaultProjectName;

        /// <summary>
        /// Blocks re-entry into OnChangeMachineCommandExecute while the modal selection dialog is
        /// open.
        /// </summary>
        private bool isMachineChangeDialogOpen;

        private bool isTandemAvailableIconVisible;

        private bool isTandemEnabledIconVisible;

        /// <summary>
        /// Set only by SetTandemIcon when the machine supports tandem; otherwise it keeps the
        /// previous machine or stays null.
        /// </summary>
        private IMachineData machineDataAttributes;

        /// <summary>
        /// Restored in the constructor directly into the field, so no change notification is
        /// raised; OnOk writes it back.
        /// </summary>
        private int patternHeightInRows;

        /// <summary>
        /// Restored and persisted the same way as patternHeightInRows.
        /// </summary>
        private int patternWidthInNeedles;

        private bool isEqualDalranixMachine;

        private bool isClientMachine;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Order matters here: the shape and size lists need ShapeCollection, the start config view
        /// model needs PatternProjectDataViewModel, and the stored comb/clamp settings are applied
        /// only after SetMachineConfiguration has run for the loaded machine.
        /// </summary>
        public KwShapeToKwPatternDialogViewModel(IShapeCollection shapeCollection)
        {
            ShapeCollection = shapeCollection;
            // Replaces the default name with the collection's metadata name.
            ProjectName = ShapeCollection.MetaData.Name;

            // Loads the template for the project's table colour before the temporary project view
            // model is built from the same project.
            DependencyInjectionFactory.GetInstance<ITemplateManager>()
                .LoadSpezificTemplate(ShapeCollection.PatternProject.TableColor);

            // Temporary view model for the collection's project; OnOk removes it from the factory
            // again.
            PatternProjectDataViewModel =
                ViewModel.Factory.GetTemporaryPatternProjectViewModel(ShapeCollection.PatternProject);

            InitShapes();
            InitSizes();

            ChangeMachineCommand = new ActionCommand(OnChangeMachineCommandExecute);

            // Initialised with fixed defaults first, so a usable machine exists even before the
            // stored one is tried.
            IMachineData machineData = DependencyInjectionFactory.GetInstance<IMachineData>();

            machineData.Init(255, (byte)8, 8, SetupType.Setup2 /* SetupType.Kw (other version) */, false, 0d, true);

            var machineXml = InterProcessData.GetKwShapeToKwPatternLastMachine();

            var kwValueForUseOrdersforSizes = InterProcessData.GetKwShapeToKwPatternLastValueForUseOrdersForSizes();
            UseOrdersForSizes = kwValueForUseOrdersforSizes;

            patternWidthInNeedles = InterProcessData.GetKwShapeToKwPatternLastWidth();
            patternHeightInRows = InterProcessData.GetKwShapeToKwPatternLastHeight();

            // Falls back to the defaults when no machine was stored or Load returns false; the
            // stored XML is passed through its string form to build the YElement.
            if (machineXml == null || !machineData.Load(YElement.Parse(machineXml.ToString())))
            {
                machineData.Init(255, (byte)8, 8, SetupType.Setup2 /* SetupType.Kw (other version) */, false, 0d, true);
            }

            // Goes through the setter, so the name annotation is refreshed and the machine is
            // written straight back to InterProcessData.
            MachineDataToBind = machineData;

            // Start data is preset to the default start module and to the default doubling and
            // inverse doubling elements.
            IStartData startData = DependencyInjectionFactory.GetInstance<IStartData>();

            startData.StartElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwStartModule);
            startData.DoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingKwId);
            startData.InverseDoublingElementKeyOrId =
                new UnionKeKeyOrId(ConstantId.DefaultInverseDoublingKwId);

            // Start selection is switched off, while the comb, clamp and knitting action selectors
            // remain in use.
            this.startConfigControlViewModel = new StartConfigRefControlViewModel(this.PatternProjectDataViewModel, startData) { IsStartAvailable = false };

            // The comb setting is editable and starts as a thread module; a stored setting below
            // may replace that flag.
            this.StartConfigControlViewModel.CombAndClampSettingsViewModel.CanChangeCombSetting = true;
            this.StartConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = true;

            // Element localisation is switched off for all three knitting action selectors.
            this.StartConfigControlViewModel.StartKnittingActionSelectorViewModel.CanLocalizeElements = false;
            this.StartConfigControlViewModel.DoublingKnittingActionSelectorViewModel.CanLocalizeElements = false;
            this.StartConfigControlViewModel.InverseDoublingKnittingActionSelectorViewModel.CanLocalizeElements =
                false;

            this.startConfigControlViewModel.SetMachineConfiguration(
                machineData.Attrib.Clamp.UsedConfig,
                machineData.Attrib.Comb.TypeId);

            // Stored by OnOk as four comma-separated values: CombUsage, IsCombThreadModule,
            // IsClampingAtCastOff, UseClamp. For example "<usage>,True,False,True" sets the thread
            // module on, clamping at cast-off off and the clamp on. The values are applied only
            // when at least four parts exist and the first one parses as a CombUsage.
            var combClampSettings = InterProcessData.GetKwShapeToKwPatternCombClampSettings();
            if (!string.IsNullOrEmpty(combClampSettings))
            {
                var settings = combClampSettings.Split(",".ToCharArray());
                if (settings.Length >= 4 && Enum.TryParse(settings[0], out CombUsage combUsage))
                {
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage = combUsage;
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule =
                        bool.Parse(settings[1]);
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff =
                        bool.Parse(settings[2]);
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp =
                        bool.Parse(settings[3]);
                }
            }

            // The tandem icons and machine flags come from the final machine, whether it was
            // loaded or default-initialised.
            SetTandemIcon(machineData);

            this.IsEqualDalranixMachine = machineData.CompareClientDalranix();
            this.IsClientMachine = machineData.Attrib.BaseData.IsClientMachine;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// True for grading projects; InitShapes then reads the shapes from the grading table
        /// instead of the per-size shapes.
        /// </summary>
        public bool IsGradingShape
        {
            get
            {
                return this.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes;
            }
        }

        /// <summary>
        /// Restored in the constructor from InterProcessData.
        /// </summary>
        public bool UseOrdersForSizes { get; set; }

        /// <summary>
        /// Tri-state header checkbox. The getter derives its state from the items on every read,
        /// giving true, false or null for a mixed state. Setting true or false sets every item to
        /// that value, and setting null inverts each item through UpdateAllItems.
        /// </summary>
        public bool? AreAllShapesChecked
        {
            get
            {
                this.areAllShapesChecked = this.CheckIfAllAreSelected(this.Shapes);
                return this.areAllShapesChecked;
            }

            set
            {
                this.areAllShapesChecked = value;

                this.UpdateAllItems(this.Shapes, value);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Works like AreAllShapesChecked, over the size list.
        /// </summary>
        public bool? AreAllSizesChecked
        {
            get
            {
                this.areAllSizesChecked = this.CheckIfAllAreSelected(this.Sizes);
                return this.areAllSizesChecked;
            }

            set
            {
                this.areAllSizesChecked = value;

                this.UpdateAllItems(this.Sizes, value);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The header states are recomputed only when read, so this notification is what makes
        /// bindings fetch them again after a single item changes.
        /// </summary>
        public void UpdateCheckedFlags()
        {
            this.OnPropertyChanged(() => this.AreAllShapesChecked);
            this.OnPropertyChanged(() => this.AreAllSizesChecked);
        }

        public ActionCommand ChangeMachineCommand { get; }

        /// <summary>
        /// Built fresh from the start config view model on every read.
        /// </summary>
        public ICombAndClampData CombAndClampData
        {
            get
            {
                return this.startConfigControlViewModel.GetCombAndClampData();
            }
        }

        public string ProjectName
        {
            get { return this.projectName; }
            set
            {
                if (this.projectName != value)
                {
                    this.projectName = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        #region Validator

        /// <summary>
        /// A new validator is built on every read. The name must not be empty and must not contain
        /// any of the listed characters.
        /// </summary>
        public Validator ProjectNameValidator
        {
            get
            {
                Validator validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                BannedStringRule bannedStringRule = new BannedStringRule();
                bannedStringRule.BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°";

                validator.AddRule(bannedStringRule);

                return validator;
            }
        }

        #endregion Validator

        /// <summary>
        /// Every assignment refreshes the name annotation and then persists the machine to
        /// InterProcessData under the latest storage schema, even when the same instance is set
        /// again.
        /// </summary>
        public IMachineData MachineDataToBind
        {
            get
            {
                return this.machineDataToBind;
            }

            set
            {
                this.machineDataToBind = value;
                this.UpdateMachineIdentifier();

                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                storageSchema.LoadLatestSchema();

                this.InterProcessData.SetKwShapeToKwPatternLastMachine(
                   this.machineDataToBind.Save(storageSchema, new YElement("MachineData")).ToXElement());

                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Full machine name shown in the dialog; UpdateMachineIdentifier sets it.
        /// </summary>
        public string MachineTypeNameWidthAnnotations
        {
            get
            {
                return this.machineTypeNameWidthAnnotations;
            }

            set
            {
                if (this.machineTypeNameWidthAnnotations != value)
                {
                    this.machineTypeNameWidthAnnotations = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Persisted in OnOk and restored on the next construction.
        /// </summary>
        public int PatternHeightInRows
        {
            get { return this.patternHeightInRows; }
            set
            {
                if (this.patternHeightInRows != value)
                {
                    this.patternHeightInRows = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public int PatternWidthInNeedles
        {
            get { return this.patternWidthInNeedles; }
            set
            {
                if (this.patternWidthInNeedles != value)
                {
                    this.patternWidthInNeedles = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This flag and IsClientMachine are refreshed from the machine after construction, after a
        /// machine change and after a reset.
        /// </summary>
        public bool IsEqualDalranixMachine
        {
            get
            {
                return this.isEqualDalranixMachine;
            }

            set
            {
                if (this.IsEqualDalranixMachine != value)
                {
                    this.isEqualDalranixMachine = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsClientMachine
        {
            get
            {
                return this.isClientMachine;
            }

            set
            {
                if (this.IsClientMachine != value)
                {
                    this.isClientMachine = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns a new command on every read, each bound to OnResetMachineCommandExecute.
        /// </summary>
        public ActionCommand ResetMachineCommand
        {
            get
            {
                return new ActionCommand(this.OnResetMachineCommandExecute);
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Yields the IShapeSizeData wrapped by each checked entry of Sizes; the query is lazy, so
        /// it reflects the check states at the time it is enumerated.
        /// </summary>
        public IEnumerable<IShapeSizeData> SelectedShapeSizes
        {
            get
            {
                var selectedSizes = from size in this.Sizes
                                    where size.IsChecked
                                    select size.DataObject;

                return selectedSizes.Cast<IShapeSizeData>();
            }
        }

        /// <summary>
        /// Checked entries of Shapes; both branches of InitShapes wrap fabric-piece table items.
        /// </summary>
        public IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes
        {
            get
            {
                var selectedShapes = from shape in this.Shapes
                                     where shape.IsChecked
                                     select shape.DataObject;

                return selectedShapes.Cast<ITableItemRefFabricPiece>();
            }
        }

        public IShapeCollection ShapeCollection { get; }

        public ObservableCollection<SizeToPatternItem> Shapes { get; private set; }

        public ObservableCollection<SizeToPatternItem> Sizes { get; private set; }

        public StartConfigRefControlViewModel StartConfigControlViewModel
        {
            get { return this.startConfigControlViewModel; }
        }

        public CombUsage CombUsage
        {
            get { return this.startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage; }
        }

        public bool IsTandemAvailableIconVisible
        {
            get
            {
                return this.isTandemAvailableIconVisible;
            }

            set
            {
                if (this.isTandemAvailableIconVisible != value)
                {
                    this.isTandemAvailableIconVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsTandemEnabledIconVisible
        {
            get
            {
                return this.isTandemEnabledIconVisible;
            }

            set
            {
                if (this.isTandemEnabledIconVisible != value)
                {
                    this.isTandemEnabledIconVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Null until SetTandemIcon has been given a tandem-capable machine.
        /// </summary>
        public IMachineData MachineDataAttributes
        {
            get
            {
                return this.machineDataAttributes;
            }
        }

        /// <summary>
        /// Visible when the current machine names a configuration template file; SetTandemIcon
        /// raises its change notification.
        /// </summary>
        public bool IsConfigurationFileVisible
        {
            get
            {
                return !string.IsNullOrEmpty(MachineDataToBind.Attrib.BaseData.FileNameKwConfigurationTemplate);
            }
        }

        /// <summary>
        /// The template file name in square brackets; with no machine the null-conditional yields
        /// "[]".
        /// </summary>
        public string ConfigurationFileName
        {
            get
            {
                return "[" + this.MachineDataToBind?.Attrib.BaseData.FileNameKwConfigurationTemplate + "]";
            }
        }

        /// <summary>
        /// Translated brand text in square brackets.
        /// </summary>
        public string DalranixBrandName
        {
            get
            {
                return "[" + this.Translation["DalranixBrandName"] + "]";
            }
        }

        #endregion Properties

        #region Methods

        #region Overrides of DialogViewModelBase

        /// <summary>
        /// Removes the temporary project view model, then stores the comb/clamp settings, width and
        /// height for the next time the dialog opens; it always accepts.
        /// </summary>
        protected override bool OnOk()
        {
            ViewModel.Factory.RemoveViewModel(this.PatternProjectDataViewModel);

            // This format must stay in step with the parsing in the constructor: four fields in
            // this order, with CombUsage first.
            this.InterProcessData.SetKwShapeToKwPatternCombClampSettings(
                string.Format(
                    "{0},{1},{2},{3}",
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage,
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule,
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff,
                    this.startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp));

            this.InterProcessData.SetKwShapeToKwPatternLastWidth(this.PatternWidthInNeedles);
            this.InterProcessData.SetKwShapeToKwPatternLastHeight(this.PatternHeightInRows);

            return true;
        }

        /// <summary>
        /// Ok is enabled only when at least one shape and at least one size are checked; for
        /// example, all shapes checked but no sizes gives false.
        /// </summary>
        protected override bool OnOkCommandCanExecute(object obj)
        {
            if (this.Shapes != null & this.Sizes != null)
            {
                return this.Shapes.Any(shape => shape.IsChecked) && this.Sizes.Any(size => size.IsChecked);
            }

            return false;
        }

        #endregion Overrides of DialogViewModelBase

        #region AllAre-Header Checkboxes

        /// <summary>
        /// Checks if all items in the list are checked
        /// </summary>
        /// <returns>True, if all items are checked, null if not all are checked,
        /// but at least one is checked, false, if all are unchecked.
        /// </returns>
        private bool? CheckIfAllAreSelected(ObservableCollection<SizeToPatternItem> items)
        {
            // A null list counts as all unchecked.
            if (items == null)
            {
                return false;
            }

            bool isAtLeastOneUnChecked = items.Any(item => !item.IsChecked);
            bool isAtleastOneChecked = items.Any(item => item.IsChecked);

            // Example: checks [true, false] give null, [false, false] give false and [true, true]
            // give true. An empty list has neither, so it falls through to true.
            if (isAtleastOneChecked && isAtLeastOneUnChecked)
            {
                return null;
            }

            if (!isAtleastOneChecked && isAtLeastOneUnChecked)
            {
                return false;
            }

            return true;
        }

        #endregion AllAre-Header Checkboxes

        #region Init ListBoxes

        /// <summary>
        /// Every shape starts checked. Grading projects get one entry per item of the grading
        /// fabric-piece table. Other projects get one entry per single shape of each size, with
        /// both levels ordered by SortIndex and the size name appended, so a piece in size M reads
        /// "&lt;translated piece name&gt; (M)".
        /// </summary>
        private void InitShapes()
        {
            this.Shapes = new ObservableCollection<SizeToPatternItem>();

            if (this.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes)
            {
                ITableRefFabricPiece table = this.ShapeCollection.Grading.TableFabricPiece;
                // An empty grading table leaves Shapes empty.
                if (table.Any())
                {
                    foreach (ITableItemRefFabricPiece tableItemRefFabricPiece in table)
                    {
                        this.Shapes.Add(new SizeToPatternItem(tableItemRefFabricPiece, true, this) { Description = TranslationManager.GetTextByGID(tableItemRefFabricPiece.Name) });
                    }
                }
            }
            else
            {
                foreach (IShapeSizeData itm in this.ShapeCollection.ShapeSizes.OrderBy(itm => itm.SortIndex))
                {
                    foreach (ISingleShapeData singleShapeData in itm.SingleShapes.OrderBy(itm => itm.SortIndex))
                    {
                        var table = singleShapeData.TableItemFabricPiece;
                        var description = TranslationManager.GetTextByGID(table.Name);
                        description += " (" + itm.Name + ")";
                        this.Shapes.Add(new SizeToPatternItem(table, true, this)
                        {
                            Description = description,
                        });
                    }
                }
            }

            // Notification is needed because the collection is replaced, not just filled.
            this.OnPropertyChanged(() => this.Shapes);
            this.OnPropertyChanged(() => this.AreAllShapesChecked);
        }

        /// <summary>
        /// One checked entry per size, ordered by SortIndex and described by the size name.
        /// </summary>
        private void InitSizes()
        {
            this.Sizes = new ObservableCollection<SizeToPatternItem>();

            if (this.ShapeCollection.ShapeSizes.Any())
            {
                foreach (IShapeSizeData shapeSizeData in this.ShapeCollection.ShapeSizes.OrderBy(itm => itm.SortIndex))
                {
                    this.Sizes.Add(new SizeToPatternItem(shapeSizeData, true, this) { Description = shapeSizeData.Name });
                }
            }

            this.OnPropertyChanged(() => this.Sizes);
            this.OnPropertyChanged(() => this.AreAllSizesChecked);
        }

        #endregion Init ListBoxes

        #region ChangeMachine-Stuff

        /// <summary>
        /// Opens the machine-selection dialog on a copy of the current machine, made by saving it
        /// and loading the result, so MachineDataToBind is replaced only when the user confirms
        /// with Ok.
        /// </summary>
        private void OnChangeMachineCommandExecute()
        {
            if (this.isMachineChangeDialogOpen)
            {
                return;
            }

            this.isMachineChangeDialogOpen = true;

            IMachineSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();

            IMachineData machineData = DependencyInjectionFactory.GetInstance<IMachineData>();

            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            machineData.Load(this.machineDataToBind.Save(storageSchema, new YElement("MachineData")));

            dialog.Init(this.PatternProjectDataViewModel, machineData, true);

            dialog.DoModal(this.Dialog, true);

            if (dialog.ExitState == DialogExitState.Ok)
            {
                // if the machine have not yarn yc definition, we have to create a default one tu support users
                if (machineData.Attrib.BaseData.TableYc.Count == 0)
                {
                    // The descriptions are taken from the machine before its table is filled; the
                    // flag is true for Pattern and PatternKw projects.
                    IEnumerable<YarnCarrierDescription> ycDescriptionsRange =
                            YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(
                                machineData,
                                this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern
                                || this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw);

                    // Fills the empty yarn carrier table with default items, then applies the
                    // technic yarn presets and the machine-dependent data to it.
                    DependencyInjectionFactory.GetInstance<ITemplateManager>()
                        .CreateItemsOfYcTable(machineData.Attrib.BaseData.TableYc, true);

                    var machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();

                    YarnCarrierDescription.SetTechnicYarnPresets(
                            ycDescriptionsRange, machineData.Attrib.BaseData.TableYc);

                    machineDataDependencies.UpdateYcTableMachineDependentDataForOwnMachine(machineData);
                }

                // Assigning through the setter persists the new machine; the start config then
                // takes over its clamp and comb configuration.
                this.MachineDataToBind = machineData;
                this.startConfigControlViewModel.SetMachineConfiguration(
                    machineData.Attrib.Clamp.UsedConfig,
                    machineData.Attrib.Comb.TypeId);
            }

            // Cleanup, the icons and the flags run for every exit state; on cancel they are
            // computed from the copy, not from MachineDataToBind.
            dialog.Cleanup();

            SetTandemIcon(machineData);

            this.IsEqualDalranixMachine = machineData.CompareClientDalranix();
            this.IsClientMachine = machineData.Attrib.BaseData.IsClientMachine;

            // Cleared last so the command can open the dialog again.
            this.isMachineChangeDialogOpen = false;
        }

        #endregion ChangeMachine-Stuff

        #region ListItem-Stuff

        /// <summary>
        /// A concrete value sets every item to it; null inverts each item, so [true, false] becomes
        /// [false, true].
        /// </summary>
        private void UpdateAllItems(IEnumerable<SizeToPatternItem> items, bool? isChecked)
        {
            if (isChecked != null)
            {
                foreach (SizeToPatternItem itm in items)
                {
                    itm.IsChecked = (bool)isChecked;
                }
            }
            else
            {
                foreach (SizeToPatternItem itm in items)
                {
                    itm.IsChecked = !itm.IsChecked;
                }
            }
        }

        #endregion ListItem-Stuff

        #region MachineId - Stuff

        private void UpdateMachineIdentifier()
        {

            // Shows placeholder text when no machine is set.
            this.MachineTypeNameWidthAnnotations = this.machineDataToBind != null ? this.machineDataToBind.Attrib.BaseData.FullName : "<MachineTypeName>";
        }

        #endregion MachineId - Stuff

        #region Set Tandem Icon Visibility

        /// <summary>
        /// Three cases: without tandem both icons are hidden; with tandem available but not
        /// enabled, only the available icon shows; with tandem available and enabled, the second
        /// block overrides the first and only the enabled icon shows. The configuration file
        /// properties are refreshed in every case.
        /// </summary>
        private void SetTandemIcon(IMachineData machineData)
        {
            if (machineData.Attrib.Tandem.IsAvailable)
            {
                this.IsTandemAvailableIconVisible = true;
                this.IsTandemEnabledIconVisible = false;
                this.machineDataAttributes = machineData;
                this.OnPropertyChanged(() => this.MachineDataAttributes);
            }

            if (machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled == true)
            {
                this.IsTandemAvailableIconVisible = false;
                this.IsTandemEnabledIconVisible = true;
                this.machineDataAttributes = machineData;
                this.OnPropertyChanged(() => this.MachineDataAttributes);
            }

            if (!machineData.Attrib.Tandem.IsAvailable)
            {
                this.IsTandemAvailableIconVisible = false;
                this.IsTandemEnabledIconVisible = false;
            }

            this.OnPropertyChanged(() => this.IsConfigurationFileVisible);
            this.OnPropertyChanged(() => this.ConfigurationFileName);
        }

        #endregion Set Tandem Icon Visibility

        #region Button

        /// <summary>
        /// Re-reads the current machine in place from its own machine id and gauge ids, then
        /// refreshes the two flags. The setter is not used, so nothing is persisted and the name
        /// annotation stays as it was.
        /// </summary>
        private void OnResetMachineCommandExecute()
        {
            this.MachineDataToBind.Read(
                this.MachineDataToBind.Attrib.BaseData.DalranixMcId,
                this.MachineDataToBind.Attrib.Gauges.GaugeId,
                this.MachineDataToBind.Attrib.Gauges.NeedleHookGaugeId);

            this.IsEqualDalranixMachine = this.MachineDataToBind.CompareClientDalranix();
            this.IsClientMachine = this.MachineDataToBind.Attrib.BaseData.IsClientMachine;
        }

        #endregion Button

        #endregion Methods
    }
}
