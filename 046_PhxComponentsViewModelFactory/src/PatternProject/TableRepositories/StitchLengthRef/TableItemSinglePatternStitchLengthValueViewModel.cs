/*
 * Shows one stitch length table item as seen from a single pattern. Each value property asks the
 * parent item's data for the value that applies to that pattern. The overrides below wire each
 * node view model's change events to property notifications, so bindings refresh when a node's
 * description, settings or gauge value change. Adding or removing a node re-announces the values
 * that depend on which nodes exist.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

public class TableItemSinglePatternStitchLengthValueViewModel :
    TableItemSinglePatternValuesViewModelBase<
        TableItemStitchLengthViewModel,
        TableStitchLengthViewModel,
        Data.PatternData.Tables.ITableItemRefStitchLength,
        ITableItemNodeStitchLengthViewModel,
        Data.PatternData.Tables.ITableItemRefNodeStitchLength>,
    ITableItemSinglePatternValueStitchLengthGaugeNpMm
{
    public TableItemSinglePatternStitchLengthValueViewModel(TableItemStitchLengthViewModel parentViewModel,
        PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel) : base(
        parentViewModel, singlePatternDataViewModel)
    {
    }

    public string Description =>
        global::Phx.Translation.TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

    /// <summary>
    /// Raw values are divided by 100.0, so a stored 350 reads as 3.5. A null raw value stays null
    /// through the lifted division.
    /// </summary>
    public double? MmValue => ParentViewModel.DataItem.GetMmValue(SinglePatternDataViewModel.SinglePattern) / 100.0;
    public double? NpValue => ParentViewModel.DataItem.GetNpValue(SinglePatternDataViewModel.SinglePattern) / 100.0;
    public Data.PatternData.Tables.PowerTensionSettingsMode PowerTensionSettings => ParentViewModel.DataItem.GetPowerTensionSettings(SinglePatternDataViewModel.SinglePattern);
    public short CorrectionRightCarriage => ParentViewModel.DataItem.GetCorrectionRightCarriage(SinglePatternDataViewModel.SinglePattern);
    public bool IsProtect => ParentViewModel.DataItem.GetIsProtect(SinglePatternDataViewModel.SinglePattern);
    
    
    /// <summary>
    /// Holds only the node passed to the latest AddChangeHandler call. Earlier nodes stay
    /// subscribed but are no longer reachable through this property.
    /// </summary>
    public ITableItemNodeStitchLengthViewModel TableItemNodeStitchLengthViewModel { get; set; }
    
    protected override void AddChangeHandler(ITableItemNodeStitchLengthViewModel item)
    {
        // The most recently added node is exposed through TableItemNodeStitchLengthViewModel; each
        // node's own gauge value is subscribed to here.
        TableItemNodeStitchLengthViewModel = item;
        TableItemNodeStitchLengthViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.Changed += StitchLengthGaugeNpMmValueOnChanged;
        item.NodeChanged += NodeChanged;
    }

    /// <summary>
    /// Both units are raised together because one gauge value backs both NpValue and MmValue.
    /// </summary>
    private void StitchLengthGaugeNpMmValueOnChanged(object sender, EventArgs<Data.PatternData.Tables.StitchLengthGaugeNpMmValueProperties> e)
    {
        OnPropertyChanged(() => NpValue);
        OnPropertyChanged(() => MmValue);
    }

    /// <summary>
    /// Detaches from the gauge value that the node's CurrentNpMmValueViewModel holds at the time of
    /// this call, mirroring what AddChangeHandler attached.
    /// </summary>
    protected override void RemoveChangeHandler(ITableItemNodeStitchLengthViewModel item)
    {
        item.NodeChanged -= NodeChanged;
        item.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.Changed -= StitchLengthGaugeNpMmValueOnChanged;
    }
    /// <summary>
    /// A node change can alter which values apply to the pattern, so the description and both
    /// lengths are re-announced. PowerTensionSettings, CorrectionRightCarriage and IsProtect are
    /// not refreshed here.
    /// </summary>
    protected override void UpdateAfterNodeAddOrRemove()
    {
        OnPropertyChanged(() => Description);
        OnPropertyChanged(() => NpValue);
        OnPropertyChanged(() => MmValue);
    }

    private void NodeChanged(object sender, EventArgs<Data.PatternData.Tables.TableItemRefNodeStitchLengthProperties> e)
    {
        // Each node property maps to the one view property it feeds. Any other argument value
        // raises nothing.
        switch (e.Argument)
        {
            case Data.PatternData.Tables.TableItemRefNodeStitchLengthProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case Data.PatternData.Tables.TableItemRefNodeStitchLengthProperties.PowerTensionSettings:
                OnPropertyChanged(() => PowerTensionSettings);
                break;
            case Data.PatternData.Tables.TableItemRefNodeStitchLengthProperties.CorrectionRightCarriage:
                OnPropertyChanged(() => CorrectionRightCarriage);
                break;
            case Data.PatternData.Tables.TableItemRefNodeStitchLengthProperties.IsProtect:
                OnPropertyChanged(() => IsProtect);
                break;
        }
    }
}
