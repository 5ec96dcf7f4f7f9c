/*
 * Wraps the carriage speed table as one sub-tab of the carriage speed setup container. The
 * constructor builds a table control view model over the project's carriage speed table and takes
 * the tab icon and the data contract from that table. Later, key events, cleanup and the final row
 * commit are all handed to that control. Unlike the Behavior sub-tab, it reaches the project
 * through the parent's SetupEditorViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class CarriageSpeedSubContainerViewModel : ContainerViewModelBase<CarriageSpeedSubTab>
{
    public override int SortIndex => (int)ContainerValue;

    public TableCarriageSpeedControlViewModel TableCarriageSpeedControlViewModel
    {
        get;
    }

    public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel
    {
        get;
    }

    /// <summary>
    /// Reads the project through the parent's setup editor on every access, so it is not fixed at
    /// construction.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel => CarriageSpeedContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel;

    public override IDataContract DataContract
    {
        get;
    }

    public CarriageSpeedSubContainerViewModel(CarriageSpeedContainerViewModel carriageSpeedContainerViewModel)
        : base(CarriageSpeedSubTab.CarriageSpeed)
    {
        // Assigned before the table control is built, since the next line needs
        // PatternProjectDataViewModel, which depends on this property.
        CarriageSpeedContainerViewModel = carriageSpeedContainerViewModel;
        TableCarriageSpeedControlViewModel = new TableCarriageSpeedControlViewModel(PatternProjectDataViewModel.TableCarriageSpeedViewModel);
        // The icon comes from the table's repository. The cast throws an InvalidCastException if
        // TableBaseViewModel does not implement IRepositoryBase.
        base.IconResource = ((IRepositoryBase)TableCarriageSpeedControlViewModel.TableBaseViewModel).IconResource;
        // The data contract is the DataTable of the carriage speed reference table. The cast
        // throws if the table view model is of another generic shape.
        DataContract = ((ITableRefBaseViewModel<ITableRefCarriageSpeed, ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel>)TableCarriageSpeedControlViewModel.TableBaseViewModel).DataTable;
    }

    public override void ChangeLanguage()
    {
        base.Name = base.Translation["MSECTableTitle"].ToString();
        // This assignment replaces the one above, so the displayed name comes from this key.
        base.Name = base.Translation["SetupData_CarriageSpeedContainer"].ToString();
        // The tooltip is the command's translated text followed by its hotkey text in parentheses,
        // for example "Show table (F5)".
        base.Tooltip = base.Translation["ShowTableCarriageSpeedRibbonCommand"].ToString() + " (" + HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTableCarriageSpeed, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText + ")";
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // The result is whatever the table control reports for the key.
        return TableCarriageSpeedControlViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableCarriageSpeedControlViewModel.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableCarriageSpeedControlViewModel.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableCarriageSpeedControlViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // Commits a pending row edit and leaves edit mode, so typed values reach the table before
        // the tab closes. The null-conditional calls skip this when there is no control or no
        // current grid.
        TableCarriageSpeedControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, exitEditingMode: true);
    }
}
