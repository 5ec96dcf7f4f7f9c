using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.StartPage;

/// <summary>
/// The start page the main application shows, non-modally and as its main window, when it is
/// started without a file or a start option.
/// </summary>
public interface IStartPageDialog : IDialogBase
{
}
