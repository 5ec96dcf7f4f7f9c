/*
 * Holds the client whose hot keys DelegateHotKey offers first; DelegateMouseMove clears it once
 * the mouse leaves that client.
 */
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow;

public abstract partial class MainWindowViewModelBase
{
    #region IHotKeyMouseOverService

    public void SetHotKeyMouseOverClient(IHotKeyMouseOverClient hotKeyMouseOverClient)
    {
        currentHotKeyMouseOverClient = hotKeyMouseOverClient;
    }

    public void ResetHotKeyMouseOverClient(IHotKeyMouseOverClient? hotKeyMouseOverClient)
    {
        // Clears the current client whichever client is passed, including null.
        currentHotKeyMouseOverClient = null;
    }

    #endregion
}
