/*
 * Code-behind for a table control that passes its grid, mouse-up and preview key events to its
 * DataContext when that is a TableFormMarksControlViewModel; with any other DataContext every
 * handler does nothing.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.MarkerNumber;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.Tables.FormMarks
{    
    /// <summary>
    /// Interaction logic for TableFormMarksControl.xaml
    /// </summary>
    public partial class TableFormMarksControl : TableControlBase
    {
        /// <summary>
        /// INitializes a new instance of the TableFormMarksControl.
        /// </summary>
        public TableFormMarksControl() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Override of the TableControlBase hook; hands the DataGridControl declared in XAML to the
        /// view model so it can set up the grid.
        /// </summary>
        protected override void InitialDataContext()
        {
            TableFormMarksControlViewModel viewmodel = DataContext as TableFormMarksControlViewModel;
            viewmodel?.SetInitialDataGrid(DataGridControl);
        }

        /// <summary>
        /// Each left-button release asks the view model to draw in the table; sender and event args
        /// are not used.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TableFormMarksControlViewModel viewmodel = DataContext as TableFormMarksControlViewModel;
            viewmodel?.DrawInTable();
        }

        /// <summary>
        /// Preview events tunnel before child controls see the key, so the view model receives the
        /// key press first.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TableFormMarksControlViewModel viewmodel = DataContext as TableFormMarksControlViewModel;
            viewmodel?.HandlePreviewKeyDown(e);
        }

        /// <summary>
        /// Same as the key-down path, forwarding the tunnelling key release to the view model.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            TableFormMarksControlViewModel viewmodel = DataContext as TableFormMarksControlViewModel;
            viewmodel?.HandlePreviewKeyUp(e);
        }
    }
}
