/*
 * Code-behind for a backstage variant of the pattern element properties view, built on
 * UserControlBase; all layout and bindings live in the XAML, and the class only loads it.
 */
using System.Windows.Controls;
using System.Windows;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.BasicControls.PopUps.Common.Measurements;
using Phx.Components.UI.BasicControls.SizeAwareProvider;
using Phx.Components.UI.Controls.Comments;
using Phx.Components.UI.Controls.ColorPicker;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.UserSelection;
using Phx.Components.UI.VmControls.Common.AdjustmentFactor;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.UI.VmControls.Common.KnittingElementProperties;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.VmControls.PatternElement.PatternElementProperties
{
    /// <summary>
    /// Interaction logic for PatternElementPropertiesBackstageView.xaml
    /// </summary>
    public partial class PatternElementPropertiesBackstageView : UserControlBase
    {
        /// <summary>
        /// Public parameterless constructor so the view can be created from XAML or a view factory.
        /// </summary>
        public PatternElementPropertiesBackstageView()
        {
            // Loads the compiled XAML and creates the named child elements; they exist only after
            // this call.
            InitializeComponent();
        }


    }
}
