/*
 * Code-behind for a user control that only loads its XAML-defined layout when constructed.
 */
using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.PatternProperties
{
    public partial class PatternPropertiesView : UserControlBase
    {
        public PatternPropertiesView()
        {
            InitializeComponent();
        }
    }
}
