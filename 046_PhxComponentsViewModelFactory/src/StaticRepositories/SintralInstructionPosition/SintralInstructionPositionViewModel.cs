/*
 * Provides the selectable instruction positions: the constructor wraps three values, AtEnd,
 * AtStart and AtStartAndEnd, in item view models and publishes them as InternalItems.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;

public class SintralInstructionPositionViewModel:  StaticRepository<ISintralInstructionPositionItemViewModel, Data.PatternData.Tables.SintralInstructionPosition>,
    ISintralInstructionPositionViewModel
{
    public SintralInstructionPositionViewModel()
    {
        // Items are added in display order, and the finished collection is assigned once.
        // Positions not added here are never offered, and each added position needs a case in the
        // item's switch to get a key.
        var positions = new AsyncObservableCollection<ISintralInstructionPositionItemViewModel>();
        // positions.Add(this.CreateNewItem(Data.PatternData.Tables.SintralInstructionPosition.Undefined)); (other version)
        positions.Add(this.CreateNewItem(Data.PatternData.Tables.SintralInstructionPosition.AtEnd));
        positions.Add(this.CreateNewItem(Data.PatternData.Tables.SintralInstructionPosition.AtStart));
        positions.Add(this.CreateNewItem(Data.PatternData.Tables.SintralInstructionPosition.AtStartAndEnd));
        this.InternalItems = positions;
    }

    internal sealed override ISintralInstructionPositionItemViewModel CreateNewItem(Data.PatternData.Tables.SintralInstructionPosition value)
    {
        return new SintralInstructionPositionItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }
}
