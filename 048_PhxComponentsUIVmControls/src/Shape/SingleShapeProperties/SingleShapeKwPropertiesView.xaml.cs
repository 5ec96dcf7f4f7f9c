/*
 * Code-behind for a view that only loads its XAML layout; any logic lives in the bindings and base
 * class.
 */
using System.Windows.Controls;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.SingleShapeProperties
{
  /// <summary>
  /// Interaktionslogik für SingleShapeKwPropertiesView.xaml
  /// </summary>
  public partial class SingleShapeKwPropertiesView : UserControlBase
  {
    public SingleShapeKwPropertiesView()
    {
      this.InitializeComponent();
    }
  }
}
