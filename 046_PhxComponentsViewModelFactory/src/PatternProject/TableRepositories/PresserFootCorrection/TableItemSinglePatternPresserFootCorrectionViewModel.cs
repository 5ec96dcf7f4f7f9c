/*
 * Presents one single pattern's presser foot correction values from a parent table item. Each
 * value is read for that pattern from the parent's data item and halved for display. The base
 * class connects node view models to this one through AddChangeHandler and RemoveChangeHandler.
 * Node change events become property change notifications for the matching property, and
 * UpdateAfterNodeAddOrRemove refreshes all of them at once. Nothing is cached, so each
 * notification makes bindings read the data item again.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrectionRef;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;

public class TableItemSinglePatternPresserFootCorrectionViewModel(
    TableItemPresserFootCorrectionViewModel parentViewModel,
    ISinglePatternDataViewModel singlePatternDataViewModel)
    : TableItemSinglePatternValuesViewModelBase<TableItemPresserFootCorrectionViewModel,
        TablePresserFootCorrectionViewModel, ITableItemRefPresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection>(
        parentViewModel, singlePatternDataViewModel), ITableItemSinglePatternValuePresserFootCorrectionViewModel
{
    /// <summary>
    /// The data item resolves a text ID for the current single pattern, and the translation manager
    /// turns that ID into display text.
    /// </summary>
    public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

    /// <summary>
    /// Stored values are in half units, so a stored 5 reads as 2.5. A null from the data item stays
    /// null through the division.
    /// </summary>
    public double? WPresserFootDownCorrectionNic32 =>
        ParentViewModel.DataItem.GetWPresserFootDownCorrectionNic32(SinglePatternDataViewModel.SinglePattern) / 2.0;

    public double? WPresserFootUpCorrectionNic32 =>
        ParentViewModel.DataItem.GetWPresserFootUpCorrectionNic32(SinglePatternDataViewModel.SinglePattern) / 2.0;

    public double? EPresserFootDownCorrectionNic32 =>
        ParentViewModel.DataItem.GetEPresserFootDownCorrectionNic32(SinglePatternDataViewModel.SinglePattern) / 2.0;

    public double? EPresserFootUpCorrectionNic32 =>
        ParentViewModel.DataItem.GetEPresserFootUpCorrectionNic32(SinglePatternDataViewModel.SinglePattern) / 2.0;

    /// <summary>
    /// Subscribing per node lets an edit on any node reach this view model. RemoveChangeHandler
    /// must mirror this to drop the subscription.
    /// </summary>
    protected override void AddChangeHandler(ITableItemNodePresserFootCorrectionViewModel item)
    {
        item.NodeChanged += NodeChanged;
    }

    protected override void RemoveChangeHandler(ITableItemNodePresserFootCorrectionViewModel item)
    {
        item.NodeChanged -= NodeChanged;
    }

    /// <summary>
    /// Adding or removing a node can change what the data item returns for this pattern, so all
    /// five values are announced again.
    /// </summary>
    protected override void UpdateAfterNodeAddOrRemove()
    {
        OnPropertyChanged(() => Description);
        OnPropertyChanged(() => WPresserFootDownCorrectionNic32);
        OnPropertyChanged(() => WPresserFootUpCorrectionNic32);
        OnPropertyChanged(() => EPresserFootDownCorrectionNic32);
        OnPropertyChanged(() => EPresserFootUpCorrectionNic32);
    }

    private void NodeChanged(object? sender, EventArgs<TableItemRefNodePresserFootCorrectionProperties> e)
    {
        // Arguments other than these five, such as SinglePatternKey, raise nothing here.
        switch (e.Argument)
        {
            case TableItemRefNodePresserFootCorrectionProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.WPresserFootDownCorrectionNic32:
                OnPropertyChanged(() => WPresserFootDownCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.WPresserFootUpCorrectionNic32:
                OnPropertyChanged(() => WPresserFootUpCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.EPresserFootDownCorrectionNic32:
                OnPropertyChanged(() => EPresserFootDownCorrectionNic32);
                break;
            case TableItemRefNodePresserFootCorrectionProperties.EPresserFootUpCorrectionNic32:
                OnPropertyChanged(() => EPresserFootUpCorrectionNic32);
                break;
        }
    }
}
