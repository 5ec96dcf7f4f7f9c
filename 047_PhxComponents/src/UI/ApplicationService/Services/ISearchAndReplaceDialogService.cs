namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Implementation for Search and replace dialog
/// </summary>
public interface ISearchAndReplaceDialogService
{
    /// <summary>
    /// Closes the single search and replace dialog; the interface keeps no dialog reference of its
    /// own.
    /// </summary>
    void CloseDialog();
    bool IsDialogOpen();

    void OpenDialog();

    /// <summary>
    /// Handle hot key event
    /// </summary>
    /// <param name="hotKeyAction"></param>
    /// <returns></returns>
    bool HandleHotKey(HotkeyActions hotKeyAction);
}
