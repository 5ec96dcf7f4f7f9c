/*
 * Code-behind for a popup window whose constructor only builds the content defined in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.FabricView.Common.Resources
{
    /// <summary>
    ///     Interaction logic for TextureManagerWindow.xaml
    /// </summary>
    public partial class TextureManagerWindow : PopupBase
    {
        public TextureManagerWindow()
        {
            InitializeComponent();
        }
    }
}
