/*
 * WPF user control whose constructor loads its XAML content, then turns off edge antialiasing.
 */
namespace Phx.Components.UI.RasterViews.Views.DrawingViews
{
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for TechnicView.xaml.
    /// </summary>
    public partial class TechnicView : UserControl
    {
        public TechnicView()
        {
            this.InitializeComponent();

            // Keeps drawn lines sharp rather than blended.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
