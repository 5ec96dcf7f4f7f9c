/*
 * Holds the import report as a FlowDocument and raises change notification when it is replaced. In
 * the designer it loads a parsed sample document so the view has content to show.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Common.ImportReport;

[HelpTopic(HelpTopicId.ImportReport)]
public class ImportReportViewModel : ToolWindowContentViewModelBase
{
	public ImportReportViewModel()
    {
		// At run time this is skipped, so reportText stays null until a caller sets ReportText.
		if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
		{
            StringBuilder sb = new ();

            sb.AppendLine("  <FlowDocument x:Key=\"Sample\" FontFamily=\"Calibri\" FontSize=\"14\" TextAlignment=\"Left\"");
	        sb.AppendLine("    xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
	        sb.AppendLine("    xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");
	        sb.AppendLine("  <Paragraph FontSize=\"24\">");
	        sb.AppendLine("    <Bold>Sample</Bold>");
	        sb.AppendLine("  </Paragraph>");
	        sb.AppendLine("  </FlowDocument>");

            // The as-cast gives null if the parsed root is not a FlowDocument.
            reportText = XamlReader.Parse(sb.ToString()) as FlowDocument;
        }
    }

	FlowDocument? reportText;

    public FlowDocument? ReportText
    {
		get => reportText;
		set
		{
			// Reference comparison, so assigning the same document again raises no notification.
			if (reportText != value)
			{
				reportText = value;
				OnAutoPropertyChanged(nameof(ReportText));
			}
		}
    }
}
