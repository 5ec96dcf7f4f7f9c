/*
 * Code-behind that only loads the layout defined in the XAML of the needle action symbols control
 * by calling InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.NeedleActionSymbols
{
    /// <summary>
    /// Interaktionslogik für NeedleActionSymbolsControl.xaml
    /// </summary>
    public partial class NeedleActionSymbolsControl : UserControlBase
    {
        public NeedleActionSymbolsControl()
        {
            InitializeComponent();
        }
    }
}
