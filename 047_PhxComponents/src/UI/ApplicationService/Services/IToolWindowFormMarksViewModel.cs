/*
 * Table tool window for form marks items; it adds a keyed show call to the inherited
 * scroll-and-select of a single table item.
 */
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;

namespace Phx.Components.UI.ApplicationService.Services;
/// <summary>
/// Implementation for tool windows form marks
/// </summary>
public interface IToolWindowFormMarksViewModel : ITableToolWindowViewModel<ITableItemFormMarksViewModel>, IToolWindowViewModel, INotifyPropertyChanged
{
    void ShowFormMarksIfVisible(Key16[] keys);
}
