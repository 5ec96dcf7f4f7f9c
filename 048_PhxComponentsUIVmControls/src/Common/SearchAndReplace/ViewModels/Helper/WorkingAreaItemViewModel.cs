using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

/// <summary>
/// ViewModel class to handle WorkingAreaItem.
/// </summary>
public class WorkingAreaItemViewModel : ViewModelBase
{
    /// <summary>
    /// Kept only to pick the global display text and icon by which state-data interfaces it
    /// implements.
    /// </summary>
    private readonly IStateDataBase stateData;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkingAreaItemViewModel"/> class.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/>.</param>
    /// <param name="workingArea">The <see cref="WorkingArea"/>.</param>
    public WorkingAreaItemViewModel(IStateDataBase stateData, WorkingArea workingArea)
        : this(stateData)
    {
        // Any working area can be passed here; ModuleRegion keeps its default, so a Pattern area
        // built this way matches no region branch and shows empty text and icon.
        this.WorkingArea = workingArea;
    }

    /// <summary>
    /// Gets the ModuleRegion.
    /// </summary>
    public ModuleRegionKind ModuleRegion { get; } = (ModuleRegionKind)ushort.MaxValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkingAreaItemViewModel"/> class.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/>.</param>
    protected WorkingAreaItemViewModel(IStateDataBase stateData)
    {
        // Every public constructor chains here, so stateData is always set; WorkingArea and
        // SinglePatternDataViewModel are left at their defaults unless the caller's constructor
        // sets them.
        this.stateData = stateData;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkingAreaItemViewModel"/> class.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/>.</param>
    /// <param name="singlePatternDataViewModel">The <see cref="ISinglePatternDataViewModel"/>.</param>
    public WorkingAreaItemViewModel(IStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel)
        : this(stateData)
    {
        // A whole single pattern is offered as a Pattern area, but ModuleRegion stays at its
        // default, so DisplayText and IconResource come out empty for this item.
        this.WorkingArea = WorkingArea.Region;
        this.SinglePatternDataViewModel = singlePatternDataViewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkingAreaItemViewModel"/> class.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/>.</param>
    /// <param name="moduleRegion">The <see cref="ModuleRegionKind"/>.</param>
    public WorkingAreaItemViewModel(IStateDataBase stateData, ModuleRegionKind moduleRegion)
        : this(stateData)
    {
        // A needle region is always searched within the pattern, so the working area is fixed to
        // Pattern.
        this.ModuleRegion = moduleRegion;
        this.WorkingArea = WorkingArea.Region;
    }

    /// <summary>
    /// Gets the single pattern data view model.
    /// </summary>
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    /// <summary>
    /// Gets the display text.
    /// </summary>
    public string DisplayText
    {
        get
        {
            // Stays empty when no branch matches, for example an unknown working area or a state
            // type that none of the checks names.
            string displayText = string.Empty;

            switch (this.WorkingArea)
            {
                case WorkingArea.Complete:
                    // The checks are not exclusive: each later match overwrites the text, so if
                    // the state data implements several of these interfaces, the last one checked
                    // wins.
                    if (this.stateData is IModuleStateData)
                    {
                        displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInKnittingElement)].ToString();
                    }

                    if (this.stateData is IDesignStateData)
                    {
                        displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInDesignPattern)].ToString();
                    }

                    if (this.stateData is IPatternElementStateData)
                    {
                        displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInPatternElement)].ToString();
                    }

                    if (this.stateData is IExpandedStateData)
                    {
                        displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInExpandedState)].ToString();
                    }

                    if (this.stateData is ITechnicStateData)
                    {
                        displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInTechnicState)].ToString();
                    }

                    break;
                case WorkingArea.Selection:
                    displayText = this.Translation[nameof(ResKeys.SearchAndReplace_SearchInSelection)].ToString();
                    break;
                case WorkingArea.Region:
                    // Only these four region kinds give text; any other region, including the
                    // default, leaves it empty.
                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Entire */)
                    {
                        displayText = this.Translation[nameof(ResKeys.AllNeedle_ToolwinKe)].ToString();
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.EntireMirror */)
                    {
                        displayText = this.Translation[nameof(ResKeys.AllNeedleKeMirror_ToolwinKe)].ToString();
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Left */)
                    {
                        displayText = this.Translation[nameof(ResKeys.OneByOneLeftKeMirror_ToolwinKe)].ToString();
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Right */)
                    {
                        displayText = this.Translation[nameof(ResKeys.OneByOneRightKeMirror_ToolwinKe)].ToString();
                    }

                    break;
                default:
                    break;
            }

            return displayText;
        }
    }

    /// <summary>
    /// Gets the icon resource.
    /// </summary>
    public string IconResource
    {
        get
        {
            // Stays empty when no branch matches; the checks run in the same order as in
            // DisplayText, so text and icon stay paired.
            string iconResource = string.Empty;

            switch (this.WorkingArea)
            {
                case WorkingArea.Complete:
                    // As in DisplayText, later interface matches overwrite earlier ones, so check
                    // order decides the icon.
                    if (this.stateData is IModuleStateData)
                    {
                        iconResource = "KnittingElementBlue16";
                    }

                    if (this.stateData is IDesignStateData)
                    {
                        iconResource = "BaseState16";
                    }

                    if (this.stateData is IPatternElementStateData)
                    {
                        iconResource = "PatternElement16";
                    }

                    if (this.stateData is IExpandedStateData)
                    {
                        iconResource = "SymbolViewExp16";
                    }

                    if (this.stateData is ITechnicStateData)
                    {
                        iconResource = "SymbolViewTech16";
                    }

                    break;
                case WorkingArea.Selection:
                    iconResource = "DrawingSelection16_Yellow";
                    break;
                case WorkingArea.Region:
                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Entire */)
                    {
                        iconResource = "AllNeedleKe24x16";
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.EntireMirror */)
                    {
                        iconResource = "AllNeedleKeMirror38x16";
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Left */)
                    {
                        iconResource = "OneByOneLeftKe24x16";
                    }

                    if (false /* other version: this.ModuleRegion == ModuleRegionKind.Right */)
                    {
                        iconResource = "OneByOneRightKeMirror38x16";
                    }

                    break;
                default:
                    break;
            }

            return iconResource;
        }
    }

    /// <summary>
    /// Gets the working area.
    /// </summary>
    public WorkingArea WorkingArea { get; }

    /// <summary>
    /// Called when language has changed.
    /// </summary>
    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();

        // Only the text is translated; the icon names do not depend on language, so they are not
        // raised again.
        this.OnPropertyChanged(() => this.DisplayText);
    }
}
