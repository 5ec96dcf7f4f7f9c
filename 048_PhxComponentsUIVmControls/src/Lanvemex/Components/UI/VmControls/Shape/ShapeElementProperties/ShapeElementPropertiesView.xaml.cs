using Lanvemex.Components.UI.BasicControls.BaseClasses;

namespace Lanvemex.Components.UI.VmControls.Shape.ShapeElementProperties
{
    public partial class ShapeElementPropertiesView : UserControlBase
    {
        /// <summary>
        /// Layout and bindings come from the paired XAML; this constructor only loads it.
        /// </summary>
        public ShapeElementPropertiesView()
        {
            // Must run first, since named XAML elements are null until it runs.
            InitializeComponent();
        }
    }
}
