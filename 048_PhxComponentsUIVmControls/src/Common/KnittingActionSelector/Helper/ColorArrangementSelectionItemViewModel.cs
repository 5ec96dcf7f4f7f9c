/*
 * A selection entry that wraps one color arrangement and copies its key-or-id and local flag from
 * that arrangement. Its visibility follows the parent helper's color-arrangement switch, and local
 * arrangements are hidden further while the parent hides local elements.
 */
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

public class ColorArrangementSelectionItemViewModel : KnittingActionSelectionItemViewModel
{
    public ColorArrangementSelectionItemViewModel(KnittingActionSelectorHelper           parentViewModel,
                                                  IColorArrangementViewModelBase colorArrangementViewModelBase) : base(parentViewModel)
    {
        ColorArrangementViewModelBase = colorArrangementViewModelBase;
        Type = KnittingActionSelectionItemType.ColorArrangement;
        KeyOrId = colorArrangementViewModelBase.KeyOrId;
    }

    public IColorArrangementViewModelBase ColorArrangementViewModelBase          { get; }

    public override Data.PatternData.UnionKeKeyOrId? KeyOrId { get; set; }

    public override bool IsLocalElement
    {
        get => ColorArrangementViewModelBase.IsLocalElement;
    }

    public override void UpdateVisibility()
    {
        IsVisible = ParentViewModel.ShowColorArrangements;
        // The local filter overrides the category switch. For example, with ShowColorArrangements
        // true and ShowLocalElements false, a local arrangement stays invisible and a non-local
        // one is shown.
        if (!ParentViewModel.ShowLocalElements && IsLocalElement)
        {
            IsVisible = false;
        }
    }
}
