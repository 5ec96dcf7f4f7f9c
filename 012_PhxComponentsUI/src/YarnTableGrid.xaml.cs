/*
 * Code-behind for the printed yarn table. SetViewModel sets the DataContext and then has that view
 * model build its columns on tableView.
 */
using System.Windows;
using System.Windows.Controls;
using TableView;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for YarnTableGrid.xaml
    /// </summary>
    partial class YarnTableGrid : UserControl
    {
        public YarnTableGrid()
        {
            InitializeComponent();
        }

        internal void SetViewModel(YarnTableGridViewModel vm)
        {
            this.DataContext = vm;
            ((YarnTableGridViewModel)this.DataContext).Init(this.tableView);
        }
    }
}
