/*
 * Shows the Main sub-tab of the take-down container around a take-down main table control view
 * model. The constructor reaches the pattern project data through the parent's setup editor, wraps
 * its TableTakeDownMainViewModel, and copies the icon and data table from the control's
 * TableBaseViewModel. On a language change, the name comes from the control's
 * TableTakeDownMainViewModel, and the tooltip joins a translated command text with the translated
 * hotkey for showing this table. Key events, cleanup and the final grid commit are passed to the
 * wrapped control without null checks, except for the commit.
 */
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownMain;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class TakeDownMainSubContainerViewModel : ContainerViewModelBase<TakeDownSubTab>
{
    /// <summary>
    /// The constructor needs the parent's setup editor and its pattern project data to be non-null,
    /// because no checks guard the chain.
    /// </summary>
    public TakeDownMainSubContainerViewModel(TakeDownContainerViewModel takeDownContainerViewModel) : base(TakeDownSubTab.Main)
    {
        TakeDownContainerViewModel = takeDownContainerViewModel;
        TableTakeDownMainControlViewModel = new TableTakeDownMainControlViewModel(TakeDownContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableTakeDownMainViewModel);
        IconResource = TableTakeDownMainControlViewModel.TableBaseViewModel.IconResource;
        DataContract = TableTakeDownMainControlViewModel.TableBaseViewModel.DataTable;
    }

    /// <summary>
    /// The numeric value of TakeDownSubTab.Main is used as the sort position.
    /// </summary>
    public override int SortIndex => (int)ContainerValue;

    public TableTakeDownMainControlViewModel TableTakeDownMainControlViewModel { get; }

    public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // The name is read from the control's TableTakeDownMainViewModel rather than from its
        // TableBaseViewModel, which supplies the icon and data table.
        Name = TableTakeDownMainControlViewModel.TableTakeDownMainViewModel.DisplayName;
        // The text in parentheses is the translated hotkey bound to the show command in the main
        // window configuration, giving text of the form "X (Y)".
        Tooltip = Translation["ShowTableTakeDownMainRibbonCommand"].ToString() + " (" + HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTableTakeDownMainCommand, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText + ")";
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableTakeDownMainControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableTakeDownMainControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableTakeDownMainControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableTakeDownMainControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // If either the control or its current grid is null, the commit is skipped.
        TableTakeDownMainControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
