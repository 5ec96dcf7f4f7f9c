/*
 * Code-behind for the yarn measure wheel table view. It builds the XAML content and, when its data
 * context is initialised, hands the grid named DataGridControl to the table view model so the view
 * model can reach the grid's columns.
 */
using Phx.Components.UI.BasicControls.CustomControls;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheelOverview
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;

    using Phx.Components.UI.VmControls.Common.Tables.Base;

    #endregion

    /// <summary>
    /// Interaction logic for TableYarnMeasureWheelOverviewControl.xaml
    /// </summary>
    public partial class TableYarnMeasureWheelOverviewControl : TableControlBase
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TableYarnMeasureWheelOverviewControl" /> class.
        /// </summary>
        public TableYarnMeasureWheelOverviewControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        protected override void InitialDataContext()
        {
            // Any other data context type is ignored, which leaves the view model's grid reference
            // unset.
            if (this.DataContext is TableYarnMeasureWheelOverviewViewModel viewModel)
            {
                viewModel.SetInitialDataGrid(DataGridControl);
            }
        }

        #endregion
    }
}
