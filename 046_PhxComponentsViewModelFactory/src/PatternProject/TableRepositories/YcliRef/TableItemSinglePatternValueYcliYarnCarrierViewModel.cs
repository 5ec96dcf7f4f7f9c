/*
 * Presents the ycli values of one yarn carrier for one single pattern. Each value is read through
 * the data item's Get methods using the pattern and the carrier number, not from the node view
 * models. The main node value and, when the parent has a sub node, the sub node value for the same
 * carrier serve only as change sources: their ValueChanged events are turned into PropertyChanged
 * for the matching property. UpdateDataSource swaps these sources after the parent's nodes change,
 * and Cleanup detaches from them.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>View model for the carrier ycli repository.</summary>
public class TableItemSinglePatternValueYcliYarnCarrierViewModel : BindingBase, ITableItemSinglePatternValueYcliYarnCarrierViewModel
{
    /// <inheritdoc />
    public TableItemSinglePatternValueYcliYarnCarrierViewModel(TableItemSinglePatternYcliValuesViewModel tableItemSinglePatternYcliValuesViewModel, byte yarnCarrierNumber)
    {
        ParentViewModel = tableItemSinglePatternYcliValuesViewModel;
        YarnCarrierNumber = yarnCarrierNumber;

        // Looks up this carrier in the parent's main node. When the parent has no sub node, the ?.
        // operator skips the sub node lookup and SubNodeSource stays null.
        MainNodeSource = ParentViewModel.MainNode[yarnCarrierNumber];
        SubNodeSource = ParentViewModel.SubNode?[yarnCarrierNumber];
        // Both sources share one handler, so a change in either refreshes the same property; a
        // null source is simply not subscribed.
        if (MainNodeSource != null)
            MainNodeSource.ValueChanged += MainNodeSource_ValueChanged;
        if (SubNodeSource != null)
            SubNodeSource.ValueChanged += MainNodeSource_ValueChanged;
    }

    /// <inheritdoc />
    public ITableItemNodeYcliYarnCarrierValueViewModel SubNodeSource { get; set; }
    /// <inheritdoc />
    public ITableItemNodeYcliYarnCarrierValueViewModel MainNodeSource { get; set; }
    /// <inheritdoc />
    public byte YarnCarrierNumber { get; }
    /// <inheritdoc />
    public short? CorrectionValueHorizontalLeft => ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueHorizontalLeft(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionValueHorizontalRight => ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueHorizontalRight(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionValueVertical => ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueVertical(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionValueVerticalLayingStart => ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueVerticalLayingStart(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionValueVerticalLayingEnd => ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueVerticalLayingEnd(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionSwing => ParentViewModel.ParentViewModel.DataItem.GetCorrectionSwing(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionSwingLayingStart => ParentViewModel.ParentViewModel.DataItem.GetCorrectionSwingLayingStart(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public short? CorrectionSwingLayingEnd => ParentViewModel.ParentViewModel.DataItem.GetCorrectionSwingLayingEnd(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);
    
    /// <inheritdoc />
    public ushort? AutarcicSpeed => ParentViewModel.ParentViewModel.DataItem.GetAutarcicSpeed(ParentViewModel.SinglePatternDataViewModel.SinglePattern, YarnCarrierNumber);

    /// <inheritdoc />
    public TableItemSinglePatternYcliValuesViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public void UpdateDataSource()
    {
        // Detaching must happen before the lookup. Once the properties are reassigned, the old
        // sources can no longer be unsubscribed and would keep calling this row.
        if (MainNodeSource != null)
            MainNodeSource.ValueChanged -= MainNodeSource_ValueChanged;
        if (SubNodeSource != null)
            SubNodeSource.ValueChanged -= MainNodeSource_ValueChanged;

        // Update Data Source
        MainNodeSource = ParentViewModel.MainNode[YarnCarrierNumber];
        // The new sources may be null, for example when the parent no longer has a sub node.
        SubNodeSource = ParentViewModel.SubNode?[YarnCarrierNumber];

        if (MainNodeSource != null)
            MainNodeSource.ValueChanged += MainNodeSource_ValueChanged;
        if (SubNodeSource != null)
            SubNodeSource.ValueChanged += MainNodeSource_ValueChanged;

        // Announces every property as changed, because all values are read from the data item and
        // any of them may differ after the sources are swapped.
        OnAllPropertiesChanged();
    }

    /// <inheritdoc />
    public void Cleanup()
    {
        // Detaches from both current sources but keeps the references, so a later UpdateDataSource
        // call would subscribe again.
        if (MainNodeSource != null)
            MainNodeSource.ValueChanged -= MainNodeSource_ValueChanged;
        if (SubNodeSource != null)
            SubNodeSource.ValueChanged -= MainNodeSource_ValueChanged;
    }

    /// <summary>
    /// Receives events from both the main and the sub source without checking the sender, so a
    /// change in either one refreshes the same property.
    /// </summary>
    private void MainNodeSource_ValueChanged(object sender, EventArgs<YcliYarnCarrierValueProperties> e)
    {
        switch (e.Argument)
        {
            case YcliYarnCarrierValueProperties.CorrectionValueHorizontalLeft:
                OnPropertyChanged(() => CorrectionValueHorizontalLeft);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueHorizontalRight:
                OnPropertyChanged(() => CorrectionValueHorizontalRight);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVertical:
                OnPropertyChanged(() => CorrectionValueVertical);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingStart:
                OnPropertyChanged(() => CorrectionValueVerticalLayingStart);
                break;
            case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingEnd:
                OnPropertyChanged(() => CorrectionValueVerticalLayingEnd);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwing:
                OnPropertyChanged(() => CorrectionSwing);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwingLayingStart:
                OnPropertyChanged(() => CorrectionSwingLayingStart);
                break;
            case YcliYarnCarrierValueProperties.CorrectionSwingLayingEnd:
                OnPropertyChanged(() => CorrectionSwingLayingEnd);
                break;
            case YcliYarnCarrierValueProperties.AutarcicSpeed:
                OnPropertyChanged(() => AutarcicSpeed);
                break;
            // Each property id a source forwards must have a case above; any other id ends here in
            // an ArgumentOutOfRangeException raised while the source fires ValueChanged.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
