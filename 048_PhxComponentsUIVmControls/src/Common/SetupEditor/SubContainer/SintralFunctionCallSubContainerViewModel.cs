/*
 * Turns the row-based Sintral function call table into a sub-tab of the Sintral container. The
 * constructor reaches the table view model through the parent's SetupEditorViewModel and its
 * PatternProjectDataViewModel, wraps it in a control model, and copies the table's icon and
 * DataTable onto the tab. From then on the tab's title, key handling and cleanup all come from
 * that one control model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class SintralFunctionCallSubContainerViewModel : ContainerViewModelBase<SintralSubTab>
    {
        public SintralFunctionCallSubContainerViewModel(SintralContainerViewModel sintralContainerViewModel)
            : base(SintralSubTab.FunctionCall)
        {
            SintralContainerViewModel = sintralContainerViewModel;
            // The table view model is reached through three levels of the parent, so
            // SintralContainerViewModel must be set first; any null link in that path throws here.
            TableRowSintralFunctionCallControlViewModel = new TableRowSintralFunctionCallControlViewModel(SintralContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel);
            // Icon and data contract are read once at construction, so a later change to the table
            // view model's IconResource or DataTable does not reach this tab.
            IconResource = TableRowSintralFunctionCallControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableRowSintralFunctionCallControlViewModel.TableBaseViewModel.DataTable;
        }
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Always created by the constructor, which is why the members below call it without null
        /// checks.
        /// </summary>
        public TableRowSintralFunctionCallControlViewModel TableRowSintralFunctionCallControlViewModel { get; }

        public SintralContainerViewModel SintralContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// The tab name is the table's DisplayName rather than a translation key, so it follows
        /// whatever language the table view model reports when this is called.
        /// </summary>
        public override void ChangeLanguage() => Name = TableRowSintralFunctionCallControlViewModel.TableBaseViewModel.DisplayName;

        public override Boolean HandleHotKey(KeyEventArgs e) => TableRowSintralFunctionCallControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableRowSintralFunctionCallControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableRowSintralFunctionCallControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableRowSintralFunctionCallControlViewModel.Cleanup();

        /// <summary>
        /// Commits and closes a row edit that is still open in the visible grid, so that closing
        /// the tab does not drop a half-edited row.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableRowSintralFunctionCallControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
