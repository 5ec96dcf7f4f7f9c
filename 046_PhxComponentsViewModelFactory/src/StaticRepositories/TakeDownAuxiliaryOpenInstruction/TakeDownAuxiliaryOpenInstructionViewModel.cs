/*
 * Supplies a two-entry list of take-down auxiliary open instructions, Open then Close, each
 * wrapped by CreateNewItem in an item view model. The value type is nullable, but the constructor
 * adds only these two non-null values, and SetBaseInformation sets nothing.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

/// <summary>
/// <see cref="IStaticRepository{TItem}"/> for using e.g. in DataGrids for enumerating TakeDownAuxiliaryOpenInstructions
/// </summary>
public class TakeDownAuxiliaryOpenInstructionViewModel : StaticRepository<ITakeDownAuxiliaryOpenInstructionItemViewModel, Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction?>, ITakeDownAuxiliaryOpenInstructionViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="TakeDownAuxiliaryOpenInstructionViewModel"/>.
    /// </summary>
    public TakeDownAuxiliaryOpenInstructionViewModel()
    {
        // The list is filled locally and handed to InternalItems in one assignment, so the
        // property receives the finished list rather than an empty one that grows.
        var tempList = new AsyncObservableCollection<ITakeDownAuxiliaryOpenInstructionItemViewModel>();
        tempList.Add(CreateNewItem(Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction.Open));
        tempList.Add(CreateNewItem(Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction.Close));
        InternalItems = tempList;
    }

    /// <summary>
    /// This also accepts null, in which case the item keeps empty translation keys.
    /// </summary>
    internal sealed override ITakeDownAuxiliaryOpenInstructionItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction? value)
    {
        return new TakeDownAuxiliaryOpenInstructionItemViewModel(value);
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        //nothing to do here
    }
}
