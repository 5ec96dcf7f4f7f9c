/*
 * A selection entry that offers the change-directory action. It takes its text from the
 * translation table and its key-or-id from the parent helper, and it passes on the parent's
 * command for showing the directory choice. It is visible only while the parent enables that
 * entry.
 */
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

public class ChangeDirectorySelectionItemViewModel : TextSelectionItemViewModel
{
    public ChangeDirectorySelectionItemViewModel(KnittingActionSelectorHelper parentViewModel) : base(parentViewModel)
    {
        Type = KnittingActionSelectionItemType.ChangeDirectory;
        Text = Translation["KnittingElement_ChangeDirectory"].ToString();
        KeyOrId = ParentViewModel.ChangeDirectoryKeyOrId;
    }

    public ActionCommand ShowChangeDirectoryCommand
    {
        get => ParentViewModel.ShowChangeDirectoryCommand;
    }

    public sealed override Data.PatternData.UnionKeKeyOrId? KeyOrId { get; set; }
    public override void ChangeLanguage()            
    {
        // The text is re-read before the base language update, so the entry follows a language
        // switch.
        Text = Translation["KnittingElement_ChangeDirectory"].ToString();
        base.ChangeLanguage();
    }

    public override void UpdateVisibility()              => IsVisible = ParentViewModel.ShowChangeDirectoryEntry;
}
