/*
 * Code-behind for a dialog that calls GenericLoader.Load and then InitializeComponent, the same
 * order as the distortion history dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ExtensionMethods;
using Phx.Components.UI.Theme;

namespace Phx.Components.UI.FabricView.Common.Dialog
{
    /// <summary>
    ///     Interaction logic for ThumbnailTestDialog.xaml
    /// </summary>
    public partial class ThumbnailTestDialog : DialogBase
    {
        public ThumbnailTestDialog()
        {
            GenericLoader.Load();
            InitializeComponent();
        }
    }
}
