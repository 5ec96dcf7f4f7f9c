/*
 * Turns the Sintral print table into a sub-tab of the Sintral container. The constructor finds
 * TableSintralPrintViewModel through the parent's setup editor and project data, wraps it in a
 * control model, and takes the tab's icon and data contract from that table's base view model.
 * Everything else is passed on to the control model: the name comes from the table's DisplayName,
 * and the key events and cleanup go straight to it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.SintralPrint;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class SintralPrintSubContainerViewModel : ContainerViewModelBase<SintralSubTab>
    {
        public SintralPrintSubContainerViewModel(SintralContainerViewModel sintralContainerViewModel)
            : base(SintralSubTab.SintralPrint)
        {
            SintralContainerViewModel = sintralContainerViewModel;
            // The lookup depends on the parent assigned on the previous line; a null parent or a
            // null setup editor throws here.
            TableSintralPrintControlViewModel = new TableSintralPrintControlViewModel(SintralContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableSintralPrintViewModel);
            // Icon and DataTable are captured once here rather than read on each access.
            IconResource = TableSintralPrintControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableSintralPrintControlViewModel.TableBaseViewModel.DataTable;
        }
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Never null after construction, so the forwarding members below do not check it.
        /// </summary>
        public TableSintralPrintControlViewModel TableSintralPrintControlViewModel { get; }

        public SintralContainerViewModel SintralContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        public override void ChangeLanguage() => Name = TableSintralPrintControlViewModel.TableBaseViewModel.DisplayName;

        public override Boolean HandleHotKey(KeyEventArgs e) => TableSintralPrintControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableSintralPrintControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableSintralPrintControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableSintralPrintControlViewModel.Cleanup();

        /// <summary>
        /// Commits a pending row edit in the current grid before the tab closes; with no grid
        /// shown, the call is skipped.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableSintralPrintControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
