/*
 * Code-behind for an ItemsControl whose appearance is defined in XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

public partial class TableTabControl : ItemsControl
{
    public TableTabControl()
    {
        InitializeComponent();
    }
}
