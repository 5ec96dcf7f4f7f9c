using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingYarnCarrier
{
	/// <summary>
	///     Represents a control to manage plating yarn carrier.
	/// </summary>
	public partial class TablePlatingYarnCarrierControl : TableControlBase
	{
		#region Constructor

		/// <summary>
		///     Constructs an instance of <see cref="TablePlatingYarnCarrierControl" />.
		/// </summary>
		public TablePlatingYarnCarrierControl()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Overrides

		protected override void InitialDataContext()
		{
			// The grid is handed to the view model for column widths; a context of another type is
			// ignored and then the widths stay unbound.
			var dc = this.DataContext as TableBaseControlViewModel;
			// For bindings to Table Col Widths
			dc?.SetInitialDataGrid(this.DataGridControl);
		}

		#endregion
	}
}
