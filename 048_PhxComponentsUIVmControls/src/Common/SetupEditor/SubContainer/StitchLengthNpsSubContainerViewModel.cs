/*
 * Turns the second stitch length table into the Nps sub-tab of the stitch length container. At
 * construction it looks up TableStitchLengthSecondViewModel through the parent's setup editor and
 * project data, wraps it in a control model, and copies that table's icon and DataTable onto the
 * tab. After that the control model supplies the tab name, handles hot keys and preview key
 * events, and is cleaned up with the tab; an open row edit in its grid is committed before the tab
 * closes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class StitchLengthNpsSubContainerViewModel : ContainerViewModelBase<StitchLengthSubTab>
    {
        public StitchLengthNpsSubContainerViewModel(StitchLengthContainerViewModel stitchLengthContainerViewModel)
            : base(StitchLengthSubTab.Nps)
        {
            StitchLengthContainerViewModel = stitchLengthContainerViewModel;
            // The lookup starts at the parent assigned just above, so the two lines cannot swap;
            // any null link in the chain throws during construction.
            TableStitchLengthSecondControlViewModel = new TableStitchLengthSecondControlViewModel(StitchLengthContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableStitchLengthSecondViewModel);
            // Captured once, not read live, so the tab keeps the values the table had when the tab
            // was built.
            IconResource = TableStitchLengthSecondControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableStitchLengthSecondControlViewModel.TableBaseViewModel.DataTable;
        }
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Never null after construction, which is why the members below call it without checks.
        /// </summary>
        public TableStitchLengthSecondControlViewModel TableStitchLengthSecondControlViewModel { get; }
        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// Uses the table's DisplayName, so the tab title is whatever text the table view model
        /// currently reports.
        /// </summary>
        public override void ChangeLanguage() => Name = TableStitchLengthSecondControlViewModel.TableBaseViewModel.DisplayName;

        public override Boolean HandleHotKey(KeyEventArgs e) => TableStitchLengthSecondControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableStitchLengthSecondControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableStitchLengthSecondControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableStitchLengthSecondControlViewModel.Cleanup();

        /// <summary>
        /// Commits and closes a pending row edit in the visible grid, so that values typed into an
        /// unfinished row are kept when the tab closes.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableStitchLengthSecondControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
