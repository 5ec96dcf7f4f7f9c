/*
 * Code-behind for the mini toolbar, whose content InitializeComponent loads from the XAML part.
 */
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Phx.Components.UI
{
  public partial class RichTextBoxMiniToolBar
  {
    public RichTextBoxMiniToolBar()
      : base()
    {
      InitializeComponent();
    }
  }
}
