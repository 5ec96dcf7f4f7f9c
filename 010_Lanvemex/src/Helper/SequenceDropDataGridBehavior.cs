/*
 * Lets the user drop a .zip file onto a Name cell of the sequence grid and renames that row's
 * SequenceElement after the file. OnAttached hooks the tunneling preview drag events and enables
 * dropping, and OnDetaching unhooks them. DragOver shows a Move effect only over Name column
 * cells. OnDrop repeats those cell and column checks, then checks the payload, the extension and
 * the row data before writing the name.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Helper;
using Phx.ViewModel;

namespace Phx.Helper;

/// <summary>
/// Simple Drop Behavior to Drag&Drop *.zip files into the sequence editor
/// </summary>
public class SequenceDropDataGridBehavior : Behavior<DataGridBase>
{
    /// <inheritdoc/>
    protected override void OnAttached()
    {
        base.OnAttached();
        // Preview events tunnel, so these handlers run before the cell's own editing controls see
        // the drag.
        this.AssociatedObject.PreviewDragEnter += this.DragOver;
        this.AssociatedObject.PreviewDragOver += this.DragOver;
        this.AssociatedObject.PreviewDrop += this.OnDrop;
        // Without AllowDrop the grid raises no drag or drop events at all.
        this.AssociatedObject.AllowDrop = true;
    }

    /// <inheritdoc/>
    protected override void OnDetaching()
    {
        this.AssociatedObject.PreviewDragEnter -= this.DragOver;
        this.AssociatedObject.PreviewDragOver -= this.DragOver;
        this.AssociatedObject.PreviewDrop -= this.OnDrop;
        base.OnDetaching();
    }

    private void DragOver(object sender, DragEventArgs e)
    {
        // The effect starts at None and the event is marked handled, so every early return below
        // leaves a refusal cursor.
        e.Effects = DragDropEffects.None;
        e.Handled = true;
        var cell = (e.OriginalSource as UIElement).FindVisualParent<DataGridCell>();
        if (cell?.Column == null)
        {
            return;
        }

        if (this.AssociatedObject.GetColumnWrapper(cell.Column) is not TextColumnPropertyWrapper wrapper)
        {
            return;
        }

        if (Equals(wrapper.ColumnIdentification, Columns.Name))
        {
            e.Effects = DragDropEffects.Move;
        }
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        if (sender is not DataGridBase dg)
        {
            return;
        }

        var cell = (e.OriginalSource as UIElement).FindVisualParent<DataGridCell>();
        if (cell?.Column == null)
        {
            return;
        }

        if (this.AssociatedObject.GetColumnWrapper(cell.Column) is not TextColumnPropertyWrapper wrapper)
        {
            return;
        }

        if (e.Data.GetData(DataFormats.FileDrop) is not string[] files)
        {
            return;
        }

        // Only the first dropped file is used.
        var file = new FileInfo(files.ToList().First());
        if (file.Extension != ".zip")
        {
            return;
        }

        if (cell.DataContext is not SequenceElement element)
        {
            return;
        }

        // The name is the text between the first and last dot: "A.B.zip" gives index 1 and
        // lastIndex 3, so "B". For "seq.zip" both indices are 3, the length becomes -1, Substring
        // throws, and the catch keeps the text before the dot, "seq".
        var index = file.Name.IndexOf('.');
        var lastIndex = file.Name.LastIndexOf('.');
        string name;
        try
        {
            name = file.Name.Substring(index + 1, lastIndex - index - 1);
        }
        catch (Exception)
        {
            name = file.Name.Substring(0, index);
        }

        element.Name = name;
    }
}
