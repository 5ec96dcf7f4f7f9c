namespace Phx.Components.Tools.ImageImport.Resources
{
    using Phx.Components.UI.BasicControls.Helpers;

    /// <summary>
    /// Interaction logic for ComboBoxSelectorResource.xaml
    /// </summary>
    public partial class ComboBoxSelectorResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxSelectorResourceDictionary"/> class.
        /// </summary>
        public ComboBoxSelectorResourceDictionary()
        {
        }
    }
}
