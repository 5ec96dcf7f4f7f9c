/*
 * Turns the Sfo table into a sub-tab of the Fournisseur container. The constructor wraps the
 * parent project data's TableSfoViewModel in a TableSfoControlViewModel, and key handling, cleanup
 * and the commit on close are all passed on to it. The title is read from the
 * "SetupData_FournisseurContainer_SFOI" translation key, and no icon or data contract is set.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.Sfo;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class SfoSubContainerViewModel : ContainerViewModelBase<FournisseurSubTab>
    {
        public SfoSubContainerViewModel(FournisseurContainerViewModel fourisseurContainerViewModel)
            : base(FournisseurSubTab.Sfo)
        {
            FournisseurContainerViewModel = fourisseurContainerViewModel;
            // Reads through the parent assigned just above, so the order of these two lines
            // matters; a null parent throws during construction.
            TableSfoControlViewModel = new TableSfoControlViewModel(FournisseurContainerViewModel.PatternProjectDataViewModel.TableSfoViewModel);
            // Null because this tab exposes no data table of its own.
            DataContract = null;
        }

        /// <summary>
        /// ContainerValue, cast to an integer, gives the tab's position among its sibling sub-tabs.
        /// </summary>
        public override Int32 SortIndex => (Int32)ContainerValue;

        /// <summary>
        /// Annotated as nullable, so every use is guarded, although the constructor always creates
        /// it.
        /// </summary>
        [CanBeNull]
        public TableSfoControlViewModel TableSfoControlViewModel { get; }

        public FournisseurContainerViewModel FournisseurContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        public override void ChangeLanguage() => Name = Translation["SetupData_FournisseurContainer_SFOI"].ToString();

        /// <summary>
        /// Returns false, meaning the key is not handled, when no control model exists; otherwise
        /// the control model decides.
        /// </summary>
        public override Boolean HandleHotKey(KeyEventArgs e)
        {
            if (TableSfoControlViewModel != null)
            {
                return TableSfoControlViewModel.HandleHotKey(e);
            }

            return false;
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e) => TableSfoControlViewModel?.HandlePreviewKeyUp(e);

        public override void HandlePreviewKeyDown(KeyEventArgs e) => TableSfoControlViewModel?.HandlePreviewKeyDown(e);

        public override void Cleanup() => TableSfoControlViewModel?.Cleanup();

        /// <summary>
        /// Pushes an open row edit into the data before the tab closes; each null-conditional step
        /// skips the call when there is no control model or no grid is shown.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
            TableSfoControlViewModel?.CurrentDataGrid?.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
