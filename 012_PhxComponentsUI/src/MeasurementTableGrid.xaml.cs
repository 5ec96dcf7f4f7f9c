/*
 * Code-behind for the printed measurement table. SetViewModel makes the view model the DataContext
 * and then has it build its columns on the control's tableView.
 */
using System.Windows;
using System.Windows.Controls;
using TableView;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for MeasurementTableGrid.xaml
    /// </summary>
    partial class MeasurementTableGrid : UserControl
    {
        public MeasurementTableGrid()
        {
            InitializeComponent();
        }

        internal void SetViewModel(MeasurementTableGridViewModel vm)
        {
            this.DataContext = vm;
            ((MeasurementTableGridViewModel)this.DataContext).Init(this.tableView);
        }
    }
}
