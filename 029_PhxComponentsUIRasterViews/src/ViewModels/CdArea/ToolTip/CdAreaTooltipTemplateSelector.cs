/*
 * Chooses the WPF data template for each tooltip item in the control data area. It tests the
 * item's runtime type against a fixed sequence of classes and interfaces and returns the template
 * property paired with the first match. Header view models go one step further and pick by their
 * Kind. The templates are plain settable properties filled by whoever creates the selector. A null
 * item goes to the base selector, and anything unmatched gets
 * DefaultRepositoryTooltipItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips.NdBarArea;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip;

public class CdAreaTooltipTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each template property is returned for one item type in SelectTemplate; one left unset makes
    /// that method return null for matching items.
    /// </summary>
    public DataTemplate CarriageSpeedItemViewModelTemplate { get; set; }

    public DataTemplate CheckAreaYcOffsetTooltipDataViewModelTemplate { get; set; }

    public DataTemplate ControlDataCaMaToolTipItemViewModelBaseTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionCyclesHeaderTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionColumnCyclesHeaderTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionRowRangeMarkHeaderTemplate { get; set; }

    public DataTemplate ControlDataCollectionTooltipSintralPrintHeaderTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionStitchLengthHeaderTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionYciItemHeaderTemplate { get; set; }

    public DataTemplate ControlDataTooltipCollectionYcliItemHeaderTemplate { get; set; }

    public DataTemplate ControlDataFournisseurAdditionalViewModelDataTemplate { get; set; }

    public DataTemplate ControlDataItemPresserFootEViewModelDataTemplate { get; set; }

    public DataTemplate ControlDataItemPresserFootWViewModelTemplate { get; set; }

    public DataTemplate ControlDataToolTipWithMultipleItemsCollectionClampDataTemplate { get; set; }

    public DataTemplate ControlDataToolTipWithMultipleItemsCollectionClampHeaderDataTemplate { get; set; }

    public DataTemplate ControlDataToolTipInTableStyleItemsTemplate { get; set; }

    public DataTemplate ControlDataToolTipWithMultipleItemsYcPresetHeaderDataTemplate { get; set; }

    public DataTemplate ControlDataToolTipWithMultipleItemsYcPresetViewModelDataTemplate { get; set; }

    public DataTemplate ControlDataToolTipInTableStyleYdiHeaderDataTemplate { get; set; }

    public DataTemplate CycleTooltipItemDataTemplate { get; set; }

    public DataTemplate ColumnCycleTooltipItemDataTemplate { get; set; }

    public DataTemplate DefaultRepositoryTooltipItemTemplate { get; set; }

    public DataTemplate MachineStopItemDataTemplate { get; set; }

    public DataTemplate ReclaimingItemViewModelTemplate { get; set; }

    public DataTemplate RowRangeMarkTooltipItemDataTemplate { get; set; }

    public DataTemplate RowSintralFunctionCallItemViewModelTemplate { get; set; }

    public DataTemplate SintralPrintTooltipItemDataTemplate { get; set; }

    public DataTemplate StitchLengthTooltipItemDataTemplate { get; set; }

    public DataTemplate StitchLengthItemViewModelTemplate { get; set; }

    public DataTemplate StitchLengthSecondItemViewModelTemplate { get; set; }

    public DataTemplate StrokeItemViewModelTemplate { get; set; }

    public DataTemplate TableItemPresserFootCorrectionViewModelExDataTemplate { get; set; }

    public DataTemplate TableItemRackingCorrectionViewModelExDataTemplate { get; set; }

    public DataTemplate TakeDownAuxiliaryItemViewModelTemplate { get; set; }

    public DataTemplate TakeDownMainItemViewModelTemplate { get; set; }

    public DataTemplate CdAreaControlDataTooltipDrawingTemplate { get; set; }

    public DataTemplate NdBarAreaControlDataTooltipDrawingTemplate { get; set; }

    public DataTemplate CdAreaControlDataTooltipRowDescriptionTemplate { get; set; }

    public DataTemplate TooltipRowDescriptionTemplateMcJacquard { get; set; }

    public DataTemplate TransferMultiSystemItemViewModelDataTemplate { get; set; }

    public DataTemplate YciTooltipItemDataTemplate { get; set; }

    public DataTemplate YcliTooltipItemDataTemplate { get; set; }

    public DataTemplate YcsToolTipItemViewModelTemplate { get; set; }

    public DataTemplate YdiTooltipItemDataTemplate { get; set; }

    public DataTemplate YpiItemViewModelTemplate { get; set; }

    public DataTemplate TableItemNeedleBedDistanceDataTemplate { get; set; }

    /// <summary>
    /// Checks run top to bottom and the first match wins, so an item that is an instance of several
    /// tested types gets the earliest check's template; moving a check changes what such an item
    /// receives.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item == null)
        {
            // A null item goes to the base DataTemplateSelector, which returns null, instead of to
            // the default repository template.
            return base.SelectTemplate(item, container);
        }

        // Region-node table items for take-down, carriage speed, stitch length, reclaiming and YPI
        // are matched by class, and an is test also accepts subclasses.
        if (item is TableItemTakeDownMainViewModelRegionNode)
        {
            return TakeDownMainItemViewModelTemplate;
        }

        if (item is TableItemTakeDownAuxiliaryViewModelRegionNode)
        {
            return TakeDownAuxiliaryItemViewModelTemplate;
        }

        if (item is TableItemCarriageSpeedViewModelRegionNode)
        {
            return CarriageSpeedItemViewModelTemplate;
        }
        // The second stitch length node is tested before the plain one; if one class derived from
        // the other, this order would decide which template both get.
        if (item is TableItemStitchLengthSecondViewModelRegionNode)
        {
            return StitchLengthSecondItemViewModelTemplate;
        }

        if (item is TableItemStitchLengthViewModelRegionNode)
        {
            return StitchLengthItemViewModelTemplate;
        }

        if (item is TableItemReclaimingViewModelRegionNode)
        {
            return ReclaimingItemViewModelTemplate;
        }

        // This is an interface test, so any item implementing it, of whatever class, takes the row
        // Sintral function call template.
        if (item is ITableItemRowSintralFunctionCallViewModel)
        {
            return RowSintralFunctionCallItemViewModelTemplate;
        }

        if (item is TableItemYpiViewModelRegionNode)
        {
            return YpiItemViewModelTemplate;
        }

        // The drawing and row description view models are checked before the tooltip items, and
        // the CD area and ND bar area drawings each have their own template.
        if (item is ControlDataTooltipDrawingViewModel)
        {
            return CdAreaControlDataTooltipDrawingTemplate;
        }

        if (item is NdBarTooltipDrawingViewModel)
        {
            return NdBarAreaControlDataTooltipDrawingTemplate;
        }

        // A plain row description and an McJacquard row description are separate types, each
        // mapped to its own description template.
        if (item is ControlDataTooltipRowDescription)
        {
            return CdAreaControlDataTooltipRowDescriptionTemplate;
        }

        if (item is ControlDataTooltipMcJacquardRowDescription)
        {
            return TooltipRowDescriptionTemplateMcJacquard;
        }

        // The in-table-style view model is tested here, well before its header view model further
        // down.
        if (item is ControlDataToolTipInTableStyleViewModel)
        {
            return ControlDataToolTipInTableStyleItemsTemplate;
        }

        if (item is ControlDataCycleToolTipItemViewModel)
        {
            return CycleTooltipItemDataTemplate;
        }

        if (item is ControlDataColumnCycleToolTipItemViewModel)
        {
            return ColumnCycleTooltipItemDataTemplate;
        }

        // Check-area YC offset data is recognised by interface, not by class.
        if (item is ICheckAreaYcOffsetDataViewModel)
        {
            return CheckAreaYcOffsetTooltipDataViewModelTemplate;
        }

        if (item is ControlDataRowRangeMarkToolTipItemViewModel)
        {
            return RowRangeMarkTooltipItemDataTemplate;
        }

        if (item is ControlDataSintralPrintToolTipItemViewModel)
        {
            return SintralPrintTooltipItemDataTemplate;
        }

        // YC preset and collection clamp items use the templates of the multiple-items tooltip
        // style, not the in-table style.
        if (item is ControlDataYcPresetToolTipItemViewModel)
        {
            return ControlDataToolTipWithMultipleItemsYcPresetViewModelDataTemplate;
        }

        if (item is ControlDataCollectionClampToolTipItemViewModel)
        {
            return ControlDataToolTipWithMultipleItemsCollectionClampDataTemplate;
        }

        if (item is ControlDataStitchLengthToolTipItemViewModel)
        {
            return StitchLengthTooltipItemDataTemplate;
        }

        // Headers pick by Kind: ColumnCycles, SintralPrint, Yci, Ycli and Ydi each return their
        // own header template, so a header with Kind Ydi returns
        // ControlDataToolTipInTableStyleYdiHeaderDataTemplate. Any other kind leaves the switch
        // without returning and runs through the type checks below, ending at the default template
        // if none match.
        if (item is ControlDataToolTipInTableStyleHeaderViewModel header)
        {
            switch (header.Kind)
            {
                // case ControlDataKind.CycleLayer: (other version)
                    // return ControlDataTooltipCollectionCyclesHeaderTemplate;
                case ControlDataKind.ColumnCycles:
                    return ControlDataTooltipCollectionColumnCyclesHeaderTemplate;
                // case ControlDataKind.RowRange: (other version)
                    // return ControlDataTooltipCollectionRowRangeMarkHeaderTemplate;
                case ControlDataKind.SintralPrint:
                    return ControlDataCollectionTooltipSintralPrintHeaderTemplate;
                case ControlDataKind.Yci:
                    return ControlDataTooltipCollectionYciItemHeaderTemplate;
                case ControlDataKind.Ycli:
                    return ControlDataTooltipCollectionYcliItemHeaderTemplate;
                case ControlDataKind.Ydi:
                    return ControlDataToolTipInTableStyleYdiHeaderDataTemplate;
                // case ControlDataKind.Ycp: (other version)
                    // return ControlDataToolTipWithMultipleItemsYcPresetHeaderDataTemplate;
                // case ControlDataKind.Ocm: (other version)
                    // return ControlDataToolTipWithMultipleItemsCollectionClampHeaderDataTemplate;
                // Both stitch length kinds share one header template.
                // case ControlDataKind.StitchLength: (other version)
                // case ControlDataKind.StitchLengthSecond: (other version)
                    // return ControlDataTooltipCollectionStitchLengthHeaderTemplate;
            }
        }

        // Stroke, YDI, YCI and YCLI tooltip items each map to their own item template, and only
        // items that passed all the earlier checks reach them.
        if (item is ControlDataStrokeToolTipItemViewModel)
        {
            return StrokeItemViewModelTemplate;
        }

        if (item is ControlDataYdiToolTipItemViewModel)
        {
            return YdiTooltipItemDataTemplate;
        }

        if (item is ControlDataYciToolTipItemViewModel)
        {
            return YciTooltipItemDataTemplate;
        }

        if (item is ControlDataYcliToolTipItemViewModel)
        {
            return YcliTooltipItemDataTemplate;
        }

        // Racking and presser foot correction region nodes are matched by class like the table
        // nodes at the top, but only after all the tooltip item checks.
        if (item is TableItemRackingCorrectionViewModelRegionNode)
        {
            return TableItemRackingCorrectionViewModelExDataTemplate;
        }

        if (item is TableItemPresserFootCorrectionViewModelRegionNode)
        {
            return TableItemPresserFootCorrectionViewModelExDataTemplate;
        }

        // From here on the tests are repository interfaces, apart from the CaMa base class.
        if (item is IControlDataItemMachineStopViewModel)
        {
            return MachineStopItemDataTemplate;
        }

        // This is a base-class test, so every derived item not caught earlier lands on this one
        // template.
        if (item is ControlDataCaMaToolTipItemViewModelBase)
        {
            return ControlDataCaMaToolTipItemViewModelBaseTemplate;
        }

        if (item is IControlDataItemTransferMultiSystemViewModel)
        {
            return TransferMultiSystemItemViewModelDataTemplate;
        }

        if (item is IControlDataItemYcsToolTipViewModel)
        {
            return YcsToolTipItemViewModelTemplate;
        }

        // Presser foot W and E items have separate interfaces and separate templates.
        if (item is IControlDataItemPresserFootWViewModel)
        {
            return ControlDataItemPresserFootWViewModelTemplate;
        }

        if (item is IControlDataItemPresserFootEViewModel)
        {
            return ControlDataItemPresserFootEViewModelDataTemplate;
        }

        if (item is IControlDataItemFournisseurAdditionalViewModel)
        {
            return ControlDataFournisseurAdditionalViewModelDataTemplate;
        }

        // The needle bed distance table item is the last specific test.
        if (item is ITableItemNeedleBedDistanceViewModel)
        {
            return TableItemNeedleBedDistanceDataTemplate;
        }

        // Anything else, including a header whose Kind had no case, gets the default repository
        // template.
        return DefaultRepositoryTooltipItemTemplate;
    }
}
