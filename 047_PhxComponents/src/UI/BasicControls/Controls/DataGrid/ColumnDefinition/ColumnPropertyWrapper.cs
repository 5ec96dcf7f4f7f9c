using System;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Definition of one data grid column, from which the grid builds the column. Each kind of cell
    /// has its own subclass; DataGridCellTemplate tells which one.
    /// </summary>
    public abstract class ColumnPropertyWrapper
    {
        protected ColumnPropertyWrapper(Enum columnIdentification)
        {
            ColumnIdentification = columnIdentification;
        }

        /// <summary>
        /// The value of the table's columns enum that names this column.
        /// </summary>
        public Enum ColumnIdentification { get; }

        public abstract DataGridCellTemplate DataGridCellTemplate { get; }

        /// <summary>
        /// Path of the row item's property that the cell shows.
        /// </summary>
        public string Binding { get; set; }

        /// <summary>
        /// Source of the header name binding (ColumnProperties.NameHeaderBindingPath).
        /// </summary>
        public object BindingObject { get; set; }

        public ColumnProperties ColumnProperties { get; private set; } = new ColumnProperties();

        public CellProperties CellProperties { get; private set; } = new CellProperties();

        /// <summary>
        /// Path of the property that the delete command clears instead of the cell binding.
        /// </summary>
        public string DeleteCommandPropertyBinding { get; set; }

        public bool CanBeNull { get; set; } = true;

        /// <summary>
        /// When set, it replaces CanBeNull.
        /// </summary>
        public BindingBase CanBeNullBinding { get; set; }

        /// <summary>
        /// Value that a reset writes into the cell; ResetValueBinding, when set, reads it from the item instead.
        /// </summary>
        public object ResetValue { get; set; }

        public Binding ResetValueBinding { get; set; }

        /// <summary>
        /// A copy of this column definition for a second grid: the same settings, with column and
        /// cell properties of its own, so the copy's caption, editing or visibility can change
        /// without changing this column.
        /// </summary>
        public ColumnPropertyWrapper PhxClone()
        {
            var clone = (ColumnPropertyWrapper)MemberwiseClone();
            clone.ColumnProperties = CopySettableProperties(ColumnProperties, new ColumnProperties());
            clone.CellProperties = CopySettableProperties(CellProperties, new CellProperties());
            return clone;
        }

        private static T CopySettableProperties<T>(T source, T target)
        {
            foreach (System.Reflection.PropertyInfo property in typeof(T).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, property.GetValue(source));
                }
            }

            return target;
        }
    }
}
