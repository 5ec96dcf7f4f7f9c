/*
 * Code-behind for a dialog: the constructor calls GenericLoader.Load before InitializeComponent
 * builds the XAML content, and Init hands off to the inherited InitViewModel when the caller
 * invokes it.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ExtensionMethods;
using Phx.Components.UI.Theme;

namespace Phx.Components.UI.FabricView.Common.Dialog
{
    /// <summary>
    ///     Interaction logic for DistortionHistoryDialog.xaml
    /// </summary>
    public partial class DistortionHistoryDialog : DialogBase
    {
        public DistortionHistoryDialog()
        {
            GenericLoader.Load();
            InitializeComponent();
        }

        /// <summary>
        ///     Initializes the view model.
        /// </summary>
        public void Init()
        {
            InitViewModel();
        }
    }
}
