/*
 * Code-behind for the shape element table. Once the data context is set, it hands its
 * DataGridControl to a TableShapeElementViewModel and forwards grid selection changes to that same
 * view model; with any other data context both steps do nothing.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement
{
    /// <summary>
    /// Interaction logic for TableShapeElementControl.xaml
    /// </summary>
    public partial class TableShapeElementControl
    {
        public TableShapeElementControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            if ( DataContext is TableShapeElementViewModel viewModel )
            {
                viewModel.SetInitialDataGrid( this.DataGridControl );
            }
        }

        private void OnSelectionChanged( object sender , SelectionChangedEventArgs e )
        {
            if ( DataContext is TableShapeElementViewModel viewModel )
            {
                viewModel.SelectionChanged( e );
            }
        }
    }
}
