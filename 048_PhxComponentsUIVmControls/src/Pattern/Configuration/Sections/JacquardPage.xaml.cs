namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    /// <summary>
    /// Interaction logic for JacquardPage.xaml
    /// </summary>
    public partial class JacquardPage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public JacquardPage()
        {
            // Loads the XAML-defined layout; the data context is assigned from outside.
            InitializeComponent();
        }
    }
}
