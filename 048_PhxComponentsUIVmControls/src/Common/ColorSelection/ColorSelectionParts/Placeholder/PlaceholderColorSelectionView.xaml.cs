/*
 * Code-behind for the placeholder color selection view; its only work is loading the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.ColorSelection.MultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder
{
  /// <summary>
  /// Interaktionslogik für PlaceholderColorSelectionView.xaml
  /// </summary>
  public partial class PlaceholderColorSelectionView : UserControlBase
  {
    #region Constructors

    public PlaceholderColorSelectionView()
    {
      // Loads and connects the compiled XAML markup for this control.
      InitializeComponent();
    }

    #endregion
  }
}
