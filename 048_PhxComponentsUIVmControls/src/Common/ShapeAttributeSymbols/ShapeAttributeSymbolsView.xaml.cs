/*
 * Code-behind for a user control that only loads its markup and exposes its DataContext, cast to
 * ShapeAttributeSymbolsViewModel, as ViewModel.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols
{
  /// <summary>
  /// Interaction logic for ShapeAttributeSymbolsControl.xaml
  /// </summary>
  public partial class ShapeAttributeSymbolsControl : UserControlBase
  {
    public ShapeAttributeSymbolsControl()
    {
      InitializeComponent();
    }

    internal ShapeAttributeSymbolsViewModel ViewModel => (ShapeAttributeSymbolsViewModel)DataContext;
  }
}
