/*
 * Puts the stitch length group table into a tool window of type StitchLengthGroup. Whenever the
 * window is activated, it makes that table's data the transaction manager's active data contract.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowStitchLengthGroupViewModel: ToolWindowViewModelBase<TableStitchLengthGroupControlViewModel>, IToolWindowStitchLengthGroupViewModel
    {
        public ToolWindowStitchLengthGroupViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, Func<Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup.TableStitchLengthGroupControlViewModel> viewModel) : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.ToolWindowType.StitchLengthGroup, viewModel)
        {
        }

        public override void OnActivated()
        {
            // The contract is switched before base activation. The cast throws if the DataTable
            // does not implement IDataContract.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = (IDataContract)ToolWindowContentViewModel.TableBaseViewModel.DataTable;

            base.OnActivated();
        }
    }
}
