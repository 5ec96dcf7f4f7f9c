/*
 * Code-behind for a backstage properties control derived from UserControlBase, whose only work is
 * building its component tree when constructed.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties
{
  /// <summary>
  /// Interaction logic for KnittingArrangeElementPropertiesBackstageView.xaml
  /// </summary>
  public partial class KnittingArrangeElementPropertiesBackstageView : UserControlBase
  {
    public KnittingArrangeElementPropertiesBackstageView()
    {
      // This must run before any of the control's named elements are used.
      InitializeComponent();
    }
  }
}
