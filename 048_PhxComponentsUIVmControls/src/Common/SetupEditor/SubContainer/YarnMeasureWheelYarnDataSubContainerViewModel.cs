/*
 * Shows the YarnData sub-tab of the yarn measure wheel container through a yarn data table view
 * model. The constructor builds that view model from the parent container's own
 * PatternProjectDataViewModel rather than going through the setup editor. It sets no icon and
 * gives a null data contract. Key events, cleanup and the final commit reach the table through
 * null checks, and the name comes from a fixed translation key.
 */
using JetBrains.Annotations;
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.YarnData;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class YarnMeasureWheelYarnDataSubContainerViewModel : ContainerViewModelBase<YarnMeasureWheelSubTab>
{
    public YarnMeasureWheelYarnDataSubContainerViewModel(YarnMeasureWheelContainerViewModel yarnMeasureWheelContainerViewModel) : base(YarnMeasureWheelSubTab.YarnData)
    {
        YarnMeasureWheelContainerViewModel = yarnMeasureWheelContainerViewModel;
        TableYarnDataViewModel = new TableYarnDataViewModel(YarnMeasureWheelContainerViewModel.PatternProjectDataViewModel);
        // This tab offers no data contract of its own, so consumers of DataContract get null here.
        DataContract = null;
    }

    public override int SortIndex => (int)ContainerValue;

    /// <summary>
    /// Annotated as possibly null, so each member below reaches it through a null check.
    /// </summary>
    [CanBeNull]
    public TableYarnDataViewModel TableYarnDataViewModel { get; }

    public YarnMeasureWheelContainerViewModel YarnMeasureWheelContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        Name = Translation["SetupData_YarnMeasureWheelContainer_SubTab_YarnData"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // Short-circuiting returns false without calling the table when it is null.
        return TableYarnDataViewModel != null && TableYarnDataViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        TableYarnDataViewModel?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        TableYarnDataViewModel?.HandlePreviewKeyDown(e);
    }

    public override void Cleanup()
    {
        TableYarnDataViewModel?.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
        // This table exposes its grid as DataGridControl instead of CurrentDataGrid, and a null at
        // either step skips the commit.
        TableYarnDataViewModel?.DataGridControl?.CommitEdit();
    }
}
