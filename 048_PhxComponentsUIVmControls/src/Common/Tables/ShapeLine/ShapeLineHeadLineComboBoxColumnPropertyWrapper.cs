/*
 * The headline combo box variant of the attribute-aware column wrappers. The constructor only
 * forwards the column identification enum. IsAttribute is a stored flag, while IsVisible delegates
 * to the base ColumnProperties.IsVisible.
 */
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using System;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class ShapeLineHeadLineComboBoxColumnPropertyWrapper : HeadLineComboBoxColumnPropertyWrapper, IIsAttributeColumn
    {
        #region public methods

        public ShapeLineHeadLineComboBoxColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }


        #endregion public methods

        #region properties

        public bool IsAttribute
        {
            get; set;
        }

        /// <summary>
        /// There is no backing field; visibility is always whatever ColumnProperties currently
        /// holds.
        /// </summary>
        public bool IsVisible
        {
            get => ColumnProperties.IsVisible;
            set => ColumnProperties.IsVisible = value;
        }

        #endregion properties
    }
}
