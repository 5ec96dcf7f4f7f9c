/*
 * Declares handlers with the standard event signature for when the graphics, fabric-pieces or
 * tables combo box closes its drop-down list.
 */
namespace Phx.Components.UI.UserControls
{
    public interface IPrintPropertiesControlViewModel
    {
        void ComboBoxGraphicsDropDownClosed(object sender, EventArgs e);

        void ComboBoxFabricPiecesDropDownClosed(object sender, EventArgs e);

        void ComboBoxTablesDropDownClosed(object sender, EventArgs e);
    }
}
