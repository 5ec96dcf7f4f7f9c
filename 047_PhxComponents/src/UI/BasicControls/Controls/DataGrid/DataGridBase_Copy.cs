using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Newtonsoft.Json;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public partial class DataGridBase
    {
        /// <summary>
        /// Puts the visible selected cells on the clipboard as the JSON list of
        /// DataGridClipboardInfo that paste reads (format ClipboardFormat): PosX counts the
        /// columns in the order they first appear in SelectedCells, PosY the cells within a
        /// column, as paste walks them. Returns false when no cell is selected or the clipboard
        /// cannot be written (e.g. locked by another process).
        /// </summary>
        private bool CopySelectedCellsToClipboardIfPossible()
        {
            var content = new Collection<DataGridClipboardInfo>();
            var cellsByColumn = SelectedCells.Where(itm => itm.Column.Visibility == Visibility.Visible)
                .GroupBy(info => info.Column).ToList();

            var posX = 0;
            foreach (var columnCells in cellsByColumn)
            {
                var columnWrapper = GetColumnWrapper(columnCells.Key);
                if (columnWrapper == null)
                    continue;

                var bindingPath = GetBindingPropertyNameFromColumn(columnWrapper);
                var posY = 0;
                foreach (var cellInfo in columnCells)
                {
                    content.Add(new DataGridClipboardInfo
                    {
                        PosX = posX,
                        PosY = posY,
                        ColumnName = columnWrapper.ColumnIdentification.ToString(),
                        Value = string.IsNullOrEmpty(bindingPath) ? null : ReflectionHelper.GetProperty(cellInfo.Item, bindingPath)
                    });
                    posY++;
                }

                posX++;
            }

            if (content.Count == 0)
                return false;

            try
            {
                Clipboard.SetData(ClipboardFormat, JsonConvert.SerializeObject(content));
                return true;
            }
            catch (ExternalException)
            {
                return false;
            }
        }
    }
}
