/*
 * Code-behind for a properties control derived from UserControlBase; its constructor only builds
 * the control's visual content through InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties
{
  /// <summary>
  /// Interaction logic for KnittingArrangeElementPropertiesView.xaml
  /// </summary>
  public partial class KnittingArrangeElementPropertiesView : UserControlBase
  {
    public KnittingArrangeElementPropertiesView()
    {
      InitializeComponent();
    }
  }
}
