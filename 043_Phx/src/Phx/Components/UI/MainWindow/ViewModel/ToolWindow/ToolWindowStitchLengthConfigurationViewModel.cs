/*
 * Hosts the stitch length configuration in a tool window. It makes the stitch length table the
 * active data contract when the window is activated, and offers several ways to open the window
 * and select rows in that table. Every selection goes through the nested table control's
 * ScrollAndSelectedItem. The key-based variants filter its InternalItems by key.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.StitchLengthConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowStitchLengthConfigurationViewModel: ToolWindowViewModelBase<StitchLengthConfigurationViewModel>, IToolWindowStitchLengthConfigurationViewModel
    {
        public ToolWindowStitchLengthConfigurationViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, Func<Phx.Components.UI.VmControls.Pattern.StitchLengthConfiguration.StitchLengthConfigurationViewModel> viewModel) : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.ToolWindowType.StitchLengthConfiguration, viewModel)
        {
        }

        public override void Cleanup()
        {
            // The content is cleaned up only if it was created, so closing a never-opened window
            // creates nothing.
            if(IsViewModelInitialized)
            {
                ToolWindowContentViewModel.Cleanup();
            }
            base.Cleanup();
        }


        public override void OnActivated()
        {
            // The active data contract is set before base activation runs. The cast throws if the
            // table's DataTable does not implement IDataContract.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract =(IDataContract)ToolWindowContentViewModel.TableStitchLengthControlViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }

        public  void ShowStitchLength()
        {
            Show();
        }

        public  void ShowStitchLength(ITableItemStitchLengthViewModel tableItemStitchLengthViewModel)
        {
            // Toggle runs only when the window is closed, so a window that is already open is not
            // closed by this call.
            if(IsOpen == false)
            {
                Toggle();
            }

            ToolWindowContentViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(tableItemStitchLengthViewModel);            
        }

        public void ShowStitchLength(Phx.Components.Data.Key16[] keys)
        {
            Show();

            // Rows whose key is in the array, in table order. Unknown keys are ignored, and an
            // empty array selects nothing.
            var selectedItem
                = ToolWindowContentViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();

            ToolWindowContentViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(selectedItem);
        }
        public void ShowStitchLengthMainItems(Phx.Components.Data.Key16[] keys)
        {
            Show();

            var selectedItem
                = ToolWindowContentViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

            ToolWindowContentViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(selectedItem);
        }
        public void ShowStitchLengthIfVisible(Phx.Components.Data.Key16[] keys)
        {
            // When the window is closed nothing happens, so calling this never opens the window.
            if(IsOpen)
            {
                 var selectedItem
                    = ToolWindowContentViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();

                ToolWindowContentViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(selectedItem);

            }
            
        }
    }
}
