/*
 * Code-behind for the shape grading configuration view: it loads its XAML and exposes its
 * DataContext as ShapeGradingConfigurationViewModel, or null when it is another type.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingConfiguration {
    public partial class ShapeGradingConfigurationView : UserControlBase {
        public ShapeGradingConfigurationViewModel ViewModel => DataContext as ShapeGradingConfigurationViewModel;

        public ShapeGradingConfigurationView() {
            InitializeComponent();
        }
    }
}
