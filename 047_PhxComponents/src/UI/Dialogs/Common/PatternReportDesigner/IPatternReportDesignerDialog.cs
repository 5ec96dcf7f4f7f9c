/*
 * Declares a report designer dialog contract whose Init takes the pattern project view model and a
 * SelectedPatternReportItems, the type that IPatternReportDialog.SelectedItems returns.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner;

[Guid("D0C92355-6BB9-498F-8FA5-791E3AFFC0D9")]
public interface IPatternReportDesignerDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, PatternReport.SelectedPatternReportItems selectedPatternReportItems);
}
