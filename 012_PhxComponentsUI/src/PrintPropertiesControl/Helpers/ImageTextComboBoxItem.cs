/*
 * Pairs the content shown in the open drop-down list with the content shown for the chosen entry;
 * its string form is the drop-down text, or the type name without drop-down content.
 */
namespace Phx.Components.UI.PrintPropertiesControl.Helpers;

public class ImageTextComboBoxItem
{
    public ImageTextComboBoxItem() { }
    public ImageTextComboBoxItem(ImageTextComboBoxContent dropDownContent, ImageTextComboBoxContent selectedContent)
    {
        DropDownContent = dropDownContent;
        SelectedContent = selectedContent;
    }

    public ImageTextComboBoxContent DropDownContent { get; set; }
    public ImageTextComboBoxContent SelectedContent { get; set; }

    public override string ToString() => DropDownContent == null ? base.ToString() : DropDownContent.Text;
}
