/*
 * Turns the stitch length group table into the Npgk sub-tab of the stitch length container. The
 * constructor wraps the project data's TableStitchLengthGroupViewModel in a control model and
 * takes the tab's icon and data contract from that table. Unlike the other table tabs in this
 * container, the title comes from the "SetupData_StitchLengthContainer_Npgk" translation key
 * rather than from the table's display name. Key handling and cleanup are passed on to the control
 * model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class StitchLengthNpgkSubContainerViewModel : ContainerViewModelBase<StitchLengthSubTab>
    {
        public StitchLengthNpgkSubContainerViewModel(StitchLengthContainerViewModel stitchLengthContainerViewModel)
            : base(StitchLengthSubTab.Npgk)
        {
            StitchLengthContainerViewModel = stitchLengthContainerViewModel;
            // Depends on StitchLengthContainerViewModel, set on the line above; a null setup
            // editor or null project data throws at this point.
            TableStitchLengthGroupControlViewModel = new TableStitchLengthGroupControlViewModel(StitchLengthContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel);
            // Copied once at construction; a later change to the table's icon or DataTable does
            // not reach this tab.
            IconResource = TableStitchLengthGroupControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableStitchLengthGroupControlViewModel.TableBaseViewModel.DataTable;
        }

        /// <summary>
        /// Created unconditionally in the constructor, so the forwarding members call it directly.
        /// </summary>
        public TableStitchLengthGroupControlViewModel TableStitchLengthGroupControlViewModel { get; }
        public override Int32 SortIndex => (Int32)ContainerValue;

        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// Uses a fixed translation key, so the name follows the application language rather than
        /// the table's DisplayName.
        /// </summary>
        public override void ChangeLanguage() => Name = Translation["SetupData_StitchLengthContainer_Npgk"].ToString();

        public override Boolean HandleHotKey(KeyEventArgs e) => TableStitchLengthGroupControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableStitchLengthGroupControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableStitchLengthGroupControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableStitchLengthGroupControlViewModel.Cleanup();

        /// <summary>
        /// Commits an open row edit in the current grid before the tab closes; with no grid shown,
        /// nothing happens.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableStitchLengthGroupControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
