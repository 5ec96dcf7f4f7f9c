/*
 * Code-behind for a popup window whose only logic is building its XAML-defined content in the
 * constructor.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.FabricView.Common.Resources
{
    /// <summary>
    ///     Interaction logic for BackgroundEditorWindow.xaml
    /// </summary>
    public partial class BackgroundEditorWindow : PopupBase
    {
        public BackgroundEditorWindow()
        {
            InitializeComponent();
        }
    }
}
