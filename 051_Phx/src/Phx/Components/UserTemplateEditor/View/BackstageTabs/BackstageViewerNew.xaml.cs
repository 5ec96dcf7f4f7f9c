/*
 * Code-behind for a backstage tab, a Border whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UserTemplateEditor.View.BackstageTabs
{
    /// <summary>
    /// Interaction logic for BackstageViewerNew.xaml
    /// </summary>
    public partial class BackstageViewerNew : Border
    {
        #region Constructors

        public BackstageViewerNew()
        {     
            InitializeComponent();
        }

        #endregion
    }
}
