/*
 * Declares a web license request dialog contract: settable Reason, RequestUrl, UseLastCode and
 * ShowUseLastCode, plus a read-only AnswerCode for the caller.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;


namespace Phx.Components.UI.Dialogs.Common;

[Guid("30D4CD7D-AA95-467E-A5CC-24265E746943")]
public interface IWebRequestLicenseDialog : IDialogBase, ICleanup, IHotKeyClient
{
    string Reason { get; set; }

    public string RequestUrl { get; set; }

    public bool UseLastCode { get; set; }

    public bool ShowUseLastCode { get; set; }

    public string AnswerCode { get; }
}
