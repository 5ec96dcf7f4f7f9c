using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.ColorArrangeElement.ColorArrangeElementProperties
{
    /// <summary>
    /// Provides a user control to show the properties of a color arrangement.
    /// </summary>
    public partial class ColorArrangeElementPropertiesBackstageView : UserControlBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorArrangeElementPropertiesBackstageView()
        {
            InitializeComponent();
        }
    }
}
