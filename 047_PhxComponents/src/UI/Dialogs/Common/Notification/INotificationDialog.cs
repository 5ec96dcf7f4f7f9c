using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;


namespace Phx.Components.UI.Dialogs.Common.Notification;

[Guid("805A2639-1F3A-4E6D-BA6B-914E4F23978B")]
public interface INotificationDialog : IDialogBase, ICleanup, IHotKeyClient
{
    string Message { get; set; }

    NotificationDialogSize NotificationDialogSize { get; set; }

    /// <summary>
    /// Delay before the notification appears.
    /// </summary>
    int DisplayDelay { get; set; }

    bool IsDialogOverMousePosition { get; set; }
}

public enum NotificationDialogSize
{
    Small,
    Medium,
    Large,

    /// <summary>
    /// The short notice a drawing tool shows over the main window after pasting in echo mode.
    /// </summary>
    RadiusMode,
}
