/*
 * Shows the take-down auxiliary values of one table item as seen by one single pattern: each value
 * is read through the item's DataItem with SinglePatternDataViewModel.SinglePattern and is not
 * stored here. The base class calls AddChangeHandler and RemoveChangeHandler for the node view
 * models, so node changes reach NodeChanged, which raises notifications for the affected values.
 * When nodes are added or removed, all six values are raised again.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

public class TableItemSinglePatternTakeDownAuxValueViewModel :
    TableItemSinglePatternValuesViewModelBase<TableItemTakeDownAuxiliaryViewModel, TableTakeDownAuxiliaryViewModel, ITableItemRefTakeDownAuxiliary,
        ITableItemNodeTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary>, ITableItemSinglePatternValueTakeDownAuxiliaryViewModel
{
    public TableItemSinglePatternTakeDownAuxValueViewModel(TableItemTakeDownAuxiliaryViewModel parentViewModel,
        ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
    {
    }

    /// <summary>
    /// Gets a text ID from the data item for this pattern and resolves it through
    /// TranslationManager, so the string comes back already translated.
    /// </summary>
    public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

    public TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction => ParentViewModel.DataItem.GetTakeDownAuxiliaryOpenInstruction(SinglePatternDataViewModel.SinglePattern);

    /// <summary>
    /// Resolved again on each read from the factory list, and null when no entry's Value matches
    /// the current instruction.
    /// </summary>
    public ITakeDownAuxiliaryOpenInstructionItemViewModel TakeDownAuxiliaryOpenInstructionViewModel =>
        ViewModel.Factory.GetTakeDownAuxiliaryOpenInstructionViewModel().Items.FirstOrDefault(itm => itm.Value == TakeDownAuxiliaryOpenInstruction);

    public byte? RotationSpeed => ParentViewModel.DataItem.GetRotationSpeed(SinglePatternDataViewModel.SinglePattern);

    public byte? Pressure => ParentViewModel.DataItem.GetPressure(SinglePatternDataViewModel.SinglePattern);

    public byte? SystemNumber => ParentViewModel.DataItem.GetSystemNumber(SinglePatternDataViewModel.SinglePattern);

    /// <summary>
    /// Add and remove must attach and detach the same NodeChanged method; otherwise a removed node
    /// would keep raising notifications here.
    /// </summary>
    protected override void AddChangeHandler(ITableItemNodeTakeDownAuxiliaryViewModel item)
    {
        item.NodeChanged += NodeChanged;
    }

    protected override void RemoveChangeHandler(ITableItemNodeTakeDownAuxiliaryViewModel item)
    {
        item.NodeChanged -= NodeChanged;
    }

    /// <summary>
    /// Adding or removing a node can change which node supplies a value for this pattern, so every
    /// derived value is raised, including the looked-up instruction view model.
    /// </summary>
    protected override void UpdateAfterNodeAddOrRemove()
    {
        OnPropertyChanged(() => Description);
        OnPropertyChanged(() => TakeDownAuxiliaryOpenInstruction);
        OnPropertyChanged(() => TakeDownAuxiliaryOpenInstructionViewModel);
        OnPropertyChanged(() => RotationSpeed);
        OnPropertyChanged(() => Pressure);
        OnPropertyChanged(() => SystemNumber);
    }

    private void NodeChanged(object sender, EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefNodeTakeDownAuxiliaryProperties.Description:
                OnPropertyChanged(() => Description);
                break;

            // The instruction view model depends on the raw instruction, so both notifications are
            // raised together.
            case TableItemRefNodeTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction:
                OnPropertyChanged(() => TakeDownAuxiliaryOpenInstruction);
                OnPropertyChanged(() => TakeDownAuxiliaryOpenInstructionViewModel);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.RotationSpeed:
                OnPropertyChanged(() => RotationSpeed);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.Pressure:
                OnPropertyChanged(() => Pressure);
                break;

            case TableItemRefNodeTakeDownAuxiliaryProperties.SystemNumber:
                OnPropertyChanged(() => SystemNumber);
                break;
        }
    }
}
