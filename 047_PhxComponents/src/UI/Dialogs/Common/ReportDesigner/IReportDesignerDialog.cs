/*
 * Declares a report designer dialog contract that adds only an Init taking the pattern project
 * view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ReportDesigner;

[Guid("5E02F2C7-666E-42EF-98C0-A65F98656557")]
public interface IReportDesignerDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
