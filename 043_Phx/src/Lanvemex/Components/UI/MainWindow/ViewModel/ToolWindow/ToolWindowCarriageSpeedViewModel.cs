/*
 * Opens the carriage speed tool window on request and selects the table rows whose item keys match
 * the given Key16 values. The content view model is created lazily by the base class, so the first
 * read of ToolWindowContentViewModel builds it.
 */
using Phx.Components.Business.Services;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ProductPatternRefTable;
using Phx.Components.Data.PatternData.RecipeCarriageSpeed.Movement;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using System;
using System.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
public class ToolWindowCarriageSpeedViewModel : ToolWindowViewModelBase<TableCarriageSpeedControlViewModel>, IToolWindowCarriageSpeedViewModel
{
    public ToolWindowCarriageSpeedViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableCarriageSpeedControlViewModel> viewModel) : base(mainWindowViewModel, ToolWindowType.CarriageSpeed, viewModel)
    {
    }

    public override void OnActivated()
    {
        // Reading the content here creates it if needed. base.OnActivated then replaces this
        // contract with DataContract whenever that is non-null.
        DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = ToolWindowContentViewModel.TableBaseViewModel.DataTable;
        base.OnActivated();
    }

    public void ShowCarriageSpeed()
    {
        // Toggle would close an open window, so it is called only when the window is closed.
        if (!IsOpen)
        {
            Toggle();
        }
    }

    public void ShowCarriageSpeed(Key16[] keys)
    {
        ShowCarriageSpeed();

        var vm = ToolWindowContentViewModel;
        // Keys with no matching row are ignored. An empty key array gives an empty selection list.
        var data = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key));

        vm.ScrollAndSelectedItem(data.ToList());
    }

    public void ShowCarriageSpeedMainItems(Key16[] keys)
    {
        ShowCarriageSpeed();

        var vm = ToolWindowContentViewModel;
        // Same selection as above, but only rows flagged IsMainItem qualify.
        var data = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem);

        vm.ScrollAndSelectedItem(data.ToList());
    }

    public void ShowCarriageSpeedIfVisible(Key16[] keys)
    {
        // A closed window stays closed, and its content is not touched.
        if (IsOpen)
        {
            ShowCarriageSpeed();

            var vm = ToolWindowContentViewModel;
            var data = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key));

            vm.ScrollAndSelectedItem(data.ToList());
        }
    }
}
