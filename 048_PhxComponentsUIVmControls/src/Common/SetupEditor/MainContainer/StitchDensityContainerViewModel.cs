/*
 * Presents the stitch-density table as one setup-editor tab. The constructor builds a
 * TableStitchDensityControlViewModel from the project's shape collection and fixes DataContract to
 * that table's DataTable, which is not reassigned later. Key events, cleanup and the close-time
 * edit commit all go to the table view model.
 */
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer
{
    public class StitchDensityContainerViewModel : ContainerViewModelBase<SetupEditorTab>
    {
        public StitchDensityContainerViewModel(SetupEditorViewModel setupEditorViewModel)
            : base(SetupEditorTab.StitchDensity)
        {
            // Must be set before the next line, which reaches the shape collection through this
            // reference.
            this.SetupEditorViewModel = setupEditorViewModel;

            TableStitchDensityControlViewModel = new TableStitchDensityControlViewModel(this.SetupEditorViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            IconResource = "ShowStitchDensityTable16";
            // DataContract is get-only, so this constructor assignment is the only one.
            DataContract = TableStitchDensityControlViewModel.TableBaseViewModel.DataTable;
            ChangeLanguage();
        }

        public override int SortIndex
        {
            get
            {
                // Sorted among the setup editor tabs by the numeric value of
                // SetupEditorTab.StitchDensity.
                return (int)ContainerValue;
            }
        }

        public TableStitchDensityControlViewModel TableStitchDensityControlViewModel { get; }
        public SetupEditorViewModel SetupEditorViewModel { get; }

        public override Data.PatternData.IDataContract DataContract { get; }

        /// <summary>
        /// Sealed, so the call in the constructor cannot reach an override in a derived class.
        /// </summary>
        public override sealed void ChangeLanguage()
        {
            // ReSharper disable once StringLiteralTypo
            Name = this.Translation["SetupData_StitchDensityContainer"].ToString();
        }
        /// <summary>
        /// Returns the table view model's result unchanged, so the hotkey counts as handled only if
        /// the table handled it.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            return TableStitchDensityControlViewModel.HandleHotKey(e);
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            TableStitchDensityControlViewModel.HandlePreviewKeyUp(e);
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            TableStitchDensityControlViewModel.HandlePreviewKeyDown(e);
        }

        public override void Cleanup()
        {
            // Only the table view model is cleaned up, because it is the only child this container
            // creates.
            TableStitchDensityControlViewModel.Cleanup();
        }

        internal override void CommitTableEditBeforeClose()
        {
            // The cell that is being edited is committed first and then its row, so an
            // unfinished input is saved before the editor closes.
            TableStitchDensityControlViewModel?.CurrentDataGrid?.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Cell, true);
            TableStitchDensityControlViewModel?.CurrentDataGrid?.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
        }
    }
}
