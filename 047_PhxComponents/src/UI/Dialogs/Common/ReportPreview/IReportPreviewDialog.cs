/*
 * Declares a report preview dialog contract whose Init takes the pattern project view model and a
 * report file name.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ReportPreview;

[Guid("7BC1DA1B-0987-4C49-B1E5-77CA41B5F4E9")]
public interface IReportPreviewDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string reportFileName);
}
