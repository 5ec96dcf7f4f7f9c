/*
 * Wraps a combo box column and adds IIsAttributeColumn. IsAttribute is an independent auto
 * property, and IsVisible is a pass-through to the inherited ColumnProperties visibility rather
 * than a separate copy.
 */
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using System;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class ShapeLineComboBoxColumnPropertyWrapper : ComboBoxColumnPropertyWrapper, IIsAttributeColumn
    {
        #region public methods

        public ShapeLineComboBoxColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        #endregion public methods

        #region properties

        public bool IsAttribute
        {
            get; set;
        }

        /// <summary>
        /// Reads and writes ColumnProperties directly, so callers that change either one see the
        /// same value.
        /// </summary>
        public bool IsVisible
        {
            get => ColumnProperties.IsVisible;
            set => ColumnProperties.IsVisible = value;
        }

        #endregion properties
    }
}
