/*
 * Declares a dialog contract that exposes a read-only list of ImportOptionEnum values,
 * SelectedImportOptions, beside the shared dialog, cleanup and hot key contracts.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Business.Importers;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SintralCheckImport;

[Guid("6FF274D1-6502-474A-9415-04BA6B11EADC")]
public interface ISintralCheckImportDialog : IDialogBase, ICleanup, IHotKeyClient
{
    List<ImportOptionEnum> SelectedImportOptions { get; }
}
