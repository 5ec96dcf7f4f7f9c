using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.ApplicationService;
using Phx;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// Basisklasse der Tabellen-Controls (Steuerelements).
/// </summary>
public abstract class TableControlBase : ContentControl
                                       , IHotkeyConfigurationTableControlBase
{
  /// <summary>
  /// Konstruktor.
  /// </summary>
  protected TableControlBase()
  {
    // The view model is wired to the data grid on every DataContext change, so subclasses must
    // tolerate repeated calls.
    DataContextChanged += OnDataContextChanged;
    Unloaded += OnUnloaded;
  }

  /// <summary>
  /// Wird beim Entladen des Steuerelements ausgelöst.
  /// </summary>
  /// <param name="sender">Das Objekt, das das Ereignis ausgelöst hat.</param>
  /// <param name="e">Argumentinformationen mit Daten des ausgelösten Ereignisses.</param>
  private void OnUnloaded(object sender, RoutedEventArgs e)
  {
    // Detach first so a later unload does not run this twice; clearing the grid lets the view
    // model drop its reference to this control.
    Unloaded -= OnUnloaded;
    (DataContext as TableBaseControlViewModel)?.SetInitialDataGrid(null);
  }

  /// <summary>
  /// Wird beim Ändern des <see cref="FrameworkElement.DataContext"/> ausgelöst.
  /// </summary>
  /// <param name="sender">Das Objekt, das das Ereignis ausgelöst hat.</param>
  /// <param name="e">Argumentinformationen mit Daten des ausgelösten Ereignisses.</param>
  private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    InitialDataContext();
  }

  /// <summary>
  /// Initial <see cref="DataContext"/>.
  /// </summary>
  protected abstract void InitialDataContext();


  /// <inheritdoc/>
  protected override void OnMouseEnter(MouseEventArgs e)
  {
    //ein ViewModel mit control spezifischen Hotkeys, für die hotkey die im Mouse Over Modus aktiv sein sollen,
    // muss die Schnittstelle implementieren.
    if (DataContext is IHotKeyMouseOverClient hotKeyMouseOverClient)
    {
      // Mouse-over hotkeys go only to the view model under the pointer; a missing hotkey service
      // skips registration silently.
      DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.SetHotKeyMouseOverClient(hotKeyMouseOverClient);
    }

    base.OnMouseEnter(e);
  }

  /// <inheritdoc/>
  protected override void OnMouseLeave(MouseEventArgs e)
  {
    if (DataContext is IHotKeyMouseOverClient hotKeyMouseOverClient)
    {
      // Reset with the same client that was registered on enter, so a newer client set by another
      // table is not cleared.
      DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService?.ResetHotKeyMouseOverClient(hotKeyMouseOverClient);
    }

    base.OnMouseLeave(e);
  }
}
