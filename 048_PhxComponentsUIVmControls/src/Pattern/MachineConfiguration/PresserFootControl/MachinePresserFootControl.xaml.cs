/*
 * Code-behind for the presser foot configuration view; its constructor only loads the layout
 * defined in the matching XAML.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;

/// <summary>Interaction logic for MachinePresserFootControl.xaml</summary>
public partial class MachinePresserFootControl : UserControlBase
{
    public MachinePresserFootControl()
    {
        InitializeComponent();
    }
}
