/*
 * Jacquard tool window view model that hands a factory for its table content to the base class and
 * routes selection requests to that content. Show(keys) first shows the window, then picks the
 * content's internal items whose key is in the given array and has the content scroll to and
 * select them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Jacquard;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Jacquard.
    /// </summary>
    public class ToolWindowJacquardViewModel : ToolWindowViewModelBase<TableJacquardControlViewModel>, IToolWindowJacquardViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowJacquardViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableJacquardControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.Jacquard, viewModel)
        {
        }

        /// <inheritdoc />
        public void ScrollAndSelectedItem(ITableItemJacquardViewModel tableItemJacquardViewModel)
        {
            this.ToolWindowContentViewModel.ScrollAndSelectedItem(tableItemJacquardViewModel);
        }

        /// <summary>
        /// Show tooltwindow and selects items
        /// </summary>
        public void Show(Key16[] jacquardKeys)
        {
            this.Show();

            // Items keep the content's order, and keys with no matching item are ignored. An empty
            // key array therefore yields an empty list, and a key listed twice still selects its
            // item only once.
            List<TableItemJacquardWrapperViewModel> items = this.ToolWindowContentViewModel.InternalItems
                .Where(itm => jacquardKeys.Contains(itm.ItemViewModel.Key))
                .ToList();

            this.ToolWindowContentViewModel.ScrollAndSelectedItem(items);
        }
    }
}
