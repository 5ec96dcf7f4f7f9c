/*
 * Builds the list of belt action choices, with one item for each declared enum member. Each item
 * is created by CreateNewItem and kept in an observable collection for binding.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;
using BeltActionTypeEnum = Phx.Components.Data.PatternData.Tables.BeltActionType;

#nullable enable

namespace Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;

public class BeltActionTypeViewModel : StaticRepository<IBeltActionTypeItemViewModel, BeltActionTypeEnum?>, IBeltActionTypeViewModel
{
    public BeltActionTypeViewModel()
    {
        InternalItems = new AsyncObservableCollection<IBeltActionTypeItemViewModel>();

        // Enum.GetValues yields the members sorted by their underlying value, and that sets the
        // list order. Null is never added, although the item type allows it.
        foreach (var beltActionType in Enum.GetValues(typeof(BeltActionTypeEnum)))
        {
            // The boxed value is cast back to the enum and then widened to the nullable type that
            // CreateNewItem takes.
            InternalItems.Add(CreateNewItem((BeltActionTypeEnum)beltActionType));
        }
    }

    internal sealed override IBeltActionTypeItemViewModel CreateNewItem(BeltActionTypeEnum? value)
        => new BeltActionTypeItemViewModel(value);

    protected override void SetBaseInformation()
    {
        DisplayName = Translation[string.Empty].ToString();
    }
}
