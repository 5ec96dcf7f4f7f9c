/*
 * Tool window that hosts the stitch-length table view model. When the window is activated, the
 * table's DataTable becomes the transaction manager's active data contract. The Show methods open
 * the window and then filter the table's internal items by key. The matching items are passed to
 * ScrollAndSelectedItem, which scrolls to them and selects them.
 */
using System;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{

    public class ToolWindowStitchLengthViewModel : ToolWindowViewModelBase<TableStitchLengthControlViewModel>, IToolWindowStitchLengthViewModel
    {
         public ToolWindowStitchLengthViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableStitchLengthControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.StitchLength, viewModel)
        {
        }

        public override void OnActivated()
        {
            // This runs before the base call, so the active data contract already points at this
            // table's DataTable when the base activation logic runs.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }

        public void ShowStitchLength()
        {
            Show();
        }

        public void ShowStitchLength(Key16[] keys)
        {
            Show();
            // The matches keep table order, not key order. Keys with no matching row are skipped,
            // and an empty list is still passed on.
            var items = ToolWindowContentViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
            ToolWindowContentViewModel.ScrollAndSelectedItem(items.ToList());
        }

        public void ShowStitchLengthMainItems(Key16[] keys)
        {
            Show();
            // Unlike the overload above, a row must also be flagged IsMainItem. For example, if
            // keys {A} match one main row and one non-main row, only the main row is selected.
            var items = ToolWindowContentViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();
            ToolWindowContentViewModel.ScrollAndSelectedItem(items.ToList());
        }

        public void ShowStitchLengthIfVisible(Key16[] keys)
        {
            // Show is not called here, so a closed window stays closed and nothing is selected.
            if (IsOpen)
            {
                var items = ToolWindowContentViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
                ToolWindowContentViewModel.ScrollAndSelectedItem(items.ToList());
            }
        }
    }
}
