/*
 * Prepares and remembers the new fully fashion pattern dialog. The constructor creates a scratch
 * pattern collection, loads its template and stored machine data, builds a temporary project view
 * model and restores the last dialog settings and file choices from the inter-process data.
 * SaveIpcSettings writes the same values back. The settings travel as one XML element,
 * NewProjectData, with a versioned base section and a versioned comb/clamp section.
 * LoadIpcSettings accepts only exactly the versions SaveIpcSettings writes, so both methods must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern;

/// <summary>
/// Dialog model for a new fully fashion pattern: the sibling of <see cref="NewKwPatternDialogViewModel"/>
/// on a plain pattern collection, with the fully fashion fill folder and needle action and the
/// fully fashion keys of the inter-process data (its settings, machine data and templates). Its
/// settings are the base and comb/clamp sections of the Kw dialog's format.
/// </summary>
[HelpTopic(HelpTopicId.NewPatternDialog)]
public class NewPatternDialogViewModel : NewPatternDialogMachineBasedViewModel
{
    public NewPatternDialogViewModel()
    {
        // A fresh collection from the container serves as scratch data. Its project supplies the
        // table colour and the machine data used below.
        TempPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(TempPatternCollection.PatternProject.TableColor);
        // Machine data from an earlier run are loaded before anything below reads
        // TempPatternCollection.MachineData.
        LoadMcData(InterProcessData.GetViewModelDataNewPatternV3SerializeMcData());

        // The temporary view model is built from the scratch project and handed to Init. The
        // selectors configured next are touched only after that.
        TempPatternProjectDataViewModel = Factory.GetTemporaryPatternProjectViewModel(TempPatternCollection.PatternProject);
        Init(TempPatternProjectDataViewModel);
        FillKnittingActionSelectorViewModel.SetFolderId(ConstantId.FillingElementFolderId);

        var attrib = TempPatternCollection.MachineData.Attrib;
        // The start configuration receives the clamp configuration and comb type of the machine
        // data just loaded.
        StartConfigRefControlViewModel.SetMachineConfiguration(attrib.Clamp.UsedConfig, attrib.Comb.TypeId);

        // Technology and fabric type are fixed before LoadIpcSettings. That method stores neither,
        // so they keep these values.
        KnittingTechnology = KnittingTechnology.AllNeedles;
        FabricType = FabricType.FullyFashion;
        LoadIpcSettings();

        SetTandemIcon(TempPatternCollection.MachineData);
        // Both flags come from the loaded machine data, so they follow whatever the stored machine
        // data said.
        IsEqualDalranixMachine = TempPatternCollection.MachineData.CompareClientDalranix();
        IsClientMachine = attrib.BaseData.IsClientMachine;

        var setupTemplateFile = InterProcessData.GetSelectedSetupTemplateFileFullyFashion();
        // A remembered template that is no longer on disk is ignored, and directory and file name
        // keep their earlier values. A stored path Templates/a.xml is split into directory
        // Templates and name a.xml.
        if (!string.IsNullOrEmpty(setupTemplateFile) && File.Exists(setupTemplateFile))
        {
            SetupTemplateDirectory = Path.GetDirectoryName(setupTemplateFile);
            SetupTemplateFileName = Path.GetFileName(setupTemplateFile);
        }

        // Only an empty string falls back to the application's machine directory. Otherwise the
        // remembered directory is used.
        MachineConfigurationPath = InterProcessData.GetLastDirectoryForMachineConfigurations() == string.Empty ? ApplicationSettings.Directories.MachineDirectory : InterProcessData.GetLastDirectoryForMachineConfigurations();
        var configurationFile = InterProcessData.GetFileNameConfigurationTemplate();
        // The remembered configuration name is kept only if that file exists in the chosen
        // directory. Otherwise it is cleared.
        ConfigurationFileName = !string.IsNullOrEmpty(configurationFile) && File.Exists(Path.Combine(MachineConfigurationPath, configurationFile)) ? configurationFile : string.Empty;
        // Checked last, once the path and file name are final.
        IsConfigurationCompatible = CheckIsTemplateCompatible();
    }

    /// <summary>
    /// Reads the base (version 2) and comb/clamp (version 1) sections that
    /// <see cref="SaveIpcSettings"/> writes; sections of other versions and unknown or unparsable
    /// values are skipped. Without a fill or colour the default needle action and the first colour
    /// are taken.
    /// </summary>
    public override void LoadIpcSettings()
    {
        // With nothing stored, the element is null and the method goes straight to the defaults at
        // the end.
        var xElement = InterProcessData.GetViewModelDataNewPatternSerializeV2();
        // The outer version is compared as the exact string "1". Any other value ignores both
        // sections.
        if (xElement?.Attribute("Version")?.Value == "1")
        {
            var baseElement = xElement.Element(BaseElementName);
            if (baseElement?.Attribute("Version")?.Value == "2")
            {
                foreach (var attribute in baseElement.Attributes())
                {
                    // Attribute names are matched against the enum member names. Version and
                    // unknown names fail the parse and are skipped.
                    if (!Enum.TryParse(attribute.Name.LocalName, out BaseProperties property)) continue;
                    switch (property)
                    {
                        case BaseProperties.PatternHeight:
                            // An unparsable value leaves the current height unchanged. The same
                            // holds for every case below.
                            if (int.TryParse(attribute.Value, out var height)) PatternHeightInRows = height;
                            break;
                        case BaseProperties.PatternWidth:
                            if (int.TryParse(attribute.Value, out var width)) PatternWidthInNeedles = width;
                            break;
                        case BaseProperties.YarnColor:
                            if (Key16.TryParse(attribute.Value, out var colorKey)) ColorSelectionViewModel.SelectedKey = colorKey;
                            break;
                        case BaseProperties.FillKnittingAction:
                            if (UnionKeKeyOrId.TryParse(attribute.Value, out var fill)) FillKnittingActionSelectorViewModel.KeyOrId = fill;
                            break;
                        case BaseProperties.UnevenNeedleCount:
                            if (bool.TryParse(attribute.Value, out var uneven)) UnevenNeedleCount = uneven;
                            break;
                    }
                }
            }

            var combClampElement = xElement.Element(CombClampElementName);
            if (combClampElement?.Attribute("Version")?.Value == "1")
            {
                // Read once. It is the same settings object SaveIpcSettings reads from.
                var settings = StartConfigRefControlViewModel.CombAndClampSettingsViewModel;
                foreach (var attribute in combClampElement.Attributes())
                {
                    if (!Enum.TryParse(attribute.Name.LocalName, out CombClampProperties property)) continue;
                    switch (property)
                    {
                        case CombClampProperties.CombUsage:
                            if (Enum.TryParse(attribute.Value, out CombUsage combUsage)) settings.CombUsage = combUsage;
                            break;
                        // The stored attribute name comes from the enum member, spelled
                        // IsCombthreadModule, while the property is IsCombThreadModule. Renaming
                        // either side alone breaks the match.
                        case CombClampProperties.IsCombthreadModule:
                            if (bool.TryParse(attribute.Value, out var isCombThreadModule)) settings.IsCombThreadModule = isCombThreadModule;
                            break;
                        case CombClampProperties.IsClampingAtCastOff:
                            if (bool.TryParse(attribute.Value, out var isClampingAtCastOff)) settings.IsClampingAtCastOff = isClampingAtCastOff;
                            break;
                        case CombClampProperties.UseClamp:
                            if (bool.TryParse(attribute.Value, out var useClamp)) settings.UseClamp = useClamp;
                            break;
                        case CombClampProperties.UsePickupAfterPressOff:
                            if (bool.TryParse(attribute.Value, out var usePickup)) settings.UsePickupAfterPressOff = usePickup;
                            break;
                        case CombClampProperties.PickupAfterPressOffKnittingElement:
                            if (UnionKeKeyOrId.TryParse(attribute.Value, out var pickup)) settings.PickupAfterPressOffKnittingElement = pickup;
                            break;
                    }
                }
            }
        }

        // Also runs when nothing was stored. A missing or unparsable fill falls back to the
        // default needle action.
        if (!FillKnittingActionSelectorViewModel.KeyOrId.HasValue)
            FillKnittingActionSelectorViewModel.KeyOrId = new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId);

        // This needs ColorPatches to hold at least one entry, because First throws on an empty
        // sequence.
        if (ColorSelectionViewModel.SelectedColor == null)
            ColorSelectionViewModel.SelectedColor = ColorPatches.First();
    }

    protected override IEnumerable<YarnCarrierDescription> GetMachineDefinedYarnCarrierDescriptions(IMachineData machineData)
    {
        // The descriptions always come from the scratch collection's machine data that the
        // constructor loaded.
        return YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(TempPatternCollection.MachineData, false);
    }

    protected override void SaveIpcSettings()
    {
        var baseElement = new XElement(BaseElementName);
        // Version 2 here, and version 1 for comb/clamp and the outer element, are exactly what
        // LoadIpcSettings accepts.
        baseElement.SetAttributeValue("Version", 2);
        baseElement.SetAttributeValue(nameof(BaseProperties.PatternHeight), PatternHeightInRows);
        baseElement.SetAttributeValue(nameof(BaseProperties.PatternWidth), PatternWidthInNeedles);
        // With no colour selected the value is null. SetAttributeValue then leaves the attribute
        // out, and loading falls back to the first colour.
        baseElement.SetAttributeValue(nameof(BaseProperties.YarnColor), ColorSelectionViewModel.SelectedColor?.Key);
        // Written in its string form, which UnionKeKeyOrId.TryParse in LoadIpcSettings must be
        // able to read back.
        baseElement.SetAttributeValue(nameof(BaseProperties.FillKnittingAction), FillKnittingActionSelectorViewModel.KeyOrId);
        baseElement.SetAttributeValue(nameof(BaseProperties.UnevenNeedleCount), UnevenNeedleCount);

        var settings = StartConfigRefControlViewModel.CombAndClampSettingsViewModel;
        var combClampElement = new XElement(CombClampElementName);
        combClampElement.SetAttributeValue("Version", 1);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.CombUsage), settings.CombUsage);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.IsCombthreadModule), settings.IsCombThreadModule);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.IsClampingAtCastOff), settings.IsClampingAtCastOff);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.UseClamp), settings.UseClamp);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.UsePickupAfterPressOff), settings.UsePickupAfterPressOff);
        combClampElement.SetAttributeValue(nameof(CombClampProperties.PickupAfterPressOffKnittingElement), settings.PickupAfterPressOffKnittingElement);

        var xElement = new XElement("NewProjectData");
        xElement.SetAttributeValue("Version", 1);
        xElement.Add(baseElement);
        xElement.Add(combClampElement);
        // The XML section is stored first, then machine data, configuration directory,
        // configuration name and setup template path, the same values the constructor reads.
        InterProcessData.SetViewModelDataNewPatternSerializeV2(xElement);
        InterProcessData.SetViewModelDataNewPatternV3SerializeMcData(SaveMcData());
        InterProcessData.SetLastDirectoryForMachineConfigurations(MachineConfigurationPath);
        InterProcessData.SetFileNameConfigurationTemplate(ConfigurationFileName);
        // An empty file name stores an empty path, which the constructor's existence check then
        // skips. Otherwise directory and name are joined again into the full path.
        InterProcessData.SetSelectedSetupTemplateFileFullyFashion(SetupTemplateFileName != string.Empty ? Path.Combine(SetupTemplateDirectory, SetupTemplateFileName) : string.Empty);
    }
}
