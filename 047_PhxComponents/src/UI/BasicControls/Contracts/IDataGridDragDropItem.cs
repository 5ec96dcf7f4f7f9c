namespace Phx.Components.UI.BasicControls.Contracts;

using System.ComponentModel;

/// <summary>
/// Current data cell of DataGrid's row item.
/// </summary>
public interface IDataGridDragDropItem : INotifyPropertyChanged
{
   /// <summary>
   /// Drag and drop checks are split: CanDrag is checked for the source, CanDrop for the target,
   /// and CanDropItem for a given pair.
   /// </summary>
   bool CanDrag { get; }
   bool CanDrop { get; }

   /// <summary>
   /// Lets a target refuse a particular item even when CanDrop is true.
   /// </summary>
   bool CanDropItem (IDataGridDragDropItem dataGridDragDropItem);
}
