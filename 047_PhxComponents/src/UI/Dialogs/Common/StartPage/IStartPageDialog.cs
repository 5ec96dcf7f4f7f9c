using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.StartPage;

/// <summary>
/// The start page the main application shows, non-modally and as its main window, when it is
/// started without a file or a start option.
/// </summary>
[Guid("FB5B7F79-82C0-4490-A7D9-417416B5B4CA")]
public interface IStartPageDialog : IDialogBase
{
}
