using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.ColorArrangeElement.ColorArrangeElementProperties
{
    /// <summary>
    /// Provides the user control to control a color arrange element properties.
    /// </summary>
    public partial class ColorArrangeElementPropertiesView : UserControlBase
    {
        /// <summary>
        /// Constrcutor.
        /// </summary>
        public ColorArrangeElementPropertiesView()
        {
            InitializeComponent();
        }
    }
}
