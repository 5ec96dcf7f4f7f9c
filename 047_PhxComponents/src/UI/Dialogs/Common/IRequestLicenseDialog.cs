/*
 * A license request dialog contract with settable Reason, Code and RequestCode and a read-only
 * ResponseCode for the caller to collect.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common;

[Guid("9193E53C-9D69-4C98-A45C-958E07B02CB9")]
public interface IRequestLicenseDialog : IDialogBase, ICleanup, IHotKeyClient
{
    string Reason { get; set; }

    string Code { get; set; }

    public string RequestCode { get; set; }

    public string ResponseCode { get; }
}
