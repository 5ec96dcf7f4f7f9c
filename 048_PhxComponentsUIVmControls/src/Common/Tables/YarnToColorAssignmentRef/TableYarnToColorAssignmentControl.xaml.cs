/*
 * Code-behind of the yarn-to-color assignment table control. When its data context is set, it
 * hands its DataGridControl to the view model.
 */
#region Using Directives

using Phx.Components.UI.VmControls.Common.Tables.Base;

#endregion


namespace Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef
{
	public partial class TableYarnToColorAssignmentControl : TableControlBase
	{
		public TableYarnToColorAssignmentControl()
		{
			InitializeComponent();
		}

		protected override void InitialDataContext()
		{
			// If the DataContext is not a TableBaseControlViewModel, the cast gives null and
			// nothing is handed over.
			var viewModel = DataContext as TableBaseControlViewModel;
			viewModel?.SetInitialDataGrid(DataGridControl);
		}
	}
}
