/*
 * Code-behind for the printed knitting range table. After construction, SetViewModel must be
 * called so the view model becomes the DataContext and builds its columns on the control's
 * tableView.
 */
using System.Windows;
using System.Windows.Controls;
using TableView;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for KnittingRangeTableGrid.xaml
    /// </summary>
    partial class KnittingRangeTableGrid : UserControl
    {
        public KnittingRangeTableGrid()
        {
            InitializeComponent();
        }

        internal void SetViewModel(KnittingRangeTableGridViewModel vm)
        {
            this.DataContext = vm;
            ((KnittingRangeTableGridViewModel)this.DataContext).Init(this.tableView);
        }
    }
}
