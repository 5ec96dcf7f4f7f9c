/*
 * Code-behind for the table control. When the DataContext is a TableBaseControlViewModel, it hands
 * that view model the control's data grid, and it ignores any other DataContext.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.SfoInit;

/// <summary>
/// Interaction logic for TableSfoInitControl.xaml
/// </summary>
public partial class TableSfoInitControl : TableControlBase
{
	public TableSfoInitControl()
	{
		InitializeComponent();
	}

	protected override void InitialDataContext()
	{
		if (DataContext is TableBaseControlViewModel tableStandardControlViewModel)
		{
			tableStandardControlViewModel.SetInitialDataGrid(TableDataGridBase);
		}
	}
}
