/*
 * Code-behind for a Grid-based control whose constructor builds the content defined in its XAML
 * markup; no other logic is declared here.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Phx.Components.UI.Dialogs.OpenFile;
using Phx.Components.UI.Dialogs.SaveFile;
using Phx.Components.UI.FabricView.Viewport.RoutedEvents;
using Phx.Framework;
using Phx.Translation;

namespace Phx.Components.UI.FabricView.Common.Resources
{
    /// <summary>
    ///     Interaction logic for BitmapLinkControl.xaml
    /// </summary>
    public partial class BitmapLinkControl : Grid
    {
        public BitmapLinkControl()
        {
            InitializeComponent();
        }
    }
}
