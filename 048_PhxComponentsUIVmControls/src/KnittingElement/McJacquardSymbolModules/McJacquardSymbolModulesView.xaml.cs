/*
 * Code-behind for an ItemsControl whose content and item layout come entirely from its XAML; the
 * class adds no logic beyond loading that markup.
 */
using System.Windows.Controls;
using System.Windows;
using Phx.Components.UI.VmControls.KnittingElement.KnittingSymbols;

namespace Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules
{
    /// <summary>
    /// Interaction logic for McJacquardSymbolModulesView.xaml
    /// </summary>
    public partial class McJacquardSymbolModulesView : ItemsControl
    {
        public McJacquardSymbolModulesView()
        {
            InitializeComponent();
        }


    }
}
