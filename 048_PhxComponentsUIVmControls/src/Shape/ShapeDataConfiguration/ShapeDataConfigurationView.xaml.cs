using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration
{
    /// <summary>
    /// Interaction logic for ShapeDataConfigurationView.xaml
    /// </summary>
    public partial class ShapeDataConfigurationView : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDataConfigurationView"/> class.
        /// </summary>
        public ShapeDataConfigurationView()
        {
            // Loads the XAML; the data context is set from outside.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        [System.Obsolete("Never use anymore")]
        public ShapeDataConfigurationViewModel ViewModel
        {
            get
            {
                // Returns null when the DataContext is another type, including the KW view model.
                return this.DataContext as ShapeDataConfigurationViewModel;
            }
        }
    }
}
