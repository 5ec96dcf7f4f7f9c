/*
 * Turns the global Sintral function call table into a sub-tab of the Sintral container. The
 * constructor takes TableGlobalSintralFunctionCallViewModel from the project data that the
 * parent's setup editor holds, wraps it in a control model, and copies that table's icon and
 * DataTable onto the tab. Title, hot keys, preview key events and cleanup are then answered by the
 * control model; before the tab closes, an open row edit in its grid is committed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class SintralGlobalFunctionSubContainerViewModel : ContainerViewModelBase<SintralSubTab>
    {
        public SintralGlobalFunctionSubContainerViewModel(SintralContainerViewModel sintralContainerViewModel)
            : base(SintralSubTab.SintralGlobalFunction)
        {
            SintralContainerViewModel = sintralContainerViewModel;
            // SintralContainerViewModel must already be set, because the path to the table view
            // model starts there; any null step on the way throws during construction.
            TableGlobalSintralFunctionCallControlViewModel = new TableGlobalSintralFunctionCallControlViewModel(SintralContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableGlobalSintralFunctionCallViewModel);
            // Both values are copied once, so the tab keeps the icon and DataTable the table had
            // at construction.
            IconResource = TableGlobalSintralFunctionCallControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableGlobalSintralFunctionCallControlViewModel.TableBaseViewModel.DataTable;
        }
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Assigned unconditionally in the constructor, so later members use it directly without
        /// null checks.
        /// </summary>
        public TableGlobalSintralFunctionCallControlViewModel TableGlobalSintralFunctionCallControlViewModel { get; }

        public SintralContainerViewModel SintralContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// Uses the table's DisplayName as the tab name, so no translation key is needed here.
        /// </summary>
        public override void ChangeLanguage() => Name = TableGlobalSintralFunctionCallControlViewModel.TableBaseViewModel.DisplayName;

        public override Boolean HandleHotKey(KeyEventArgs e) => TableGlobalSintralFunctionCallControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableGlobalSintralFunctionCallControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableGlobalSintralFunctionCallControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableGlobalSintralFunctionCallControlViewModel.Cleanup();

        /// <summary>
        /// Finishes any row edit still open in the displayed grid and leaves edit mode; when no
        /// grid is current, nothing happens.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableGlobalSintralFunctionCallControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
