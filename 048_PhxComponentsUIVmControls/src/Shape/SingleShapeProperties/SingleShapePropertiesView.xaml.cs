/*
 * Code-behind for a WPF view whose layout lives in its XAML, with behaviour inherited from
 * UserControlBase.
 */
using Phx.Components.UI.VmControls.Shape.AutomaticPlacement;
using Phx.Components.UI.VmControls.Shape.SingleShapeProperties;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.SingleShapeProperties
{
    /// <summary>
    /// Interaktionslogik für SingleShapePropertiesView.xaml
    /// </summary>
    public partial class SingleShapePropertiesView : BasicControls.BaseClasses.UserControlBase
    {
        public SingleShapePropertiesView()
        {
            // Loads the control's XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
