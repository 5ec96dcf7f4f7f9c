/*
 * Sets up the Kw variant of the new-pattern dialog and keeps its inputs across sessions through
 * the inter-process data store. The constructor fetches a temporary Kw pattern collection and
 * loads its template and Mc data. It then builds the project view model, restores the last dialog
 * values with LoadIpcSettings, and finally overrides some of them and checks the remembered files.
 * LoadIpcSettings and CreateSerializationElement share one XML layout: a NewProjectData root
 * holding base, comb/clamp and start elements, each with its own Version attribute.
 * SaveIpcSettings writes that element back, along with the Mc data, directory and file names, for
 * the next construction to read.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern;

/// <summary>
/// Adds Kw-specific loading, saving and file checks on top of the machine-based new-pattern model;
/// most state it reads and writes lives in inherited members, and only PatternCollectionKw is
/// declared here.
/// </summary>
[HelpTopic(HelpTopicId.NewPatternDialog)]
public class NewKwPatternDialogViewModel : NewPatternDialogMachineBasedViewModel
{
    /// <summary>
    /// Order matters: the collection must exist before its template, machine data and project view
    /// model are used, and LoadIpcSettings runs after Init and SetMachineConfiguration so the
    /// restored values are applied on top of what those calls set up.
    /// </summary>
    public NewKwPatternDialogViewModel()
        : base()
    {
        // Everything below reads from this instance through TempPatternCollection, so it has to be
        // assigned first.
        TempPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
        // Loads the template that matches the project's TableColor before the project view model
        // is built from the same project.
        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(TempPatternCollection.PatternProject.TableColor);
        // Restores the Mc data stored under the Kw V2 key; SaveIpcSettings writes the counterpart
        // with SaveMcData.
        LoadMcData(InterProcessData.GetViewModelDataNewKwPatternV2SerializeMcData());

        // Init receives a view model created from the temporary collection's PatternProject, so
        // the dialog works on that project from here on.
        TempPatternProjectDataViewModel = Factory.GetTemporaryPatternProjectViewModel(TempPatternCollection.PatternProject);
        Init(TempPatternProjectDataViewModel);

        // Points the fill action selector at the Kw filling-element folder; LoadIpcSettings later
        // selects the restored entry, or the default Kw needle action when none is restored.
        FillKnittingActionSelectorViewModel.SetFolderId(ConstantId.FillingElementKwFolderId /* other version: selectDefaultValue: true, updateIpc: false */);

        // PatternCollectionKw is set only when the collection is an IPatternCollectionKw;
        // otherwise it stays null.
        if (TempPatternCollection is IPatternCollectionKw kw)
        {
            PatternCollectionKw = kw;
        }

        // Passes the machine's clamp config and comb type to the start configuration before
        // LoadIpcSettings restores saved comb/clamp values into the same view model.
        var attrib = TempPatternCollection.MachineData.Attrib;
        StartConfigRefControlViewModel.SetMachineConfiguration(attrib.Clamp.UsedConfig, attrib.Comb.TypeId);

        LoadIpcSettings();

        // These assignments come after LoadIpcSettings, so the start element selector and
        // StartData.StartElementKeyOrId always begin as a freshly constructed UnionKeKeyOrId on
        // each new dialog.
        KnittingTechnology = KnittingTechnology.Kw;
        StartConfigRefControlViewModel.StartKnittingActionSelectorViewModel.KeyOrId = new UnionKeKeyOrId();
        StartConfigRefControlViewModel.StartData.StartElementKeyOrId = new UnionKeKeyOrId();
        SetTandemIcon(TempPatternCollection.MachineData);

        // IsEqualDalranixMachine holds the result of CompareClientDalranix on the temporary
        // machine data; IsClientMachine copies the base data flag of the same machine.
        IsEqualDalranixMachine = TempPatternCollection.MachineData.CompareClientDalranix();
        IsClientMachine = TempPatternCollection.MachineData.Attrib.BaseData.IsClientMachine;

        // A remembered setup template is stored as one path and split here into directory and file
        // name, the form SaveIpcSettings joins again with '/'. Example: a stored path ending in
        // /T/setup.xml yields file name setup.xml and a directory ending in T.
        if (InterProcessData.GetSelectedSetupTemplateFileKw() != string.Empty)
        {
            SetupTemplateDirectory = Path.GetDirectoryName(InterProcessData.GetSelectedSetupTemplateFileKw());
            SetupTemplateFileName = Path.GetFileName(InterProcessData.GetSelectedSetupTemplateFileKw());
        }

        // Falls back to the application's machine directory when no last directory has been
        // recorded; only an empty string counts as unset.
        MachineConfigurationPath = InterProcessData.GetLastDirectoryForMachineConfigurations() == string.Empty ? ApplicationSettings.Directories.MachineDirectory : InterProcessData.GetLastDirectoryForMachineConfigurations();
        // ConfigurationFileName takes the remembered configuration template name, or is empty when
        // none was stored; CheckIfFilesExist may still clear it below.
        if (InterProcessData.GetKwFileNameConfigurationTemplate() == string.Empty)
            ConfigurationFileName = string.Empty;
        else
            ConfigurationFileName = InterProcessData.GetKwFileNameConfigurationTemplate();

        // Runs after both paths are set so that names of missing files are cleared before
        // compatibility is judged; CheckIsTemplateCompatible therefore only sees names whose files
        // existed at construction.
        CheckIfFilesExist();
        IsConfigurationCompatible = CheckIsTemplateCompatible();
    }

    /// <summary>
    /// Set once in the constructor from TempPatternCollection; null if that collection is not an
    /// IPatternCollectionKw.
    /// </summary>
    public IPatternCollectionKw PatternCollectionKw { get; }

    /// <summary>
    /// Restores the last dialog values from the XML written by CreateSerializationElement. Nothing
    /// is read unless the root Version is "1"; each child group is then read only for the Version
    /// values handled below, and any other or missing version leaves that group unchanged.
    /// Attribute names are matched against BaseProperties, CombClampProperties or StartProperties,
    /// and names that do not parse are skipped. The fill action and yarn color defaults at the end
    /// apply in every case, including when nothing was stored.
    /// </summary>
    public override void LoadIpcSettings()
    {
        // Null when nothing has been saved yet, in which case only the defaults at the end of the
        // method are applied.
        var xElement = InterProcessData.GetViewModelDataNewKwPatternSerializeV2();
        if (xElement != null)
        {
            var xAttribute = xElement.Attribute("Version");
            if (xAttribute != null
                && xAttribute.Value == "1")
            {
                // Base group version 1 skips empty values, so an empty attribute leaves the
                // current value in place.
                var baseAttribute = xElement.Element(BaseElementName);
                var xAttributeVersion = baseAttribute?.Attribute("Version");
                if (xAttributeVersion != null && xAttributeVersion.Value == "1")
                {
                    foreach (var xAttributeInfo in baseAttribute.Attributes())
                    {
                        if (string.IsNullOrEmpty(xAttributeInfo.Value)) continue;
                        if (!Enum.TryParse(xAttributeInfo.Name.LocalName, out BaseProperties baseProperies)) continue;
                        switch (baseProperies)
                        {
                            case BaseProperties.PatternHeight:
                                // int.TryParse yields 0 on failure and the result is assigned
                                // anyway, so a value such as "abc" sets PatternHeightInRows to 0;
                                // width behaves the same.
                                int.TryParse(xAttributeInfo.Value, out var height);
                                PatternHeightInRows = height;
                                break;
                            case BaseProperties.PatternWidth:
                                int.TryParse(xAttributeInfo.Value, out var width);
                                PatternWidthInNeedles = width;
                                break;
                            case BaseProperties.FabricType:
                                // On failure Enum.TryParse leaves the default FabricType value,
                                // which is then assigned.
                                Enum.TryParse(xAttributeInfo.Value, out FabricType type);
                                FabricType = type;
                                break;
                            case BaseProperties.YarnColor:
                                // Color and fill action are assigned only when their TryParse
                                // succeeds, so a bad value keeps the selector's current choice.
                                if (Key16.TryParse(xAttributeInfo.Value, out var colorKey))
                                    ColorSelectionViewModel.SelectedKey = colorKey;
                                break;
                            case BaseProperties.FillKnittingAction:
                                if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var fillKae))
                                    FillKnittingActionSelectorViewModel.KeyOrId = fillKae;
                                break;
                        }
                    }
                }
                else if (xAttributeVersion != null && xAttributeVersion.Value == "2")
                {
                    foreach (var xAttributeInfo in baseAttribute.Attributes())
                    {
                        if (xAttributeInfo.Value == null) continue;
                        if (!Enum.TryParse(xAttributeInfo.Name.LocalName, out BaseProperties baseProperies)) continue;
                        switch (baseProperies)
                        {
                            case BaseProperties.PatternHeight:
                                int.TryParse(xAttributeInfo.Value, out var height);
                                PatternHeightInRows = height;
                                break;
                            case BaseProperties.PatternWidth:
                                int.TryParse(xAttributeInfo.Value, out var width);
                                PatternWidthInNeedles = width;
                                break;
                            case BaseProperties.FabricType:
                                Enum.TryParse(xAttributeInfo.Value, out FabricType type);
                                FabricType = type;
                                break;
                            case BaseProperties.YarnColor:
                                if (Key16.TryParse(xAttributeInfo.Value, out var colorKey))
                                    ColorSelectionViewModel.SelectedKey = colorKey;
                                break;
                            case BaseProperties.FillKnittingAction:
                                if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var fillKae))
                                    FillKnittingActionSelectorViewModel.KeyOrId = fillKae;
                                break;
                            // Present only in base version 2; a value that bool.TryParse rejects
                            // is ignored.
                            case BaseProperties.UnevenNeedleCount:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var unevenNeedleCount))
                                        UnevenNeedleCount = unevenNeedleCount;
                                } break;
                        }
                    }
                }

                // Comb/clamp values have one known version, 1, which is also what
                // CreateSerializationElement writes.
                var combClampAttribute = xElement.Element(CombClampElementName);
                var xAttributeCombClampVersion = combClampAttribute?.Attribute("Version");
                if (xAttributeCombClampVersion != null && xAttributeCombClampVersion.Value == "1")
                {
                    foreach (var xAttributeInfo in combClampAttribute.Attributes())
                    {
                        if (string.IsNullOrEmpty(xAttributeInfo.Value)) continue;
                        if (!Enum.TryParse(xAttributeInfo.Name.LocalName, out CombClampProperties combClampProperties)) continue;
                        switch (combClampProperties)
                        {
                            case CombClampProperties.CombUsage:
                                // Inside the switch, continue moves on to the next attribute, so a
                                // failed parse leaves that comb/clamp setting untouched.
                                if (!Enum.TryParse(xAttributeInfo.Value, out CombUsage combUsage)) continue;
                                StartConfigRefControlViewModel.CombAndClampSettingsViewModel.CombUsage = combUsage;
                                break;
                            case CombClampProperties.IsCombthreadModule:
                                if (!bool.TryParse(xAttributeInfo.Value, out var isCombthreadModule)) continue;
                                StartConfigRefControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule = isCombthreadModule;
                                break;
                            case CombClampProperties.IsClampingAtCastOff:
                                if (!bool.TryParse(xAttributeInfo.Value, out var isClampingAtCastOff)) continue;
                                StartConfigRefControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff = isClampingAtCastOff;
                                break;
                            case CombClampProperties.UseClamp:
                                if (!bool.TryParse(xAttributeInfo.Value, out var useClamp)) continue;
                                StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UseClamp = useClamp;
                                break;
                            case CombClampProperties.UsePickupAfterPressOff:
                                if (!bool.TryParse(xAttributeInfo.Value, out var usePickupAfterPressOff)) continue;
                                StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UsePickupAfterPressOff = usePickupAfterPressOff;
                                break;
                            case CombClampProperties.PickupAfterPressOffKnittingElement:
                                if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var pickupAfterPressOffKnittingElement))
                                    StartConfigRefControlViewModel.CombAndClampSettingsViewModel.PickupAfterPressOffKnittingElement = pickupAfterPressOffKnittingElement;
                                break;

                        }
                    }
                }

                // Start values come in version 1 or 2; version 2 adds the step auto-move, distance
                // mode, distance fixed value and shape narrowing settings.
                var startAttribute = xElement.Element(StartElementName);
                var xAttributeStartVersion = startAttribute?.Attribute("Version");
                if (xAttributeStartVersion != null && xAttributeStartVersion.Value == "1")
                {
                    foreach (var xAttributeInfo in startAttribute.Attributes())
                    {
                        if (string.IsNullOrEmpty(xAttributeInfo.Value)) continue;
                        if (!Enum.TryParse(xAttributeInfo.Name.LocalName, out StartProperties startProperties)) continue;
                        switch (startProperties)
                        {
                            // Attribute names follow StartProperties, which are not always the
                            // StartData property names; for example, DoublingExceedsLeft fills
                            // DoublingWidthLeft.
                            case StartProperties.DoublingKnittingElement:
                                {
                                    if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingElementKeyOrId = val;
                                }
                                break;
                            case StartProperties.DoublingExceedsLeft:
                                {
                                    // Text that is non-numeric or outside 0 to 65535 fails
                                    // ushort.TryParse and keeps the current width.
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingWidthLeft = val;
                                }
                                break;
                            case StartProperties.DoublingExceedsRight:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingWidthRight = val;
                                }
                                break;
                            case StartProperties.IsDoublingExceedsSameValueBothSides:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.IsDoublingSameValueBothSides = val;
                                }
                                break;
                            case StartProperties.InverseDoublingKnittingElement:
                                {
                                    if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingElementKeyOrId = val;
                                }
                                break;
                            case StartProperties.InverseDoublingWidthLeft:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingWidthLeft = val;
                                }
                                break;
                            case StartProperties.InverseDoublingWidthRight:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingWidthRight = val;
                                }
                                break;
                            case StartProperties.UseDoubling:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.UseDoubling = val;
                                }
                                break;
                            case StartProperties.UseInverseDoubling:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.UseInverseDoubling = val;
                                }
                                break;

                        }
                    }
                }
                else if (xAttributeStartVersion is not null && xAttributeStartVersion.Value == "2")
                {
                    foreach (var xAttributeInfo in startAttribute.Attributes())
                    {
                        if (xAttributeInfo.Value == null) continue;
                        if (!Enum.TryParse(xAttributeInfo.Name.LocalName, out StartProperties startProperties)) continue;
                        switch (startProperties)
                        {
                            case StartProperties.DoublingKnittingElement:
                                {
                                    if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingElementKeyOrId = val;
                                }
                                break;
                            case StartProperties.DoublingExceedsLeft:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingWidthLeft = val;
                                }
                                break;
                            case StartProperties.DoublingExceedsRight:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.DoublingWidthRight = val;
                                }
                                break;
                            case StartProperties.IsDoublingExceedsSameValueBothSides:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.IsDoublingSameValueBothSides = val;
                                }
                                break;
                            case StartProperties.InverseDoublingKnittingElement:
                                {
                                    if (UnionKeKeyOrId.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingElementKeyOrId = val;
                                }
                                break;
                            case StartProperties.InverseDoublingWidthLeft:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingWidthLeft = val;
                                }
                                break;
                            case StartProperties.InverseDoublingWidthRight:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.InverseDoublingWidthRight = val;
                                }
                                break;
                            case StartProperties.UseDoubling:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.UseDoubling = val;
                                }
                                break;
                            case StartProperties.UseInverseDoubling:
                                {
                                    if (bool.TryParse(xAttributeInfo.Value, out var val))
                                        StartConfigRefControlViewModel.StartData.UseInverseDoubling = val;
                                }
                                break;

                            // The step, distance and shape settings are read only in version 2, so
                            // version 1 data leaves them at their current values.
                            case StartProperties.DoublingStepAutoMoveMode:
                                {
                                    if (Enum.TryParse<StepAutoMoveMode>(xAttributeInfo.Value, out var stepAutoMoveMode))
                                        StartConfigRefControlViewModel.StartData.DoublingStepAutoMoveMode = stepAutoMoveMode;
                                } break;
                            case StartProperties.DoublingDistanceToMiddleMode:
                                {
                                    if (Enum.TryParse(xAttributeInfo.Value, out DistanceMode distanceValueMode))
                                        StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleMode = distanceValueMode;
                                } break;
                            case StartProperties.DoublingDistanceToEachOtherMode:
                                {
                                    if (Enum.TryParse(xAttributeInfo.Value, out DistanceMode distanceValueMode))
                                        StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherMode = distanceValueMode;
                                } break;
                            case StartProperties.DoublingDistanceToMiddleFixedValue:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var fixedValue))
                                        StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleFixedValue = fixedValue;
                                } break;
                            case StartProperties.DoublingDistanceToEachOtherFixedValue:
                                {
                                    if (ushort.TryParse(xAttributeInfo.Value, out var fixedValue))
                                        StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherFixedValue = fixedValue;
                                } break;
                            case StartProperties.DoublingShapeOverlapWidthNarrowing:
                                {
                                    if (Enum.TryParse(xAttributeInfo.Value, out ShapeOverlapWidthNarrowing shapeOverlapWidth))
                                        StartConfigRefControlViewModel.StartData.DoublingShapeOverlapWidthNarrowing = shapeOverlapWidth;
                                } break;
                            case StartProperties.DoublingShapeNarrowingLook:
                                {
                                    if (Enum.TryParse(xAttributeInfo.Value, out ShapeNarrowingLook shapeNarrowingLook))
                                        StartConfigRefControlViewModel.StartData.DoublingShapeNarrowingLook = shapeNarrowingLook;
                                } break;
                        }
                    }
                }
            }
        }

        // Ensures a fill action when nothing was restored or the stored one failed to parse, using
        // the default Kw needle action id.
        if (!FillKnittingActionSelectorViewModel.KeyOrId.HasValue)
            FillKnittingActionSelectorViewModel.KeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwNeedleActionId);

        // Falls back to the first color patch, and First throws if ColorPatches is empty;
        // CreateSerializationElement reads SelectedColor.Key, so a color must be set before
        // saving.
        if (ColorSelectionViewModel.SelectedColor == null)
            ColorSelectionViewModel.SelectedColor = ColorPatches.First();
    }

    /// <summary>
    /// Builds the XML that LoadIpcSettings reads back: a NewProjectData root at Version 1 holding
    /// the base group at Version 2, comb/clamp at Version 1 and start at Version 2. Attribute names
    /// come from nameof, which yields only the last identifier, so
    /// nameof(StartConfigRefControlViewModel.StartData.UseDoubling) is "UseDoubling"; each such
    /// name must equal a member of the matching properties enum, or the value is skipped on load.
    /// </summary>
    protected XElement CreateSerializationElement()
    {
        var xElementBase = new XElement(BaseElementName);
        xElementBase.SetAttributeValue("Version", 2);
        // XElement stores values as text: ints as digits, bools as true or false and enums by
        // name, all of which the TryParse calls in LoadIpcSettings accept. Keys are written in
        // their string form and read back with their own TryParse. A null value removes the
        // attribute instead of writing it.
        xElementBase.SetAttributeValue(nameof(BaseProperties.PatternHeight), PatternHeightInRows);
        xElementBase.SetAttributeValue(nameof(BaseProperties.PatternWidth), PatternWidthInNeedles);
        // nameof(FabricType) gives "FabricType", the BaseProperties name the loader expects.
        xElementBase.SetAttributeValue(nameof(FabricType), FabricType);
        // Needs a selected color; LoadIpcSettings sets one during construction.
        xElementBase.SetAttributeValue(nameof(BaseProperties.YarnColor), ColorSelectionViewModel.SelectedColor.Key);
        xElementBase.SetAttributeValue(nameof(BaseProperties.FillKnittingAction), FillKnittingActionSelectorViewModel.KeyOrId);
        xElementBase.SetAttributeValue(nameof(UnevenNeedleCount), UnevenNeedleCount);

        var combClampSettings = new XElement(CombClampElementName);
        combClampSettings.SetAttributeValue("Version", 1);
        combClampSettings.SetAttributeValue(nameof(StartConfigRefControlViewModel.CombAndClampSettingsViewModel.CombUsage), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.CombUsage);
        combClampSettings.SetAttributeValue(nameof(CombClampProperties.IsCombthreadModule), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.IsCombThreadModule);
        combClampSettings.SetAttributeValue(nameof(StartConfigRefControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.IsClampingAtCastOff);
        combClampSettings.SetAttributeValue(nameof(StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UseClamp), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UseClamp);
        combClampSettings.SetAttributeValue(nameof(StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UsePickupAfterPressOff), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.UsePickupAfterPressOff);
        combClampSettings.SetAttributeValue(nameof(StartConfigRefControlViewModel.CombAndClampSettingsViewModel.PickupAfterPressOffKnittingElement), StartConfigRefControlViewModel.CombAndClampSettingsViewModel.PickupAfterPressOffKnittingElement);

        var startValues = new XElement(StartElementName);
        // Start data is written at Version 2 so that the loader reads the full property set,
        // including the distance, step and shape values.
        startValues.SetAttributeValue("Version", 2);
        startValues.SetAttributeValue(nameof(StartProperties.DoublingKnittingElement), StartConfigRefControlViewModel.StartData.DoublingElementKeyOrId);
        // Doubling widths are stored under the StartProperties names DoublingExceedsLeft and
        // DoublingExceedsRight, not under the StartData property names.
        startValues.SetAttributeValue(nameof(StartProperties.DoublingExceedsLeft), StartConfigRefControlViewModel.StartData.DoublingWidthLeft);
        startValues.SetAttributeValue(nameof(StartProperties.DoublingExceedsRight), StartConfigRefControlViewModel.StartData.DoublingWidthRight);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.InverseDoublingWidthLeft), StartConfigRefControlViewModel.StartData.InverseDoublingWidthLeft);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.InverseDoublingWidthRight), StartConfigRefControlViewModel.StartData.InverseDoublingWidthRight);
        startValues.SetAttributeValue(nameof(StartProperties.IsDoublingExceedsSameValueBothSides), StartConfigRefControlViewModel.IsDoublingSameValueBothSides);
        startValues.SetAttributeValue(nameof(StartProperties.InverseDoublingKnittingElement), StartConfigRefControlViewModel.StartData.InverseDoublingElementKeyOrId);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.UseDoubling), StartConfigRefControlViewModel.StartData.UseDoubling);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.UseInverseDoubling), StartConfigRefControlViewModel.StartData.UseInverseDoubling);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherMode), StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherMode);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherFixedValue), StartConfigRefControlViewModel.StartData.DoublingDistanceToEachOtherFixedValue);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleMode), StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleMode);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleFixedValue), StartConfigRefControlViewModel.StartData.DoublingDistanceToMiddleFixedValue);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingStepAutoMoveMode), StartConfigRefControlViewModel.StartData.DoublingStepAutoMoveMode);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingShapeOverlapWidthNarrowing), StartConfigRefControlViewModel.StartData.DoublingShapeOverlapWidthNarrowing);
        startValues.SetAttributeValue(nameof(StartConfigRefControlViewModel.StartData.DoublingShapeNarrowingLook), StartConfigRefControlViewModel.StartData.DoublingShapeNarrowingLook);

        // Only the root's Version attribute is checked on load, not its name.
        var xElement = new XElement("NewProjectData");
        xElement.SetAttributeValue("Version", 1);
        xElement.Add(xElementBase);
        xElement.Add(combClampSettings);
        xElement.Add(startValues);
        return xElement;
    }

    /// <summary>
    /// Uses the temporary collection's machine data rather than the machineData argument, and
    /// passes true to the shared helper.
    /// </summary>
    protected override IEnumerable<YarnCarrierDescription> GetMachineDefinedYarnCarrierDescriptions(IMachineData machineData)
    {
        return YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(TempPatternCollection.MachineData, true);
    }

    /// <summary>
    /// Stores everything that the constructor and LoadIpcSettings read back: the dialog XML, the Mc
    /// data, the machine configuration directory and file name, and the setup template path.
    /// </summary>
    protected override void SaveIpcSettings()
    {
        InterProcessData.SetViewModelDataNewKwPatternSerializeV2(CreateSerializationElement());
        InterProcessData.SetViewModelDataNewKwPatternV2SerializeMcData(SaveMcData());
        InterProcessData.SetLastDirectoryForMachineConfigurations(MachineConfigurationPath);
        InterProcessData.SetKwFileNameConfigurationTemplate(ConfigurationFileName);

        // The template path is joined with '/' so the constructor can split it again with
        // Path.GetDirectoryName and Path.GetFileName; an empty file name stores an empty path,
        // which the constructor treats as no template.
        if (SetupTemplateFileName != string.Empty)
            InterProcessData.SetSelectedSetupTemplateFileKw(SetupTemplateDirectory + "/" + SetupTemplateFileName);
        else
            InterProcessData.SetSelectedSetupTemplateFileKw(string.Empty);
    }

    /// <summary>
    /// Clears remembered file names whose files no longer exist, so the dialog does not offer a
    /// missing setup template or configuration.
    /// </summary>
    private void CheckIfFilesExist()
    {
        // Checked only when a template path was stored; otherwise the constructor never set
        // SetupTemplateFileName.
        if (InterProcessData.GetSelectedSetupTemplateFileKw() != string.Empty && !File.Exists(SetupTemplateDirectory + "/" + SetupTemplateFileName))
        {
            SetupTemplateFileName = string.Empty;
        }

        // With an empty ConfigurationFileName the path ends in '/' and names a directory, which
        // File.Exists reports as false, so the name simply stays empty.
        if (!File.Exists(MachineConfigurationPath + "/" + ConfigurationFileName))
        {
            ConfigurationFileName = string.Empty;
        }
    }
}
