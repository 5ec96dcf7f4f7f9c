namespace KnitExplorer.MainWindow.View.ToolWindow
{
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Helpers.DragDrop;

    /// <summary>
    /// Interaktionslogik für ToolWindowElementView.xaml
    /// </summary>
    public partial class ToolWindowElementView : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindowElementView"/> class.
        /// </summary>
        public ToolWindowElementView()
        {
            // The helper is created before InitializeComponent, so bindings made while the XAML
            // loads already find it.
            this.DragAndDrop = new DragAndDrop(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Called when the cleanup disposable shell control.
        /// </summary>
        public override void Cleanup()
        {
            // Clearing the helper before the base cleanup releases this control's reference to it
            // once the view is torn down.
            this.DragAndDrop = null;
            base.Cleanup();
        }

        /// <summary>
        /// Gets a new drag and drop helper.
        /// </summary>
        /// <value>The new drag and drop helper.</value>
        public DragAndDrop DragAndDrop { get; private set; }
    }
}
