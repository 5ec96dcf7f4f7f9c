/*
 * Shows the Correction sub-tab of the yarn measure wheel container. When the pattern project data
 * holds a yarn measure wheel table, the constructor wraps that table in a control created with the
 * flag true, copies its icon and data table, and takes the configuration data view model from the
 * control's pattern project data. When the table is null, the control, the data contract and the
 * configuration data view model all stay null. The key, cleanup and commit members therefore go
 * through null-conditional calls. The name comes from a fixed translation key, so it does not
 * depend on the table.
 */
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

[HelpTopic(HelpTopicId.SymbolView_Dialog_CreateSetupModule_Step2_Step2Page3)]
public class YarnMeasureWheelCorrectionSubContainerViewModel : ContainerViewModelBase<YarnMeasureWheelSubTab>
{
    public YarnMeasureWheelCorrectionSubContainerViewModel(YarnMeasureWheelContainerViewModel yarnMeasureWheelContainerViewModel) : base(YarnMeasureWheelSubTab.Correction)
    {
        YarnMeasureWheelContainerViewModel = yarnMeasureWheelContainerViewModel;

        // A missing wheel table is allowed; skipping this block leaves IconResource unassigned
        // here and the control, DataContract and ConfigurationDataViewModel null.
        if (YarnMeasureWheelContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYarnMeasureWheelViewModel != null)
        {
            // The Settings sub-tab wraps the same table view model with false, so each of the two
            // sub-tabs gets its own control instance, and this flag is the difference between
            // them.
            TableYarnMeasureWheelControlViewModel = new TableYarnMeasureWheelControlViewModel(
                YarnMeasureWheelContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableYarnMeasureWheelViewModel,
                true);
            IconResource = TableYarnMeasureWheelControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableYarnMeasureWheelControlViewModel.TableBaseViewModel.DataTable;
            // This is read through the newly created control, so it depends on the control being
            // built first in this block.
            ConfigurationDataViewModel = TableYarnMeasureWheelControlViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel;
        }
    }

    public override int SortIndex => (int)ContainerValue;

    public TableYarnMeasureWheelControlViewModel TableYarnMeasureWheelControlViewModel { get; }

    public YarnMeasureWheelContainerViewModel YarnMeasureWheelContainerViewModel { get; }

    public IConfigurationDataViewModel ConfigurationDataViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        // Because the name comes from a translation key and not from the table, it is set even
        // when no wheel table exists.
        Name = Translation["SymbolView_Tooltip_YcLabelCorrection"].ToString();
    }

    /// <summary>
    /// Like cleanup and commit, the key handlers check for null, so they also work when the wheel
    /// table is absent.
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
        TableYarnMeasureWheelControlViewModel?.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // The commit is skipped when there is no table control or the control has no current grid.
        TableYarnMeasureWheelControlViewModel?.CurrentDataGrid?.CommitEdit();
    }
}
