/*
 * Table tool window for form border color items; it adds a keyed show call to the
 * scroll-and-select inherited from the table contract.
 */
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;

namespace Phx.Components.UI.ApplicationService.Services;
public interface IToolWindowFormBorderColorViewModel : ITableToolWindowViewModel<ITableItemFormBorderColorViewModel>, IToolWindowViewModel, INotifyPropertyChanged
{
    void ShowFormBorderColorIfVisible(Key16[] keys);
}
