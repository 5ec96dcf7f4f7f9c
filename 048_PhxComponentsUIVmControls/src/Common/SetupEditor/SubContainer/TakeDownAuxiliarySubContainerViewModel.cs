/*
 * Shows the Auxiliary sub-tab of the take-down container around a take-down auxiliary table
 * control view model. The constructor takes the table view model from the pattern project data
 * reached through the parent's setup editor, wraps it, and copies its icon and data table for the
 * tab. On a language change, the name comes from the table and the tooltip joins a translated
 * command text with the translated hotkey for showing this table. Key events, cleanup and the
 * final grid commit are passed to the wrapped control.
 */
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class TakeDownAuxiliarySubContainerViewModel : ContainerViewModelBase<TakeDownSubTab>
{
    /// <summary>
    /// The parent's setup editor and its pattern project data must be set, because the chain is
    /// dereferenced without checks.
    /// </summary>
    public TakeDownAuxiliarySubContainerViewModel(TakeDownContainerViewModel takeDownContainerViewModel) : base(TakeDownSubTab.Auxiliary)
    {
        TakeDownContainerViewModel = takeDownContainerViewModel;
        TableTakeDownAuxiliaryControlViewModel = new TableTakeDownAuxiliaryControlViewModel(TakeDownContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel);
        IconResource = TableTakeDownAuxiliaryControlViewModel.TableBaseViewModel.IconResource;
        DataContract = TableTakeDownAuxiliaryControlViewModel.TableBaseViewModel.DataTable;
    }

    /// <summary>
    /// The sort position equals the numeric value of TakeDownSubTab.Auxiliary, which is given to
    /// the base constructor.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public TableTakeDownAuxiliaryControlViewModel TableTakeDownAuxiliaryControlViewModel { get; }

    public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        Name = TableTakeDownAuxiliaryControlViewModel.TableBaseViewModel.DisplayName;
        // The hotkey is looked up for the show-table command in the main window hotkey
        // configuration, and its translated text goes in parentheses, so a command text "X" and a
        // hotkey text "Y" give "X (Y)".
        Tooltip = Translation["ShowTableTakeDownAuxiliaryRibbonCommand"].ToString() + " (" + HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTableTakeDownAuxiliaryCommand, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText + ")";
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableTakeDownAuxiliaryControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableTakeDownAuxiliaryControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableTakeDownAuxiliaryControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableTakeDownAuxiliaryControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // If there is no control or no current grid, no edit is committed.
        TableTakeDownAuxiliaryControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
