/*
 * Code-behind for the report view whose ReportText reads and writes the same property on the view
 * model in DataContext.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows.Documents;

namespace Phx.Components.UI.VmControls.Common.ImportReport;

public partial class ImportReportView : UserControlBase
{
	public ImportReportView()
	{
		InitializeComponent();
	}

	public FlowDocument? ReportText
	{
		get => ViewModel.ReportText; 
		set => ViewModel.ReportText = value; 
	}

	/// <summary>
	/// Hides the base ViewModel, and the cast requires DataContext to be an ImportReportViewModel.
	/// </summary>
	public new ImportReportViewModel ViewModel => (ImportReportViewModel)DataContext;
}
