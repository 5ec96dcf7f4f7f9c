using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration
{
    /// <summary>
    /// Interaction logic for ShapeDataKwConfigurationView.xaml
    /// </summary>
    public partial class ShapeDataKwConfigurationView : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDataKwConfigurationView"/> class.
        /// </summary>
        public ShapeDataKwConfigurationView()
        {
            // Loads the XAML; the data context is set from outside.
            this.InitializeComponent();
        }
    }
}
