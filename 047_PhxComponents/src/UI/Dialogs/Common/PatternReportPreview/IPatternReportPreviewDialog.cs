/*
 * Declares a report preview dialog contract whose Init takes the pattern project view model, a
 * report file name and a SelectedPatternReportItems like the one the report dialog yields.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.PatternReportPreview;

[Guid("E283DECB-9FCD-4641-8D1D-44B5FBDE0971")]
public interface IPatternReportPreviewDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string reportFileName, PatternReport.SelectedPatternReportItems selectedPatternReportItems);
}
