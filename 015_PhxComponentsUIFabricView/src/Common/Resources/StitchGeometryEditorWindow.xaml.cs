/*
 * Code-behind for a popup window whose constructor only builds the content defined in its XAML
 * markup.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.FabricView.Common.Resources
{
    /// <summary>
    ///     Interaction logic for StitchGeometryEditorWindow.xaml
    /// </summary>
    public partial class StitchGeometryEditorWindow : PopupBase
    {
        public StitchGeometryEditorWindow()
        {
            InitializeComponent();
        }
    }
}
