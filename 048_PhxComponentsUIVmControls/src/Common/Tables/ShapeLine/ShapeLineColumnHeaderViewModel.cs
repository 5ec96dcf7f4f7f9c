/*
 * Backs a single column header of the shape line table. It holds the column wrapper, the owning
 * view model and a visibility command. Text builds the header label from the column's localized
 * strings. The command flips the column's visibility and then copies the new value into the
 * matching entry of the parent's configuration items, so both views of the setting agree.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class ShapeLineColumnHeaderViewModel : BindingBase
    {
        #region fields

        public ActionCommand ChangeVisibilityCommand { get; }
        public ColumnPropertyWrapper ColumnPropertyWrapper { get; }
        public TableShapeLineControlViewModelLineShape ParentViewModel { get; }

        #endregion fields

        #region properties

        public string Text
        {
            // Puts the header name before the column name with a single space, uses whichever one
            // is non-empty if only one is, and falls back to the first tooltip line when both are
            // empty. Example: header "Left" and name "Width" give "Left Width". With both empty
            // and tooltip "Width\nin mm", the result is "Width".
            get
            {
                string columnHeader = ColumnPropertyWrapper.ColumnProperties.LocalizedName;
                string additionalHeader = ColumnPropertyWrapper.ColumnProperties.LocalizedHeaderName;

                string textValue = columnHeader;
                if (!string.IsNullOrEmpty(additionalHeader))
                {
                    if (string.IsNullOrEmpty(textValue))
                    {
                        textValue = additionalHeader;
                    }
                    else
                    {
                        textValue = additionalHeader + " " + textValue;
                    }
                }
                if (string.IsNullOrEmpty(textValue))
                {
                    textValue = ColumnPropertyWrapper.ColumnProperties.LocalizedToolTip.Split('\n').FirstOrDefault();
                }
                return textValue;
            }
        }

        #endregion properties

        #region constructors and destructors

        public ShapeLineColumnHeaderViewModel(
            TableShapeLineControlViewModelLineShape parentViewModel,
            ColumnPropertyWrapper columnPropertyWrapper)
        {
            ParentViewModel = parentViewModel;
            ColumnPropertyWrapper = columnPropertyWrapper;
            // The command has no parameter or can-execute check, so every invocation toggles.
            ChangeVisibilityCommand = new(OnChangeVisibilityCommand);
        }

        #endregion constructors and destructors

        #region private methods

        private void OnChangeVisibilityCommand()
        {
            // Toggling first means the value copied below is already the new state.
            ColumnPropertyWrapper.ColumnProperties.IsVisible = !ColumnPropertyWrapper.ColumnProperties.IsVisible;

            // The ColumnIdentification enum must be a ShapeLineColumns value for this cast to
            // succeed. The first configuration item with that identifier is taken.
            var settingData = ParentViewModel.ShapeLineConfigurationDataViewModel.Items.FirstOrDefault(itm =>
                    itm.ColumnIdentifier == (TableShapeLineControlViewModelBase.ShapeLineColumns)
                    ColumnPropertyWrapper.ColumnIdentification);
            // If no configuration item matches, only the column's own visibility changes.
            if (settingData != null)
            {
                settingData.IsVisible = ColumnPropertyWrapper.ColumnProperties.IsVisible;
            }
        }

        #endregion private methods
    }
}
