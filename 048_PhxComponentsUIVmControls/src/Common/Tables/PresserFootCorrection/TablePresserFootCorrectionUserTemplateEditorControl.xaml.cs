using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection
{
	/// <summary>
	///     Represents a control to show an editable table.
	///     with persser foot correction values
	/// </summary>
	public partial class TablePresserFootCorrectionTemplateControl : TableControlBase
	{
		#region Constructor

		/// <summary>
		///     Constructs an instance of <see cref="TablePresserFootCorrectionTemplateControl" />.
		/// </summary>
		public TablePresserFootCorrectionTemplateControl()
		{
			this.InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Runs once a data context is present; a context that is not a TableBaseControlViewModel
		/// is ignored, so the grid is then never handed over and column widths stay unbound.
		/// </summary>
		protected override void InitialDataContext()
		{
			// The data grid is handed to the view model so it can bind the column widths.
			var dc = this.DataContext as TableBaseControlViewModel;
			// For bindings to Table Col Widths
			dc?.SetInitialDataGrid(this.DataGridControl);
		}
	}
}
