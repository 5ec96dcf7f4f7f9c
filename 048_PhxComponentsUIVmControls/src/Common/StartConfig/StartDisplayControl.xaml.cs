/*
 * Code-behind that only loads the control's XAML; nothing else is defined.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.StartConfig;

public partial class StartDisplayControl : UserControlBase
{
    public StartDisplayControl()
    {
        InitializeComponent();
    }
}
