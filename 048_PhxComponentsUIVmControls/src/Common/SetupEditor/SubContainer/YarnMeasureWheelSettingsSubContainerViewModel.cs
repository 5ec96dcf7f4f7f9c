/*
 * Shows the Settings sub-tab of the yarn measure wheel container. When the pattern project data
 * holds a yarn measure wheel table, the constructor wraps it in a control created with the flag
 * false, copies its icon and data table, and builds an overview view model from the same pattern
 * project data. Without that table, the control, the data contract and the overview all stay null.
 * All key, cleanup and commit members reach the control through null-conditional calls. The tab
 * name comes from a fixed translation key.
 */
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheelOverview;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class YarnMeasureWheelSettingsSubContainerViewModel : ContainerViewModelBase<YarnMeasureWheelSubTab>
{
    public YarnMeasureWheelSettingsSubContainerViewModel(YarnMeasureWheelContainerViewModel yarnMeasureWheelContainerViewModel) : base(YarnMeasureWheelSubTab.Settings)
    {
        YarnMeasureWheelContainerViewModel = yarnMeasureWheelContainerViewModel;

        // When this is null, none of the three properties below is assigned and each stays null.
        if (YarnMeasureWheelContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYarnMeasureWheelViewModel != null)
        {
            // The Correction sub-tab wraps the same table view model with true, so this sub-tab
            // gets a separate control instance that differs only by this flag.
            TableYarnMeasureWheelControlViewModel = new TableYarnMeasureWheelControlViewModel(
                YarnMeasureWheelContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYarnMeasureWheelViewModel,
                false);
            IconResource = TableYarnMeasureWheelControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableYarnMeasureWheelControlViewModel.TableBaseViewModel.DataTable;
            // The overview is built from the whole pattern project data, not from the wheel table,
            // but it is still created only when the wheel table exists.
            TableOverviewControlViewModel = new TableYarnMeasureWheelOverviewViewModel(YarnMeasureWheelContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel);
        }
    }

    public override int SortIndex => (int)ContainerValue;

    public TableYarnMeasureWheelControlViewModel TableYarnMeasureWheelControlViewModel { get; }

    public TableYarnMeasureWheelOverviewViewModel TableOverviewControlViewModel { get; }

    public YarnMeasureWheelContainerViewModel YarnMeasureWheelContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // The name is set from the translation even when the table, and so the overview, is
        // absent.
        Name = Translation["SetupData_YarnMeasureWheelContainer_SubTab_Settings"].ToString();
    }

    /// <summary>
    /// The key handlers do nothing when the wheel table is not present.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        return TableYarnMeasureWheelControlViewModel?.HandleHotKey(e) ?? false;
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableYarnMeasureWheelControlViewModel?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableYarnMeasureWheelControlViewModel?.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        // Only the wheel table control receives the cleanup call here.
        TableYarnMeasureWheelControlViewModel?.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // The commit is skipped when there is no control or the control has no current grid.
        TableYarnMeasureWheelControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
