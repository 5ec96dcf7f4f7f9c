/*
 * Turns the Np stitch length table into a sub-tab of the stitch length container. The constructor
 * takes TableStitchLengthViewModel from the project data of the parent's setup editor, wraps it in
 * a TableStitchLengthControlViewModel, and copies that table's icon and DataTable onto the tab.
 * Name, hot keys, preview key events and cleanup are all answered by that control model; when the
 * tab closes, an open row edit in its grid is committed first.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class StitchLengthNpSubContainerViewModel : ContainerViewModelBase<StitchLengthSubTab>
    {
        public StitchLengthNpSubContainerViewModel(StitchLengthContainerViewModel stitchLengthContainerViewModel)
            : base(StitchLengthSubTab.Np)
        {
            StitchLengthContainerViewModel = stitchLengthContainerViewModel;
            // StitchLengthContainerViewModel must be assigned above, since the table view model is
            // found through it; a null parent throws during construction.
            TableStitchLengthControlViewModel = new TableStitchLengthControlViewModel(StitchLengthContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel);
            // Read once here, so the tab keeps the icon and data table the table had when the tab
            // was built.
            IconResource = TableStitchLengthControlViewModel.TableBaseViewModel.IconResource;
            DataContract = TableStitchLengthControlViewModel.TableBaseViewModel.DataTable;
        }

        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Always set by the constructor, so the members below use it without null checks.
        /// </summary>
        public TableStitchLengthControlViewModel TableStitchLengthControlViewModel { get; }
        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// The tab name is the table's own DisplayName, not a translation key.
        /// </summary>
        public override void ChangeLanguage() => Name = TableStitchLengthControlViewModel.TableBaseViewModel.DisplayName;

        public override Boolean HandleHotKey(KeyEventArgs e) => TableStitchLengthControlViewModel.HandleHotKey(e);

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableStitchLengthControlViewModel.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableStitchLengthControlViewModel.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableStitchLengthControlViewModel.Cleanup();

        /// <summary>
        /// Commits an unfinished row edit in the visible grid and leaves edit mode, so closing the
        /// tab keeps the typed values.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableStitchLengthControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
