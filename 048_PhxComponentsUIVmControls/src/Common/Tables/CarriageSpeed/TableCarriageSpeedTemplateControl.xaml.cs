/*
 * Code-behind for the carriage speed table view. After InitializeComponent builds the XAML,
 * InitialDataContext hands DataGridControl to the table view model as its initial current grid. If
 * the data context is not a TableBaseControlViewModel, no grid is registered.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Infrastructure.NotificationManager.Templates;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed
{
    /// <summary>
    /// Interaction logic for TableCarriageSpeedTemplateControl.xaml
    /// </summary>
    public partial class TableCarriageSpeedTemplateControl
    {
        public TableCarriageSpeedTemplateControl()
        {
            InitializeComponent();
        }

	    #region overrides

	    protected override void InitialDataContext()
	    {
			if (DataContext is TableBaseControlViewModel dataContext)
				dataContext.SetInitialDataGrid(DataGridControl);
	    }

		#endregion
    }
}
