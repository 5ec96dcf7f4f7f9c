/*
 * A selection entry that stands for the default choice. It takes its key-or-id from the parent's
 * default value and holds a reference to the item that the default currently resolves to. Its
 * visibility follows the parent's default-entry switch.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

public class DefaultSelectionItemViewModel : KnittingActionSelectionItemViewModel
{
    private KnittingActionSelectionItemViewModel defaultItemViewModel;

    public DefaultSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel) : base(parentViewModel)
    {
        Type    = KnittingActionSelectionItemType.Default;
        KeyOrId = ParentViewModel.DefaultKeyOrIdValue;
    }

    public KnittingActionSelectionItemViewModel DefaultItemViewModel
    {
        get => defaultItemViewModel;
        set
        {
            defaultItemViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    public sealed override UnionKeKeyOrId? KeyOrId { get; set; }

    /// <summary>
    /// The new key-or-id is passed on only when the held item is a knitting element entry. Any
    /// other item type, or null, is left unchanged.
    /// </summary>
    public void UpdateDefault(UnionKeKeyOrId defaultKeyOrId)
    {
        if (DefaultItemViewModel is KnittingElementSelectionItemViewModel element)
        {
            element.UpdateKeyOrId(defaultKeyOrId);
        }
    }

    public override bool IsLocalElement
    {
        // The default entry never counts as local, so local-element filters do not hide it.
        get => false;
    }

    public override void UpdateVisibility() => IsVisible = ParentViewModel.ShowDefaultEntry;
}
