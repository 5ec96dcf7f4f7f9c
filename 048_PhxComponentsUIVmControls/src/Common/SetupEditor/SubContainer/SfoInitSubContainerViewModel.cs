/*
 * Turns the SfoInit table into a sub-tab of the Fournisseur container. The constructor builds a
 * TableSfoInitControlViewModel from the table view model that the parent's
 * PatternProjectDataViewModel holds, and every key, cleanup and commit call is then passed on to
 * that control model. The tab title comes from a translation key, not from the table's display
 * name, and the tab sets neither an icon nor a data contract.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.SfoInit;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class SfoInitSubContainerViewModel : ContainerViewModelBase<FournisseurSubTab>
    {
        public SfoInitSubContainerViewModel(FournisseurContainerViewModel fourisseurContainerViewModel)
            : base(FournisseurSubTab.SfoInit)
        {
            FournisseurContainerViewModel = fourisseurContainerViewModel;
            // This reads the parent's PatternProjectDataViewModel, so the parent must be assigned
            // on the line above; a null parent throws here during construction.
            TableSfoInitControlViewModel = new TableSfoInitControlViewModel(FournisseurContainerViewModel.PatternProjectDataViewModel.TableSfoInitViewModel);
            // The tab supplies no data table of its own, unlike the Sintral and stitch length
            // table tabs, which pass on their table's DataTable.
            DataContract = null;
        }

        /// <summary>
        /// Tabs are ordered by ContainerValue cast to its integer value.
        /// </summary>
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Marked CanBeNull, so each member below checks it for null, even though the constructor
        /// always assigns a new instance.
        /// </summary>
        [CanBeNull]
        public TableSfoInitControlViewModel TableSfoInitControlViewModel { get; }

        public FournisseurContainerViewModel FournisseurContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        public override void ChangeLanguage() => Name = Translation["SetupData_FournisseurContainer_SFOInit"].ToString();

        /// <summary>
        /// Returns the control model's answer, or false (key not handled) when there is no control
        /// model.
        /// </summary>
        public override Boolean HandleHotKey(KeyEventArgs e)
        {
            if (TableSfoInitControlViewModel != null)
            {
                return TableSfoInitControlViewModel.HandleHotKey(e);
            }

            return false;
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableSfoInitControlViewModel?.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableSfoInitControlViewModel?.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableSfoInitControlViewModel?.Cleanup();

        /// <summary>
        /// Commits a pending row edit in the grid currently shown, if there is one, so that an
        /// edited row is not left uncommitted when the tab closes; true makes the grid leave edit
        /// mode after the commit.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableSfoInitControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
