/*
 * Code-behind of a popup window; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.YcDebugView.Common.Resources
{
    public partial class BackgroundEditorWindow : PopupBase
    {
        public BackgroundEditorWindow()
        {
            this.InitializeComponent();
        }
    }
}
