/*
 * Declares a dialog for exporting images of several single patterns, set up from a whole pattern
 * project view model.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImages
{
    [Guid("AB0A06B0-1F08-49B2-8B60-C88F7D5C1795")]
    public interface IExportSinglePatternImagesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
    }
}
