/*
 * Code-behind for a control whose description box writes its text to the bound source on losing
 * focus, unless the box is flagged with an error.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.Controls;
using System.Windows.Controls;


namespace Phx.Components.UI.VmControls.Shape.FabricPieceProperties
{
    public partial class FabricPiecePropertyControl : UserControl
    {
        public FabricPiecePropertyControl()
        {
            this.InitializeComponent();
        }

        private void OnDescriptionTextBoxFocusLost(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // While the attached HasError value is true, the bound description keeps its old
                // value and the typed text stays only in the box.
                bool hasError = (bool)textBox.GetValue(BasicControls.Behavior.TextBoxBehavior.HasErrorProperty);
                if (!hasError)
                {
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            }
        }
    }
}
