/*
 * Declares a DXF import dialog contract whose Init passes the pattern project view model and a
 * file name.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.DxfImport;

[Guid("ED913A92-3B7A-4A5B-A4C0-930F3CC0FEB7")]
public interface IDxfImportDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string fileName);
}
