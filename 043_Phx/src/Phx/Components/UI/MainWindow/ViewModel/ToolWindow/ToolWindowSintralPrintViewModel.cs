/*
 * Hosts the Sintral print table in a tool window and lets callers open it and select rows, either
 * from one table item or from a set of keys. The content view model comes from the factory passed
 * to the base class, and selection and scrolling are handed to it.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.SintralPrint;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using ToolWindowType = Phx.Components.UI.MainWindow.ViewModel.ToolWindowType;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowSintralPrintViewModel: ToolWindowViewModelBase<TableSintralPrintControlViewModel>, IToolWindowSintralPrintViewModel
    {

        public ToolWindowSintralPrintViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, Func<Phx.Components.UI.VmControls.Common.Tables.SintralPrint.TableSintralPrintControlViewModel> viewModel) : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.ToolWindowType.SintralPrint, viewModel)
        {
        }
        

        public void ScrollAndSelectedItem(ITableItemSintralPrintViewModel tableItem)
        {
            ToolWindowContentViewModel.ScrollAndSelectedItem(tableItem);
        }

        public void Show(Phx.Components.Data.Key16[] sintralPrintKeys)
        {
            // The window is shown before its rows are searched and selected.
            Show();
            // Only rows whose key is in the array are kept, in table order. Keys with no row are
            // ignored, and a key given twice still yields one row. An empty array gives an empty
            // list.
            var list =  ToolWindowContentViewModel.InternalItems
                        .Where(itm => sintralPrintKeys.Contains(itm.ItemViewModel.Key))
                        .ToList();

            ToolWindowContentViewModel.ScrollAndSelectedItem(list);     
           
        }



    }
}
