/*
 * A number column wrapper that carries shape input metadata and implements IIsAttributeColumn.
 * ShapeInputType and ShapeInputUnit are stored alongside the base number settings. IsVisible
 * forwards to ColumnProperties.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;
using System;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class ShapeLineNumberColumnPropertyWrapper : NumberColumnPropertyWrapper, IIsAttributeColumn
    {
        #region public methods

        public ShapeLineNumberColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {

        }

        #endregion public methods

        #region properties

        /// <summary>
        /// Nullable, so null means no input type has been assigned. ShapeInputUnit is not nullable
        /// and starts at its enum default until it is set.
        /// </summary>
        public ShapeInputType? ShapeInputType
        {
            get; set;
        }

        public ShapeInputUnit ShapeInputUnit
        {
            get; set;
        }

        public bool IsAttribute
        {
            get; set;
        }

        /// <summary>
        /// Stores nothing itself; every get and set goes to ColumnProperties.IsVisible.
        /// </summary>
        public bool IsVisible
        {
            get => ColumnProperties.IsVisible;
            set => ColumnProperties.IsVisible = value;
        }

        #endregion properties
    }
}
