using System.Runtime.InteropServices;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

/// <summary>
/// The progress dialog that HelpSystem shows while it unpacks the help archive.
/// </summary>
[Guid("64E7B4D2-4012-43C6-8C06-EC7D052F1C4B")]
public interface IPrepareHelpProgressBarDialog : IProgressBarDialog
{
}
