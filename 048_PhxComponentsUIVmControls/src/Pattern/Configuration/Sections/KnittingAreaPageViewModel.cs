/*
 * Backs the knitting-area tab of the configuration dialog, covering protection rows, SEN settings,
 * multi-part knitting and shape-part options. Most values live in regionized configuration items
 * created in InitRegionizedConfigurationItems and exposed as typed properties. SEN distance and
 * SEN count are read and written directly on the collection's PatternConfiguration instead. Three
 * knitting-action selectors and two color selectors mirror ConfigurationData fields both ways:
 * their change events write into the data, and UpdateAfterConfigurationChanged and
 * UpdateConfiguration push data back into them. Needle distances are also offered in inches using
 * the gauge density, and machine, gauge, comb and clamp changes re-announce those values and reset
 * the distance modes.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

/// <summary>
/// View model for knitting area page.
/// </summary>
[HelpTopic(HelpTopicId.ConfigurationKnittingArea)]
public class KnittingAreaPageViewModel : SectionViewModelBase, IEventAggregatorConsumer<MachineChangedMessage>
{
    /// <summary>
    /// Open states of the page's expanders, backing the IsXxxExpanded properties. LoadUiSettings
    /// may overwrite them directly, and SaveUiSettings persists them.
    /// </summary>
    private bool isProtectionRowsExpanded;
    private bool isSenExpanded;
    private bool isMultiPartKnittingExpanded;
    private bool isShapePartsExpanded;
    private bool isStartPosSen1Expanded;
    private bool isKwPatternOptionExpanded;
    /// <summary>
    /// Left null here, so the collection getters fill them on first read. The combo items
    /// come only from the Initialize methods.
    /// </summary>
    private List<ComboItem<MultiFabricPieceDistanceMode>>? multiFabricPieceDistanceModeCollection;
    private List<ComboItem<KwShapeCuttingOutKind>>? kwShapeCuttingOutKindCollection;

    /// <summary>
    /// Initializes a new instance of the <see cref="KnittingAreaPageViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="initialConfig">The initial configuration data.</param>
    public KnittingAreaPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
        : base(parentViewModel, initialConfig)
    {
        // Both color selectors get identical settings: yarn, magazine, yarn-carrier and technical
        // colors are offered, while the empty color and the button-area grid are hidden.
        ProtectionRowColorSelectionViewModel = new ColorSelectionViewModel
        {
            ShowYarnColor = true,
            ShowMagazineColor = true,
            ShowYarnCarrierColor = true,
            ShowTechnicalColor = true,
            ShowEmptyColorAsText = false,
            ShowEmptyColor = false,
            ShowButtonAreaGrid = false,
        };
        ProtectionRow2ColorSelectionViewModel = new ColorSelectionViewModel
        {
            ShowYarnColor = true,
            ShowMagazineColor = true,
            ShowYarnCarrierColor = true,
            ShowTechnicalColor = true,
            ShowEmptyColorAsText = false,
            ShowEmptyColor = false,
            ShowButtonAreaGrid = false,
        };
        // Only the SEN group starts collapsed. Values read later by LoadUiSettings replace these
        // defaults.
        this.isProtectionRowsExpanded = true;
        this.isSenExpanded = false;
        this.isMultiPartKnittingExpanded = true;
        this.isStartPosSen1Expanded = true;
        this.isShapePartsExpanded = true;
        this.isKwPatternOptionExpanded = true;
        // All three action selectors work against the same project data view model. Their sub-type
        // filters, folders and current values are applied later by UpdateOrInitializeKeSelectors.
        this.ProtectionRowKnotKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel);
        this.ProtectionRowWithCombKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel);
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel);

        // Init runs before SelectedKey is assigned. The SelectedColorChanged handler is attached
        // only after that, so the initial key taken from ConfigurationData never travels back
        // through SelectedProtectionRowColorChanged.
        this.ProtectionRowColorSelectionViewModel.Init(this.PatternCollectionViewModel.PatternProjectDataViewModel);
        this.ProtectionRowColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColorKey;
        this.ProtectionRowColorSelectionViewModel.SelectedColorChanged += this.SelectedProtectionRowColorChanged;
        // A one-element list, for bindings that expect a collection of selectors rather than a
        // single one.
        this.ProtectionRowColorSelectionList = new List<ColorSelectionViewModel> { this.ProtectionRowColorSelectionViewModel };

        // Same order as for the first color: init, load ProtectionRowColor2Key, then attach the
        // handler, so the initial load does not write back.
        this.ProtectionRow2ColorSelectionViewModel.Init(this.PatternCollectionViewModel.PatternProjectDataViewModel);
        this.ProtectionRow2ColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColor2Key;
        this.ProtectionRow2ColorSelectionViewModel.SelectedColorChanged += this.SelectedProtectionRow2ColorChanged;
        this.ProtectionRow2ColorSelectionList = new List<ColorSelectionViewModel> { this.ProtectionRow2ColorSelectionViewModel };

        // The regionized items must exist before any typed property below reads
        // RegionizedConfigurations. The override is sealed, so this constructor call cannot reach
        // a further override in a derived class.
        this.InitRegionizedConfigurationItems();

        // These handlers are attached before UpdateOrInitializeKeSelectors assigns KeyOrId. If
        // that assignment raises SelectionChanged, the handlers find the same value already in
        // ConfigurationData and write nothing.
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.SelectionChanged += this.ProtectionRowWithCombKeChanged;
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.SelectionChanged += this.ProtectionRowWithoutCombKeChanged;
        this.ProtectionRowKnotKnittingActionSelectorViewModel.SelectionChanged += this.ProtectionRowKnotKeChanged;
        // Comb and clamp changes can come from the collection configuration or from any
        // single-pattern configuration, so the same handler listens to each of them.
        this.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += this.ConfigurationDataViewModelOnConfigurationChanged;
        // OnSinglePatternCollectionChanged covers patterns added or removed later. The loop below
        // covers patterns already present, so each current pattern gets exactly one subscription.
        this.PatternCollectionViewModel.AllSinglePatternCollection.AddCollectionChanged(this.OnSinglePatternCollectionChanged);
        foreach (var singlePatternDataViewModel in this.PatternCollectionViewModel.AllSinglePatternCollection)
        {
            singlePatternDataViewModel.ConfigurationDataViewModel.ConfigurationChanged += this.ConfigurationDataViewModelOnConfigurationChanged;
        }

        // Loads each selector's filters and its current action from ConfigurationData now that the
        // handlers are in place.
        this.UpdateOrInitializeKeSelectors();
        // Registers this page for MachineChangedMessage, which Handle processes. Cleanup
        // unregisters it.
        EventAggregator.Subscribe(this);

        // Gauge changes alter Density, which every inch conversion and inch maximum below divides
        // or multiplies by.
        this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.AttributeChanged += this.MachineGaugesViewModelOnAttributeChanged;
    }

    /// <summary>
    /// Gets the name of the tab.
    /// </summary>
    public override ResourceString TabName
    {
        get { return this.Translation["KnitAreaDiaConfigTab"]; }
    }

    /// <summary>
    /// Gets the ConfigurationSectionInfoViewModel.
    /// </summary>
    public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel
    {
        // Looks up the section info under the same resource key that TabName uses.
        get { return this.RegionizedConfigurations.GetSectionViewModel(ConfigurationSection.KnittingArea, "KnitAreaDiaConfigTab"); }
    }

    /// <summary>
    /// Gets the selected color for ColorSelectionViewModel.
    /// </summary>
    public ColorSelectionViewModel ProtectionRowColorSelectionViewModel { get; }

    /// <summary>
    /// Gets the second selected color for ColorSelectionViewModel.
    /// </summary>
    public ColorSelectionViewModel ProtectionRow2ColorSelectionViewModel { get; }

    /// <summary>
    /// Gets the selected color for ComboButtonSelectColorViewModel.
    /// </summary>
    public IList<ColorSelectionViewModel> ProtectionRowColorSelectionList { get; }

    /// <summary>
    /// Gets the second selected color for ComboButtonSelectColorViewModel.
    /// </summary>
    public IList<ColorSelectionViewModel> ProtectionRow2ColorSelectionList { get; }

    /// <summary>
    /// Gets or sets a value indicating whether kw pattern option is expanded.
    /// </summary>
    public bool IsKwPatternOptionExpanded
    {
        get
        {
            return this.isKwPatternOptionExpanded;
        }

        // Writes and notifies only on a real change. The other expander flags use the same guard.
        set
        {
            if (this.IsKwPatternOptionExpanded != value)
            {
                this.isKwPatternOptionExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether protection rows is expanded.
    /// </summary>
    public bool IsProtectionRowsExpanded
    {
        get
        {
            return this.isProtectionRowsExpanded;
        }

        set
        {
            if (this.IsProtectionRowsExpanded != value)
            {
                this.isProtectionRowsExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether sen is expanded.
    /// </summary>
    public bool IsSenExpanded
    {
        get
        {
            return this.isSenExpanded;
        }

        set
        {
            if (this.IsSenExpanded != value)
            {
                this.isSenExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether neither the clamp nor the tandem comb is used.
    /// </summary>
    public bool NotCCCAndNotTandem => !this.PatternProject.PatternCollection.PatternConfiguration.UseClamp && true /* other version: this.PatternProject.PatternCollection.PatternConfiguration.CombUsage != CombUsage.Tandem (no such comb usage here) */;

    /// <summary>
    /// Gets or sets a value indicating whether multi part knitting.
    /// </summary>
    public bool IsMultiPartKnittingExpanded
    {
        get
        {
            return this.isMultiPartKnittingExpanded;
        }

        set
        {
            if (this.isMultiPartKnittingExpanded != value)
            {
                this.isMultiPartKnittingExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether shape parts are expanded.
    /// </summary>
    public bool IsShapePartsExpanded
    {
        get
        {
            return this.isShapePartsExpanded;
        }

        set
        {
            if (this.isShapePartsExpanded != value)
            {
                this.isShapePartsExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether start pos sen is expanded.
    /// </summary>
    public bool IsStartPosSen1Expanded
    {
        get
        {
            return this.isStartPosSen1Expanded;
        }

        set
        {
            if (this.IsStartPosSen1Expanded != value)
            {
                this.isStartPosSen1Expanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the protection row knot action.
    /// </summary>
    public IRegionizedConfigurationItemViewModel ProtectionRowKnotKe => this.RegionizedConfigurations.ProtectionRowKnotKe;

    /// <summary>
    /// Gets the protection row knot action selector.
    /// </summary>
    public KnittingActionSelectorViewModel ProtectionRowKnotKnittingActionSelectorViewModel { get; }

    /// <summary>
    /// Gets the protection row change if comb action.
    /// </summary>
    public IRegionizedConfigurationItemViewModel ProtectionRowWithCombKe => this.RegionizedConfigurations.ProtectionRowWithCombKe;

    /// <summary>
    /// Gets the protection row change if comb action.
    /// </summary>
    public KnittingActionSelectorViewModel ProtectionRowWithCombKnittingActionSelectorViewModel { get; }

    /// <summary>
    /// Gets the protection row change if no comb action.
    /// </summary>
    public IRegionizedConfigurationItemViewModel ProtectionRowWithoutCombKe => this.RegionizedConfigurations.ProtectionRowWithoutCombKe;

    /// <summary>
    /// Gets the protection row change if no comb action.
    /// </summary>
    public KnittingActionSelectorViewModel ProtectionRowWithoutCombKnittingActionSelectorViewModel { get; }

    /// <summary>
    /// Gets or sets SEN 1 start at needle.
    /// </summary>
    public uint Sen1StartAtNeedle
    {
        // ConfigurationData keeps a zero-based needle index, while the page shows one-based
        // numbers: index 0 reads as needle 1, and index 4 reads as needle 5.
        get
        {
            return this.ConfigurationData.Sen1StartAtNeedleIndex + 1;
        }

        set
        {
            if (this.Sen1StartAtNeedle != value)
            {
                // Converts back to zero-based, so entering 5 stores index 4. Entering 0 also
                // stores index 0, which then reads back as 1.
                var index = value > 0 ? value - 1 : value;
                this.ConfigurationData.Sen1StartAtNeedleIndex = index;
                // Entering an explicit needle always sets the start position to that needle, whatever
                // was chosen before. The item may be absent, which is why it is checked for null.
                if (this.Sen1StartPosition != null)
                {
                    this.Sen1StartPosition.Value = global::Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtNeedle;
                }

                // Notifies for this entry. UpdateAfterConfigurationChanged also re-announces it
                // whenever a Sen1StartAtNeedleIndex change is reported.
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the SEN 1 start position.
    /// </summary>
    public RegionizedConfigurationItemViewModel<Sen1StartPosition> Sen1StartPosition => (RegionizedConfigurationItemViewModel<Sen1StartPosition>?)this.RegionizedConfigurations.Sen1StartPosition;

    /// <summary>
    /// Gets the collection of the available SEN numbers.
    /// </summary>
    public IList<byte> SenCollection
    {
        // Builds a new list with the fixed choices 1 to 4 on every read.
        get { return new List<byte> { 1, 2, 3, 4 }; }
    }

    /// <summary>
    /// Gets or sets distance between SENs.
    /// </summary>
    public uint SenDistance
    {
        // SEN distance and SEN count bypass the regionized items and go straight to the
        // collection's PatternConfiguration. UpdateAfterConfigurationChanged re-announces both
        // when their properties are reported.
        get { return this.PatternProject.PatternCollection.PatternConfiguration.SenDistance; }

        set
        {
            if (this.PatternProject.PatternCollection.PatternConfiguration.SenDistance != value)
            {
                this.PatternProject.PatternCollection.PatternConfiguration.SenDistance = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets how the number of sen is set.
    /// </summary>
    public byte SensUsed
    {
        get { return this.PatternProject.PatternCollection.PatternConfiguration.SensUsed; }

        set
        {
            if (this.PatternProject.PatternCollection.PatternConfiguration.SensUsed != value)
            {
                this.PatternProject.PatternCollection.PatternConfiguration.SensUsed = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets stitch reduction by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<bool> IsMultiFabricPiecesActive => (RegionizedConfigurationItemViewModel<bool>?)this.RegionizedConfigurations.IsMultiFabricPiecesActive;

    /// <summary>
    /// Gets number of repeats by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ushort> MultiFabricPiecesNumberOfRepeats => (RegionizedConfigurationItemViewModel<ushort>?)this.RegionizedConfigurations.MultiFabricPiecesNumberOfRepeats;

    /// <summary>
    /// Gets distance from middle needle for each repetition by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ushort> MultiFabricPiecesDistanceFromMiddleNeedles => (RegionizedConfigurationItemViewModel<ushort>?)this.RegionizedConfigurations.MultiFabricPiecesDistanceFromMiddleNeedles;

    /// <summary>
    /// Gets distance between two adjacent needle beds for each repetition by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ushort> MultiFabricPiecesDistanceBetweenBordersNeedles => (RegionizedConfigurationItemViewModel<ushort>?)this.RegionizedConfigurations.MultiFabricPiecesDistanceBetweenBordersNeedles;

    /// <summary>
    /// Gets distance from middle needle for each repetition by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ushort> MultiFabricPiecesByDesignDistanceFromMiddleNeedles => (RegionizedConfigurationItemViewModel<ushort>?)this.RegionizedConfigurations.MultiFabricPiecesByDesignDistanceFromMiddleNeedles;

    /// <summary>
    /// Gets distance between two adjacent needle beds for each repetition by clock row.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ushort> MultiFabricPiecesByDesignDistanceBetweenBordersNeedles => (RegionizedConfigurationItemViewModel<ushort>?)this.RegionizedConfigurations.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles;

    /// <summary>
    /// Gets distance between sleeve and body.
    /// </summary>
    public RegionizedConfigurationItemViewModel<byte> KwDistanceBetweenSleeveBody => (RegionizedConfigurationItemViewModel<byte>?)this.RegionizedConfigurations.KwDistanceSleeveBody;

    /// <summary>
    /// Gets the protection row.
    /// </summary>
    public RegionizedConfigurationItemViewModel ProtectionRowVm => this.RegionizedConfigurations.ProtectionRow;

    /// <summary>
    /// Gets the second protection row.
    /// </summary>
    public RegionizedConfigurationItemViewModel ProtectionRow2Vm => this.RegionizedConfigurations.ProtectionRow2;

    /// <summary>
    /// Gets protection row color mode.
    /// </summary>
    public RegionizedConfigurationItemViewModel<ProtectionRowColorModeKind> ProtectionRowColorMode
    {
        // Uses a direct cast rather than the as-style nullable casts above, so an item of another
        // type throws InvalidCastException instead of yielding null.
        get { return (RegionizedConfigurationItemViewModel<ProtectionRowColorModeKind>)this.RegionizedConfigurations.ProtectionRowColorMode; }
    }

    /// <summary>
    /// Gets the second protection row color key.
    /// </summary>
    public RegionizedConfigurationItemViewModel<Key16> ProtectionRowColor2KeyVm
    {
        get { return (RegionizedConfigurationItemViewModel<Key16>)this.RegionizedConfigurations.ProtectionRowColorKey2; }
    }

    /// <summary>
    /// Gets protection row color key.
    /// </summary>
    public RegionizedConfigurationItemViewModel<Key16> ProtectionRowColorKeyVm
    {
        get { return (RegionizedConfigurationItemViewModel<Key16>)this.RegionizedConfigurations.ProtectionRowColorKey; }
    }

    /// <summary>
    /// Gets the bool if protection row is used.
    /// </summary>
    public RegionizedConfigurationItemViewModel<bool> ProtectionRowUsedVm
    {
        get { return (RegionizedConfigurationItemViewModel<bool>?)this.RegionizedConfigurations.UseProtectionRow; }
    }

    /// <summary>
    /// Gets max. number of repeats by clock row.
    /// </summary>
    public ushort MultiFabricPiecesNumberOfRepeatsMaxValue
    {
        get
        {
            // Checked in order, and the first match wins. The tandem-async limit applies when the
            // machine type name contains the shown text and the comb page has the comb in use. The
            // standard limit applies when the security right is granted. Otherwise the cap is 2.
            if (this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.TypeName.Contains("822") && this.ParentViewModel.CombClampPageViewModel.UseComb)
            {
                return ValueRanges.ConfigurationData_MultiFabricPiecesNumberOfRepeats_TandemAsyncMc_MaxValue;
            }

            // Reached only if the machine-name and comb test failed.
            if (AccessSecurity.IsRightGranted(SecurityRights.BanalStitchReductionBedAccessTrxStitchRedDistFromMiddleNeedlesRule) || false /* other version: this.PatternProject.ProjectKind == PatternProjectKind.Cps5P (no such project kind here) */)
            {
                return ValueRanges.ConfigurationData_MultiFabricPiecesNumberOfRepeats_StandardMc_MaxValue;
            }

            // Fallback cap when neither condition holds.
            return 2;
        }
    }

    /// <summary>
    /// Gets whether the 8.22 comb is used.
    /// </summary>
    public bool Is822Comb
    {
        get
        {
            // True only when the tandem machine option is enabled and the comb page has the comb
            // in use. The machine type name is not consulted here. Handle and
            // ConfigurationDataViewModelOnConfigurationChanged both choose the distance modes from
            // this value.
            if (this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsEnabled
                && this.ParentViewModel.CombClampPageViewModel.UseComb)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets or sets distance from middle needle for each repetition [Inch] by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceFromMiddleInch
    {
        get
        {
            var density = this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density;
            // Converts the stored needle count to inches by dividing by the gauge density. With
            // density 14, a value of 28 needles reads as 2.0.
            return this.MultiFabricPiecesDistanceFromMiddleNeedles.Value / density;
        }

        set
        {
            // Skips the write when the inch value is unchanged, so a binding echo does not round
            // and rewrite the needle count.
            if (this.MultiFabricPiecesDistanceFromMiddleInch != value)
            {
                // Convert.ToUInt16 rounds to the nearest whole needle (ties to even) and throws
                // OverflowException outside 0 to 65535.
                var densityValue = Convert.ToUInt16(value * this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density);
                if (densityValue < 1)
                {
                    // A rounded result of 0 becomes 1 needle. For example, 0.02 inch at density 14
                    // gives 0.28, which rounds to 0 and is stored as 1.
                    densityValue = 1;
                }
                else if (densityValue == this.MultiFabricPiecesDistanceFromMiddleNeedles.Value && value > this.MultiFabricPiecesDistanceFromMiddleInch)
                {
                    // The inch value went up but rounding landed back on the current count. For
                    // example, 2.0 inch (28 needles at density 14) changed to 2.03 gives 28.42,
                    // which rounds to 28. One needle is added so the step is not lost, and 29 is
                    // stored.
                    densityValue += 1;
                }
                else if (densityValue == this.MultiFabricPiecesDistanceFromMiddleNeedles.Value && value < this.MultiFabricPiecesDistanceFromMiddleInch && densityValue > 1)
                {
                    // Mirror case downward: 1.97 gives 27.58, which rounds to 28 and is stored as
                    // 27. A count of 1 is never lowered here.
                    densityValue -= 1;
                }

                // Writes only the needle item. The inch view is re-announced when
                // UpdateAfterConfigurationChanged receives the matching needles property.
                this.MultiFabricPiecesDistanceFromMiddleNeedles.Value = densityValue;
            }
        }
    }

    /// <summary>
    /// Gets distance from middle needle for each repetition max value by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceFromMiddleInchMaxValue
    {
        // The upper bound is density times 60, e.g. 840 at density 14. It is re-announced on
        // machine and gauge changes because it follows the density.
        get { return this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density * 60; }
    }

    /// <summary>
    /// Gets distance from middle needle for each repetition min. value by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceFromMiddleInchMinValue
    {
        // Fixed lower bound of 1, independent of the density.
        get { return 1; }
    }

    /// <summary>
    /// Gets or sets distance between two adjacent needle beds for each repetition [Inch] by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceBetweenBordersInch
    {
        get
        {
            var density = this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density;
            return this.MultiFabricPiecesDistanceBetweenBordersNeedles.Value / density;
        }

        set
        {
            if (this.MultiFabricPiecesDistanceBetweenBordersInch != value)
            {
                // Same rounding, clamping and one-needle stepping as
                // MultiFabricPiecesDistanceFromMiddleInch, applied to the between-borders needle
                // item.
                var densityValue = Convert.ToUInt16(value * this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density);
                if (densityValue < 1)
                {
                    densityValue = 1;
                }
                else if (densityValue == this.MultiFabricPiecesDistanceBetweenBordersNeedles.Value && value > this.MultiFabricPiecesDistanceBetweenBordersInch)
                {
                    densityValue += 1;
                }
                else if (densityValue == this.MultiFabricPiecesDistanceBetweenBordersNeedles.Value && value < this.MultiFabricPiecesDistanceBetweenBordersInch && densityValue > 1)
                {
                    densityValue -= 1;
                }

                // Becomes visible through the MultiFabricPiecesDistanceBetweenBordersNeedles case
                // in UpdateAfterConfigurationChanged.
                this.MultiFabricPiecesDistanceBetweenBordersNeedles.Value = densityValue;
            }
        }
    }

    /// <summary>
    /// Gets distance between two adjacent needle beds for each repetition min. value by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceBetweenBordersInchMinValue
    {
        get { return 1; }
    }

    /// <summary>
    /// Gets distance between two adjacent needle beds for each repetition max value by clock row.
    /// </summary>
    public double MultiFabricPiecesDistanceBetweenBordersInchMaxValue
    {
        // The upper bound is density times 10, e.g. 140 at density 14.
        get { return this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density * 10; }
    }

    /// <summary>
    /// Gets or sets distance from middle needle by design for each repetition [Inch] by clock row.
    /// </summary>
    public double MultiFabricPiecesByDesignDistanceFromMiddleInch
    {
        get
        {
            var density = this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density;
            return this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.Value / density;
        }

        set
        {
            if (this.MultiFabricPiecesByDesignDistanceFromMiddleInch != value)
            {
                // Same conversion rules as MultiFabricPiecesDistanceFromMiddleInch, applied to the
                // by-design item. No minimum or maximum properties are offered for the by-design
                // inch values.
                var densityValue = Convert.ToUInt16(value * this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density);
                if (densityValue < 1)
                {
                    densityValue = 1;
                }
                else if (densityValue == this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.Value && value > this.MultiFabricPiecesByDesignDistanceFromMiddleInch)
                {
                    densityValue += 1;
                }
                else if (densityValue == this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.Value && value < this.MultiFabricPiecesByDesignDistanceFromMiddleInch && densityValue > 1)
                {
                    densityValue -= 1;
                }

                this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles.Value = densityValue;
            }
        }
    }

    /// <summary>
    /// Gets or sets distance between two adjacent needle beds by design for each repetition [Inch] by clock row.
    /// </summary>
    public double MultiFabricPiecesByDesignDistanceBetweenBordersInch
    {
        get
        {
            var density = this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density;
            return this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.Value / density;
        }

        set
        {
            if (this.MultiFabricPiecesByDesignDistanceBetweenBordersInch != value)
            {
                // Same conversion rules again, applied to the by-design between-borders item.
                var densityValue = Convert.ToUInt16(value * this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density);
                if (densityValue < 1)
                {
                    densityValue = 1;
                }
                else if (densityValue == this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.Value && value > this.MultiFabricPiecesByDesignDistanceBetweenBordersInch)
                {
                    densityValue += 1;
                }
                else if (densityValue == this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.Value && value < this.MultiFabricPiecesByDesignDistanceBetweenBordersInch && densityValue > 1)
                {
                    densityValue -= 1;
                }

                this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles.Value = densityValue;
            }
        }
    }

    /// <summary>
    /// Gets distance mode by design.
    /// </summary>
    public RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode> MultiFabricPiecesByDesignDistanceMode
    {
        get
        {
            // The shared mode list is assigned on every read before the item is returned.
            var viewModel = this.RegionizedConfigurations.MultiFabricPiecesByDesignDistanceMode as RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode>;
            if (viewModel != null)
            {
                viewModel.ComboItemCollection = this.MultiFabricPieceDistanceModeCollection;
            }

            // If the regionized item is missing or not a combo item of this type, the as-cast
            // yields null and that null is returned.
            return viewModel!;
        }
    }

    /// <summary>
    /// Gets distance mode.
    /// </summary>
    public RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode> MultiFabricPiecesDistanceMode
    {
        get
        {
            var viewModel = this.RegionizedConfigurations.MultiFabricPiecesDistanceMode as RegionizedConfigurationComboItemViewModel<MultiFabricPieceDistanceMode>;
            if (viewModel != null)
            {
                // Gets the same list instance as MultiFabricPiecesByDesignDistanceMode, so both
                // combos offer the same two modes.
                viewModel.ComboItemCollection = this.MultiFabricPieceDistanceModeCollection;
            }

            return viewModel!;
        }
    }

    /// <summary>
    /// Gets kw cutting out elements kind.
    /// </summary>
    public RegionizedConfigurationComboItemViewModel<KwShapeCuttingOutKind> KwShapeCuttingOutKind
    {
        get
        {
            var viewModel = this.RegionizedConfigurations.KwShapeCuttingOutKind as RegionizedConfigurationComboItemViewModel<KwShapeCuttingOutKind>;
            if (viewModel != null)
            {
                // Gets the three cutting-out kinds in the order built by
                // InitializeKwShapeCuttingOutKindCollection.
                viewModel.ComboItemCollection = this.KwShapeCuttingOutKindCollection;
            }

            return viewModel!;
        }
    }

    /// <summary>
    /// Gets collection of multi-fabric detail mode options.
    /// </summary>
    public IList<ComboItem<MultiFabricPieceDistanceMode>> MultiFabricPieceDistanceModeCollection
    {
        get
        {
            if (this.multiFabricPieceDistanceModeCollection == null)
            {
                this.InitializeMultiFabricPieceDistanceModeCollectionCollections();
            }

            return this.multiFabricPieceDistanceModeCollection!;
        }
    }

    /// <summary>
    /// Gets collection of kw shape cutting out kind options.
    /// </summary>
    public IList<ComboItem<KwShapeCuttingOutKind>> KwShapeCuttingOutKindCollection
    {
        get
        {
            if (this.kwShapeCuttingOutKindCollection == null)
            {
                this.InitializeKwShapeCuttingOutKindCollection();
            }

            return this.kwShapeCuttingOutKindCollection!;
        }
    }

    /// <summary>
    /// Dispose view model.
    /// </summary>
    public override void Cleanup()
    {
        // Undoes every subscription the constructor made: the message bus, the selector and color
        // events, configuration events on the collection and on each current single pattern, the
        // collection hook, and the gauge event.
        EventAggregator.Unsubscribe(this);

        this.ProtectionRowWithCombKnittingActionSelectorViewModel.SelectionChanged -= this.ProtectionRowWithCombKeChanged;
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.SelectionChanged -= this.ProtectionRowWithoutCombKeChanged;
        this.ProtectionRowKnotKnittingActionSelectorViewModel.SelectionChanged -= this.ProtectionRowKnotKeChanged;
        this.ProtectionRowColorSelectionViewModel.SelectedColorChanged -= this.SelectedProtectionRowColorChanged;
        // Each child view model is cleaned up only after this page's handler has been detached
        // from it.
        this.ProtectionRowColorSelectionViewModel.Cleanup();
        this.ProtectionRow2ColorSelectionViewModel.SelectedColorChanged -= this.SelectedProtectionRow2ColorChanged;
        this.ProtectionRow2ColorSelectionViewModel.Cleanup();
        this.ProtectionRowKnotKnittingActionSelectorViewModel.Cleanup();
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.Cleanup();
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.Cleanup();
        this.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= this.ConfigurationDataViewModelOnConfigurationChanged;
        // Reaches only patterns still in the collection. Removed ones were already detached in
        // OnSinglePatternCollectionChanged.
        foreach (var singlePatternDataViewModel in this.PatternCollectionViewModel.AllSinglePatternCollection)
        {
            singlePatternDataViewModel.ConfigurationDataViewModel.ConfigurationChanged -= this.ConfigurationDataViewModelOnConfigurationChanged;
        }

        this.PatternCollectionViewModel.AllSinglePatternCollection.RemoveCollectionChanged(this.OnSinglePatternCollectionChanged);
        this.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.AttributeChanged -= this.MachineGaugesViewModelOnAttributeChanged;

        // Base cleanup runs last, after all of this page's handlers are gone.
        base.Cleanup();
    }

    /// <summary>
    /// Updates the view model from new configuration data.
    /// </summary>
    /// <param name="eventArgs">The configuration change event arguments.</param>
    public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
    {
        // Raised for every configuration change, since no case below covers the clamp setting this
        // property reads.
        this.OnPropertyChanged(() => this.NotCCCAndNotTandem);
        switch (eventArgs.SecondArgument)
        {
            // Each action key is pushed back into its selector through SetAndCheckKe.
            case ConfigurationProperties.ProtectionRowWithCombKe:
                SetAndCheckKe(this.ProtectionRowWithCombKnittingActionSelectorViewModel, this.ConfigurationData.ProtectionRowWithCombKe);
                break;
            case ConfigurationProperties.ProtectionRowWithoutCombKe:
                SetAndCheckKe(this.ProtectionRowWithoutCombKnittingActionSelectorViewModel, this.ConfigurationData.ProtectionRowWithoutCombKe);
                break;
            case ConfigurationProperties.ProtectionRowKnotKe:
                SetAndCheckKe(this.ProtectionRowKnotKnittingActionSelectorViewModel, this.ConfigurationData.ProtectionRowKnotKe);
                break;
            case ConfigurationProperties.ProtectionRowColorKey:
                // Each color key updates its selector and re-announces the matching regionized key
                // item.
                this.ProtectionRowColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColorKey;
                this.OnPropertyChanged(() => this.ProtectionRowColorKeyVm);
                break;
            case ConfigurationProperties.ProtectionRowColor2Key:
                this.ProtectionRow2ColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColor2Key;
                this.OnPropertyChanged(() => this.ProtectionRowColor2KeyVm);
                break;
            case ConfigurationProperties.Sen1StartAtNeedleIndex:
                // The data holds the zero-based index, so the one-based view is what gets
                // re-announced.
                this.OnPropertyChanged(() => this.Sen1StartAtNeedle);
                break;
            case ConfigurationProperties.SenDistance:
                this.OnPropertyChanged(() => this.SenDistance);
                break;
            case ConfigurationProperties.SensUsed:
                this.OnPropertyChanged(() => this.SensUsed);
                break;

            // Each needle distance maps to its inch view. This is how writes from the inch setters
            // reach the UI.
            case ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleInch);
                break;
            case ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersInch);
                break;
            case ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceFromMiddleInch);
                break;
            case ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceBetweenBordersInch);
                break;
            // Other properties are not shown on this page and are ignored.
            default:
                break;
        }
    }

    /// <summary>
    /// Check for machine change event.
    /// </summary>
    /// <param name="message">The machine changed message.</param>
    public void Handle(MachineChangedMessage message)
    {
        // Acts only on messages carrying this collection's machine data.
        if (this.PatternProject.PatternCollection.MachineData == message.MachineData)
        {
            this.OnPropertyChanged(() => this.NotCCCAndNotTandem);
            // A new machine may bring a new density, so all four inch values and both maxima are
            // re-announced.
            this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleInch);
            this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleInchMaxValue);
            this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersInch);
            this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersInchMaxValue);
            this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceFromMiddleInch);
            this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceBetweenBordersInch);
            this.OnPropertyChanged(() => this.Is822Comb);

            // Both distance modes are reset from Is822Comb, replacing any mode chosen before:
            // FromMiddleToMiddle when it is true, BetweenBorders otherwise.
            this.MultiFabricPiecesByDesignDistanceMode.Value = this.Is822Comb ? MultiFabricPieceDistanceMode.FromMiddleToMiddle : MultiFabricPieceDistanceMode.BetweenBorders;
            this.MultiFabricPiecesDistanceMode.Value = this.Is822Comb ? MultiFabricPieceDistanceMode.FromMiddleToMiddle : MultiFabricPieceDistanceMode.BetweenBorders;
        }
    }

    /// <summary>
    /// Gets StartPositionSenDiaConfigSenExpander GroupInfoViewModels.
    /// </summary>
    public ConfigurationGroupInfoViewModel SenStartPositionGroupInfoViewModel => this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SenStartPosition, "StartPositionSenDiaConfigSenExpander");

    /// <summary>
    /// Gets MultiPartKnitting GroupInfoViewModels.
    /// </summary>
    public ConfigurationGroupInfoViewModel MultiPartKnittingGroupInfoViewModel => this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.MultiPartKnitting, "VmControls_Expander_TitleMultiPartKnitting");

    /// <summary>
    /// Gets SenDiaConfigSenExpander GroupInfoViewModels.
    /// </summary>
    public ConfigurationGroupInfoViewModel SenSettingsGroupInfoViewModel => this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.SenSettings, "SenDiaConfigSenExpander");

    /// <summary>
    /// Gets ProtectRowsDiaConfigSenExpander GroupInfoViewModels.
    /// </summary>
    public ConfigurationGroupInfoViewModel ProtectionRowGroupInfoViewModel
    {
        get
        {
            var viewModel = this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.ProtectionRow, "ProtectRowsDiaConfigSenExpander");
            // Points the group back at this page on every read before returning it.
            viewModel.SectionViewModelBase = this;
            return viewModel;
        }
    }

    /// <summary>
    /// Gets KwPatternKnittingRangeConfigSenExpander GroupInfoViewModels.
    /// </summary>
    public ConfigurationGroupInfoViewModel KwOptionViewModel => this.RegionizedConfigurations.GetGroupViewModel(ConfigurationGroup.KwPatternKnittingRangeOption, "KwPatternKnittingRangeConfigSenExpander");

    internal bool LoadUiSettings(XElement? xmlNode)
    {
        if (xmlNode == null)
        {
            // Returns false on a missing node or one with another element name, leaving all flags
            // untouched.
            return false;
        }

        if (xmlNode.Name.LocalName != "ConfigurationKnittingAreaPageSettings")
        {
            return false;
        }

        // Attributes are matched by name in any order. Unknown names are skipped, and flags
        // without an attribute keep their current value.
        foreach (var xAttribute in xmlNode.Attributes())
        {
            switch (xAttribute.Name.LocalName)
            {
                case "IsStartPosSen1Expanded":
                    // bool.TryParse accepts True or False in any letter case and sets the flag to
                    // false when it cannot parse the value. The fields are written directly, so no
                    // change notifications are raised.
                    bool.TryParse(xAttribute.Value, out this.isStartPosSen1Expanded);
                    break;
                case "IsSenExpanded":
                    bool.TryParse(xAttribute.Value, out this.isSenExpanded);
                    break;
                case "IsMultiPartKnittingExpanded":
                    bool.TryParse(xAttribute.Value, out this.isMultiPartKnittingExpanded);
                    break;
                case "IsProtectionRowsExpanded":
                    bool.TryParse(xAttribute.Value, out this.isProtectionRowsExpanded);
                    break;
                case "IsShapePartsExpanded":
                    bool.TryParse(xAttribute.Value, out this.isShapePartsExpanded);
                    break;
                case "IsKwPatternOptionExpanded":
                    bool.TryParse(xAttribute.Value, out this.isKwPatternOptionExpanded);
                    break;
            }
        }

        // True means only that the node had the expected name, not that any attribute was read.
        return true;
    }

    internal XElement SaveUiSettings()
    {
        // Attribute names come from the property names through Property.NameOf and must equal the
        // strings matched in LoadUiSettings. bool.ToString writes True or False, which TryParse
        // reads back.
        return new XElement(
            "ConfigurationKnittingAreaPageSettings",
            new XAttribute(Property.NameOf(() => this.IsStartPosSen1Expanded), this.IsStartPosSen1Expanded.ToString()),
            new XAttribute(Property.NameOf(() => this.IsSenExpanded), this.IsSenExpanded.ToString()),
            new XAttribute(Property.NameOf(() => this.IsMultiPartKnittingExpanded), this.IsMultiPartKnittingExpanded.ToString()),
            new XAttribute(Property.NameOf(() => this.IsProtectionRowsExpanded), this.IsProtectionRowsExpanded.ToString()),
            new XAttribute(Property.NameOf(() => this.IsShapePartsExpanded), this.IsShapePartsExpanded.ToString()),
            new XAttribute(Property.NameOf(() => this.IsKwPatternOptionExpanded), this.IsKwPatternOptionExpanded.ToString()));
    }

    /// <inheritdoc/>
    protected override void UpdateConfiguration()
    {
        // Reapplies the selector filters and current actions, then resyncs both color selectors
        // from the current ConfigurationData.
        this.UpdateOrInitializeKeSelectors();
        this.ProtectionRowColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColorKey;
        this.ProtectionRow2ColorSelectionViewModel.SelectedKey = this.ConfigurationData.ProtectionRowColor2Key;
    }

    /// <inheritdoc/>
    protected sealed override void InitRegionizedConfigurationItems()
    {
        // Creates each regionized item that the typed properties and group lookups on this page
        // read.
        this.RegionizedConfigurations.InitSen1StartPositionVm(this);
        this.RegionizedConfigurations.InitUseProtectionRowVm(this);
        this.RegionizedConfigurations.InitProtectionRowWithCombKeVm(this);
        this.RegionizedConfigurations.InitProtectionRowWithoutCombKeVm(this);
        this.RegionizedConfigurations.InitProtectionRowColorKeyVm(this);
        this.RegionizedConfigurations.InitProtectionRowColorKey2Vm(this);
        this.RegionizedConfigurations.InitProtectionRowKnotKeVm(this);
        this.RegionizedConfigurations.InitKwShapeCuttingOutKindVm(this);
        this.RegionizedConfigurations.InitKwDistanceSleeveBodyVm(this);
        this.RegionizedConfigurations.InitProtectionRowVm(this);
        this.RegionizedConfigurations.InitProtectionRow2Vm(this);
        this.RegionizedConfigurations.InitIsMultiFabricPiecesActiveVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesNumberOfRepeatsVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesDistanceFromMiddleNeedlesVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesDistanceBetweenBordersNeedlesVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesByDesignDistanceFromMiddleNeedlesVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesByDesignDistanceBetweenBordersNeedlesVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesByDesignDistanceModeVm(this);
        this.RegionizedConfigurations.InitMultiFabricPiecesDistanceModeVm(this);
        this.RegionizedConfigurations.InitProtectionRowColorModeVm(this);
    }

    /// <summary>
    /// Keeps the configuration-changed subscriptions in step with the single-pattern collection, so
    /// that Cleanup only has to detach the patterns still present.
    /// </summary>
    private void OnSinglePatternCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove are acted on: new single patterns get the handler, and removed ones
        // lose it.
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems is not null)
        {
            foreach (var newOrderViewModel in e.NewItems.OfType<ISinglePatternDataViewModel>())
            {
                newOrderViewModel.ConfigurationDataViewModel.ConfigurationChanged += this.ConfigurationDataViewModelOnConfigurationChanged;
            }
        }

        if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems is not null)
        {
            foreach (var newOrderViewModel in e.OldItems.OfType<ISinglePatternDataViewModel>())
            {
                newOrderViewModel.ConfigurationDataViewModel.ConfigurationChanged -= this.ConfigurationDataViewModelOnConfigurationChanged;
            }
        }
    }

    private void ConfigurationDataViewModelOnConfigurationChanged(object? sender, EventArgs<ConfigurationProperties> e)
    {
        // Only comb usage and clamp changes are handled, because the comb state feeds Is822Comb.
        if (e.Argument == ConfigurationProperties.CombUsage || false /* other version: e.Argument == ConfigurationProperties.UseComb (no such property here) */ || e.Argument == ConfigurationProperties.UseClamp)
        {
            this.OnPropertyChanged(() => this.Is822Comb);

            // Same reset as in Handle: FromMiddleToMiddle when Is822Comb is true, otherwise
            // BetweenBorders.
            this.MultiFabricPiecesByDesignDistanceMode.Value = this.Is822Comb ? MultiFabricPieceDistanceMode.FromMiddleToMiddle : MultiFabricPieceDistanceMode.BetweenBorders;
            this.MultiFabricPiecesDistanceMode.Value = this.Is822Comb ? MultiFabricPieceDistanceMode.FromMiddleToMiddle : MultiFabricPieceDistanceMode.BetweenBorders;
        }
    }

    private void ProtectionRowKnotKeChanged(object? sender, UnionKeKeyOrId? eventArgs)
    {
        // A null selection is ignored, and the data is written only when it differs. A selector
        // refreshed from ConfigurationData therefore does not write the same value back.
        if (this.ConfigurationData.ProtectionRowKnotKe != eventArgs && eventArgs != null)
        {
            this.ConfigurationData.ProtectionRowKnotKe = eventArgs.Value;
        }
    }

    private void ProtectionRowWithCombKeChanged(object? sender, UnionKeKeyOrId? eventArgs)
    {
        // Same guard as ProtectionRowKnotKeChanged, for the action used with the comb.
        if (this.ConfigurationData.ProtectionRowWithCombKe != eventArgs && eventArgs != null)
        {
            this.ConfigurationData.ProtectionRowWithCombKe = eventArgs.Value;
        }
    }

    private void ProtectionRowWithoutCombKeChanged(object? sender, UnionKeKeyOrId? eventArgs)
    {
        // Same guard, for the action used without the comb.
        if (this.ConfigurationData.ProtectionRowWithoutCombKe != eventArgs && eventArgs != null)
        {
            this.ConfigurationData.ProtectionRowWithoutCombKe = eventArgs.Value;
        }
    }

    private void SelectedProtectionRowColorChanged(object? sender, EventArgs<Key16> e)
    {
        // Only the Key part of the Key16 is compared, so a selection with an equal Key is not
        // written even if its other parts differ.
        if (this.ConfigurationData.ProtectionRowColorKey.Key != e.Argument.Key)
        {
            this.ConfigurationData.ProtectionRowColorKey = e.Argument;
        }
    }

    private void SelectedProtectionRow2ColorChanged(object? sender, EventArgs<Key16> e)
    {
        // Same comparison on Key only, for the second protection-row color.
        if (this.ConfigurationData.ProtectionRowColor2Key.Key != e.Argument.Key)
        {
            this.ConfigurationData.ProtectionRowColor2Key = e.Argument;
        }
    }

    private void InitializeMultiFabricPieceDistanceModeCollectionCollections()
    {
        // Two modes in fixed order, each labelled by its Resource key. Both distance-mode combos
        // receive this list.
        this.multiFabricPieceDistanceModeCollection =
        [
            new ComboItem<MultiFabricPieceDistanceMode>
            {
                Value = MultiFabricPieceDistanceMode.BetweenBorders, Resource = "BetweenBorders",
            },
            new ComboItem<MultiFabricPieceDistanceMode>
            {
                Value = MultiFabricPieceDistanceMode.FromMiddleToMiddle, Resource = "FromMiddleToMiddle",
            },
        ];
    }

    private void InitializeKwShapeCuttingOutKindCollection()
    {
        // Three kinds in the order shown, each labelled by its Resource key.
        this.kwShapeCuttingOutKindCollection =
        [
            new ComboItem<KwShapeCuttingOutKind>
            {
                Value = global::Phx.Components.Data.PatternData.Config.KwShapeCuttingOutKind.Unfolded, Resource = "Unfolded",
            },
            new ComboItem<KwShapeCuttingOutKind>
            {
                Value = global::Phx.Components.Data.PatternData.Config.KwShapeCuttingOutKind.Folded, Resource = "Folded",
            },
            new ComboItem<KwShapeCuttingOutKind>
            {
                Value = global::Phx.Components.Data.PatternData.Config.KwShapeCuttingOutKind.FoldedWithoutLengthCompensation, Resource = "FoldedWithoutLengthCompensation",
            },
        ];
    }

    /// <summary>
    /// For each selector, sets the allowed type and sub-type lists, roots it at its protection-row
    /// folder, shows that folder as the visible root, and loads the current action from
    /// ConfigurationData. Runs from the constructor and from UpdateConfiguration, so the lists are
    /// rebuilt each time.
    /// </summary>
    private void UpdateOrInitializeKeSelectors()
    {
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes>
        {
            // ModuleTypes.CompleteKnittingActions, (other version: no such module type here)
        };
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes>
        {
            ModuleSubTypes.ProtectionRowsWithComb,
        };
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.SetFolderId(ConstantId.ProtectionRowsWithCombFolderId);
        // KeyOrId is assigned after the sub-type list and folder are set, so the selector receives
        // the action with its restrictions already in place.
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.KeyOrId = this.ConfigurationData.ProtectionRowWithCombKe;
        this.ProtectionRowWithCombKnittingActionSelectorViewModel.VisibleRootId = ConstantId.ProtectionRowsWithCombFolderId;

        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes>
        {
            // ModuleTypes.CompleteKnittingActions, (other version: no such module type here)
        };
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes>
        {
            ModuleSubTypes.ProtectionRowsWithoutComb,
        };
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.SetFolderId(ConstantId.ProtectionRowsWithoutCombFolderId);
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.KeyOrId = this.ConfigurationData.ProtectionRowWithoutCombKe;
        this.ProtectionRowWithoutCombKnittingActionSelectorViewModel.VisibleRootId = ConstantId.ProtectionRowsWithoutCombFolderId;

        this.ProtectionRowKnotKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes>
        {
            // ModuleTypes.CompleteKnittingActions, (other version: no such module type here)
        };
        this.ProtectionRowKnotKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes>
        {
            // ModuleSubTypes.ProtectionRowKnot, (other version: no such sub type here)
        };
        this.ProtectionRowKnotKnittingActionSelectorViewModel.SetFolderId(ConstantId.ProtectionRowsKnotFolderId);
        this.ProtectionRowKnotKnittingActionSelectorViewModel.KeyOrId = this.ConfigurationData.ProtectionRowKnotKe;
        this.ProtectionRowKnotKnittingActionSelectorViewModel.VisibleRootId = ConstantId.ProtectionRowsKnotFolderId;
    }

    /// <summary>
    /// Any gauge attribute change re-announces all four inch values and the two maxima, since each
    /// one uses Density. The by-design values have no maxima to refresh.
    /// </summary>
    private void MachineGaugesViewModelOnAttributeChanged(object? sender, EventArgs<GaugeProperties> e)
    {
        this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleInch);
        this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleInchMaxValue);
        this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersInch);
        this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersInchMaxValue);
        this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceFromMiddleInch);
        this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceBetweenBordersInch);
    }
}
