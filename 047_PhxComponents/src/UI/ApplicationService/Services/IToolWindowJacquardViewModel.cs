/*
 * Table tool window for jacquard items; Show takes a Key16 array, and single-item selection comes
 * from the table contract.
 */
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

namespace Phx.Components.UI.ApplicationService.Services;
public interface IToolWindowJacquardViewModel : ITableToolWindowViewModel<ITableItemJacquardViewModel>, IToolWindowViewModel, INotifyPropertyChanged
{
    void Show(Key16[] jacquardKeys);
}
