/*
 * Brings the take-down auxiliary, take-down main and Yci tables of the setup editor tool window
 * into view and selects the rows whose keys are passed in. Each method first calls a parameterless
 * Show overload for the matching table. It then reads that table's control view model through
 * ToolWindowContentViewModel, filters its InternalItems by key membership and passes the matches
 * to ScrollAndSelectedItem. The IfVisible variants do nothing while the window is not open, and
 * the MainItems variants keep only rows flagged IsMainItem. Keys with no matching row are ignored,
 * and an empty match list is still passed on.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.SetupEditor.Shared;
using Phx.Components.UI.VmControls.Common.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownMain;
using Phx.Components.UI.VmControls.Common.Tables.Yci;
using Phx.Components.UI.YarnCarrier2YciPositionConflictChecker.Service;
using Phx.Components.UI.YarnCarrier2YciPositionConflictChecker.ViewModel;
using Phx.Components.UI.YarnCarrier2YciPositionConflictChecker.Views;
using Phx.Components.UI.YciPositioner.Service;
using Phx.Components.UI.YciPositioner.ViewModel;
using Phx.Components.UI.YciPositioner.Views;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using System.Linq;

using Phx.Components.UI.VmControls.Common.Tables.Base.Editors;
using Phx.Components.UI.VmControls.Common.Tables.Mode;
using Phx.Components.UI.VmControls.Common.Tables.TableManager;
using Phx.Core.Data.Mode;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    ///    This viewmodel handles the tool window setup editor.
    /// </summary>
    public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
    {


        /// <summary>
        /// The parameterless overload runs before the container is read, and the null-forgiving
        /// operator assumes ToolWindowContentViewModel is set by then; no null check guards this
        /// path.
        /// </summary>
        public void ShowTakeDownAuxiliary(Key16[] takeDownAuxiliaryKeys)
        {
            ShowTakeDownAuxiliary();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;

            var tableTakeDownAuxiliaryControlViewModel = takeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel;


            // Rows are kept in table order when their key is in the array. For keys {A, B}, rows
            // keyed A or B are selected, a key matching no row adds nothing, and a key repeated in
            // the array does not select its row twice. Contains scans the array for every row, so
            // the cost grows with rows times keys.
            var allItems = tableTakeDownAuxiliaryControlViewModel.InternalItems.Where(itm => takeDownAuxiliaryKeys.Contains(itm.ItemViewModel.Key)).ToList();
            // allItems is already a list, so ToList here only hands a new list with the same rows
            // to the table.
            tableTakeDownAuxiliaryControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }

        public void ShowTakeDownAuxiliaryMainItems(Key16[] takeDownAuxiliaryKeys)
        {
            ShowTakeDownAuxiliary();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;
            var tableTakeDownAuxiliaryControlViewModel =
                takeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel
                    .TableTakeDownAuxiliaryControlViewModel;

            // The IsMainItem condition drops non-main rows even when their key is in the array.
            // For example, a listed key whose only row is not a main item selects nothing.
            var allItems = tableTakeDownAuxiliaryControlViewModel.InternalItems.Where(itm =>
                takeDownAuxiliaryKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();
            tableTakeDownAuxiliaryControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }


        public void ShowTakeDownAuxiliaryIfVisible(Key16[] takeDownAuxiliaryKeys)
        {
            // A closed window stays closed and its selection is left unchanged.
            // ShowTakeDownAuxiliary, by contrast, always shows the table.
            if (!this.IsOpen)
            {
                return;
            }

            ShowTakeDownAuxiliary();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;

            var tableTakeDownAuxiliaryControlViewModel = takeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel;

            var allItems = tableTakeDownAuxiliaryControlViewModel.InternalItems.Where(itm => takeDownAuxiliaryKeys.Contains(itm.ItemViewModel.Key)).ToList();
            tableTakeDownAuxiliaryControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }

        /// <summary>
        /// Follows the same show, filter and select steps as the auxiliary path, but on the
        /// take-down main table.
        /// </summary>
        public void ShowTakeDownMain(Key16[] takeDownMainKeys)
        {
            ShowTakeDownMain();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;
            var tableTakeDownMainControlViewModel = takeDownContainerViewModel.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel;
            var allItems = tableTakeDownMainControlViewModel.InternalItems.Where(itm => takeDownMainKeys.Contains(itm.ItemViewModel.Key)).ToList();

            tableTakeDownMainControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }

        public void ShowTakeDownMainMainItems(Key16[] takeDownMainKeys)
        {
            ShowTakeDownMain();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;
            var tableTakeDownMainControlViewModel =
                takeDownContainerViewModel.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel;
            // Only rows that are main items and have a listed key survive, so the selection can be
            // smaller than the key array.
            var allItems = tableTakeDownMainControlViewModel.InternalItems.Where(itm =>
                takeDownMainKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

            tableTakeDownMainControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }

        public void ShowTakeDownMainIfVisible(Key16[] takeDownMainKeys)
        {
            // Returns early while the window is not open, so a caller can forward selections
            // without forcing the tool window open.
            if (!this.IsOpen)
            {
                return;
            }

            ShowTakeDownMain();
            var takeDownContainerViewModel = this.ToolWindowContentViewModel!.TakeDownContainerViewModel;

            var tableTakeDownMainControlViewModel = takeDownContainerViewModel.TakeDownMainSubContainerViewModel
                .TableTakeDownMainControlViewModel;

            var allItems = tableTakeDownMainControlViewModel.InternalItems.Where(itm => takeDownMainKeys.Contains(itm.ItemViewModel.Key)).ToList();
            tableTakeDownMainControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }


        public void ShowYci(Key16[] yciKeys)
        {
            ShowYci();
            // Unlike the take-down methods, this path checks the container for null after showing
            // the table. If it is null, the method returns without selecting anything.
            if (this.ToolWindowContentViewModel!.YarnCarrierContainerViewModel == null)
            {
                return;
            }
            var yciContainerViewModel = this.ToolWindowContentViewModel!.YarnCarrierContainerViewModel;

            var tableYciControlViewModel = yciContainerViewModel.YciSubContainerViewModel.TableYciControlViewModel;

            // Uses the same key-membership filter as the take-down tables, with no main-item
            // restriction.
            var allItems = tableYciControlViewModel.InternalItems.Where(itm => yciKeys.Contains(itm.ItemViewModel.Key)).ToList();
            tableYciControlViewModel.ScrollAndSelectedItem(allItems.ToList());
        }


    }


}
