/*
 * Backs the design-to-pattern dialog: it lists every single pattern of a temporary copy of the
 * pattern project as a checkable item, lets the user pick a machine and set comb and clamp
 * options, and exposes the results. The constructor restores the last machine and the comb and
 * clamp settings from InterProcessData. Each new machine assignment is saved back to that store at
 * once, while the comb and clamp settings are only saved in OnOk as one comma-separated string
 * that the constructor parses on the next opening. The temporary project view model is created in
 * the constructor and released through the Factory in OnOk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.Dialogs.Pattern.MachineSelection;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Extensions;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.Dialogs.Pattern.DesignToPattern;

[HelpTopic(HelpTopicId.DesignToPatternDialogViewModel)]
public class DesignToPatternDialogViewModel: DialogViewModelBase
{
    #region Constant

    private const string DefaultProjectName = "Noname1";

    #endregion Constant

    #region Readonly

    private readonly StartConfigRefControlViewModel startConfigControlViewModel;

    #endregion Readonly

    #region Constructor

    public DesignToPatternDialogViewModel(IPatternCollectionDesign patternCollection)
    {
        PatternCollection = patternCollection;
        // The project name is the file name without its extension when the collection has an
        // original file path, for example "Sock.pat" gives "Sock", and otherwise the metadata
        // name. This overwrites the "Noname1" field default.
        ProjectName = string.IsNullOrEmpty(patternCollection.MetaData.OriginalFilePath)
            ? patternCollection.MetaData.Name
            : Path.GetFileNameWithoutExtension(patternCollection.MetaData.OriginalFilePath);

        // This temporary view model feeds both the pattern list and the start configuration, and
        // OnOk hands it back to Factory.RemoveViewModel.
        TempPatternProjectDataViewModel =
            Factory.GetTemporaryPatternProjectViewModel(PatternCollection.PatternProject);


        // This step must follow the creation of TempPatternProjectDataViewModel, because the items
        // are read from its order collection.
        InitSinglePatterns();


        ChangeMachineCommand = new ActionCommand(OnChangeMachineCommandExecute);
        IMachineData machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
        // The machine starts with defaults and is then replaced by the last stored machine. When
        // nothing is stored or Load returns false, Init runs again with the same arguments, so the
        // object is back at the defaults.
        machineData.Init(255, 8, 8, SetupType.Setup2 /* SetupType.KnitCarrier (other version) */, false, 0.0, true /* wherePossible: true - other version's parameter */);
        var lastMachineData = InterProcessData.GetDesignToPatternV2LastMachine();
        if (lastMachineData == null || !machineData.Load(YElement.Parse(lastMachineData.ToString())))
        {
            machineData.Init(255, 8, 8, SetupType.Setup2 /* SetupType.KnitCarrier (other version) */, false, 0.0, true /* wherePossible: true - other version's parameter */);
        }

        // Going through the setter saves the machine straight back to InterProcessData and
        // refreshes the machine name, the configuration-file display and the tandem icons.
        MachineDataToBind = machineData;

        var startData = DependencyInjectionFactory.GetInstance<IStartData>();

        // The start, doubling and inverse-doubling elements begin at the default element ids.
        startData.StartElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultStartId);
        startData.DoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingId);
        startData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultInverseDoublingId);

        startConfigControlViewModel = new StartConfigRefControlViewModel(TempPatternProjectDataViewModel, startData)
        {
            IsStartAvailable = false
        };
        StartConfigControlViewModel.CombAndClampSettingsViewModel.CanChangeCombSetting = true;
        StartConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = true;
        StartConfigControlViewModel.StartKnittingActionSelectorViewModel.CanLocalizeElements = false;
        StartConfigControlViewModel.DoublingKnittingActionSelectorViewModel.CanLocalizeElements = false;
        StartConfigControlViewModel.InverseDoublingKnittingActionSelectorViewModel.CanLocalizeElements = false;


        // The start configuration is given the machine's clamp configuration and comb type.
        // OnChangeMachineCommandExecute repeats this step whenever a new machine is accepted.
        startConfigControlViewModel.SetMachineConfiguration(machineData.Attrib.Clamp.UsedConfig, machineData.Attrib.Comb.TypeId);

        // The stored string has the layout
        // "CombUsage,IsCombThreadModule,IsClampingAtCastOff,UseClamp" that OnOk writes. With fewer
        // than four fields, or when the first field doesn't parse as a CombUsage, none of the four
        // values are applied and the defaults set above stay. For example,
        // "<usage>,True,False,True" turns IsCombThreadModule and UseClamp on and
        // IsClampingAtCastOff off. bool.Parse throws on any field that isn't "True" or "False" in
        // any letter case.
        string combClampParameter = InterProcessData.GetDesignToPatternCombClampSettings();
        if (!string.IsNullOrEmpty(combClampParameter))
        {
            string[] combClampParameterArray = combClampParameter.Split(",".ToCharArray());
            if (combClampParameterArray.Length >= 4)
            {
                if (Enum.TryParse(combClampParameterArray[0], out CombUsage combUsage))
                {
                    startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage = combUsage;
                    startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = bool.Parse(combClampParameterArray[1]);
                    startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff = bool.Parse(combClampParameterArray[2]);
                    startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp= bool.Parse(combClampParameterArray[3]);
                }
            }
        }


    }

    #endregion Constructor

    #region Properties

    #region Public Properties

    #region ProjectNameValidator

    /// <summary>
    /// Each read builds a new validator that rejects an empty name and any name containing one of
    /// the listed characters.
    /// </summary>
    public Validator ProjectNameValidator
    {
        get
        {
            Validator validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            BannedStringRule bannedStringRule = new BannedStringRule
            {
                BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°"
            };
            validator.AddRule(bannedStringRule);
            return validator;
        }
    }
    #endregion ProjectNameValidator

    #region ChangeMachineCommand

    public ActionCommand ChangeMachineCommand { get; }

    #endregion ChangeMachineCommand

    /// <summary>
    /// Each read asks the start configuration for fresh comb and clamp data.
    /// </summary>
    public ICombAndClampData CombAndClampData => startConfigControlViewModel.GetCombAndClampData();
    public IPatternCollectionDesign PatternCollection { get; }
    public ObservableCollection<DesignToPatternItem> SinglePatternCollection { get; private set; }

    /// <summary>
    /// The query is lazy, so every enumeration reflects the current check states, in list order.
    /// </summary>
    public IEnumerable<ISinglePatternData> SelectedSinglePatterns =>
        SinglePatternCollection.Where(shape => shape.IsChecked).Select(shape => shape.DataObject).Cast<ISinglePatternData>();

    private IMachineData machineDataToBind;
    private string machineTypeNameWidthAnnotations;

    /// <summary>
    /// The setter doesn't compare values. Each assignment serializes the machine under a
    /// "MachineData" element with the latest storage schema, stores it as the last machine and
    /// raises all dependent notifications. SetTandemIcon must run after the field is set, because
    /// it reads MachineDataToBind.
    /// </summary>
    public IMachineData MachineDataToBind
    {
        get => machineDataToBind;
        set
        {
            machineDataToBind = value;
            UpdateMachineIdentifier();
            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            InterProcessData.SetDesignToPatternV2LastMachine(machineDataToBind.Save(storageSchema, new YElement("MachineData")).ToXElement());

            OnPropertyChanged(() => IsConfigurationFileVisible);
            OnPropertyChanged(() => ConfigurationFileName);
            SetTandemIcon();
            OnAutoPropertyChanged();
        }
    }

    public bool IsConfigurationFileVisible
    {
        // With no machine, or with no configuration template name, this is false.
        get => !string.IsNullOrEmpty(MachineDataToBind?.Attrib.BaseData.FileNameConfigurationTemplate);
    }

    public string ConfigurationFileName
    {
        // The template name is wrapped in brackets. Without a machine the result is "[]".
        get => "[" + MachineDataToBind?.Attrib.BaseData.FileNameConfigurationTemplate + "]";
    }

    private string projectName = DefaultProjectName;

    public string ProjectName
    {
        get => projectName;
        set
        {
            if (projectName != value)
            {
                projectName = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public IPatternProjectDataViewModel TempPatternProjectDataViewModel { get; }

    private bool isTandemAvailableIconVisible;
    public bool IsTandemAvailableIconVisible
    {
        get => isTandemAvailableIconVisible;
        set
        {
            if (isTandemAvailableIconVisible != value)
            {
                isTandemAvailableIconVisible = value;
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isTandemEnabledIconVisible;
    public bool IsTandemEnabledIconVisible
    {
        get => isTandemEnabledIconVisible;
        set
        {
            if (isTandemEnabledIconVisible != value)
            {
                isTandemEnabledIconVisible = value;
                OnAutoPropertyChanged();
            }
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
                OnAutoPropertyChanged();
            }
        }
    }


    private bool? areAllSinglePatternChecked;

    /// <summary>
    /// A tri-state: the getter recomputes from the items every time, giving true when all are
    /// checked, false when none are and null when they are mixed. The setter applies a value to
    /// every item, and null inverts each item, so [checked, unchecked] becomes [unchecked,
    /// checked].
    /// </summary>
    public bool? AreAllSinglePatternChecked
    {
        get
        {
            areAllSinglePatternChecked = CheckIfAllAreSelected(SinglePatternCollection);
            return areAllSinglePatternChecked;
        }
        set
        {
            areAllSinglePatternChecked = value;
            UpdateAllItems(SinglePatternCollection, value);
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Raising the notification makes bindings call the getter again, which recomputes the
    /// tri-state from the current items.
    /// </summary>
    public void UpdateAreAllSinglePatternChecked()
    {
        OnPropertyChanged(() => AreAllSinglePatternChecked);
    }

    public StartConfigRefControlViewModel StartConfigControlViewModel
    {
        get => startConfigControlViewModel;
    }

    public CombUsage CombUsage => startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage;

    #endregion Public Properties

    #endregion Properties

    #region Command methods

    #region OkCommand

    protected override bool OnOkCommandCanExecute(object obj)
    {
        // OK stays disabled until at least one pattern is checked, and also while the collection
        // is null.
        return SinglePatternCollection?.Any(shape => shape.IsChecked) ?? false;
    }

    protected override bool OnOk()
    {
        // Written in the same comma-separated layout that the constructor parses, so the choices
        // come back the next time the dialog opens.
        InterProcessData.SetDesignToPatternCombClampSettings(
            $"{startConfigControlViewModel.CombAndClampSettingsViewModel.CombUsage},{startConfigControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule},{startConfigControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff},{startConfigControlViewModel.CombAndClampSettingsViewModel.UseClamp}");

        Factory.RemoveViewModel(TempPatternProjectDataViewModel);
        return true;
    }

    #endregion OkCommand



    #endregion Command methods

    #region Private methods

    /// <summary>
    /// Each single pattern of each order becomes one item and starts checked. The final
    /// notification makes the header checkbox show the initial state.
    /// </summary>
    private void InitSinglePatterns()
    {
        SinglePatternCollection = new ObservableCollection<DesignToPatternItem>();

        foreach (IOrderDataViewModel orderDataViewModel in TempPatternProjectDataViewModel
                     .PatternCollectionViewModel.OrderCollection)
        {
            foreach (ISinglePatternData singlePatternData in orderDataViewModel.SinglePatterns)
            {
                SinglePatternCollection.Add(new DesignToPatternItem(singlePatternData, true, this));
            }
        }
        OnPropertyChanged(() => AreAllSinglePatternChecked);
    }

    /// <summary>
    /// A null list returns false. An empty list has neither checked nor unchecked items, so it
    /// falls through to true, the same as a fully checked list.
    /// </summary>
    private bool? CheckIfAllAreSelected(ObservableCollection<DesignToPatternItem> items)
    {
        if (items == null) return false;

        var anyUnchecked = items.Any(item => !item.IsChecked);
        var anyChecked = items.Any(item => item.IsChecked);

        if (anyChecked && anyUnchecked) return null;

        if (!anyChecked && anyUnchecked) return false;

        return true;
    }

    private void UpdateAllItems(IEnumerable<DesignToPatternItem> items, bool? isChecked)
    {
        // A concrete value is copied to every item, while null inverts each item separately.
        if (isChecked != null)

        {
            foreach (var item in items)
                item.IsChecked = (bool)isChecked;
        }
        else
        {
            foreach (var item in items)
                item.IsChecked = !item.IsChecked;
        }
    }

    /// <summary>
    /// Set while the machine selection dialog is open, so a second command execution in the
    /// meantime returns at once.
    /// </summary>
    private bool isMachineChangeDialogOpen;

    private void OnChangeMachineCommandExecute()
    {
        if (isMachineChangeDialogOpen)
        {
            return;
        }


        isMachineChangeDialogOpen = true;
        var machineSelectionDialog = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();
        // The dialog works on a copy made by saving the current machine and loading that save into
        // a new instance. The current machine stays untouched unless the user confirms.
        var machineDataNew = DependencyInjectionFactory.GetInstance<IMachineData>();
        var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        storageSchema.LoadLatestSchema();
        machineDataNew.Load(machineDataToBind.Save(storageSchema, new YElement("MachineData")));


        machineSelectionDialog.Init(TempPatternProjectDataViewModel, machineDataNew, true);
        machineSelectionDialog.DoModal(Dialog, true);
        // The copy is applied only when ExitState equals DialogExitState.Ok. All other exit
        // states discard it.
        if (machineSelectionDialog.ExitState == DialogExitState.Ok)
        {
            // When the chosen machine has an empty yarn carrier table, the table is filled: the
            // machine's predefined carrier descriptions are fetched, the table items are created,
            // the technical yarn presets are applied to them, and the machine-dependent table data
            // is updated.
            if (machineDataNew.Attrib.BaseData.TableYc.Count == 0)
            {
                IEnumerable<YarnCarrierDescription> predefinedYc =
                    YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(machineDataNew, false);
                DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(machineDataNew.Attrib.BaseData.TableYc, true);
                IMachineDataDependencies machineDataDependencies = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                YarnCarrierDescription.SetTechnicYarnPresets(predefinedYc, machineDataNew.Attrib.BaseData.TableYc);
                machineDataDependencies.UpdateYcTableMachineDependentDataForOwnMachine(machineDataNew);
            }

            // Assigning through the setter stores the copy as the last machine and refreshes the
            // display. The start configuration is then updated with the new clamp configuration
            // and comb type.
            MachineDataToBind = machineDataNew;
            startConfigControlViewModel.SetMachineConfiguration(machineDataNew.Attrib.Clamp.UsedConfig, machineDataNew.Attrib.Comb.TypeId);
        }

        // Cleanup runs and the guard is cleared after every exit state, whether the machine was
        // applied or not.
        machineSelectionDialog.Cleanup();
        isMachineChangeDialogOpen = false;
    }

    private void UpdateMachineIdentifier()
    {
        // Without a machine the placeholder "<MachineTypeName>" is shown.
        MachineTypeNameWidthAnnotations = machineDataToBind != null ? machineDataToBind.Attrib.BaseData.FullName : "<MachineTypeName>";
    }

    private void SetTandemIcon()
    {
        // The three checks give exactly one result: when tandem is unavailable, both icons are
        // hidden; when it is available but not enabled, only the available icon shows; when it is
        // available and enabled, the second check overrides the first and only the enabled icon
        // shows.
        if (MachineDataToBind.Attrib.Tandem.IsAvailable)
        {
            IsTandemAvailableIconVisible = true;
            IsTandemEnabledIconVisible = false;
        }
        if (MachineDataToBind.Attrib.Tandem.IsAvailable &&
            MachineDataToBind.Attrib.Tandem.IsEnabled)
        {
            IsTandemAvailableIconVisible = false;
            IsTandemEnabledIconVisible = true;
        }
        if (!MachineDataToBind.Attrib.Tandem.IsAvailable)
        {
            IsTandemAvailableIconVisible = false;
            IsTandemEnabledIconVisible = false;
        }
    }
    #endregion Private methods
}
