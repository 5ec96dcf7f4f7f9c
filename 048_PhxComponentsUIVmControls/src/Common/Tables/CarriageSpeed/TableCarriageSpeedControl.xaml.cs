/*
 * Code-behind for the carriage-speed table: the constructor loads the XAML, and the
 * InitialDataContext override passes DataGridControl to the data context.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed
{
    /// <summary>
    /// Логика взаимодействия для TableCarriageSpeedControl.xaml
    /// </summary>
    public partial class TableCarriageSpeedControl
    {
        public TableCarriageSpeedControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A data context that is not a TableBaseControlViewModel gives null here, so nothing is
        /// called.
        /// </summary>
        protected override void InitialDataContext()
        {
            (DataContext as TableBaseControlViewModel)?.SetInitialDataGrid(DataGridControl);
        }
    }
}
