/*
 * Common tool window contract: bindable content, ToolItemDockSide default, icon, title and
 * translation key, plus open, active, selected and ToolItemState status. Changes are notified via
 * INotifyPropertyChanged, and the window is driven by Show, Hide and Toggle.
 */
using System.ComponentModel;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.ApplicationService.Services;

public interface IToolWindowViewModel : INotifyPropertyChanged
{
   BindingBase ContentViewModel { get; }
   ToolItemDockSide DefaultDockSide { get; }
   string Icon16 { get; set; }
   bool IsActive { get; }
   bool IsOpen { get; }
   bool IsSelected { get; }
   ToolItemState State { get; }
   string Title { get; set; }
   string? TitleTranslationKey { get; set; }
   void Hide();
   void Show();
   void Toggle();
}
