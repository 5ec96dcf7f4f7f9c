/*
 * Collects column header items and returns them ordered by each column's Index property. The Items
 * getter sorts the stored list in place before copying it, so each read reorders the backing list
 * and returns a new array.
 */
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.Controls.DataGrid;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    public class ColumnHeaderItemList
    {
        private readonly List<ColumnHeaderItem> headerItems = new List<ColumnHeaderItem>();

        #region Methods

        public ColumnHeaderItem[] Items
        {
            get
            {
                this.headerItems.Sort(CompareDisplayIndex);
                return this.headerItems.ToArray();
            }
        }

        public void Add(ColumnHeaderItem item)
        {
            this.headerItems.Add(item);
        }

        public void Clear()
        {
            this.headerItems.Clear();
        }

        /// <summary>
        /// Sort comparison on ColumnProperties.Index. For example, indexes 3 and 1 return 1, so the
        /// first item moves after the second. Equal indexes return 0, and because List.Sort is not
        /// stable, items with equal indexes may change their relative order.
        /// </summary>
        private static int CompareDisplayIndex(
            ColumnHeaderItem columnHeaderItem,
            ColumnHeaderItem headerItem)
        {
            if (columnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Index > headerItem.ColumnPropertyWrapper.ColumnProperties.Index)
                return 1;

            if (columnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Index < headerItem.ColumnPropertyWrapper.ColumnProperties.Index)
                return -1;

            return 0;
        }

        #endregion
    }
}
