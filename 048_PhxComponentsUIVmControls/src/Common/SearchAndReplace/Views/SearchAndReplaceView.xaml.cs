using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Views
{
    /// <summary>
    /// Interaction logic for SearchAndReplaceView.xaml
    /// </summary>
    public partial class SearchAndReplaceView : UserControlBase
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="SearchAndReplaceView" /> class.
        /// </summary>
        public SearchAndReplaceView()
        {
            // Part of the dialog XAML; it picks up the dialog's view model as an inherited
            // DataContext.
            this.InitializeComponent();
        }
    }
}
