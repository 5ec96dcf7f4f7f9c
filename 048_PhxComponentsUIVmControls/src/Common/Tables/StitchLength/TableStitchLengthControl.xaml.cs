/*
 * Code-behind for the stitch-length table view; InitialDataContext hands the view's
 * DataGridControl to the view model.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength
{
    /// <summary>
    /// Interaction logic for TableStitchLengthControl.xaml
    /// </summary>
    public partial class TableStitchLengthControl
    {
        #region Constructors

        public TableStitchLengthControl() { InitializeComponent(); }

        #endregion

        #region Overrides of TableControlBase

        protected override void InitialDataContext()
        {
            var viewModel = DataContext as TableBaseControlViewModel;

            // Nothing happens when DataContext is null or not a TableBaseControlViewModel, as the
            // cast then gives null.
            viewModel?.SetInitialDataGrid(DataGridControl);
        }

        #endregion
    }
}
