using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.PatternReportPreview
{
    /// <summary>
    /// The pattern report preview window (declared nowhere; the pattern ribbon's report command
    /// asks for <see cref="IPatternReportPreviewDialog"/>): it shows
    /// <see cref="PatternReportPreviewDialogViewModel"/>, as the report preview dialog shows its own.
    /// </summary>
    public partial class PatternReportPreviewDialog : DialogBase, IPatternReportPreviewDialog
    {
        public PatternReportPreviewDialog()
        {
            InitializeComponent();
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string reportFileName, SelectedPatternReportItems selectedPatternReportItems)
        {
            DataContext = new PatternReportPreviewDialogViewModel(patternProjectDataViewModel, reportFileName, selectedPatternReportItems);
            InitViewModel();
        }
    }
}
