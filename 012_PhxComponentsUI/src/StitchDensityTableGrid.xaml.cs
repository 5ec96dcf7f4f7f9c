/*
 * Code-behind for the printed stitch density table. SetViewModel must be called to set the
 * DataContext and have the view model add its columns to the control's tableView.
 */
using System.Windows;
using System.Windows.Controls;
using TableView;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for StitchDensityTableGrid.xaml
    /// </summary>
    partial class StitchDensityTableGrid : UserControl
    {
        public StitchDensityTableGrid()
        {
            InitializeComponent();
        }

        internal void SetViewModel(StitchDensityTableGridViewModel vm)
        {
            this.DataContext = vm;
            ((StitchDensityTableGridViewModel)this.DataContext).Init(this.tableView);
        }
    }
}
