using System.ComponentModel;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Implementation for all table type tool windows
/// </summary>
public interface ITableToolWindowViewModel<in T> : IToolWindowViewModel, INotifyPropertyChanged
    where T : Phx.Components.ViewModelFactory.Base.Table.TableItem.ITableItemRefBaseViewModel
{
    /// <summary>
    /// Scrolls to and selects the given item; contravariant T lets a window for a base item type
    /// accept derived items.
    /// </summary>
    void ScrollAndSelectedItem(T tableItem);
}
