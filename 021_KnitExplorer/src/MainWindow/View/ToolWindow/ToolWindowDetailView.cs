namespace KnitExplorer.MainWindow.View.ToolWindow
{
    using Phx.Components.UI.BasicControls.BaseClasses;

    /// <summary>
    /// Interaktionslogik für ToolWindowDetailView.xaml
    /// </summary>
    public partial class ToolWindowDetailView : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindowDetailView"/> class.
        /// </summary>
        public ToolWindowDetailView()
        {
            // The detail view needs no drag and drop helper, unlike the element and navigation
            // views.
            InitializeComponent();
        }
    }
}
