/*
 * Code-behind that binds a MeasurementPrintViewModel and hands it the measurement and
 * stitch-density table views declared in XAML. It then turns finished header and footer drags into
 * height changes on that view model.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for MeasurementPrintControl.xaml
    /// </summary>
    internal partial class MeasurementPrintControl : UserControl
    {
        public MeasurementPrintControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The drag handlers cast the DataContext, so this must run before any drag; Init gets both
        /// named table views in one call.
        /// </summary>
        internal void SetViewModel(MeasurementPrintViewModel vm)
        {
            this.DataContext = vm;
            vm.Init(this.tableViewMeasurement, this.tableViewStitchDensity);
        }

        private void OnHeaderHeightChanged(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ((MeasurementPrintViewModel)this.DataContext).HeaderHeight += e.VerticalChange;
        }

        /// <summary>
        /// A downward drag shrinks the footer, mirroring how the header grows.
        /// </summary>
        private void OnFooterHeightChanged(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ((MeasurementPrintViewModel)this.DataContext).FooterHeight -= e.VerticalChange;
        }
    }
}
