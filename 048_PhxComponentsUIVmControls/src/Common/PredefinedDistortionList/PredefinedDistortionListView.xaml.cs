/*
 * Code-behind for the predefined distortion list view; its constructor only builds the
 * XAML-defined content through InitializeComponent on a UserControlBase.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.UI.VmControls.Common.PredefinedDistortionList
{
    /// <summary>
    /// Interaction logic for PredefinedDistortionListView.xaml
    /// </summary>
    public partial class PredefinedDistortionListView : UserControlBase
    {
        public PredefinedDistortionListView()
        {
            InitializeComponent();
        }
    }
}
