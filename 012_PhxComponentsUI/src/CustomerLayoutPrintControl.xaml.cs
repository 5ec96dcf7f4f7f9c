/*
 * Code-behind for a print layout editor whose header and footer heights are resized by dragging:
 * SetViewModel binds a CustomerLayoutViewModel and loads its panels, and the drag handlers apply
 * each finished vertical drag to that view model.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for CustomerLayoutPrintControl.xaml
    /// </summary>
    internal partial class CustomerLayoutPrintControl : UserControl
    {

        public CustomerLayoutPrintControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The drag handlers cast the DataContext, so this has to run before any drag, or they
        /// would dereference a null context.
        /// </summary>
        internal void SetViewModel(CustomerLayoutViewModel vm)
        {
            this.DataContext = vm;
            vm.Init();
        }

        private void OnHeaderHeightChanged(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ((CustomerLayoutViewModel)this.DataContext).HeaderHeight += e.VerticalChange;
        }

        /// <summary>
        /// A downward drag gives a positive VerticalChange, which shrinks the footer; the setter
        /// clamps at zero, so a footer of 40 dragged down 60 becomes 0.
        /// </summary>
        private void OnFooterHeightChanged(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ((CustomerLayoutViewModel)this.DataContext).FooterHeight -= e.VerticalChange;
        }
    }
}
