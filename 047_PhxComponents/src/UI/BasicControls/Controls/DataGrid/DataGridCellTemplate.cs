/*
 * Lists twelve cell template kinds, numbered 0 (TextCellTemplate) to 11 (RatingCellTemplate) in
 * declaration order, so inserting a member renumbers every member after it.
 */
namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public enum DataGridCellTemplate
    {
        TextCellTemplate,
        NumberCellTemplate,
        CheckBoxCellTemplate,
        ComboBoxCellTemplate,
        HeadLineComboBoxCellTemplate,
        IconTemplate,
        ImageTemplate,
        CustomTemplate,
        ShowSubItemsTemplate,
        PopupButtonTemplate,
        ButtonTemplate,
        RatingCellTemplate,
    }
}
