/*
 * Code-behind for a WPF content control; its constructor only loads the XAML-defined layout
 * through InitializeComponent and adds no behaviour.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl
{
    /// <summary>
    /// Interaction logic for ResizeRotateCanvasControl.xaml
    /// </summary>
    public partial class ResizeRotateCanvasControl : ContentControl
    {
        public ResizeRotateCanvasControl()
        {
            InitializeComponent();
        }
    }
}
