/*
 * Forwards drag-enter, drag-over and drop on a DataGridBase to a handler found separately for each
 * cell. Each event climbs from its original source to the enclosing DataGridCell, and that cell's
 * column wrapper must be a KnittingElementColumnPropertyWrapper. The wrapper's
 * PopupContentBindingPath is then read on the cell's DataContext by reflection to get an
 * IDropKnittingActionHandler for DropKnittingActionHelper. When any of these steps finds nothing,
 * the event is left untouched.
 */
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop
{
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.UI.BasicControls.Controls.DataGrid;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Helpers;

    /// <summary>
    /// WPF-Behavior für eine <see cref="DataGridBase"/>.
    /// </summary>
    public class DropKnittingActionDataGridBehavior : Behavior<DataGridBase>
    {
        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewDragEnter += this.DragOver;
            this.AssociatedObject.PreviewDragOver += this.DragOver;
            this.AssociatedObject.PreviewDrop += this.OnDrop;
            // Without AllowDrop the grid would receive no drag or drop events at all.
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

        /// <summary>
        /// Walks a dotted path: for "A.B" it reads public property A on dataItem, then property B
        /// on that value. Each lookup uses the runtime type, so properties declared on derived
        /// types are found.
        /// </summary>
        private static TPopupContentType GetValue<TPopupContentType>(string bindingPath, object dataItem)
            where TPopupContentType : class
        {
            if (bindingPath is null)
            {
                return null;
            }

            if (dataItem is null)
            {
                return null;
            }

            var bindingPaths = bindingPath.Split('.');

            var evalObject = dataItem;

            for (var bindingPathIndex = 0; bindingPathIndex < bindingPaths.Length; bindingPathIndex++)
            {
                var property = evalObject.GetType().GetProperty(bindingPaths[bindingPathIndex]);
                // An unknown path segment yields null instead of throwing.
                if (property == null)
                {
                    evalObject = null;
                    break;
                }

                evalObject = property.GetValue(evalObject, null);
                // A null value in the middle of the path ends the walk, and the whole result is
                // then null.
                if (evalObject is null)
                {
                    break;
                }
            }

            if (evalObject is null)
            {
                return null;
            }

            // This is a hard cast: a non-null value of another type throws InvalidCastException
            // instead of returning null.
            return (TPopupContentType)evalObject;
        }

        private void DragOver(object sender, DragEventArgs e)
        {
            var originalSource = e.OriginalSource as UIElement;

            // The handler belongs to the cell under the cursor, so each row and column can accept
            // or refuse the drop separately.
            var cell = VisualHelperClass.FindVisualParent<DataGridCell>(originalSource);
            if (cell?.Column is null)
            {
                return;
            }

            if (this.AssociatedObject.GetColumnWrapper(cell.Column) is not KnittingElementColumnPropertyWrapper columnDefinition)
            {
                return;
            }

            // With no handler the helper is skipped, so Effects is not reset and Handled stays as
            // it came.
            var dropKnittingActionHandler = GetValue<IDropKnittingActionHandler>(columnDefinition.PopupContentBindingPath, cell.DataContext);
            if (dropKnittingActionHandler is not null)
            {
                DropKnittingActionHelper.DragOver(dropKnittingActionHandler, e);
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var originalSource = e.OriginalSource as UIElement;

            var cell = VisualHelperClass.FindVisualParent<DataGridCell>(originalSource);
            if (cell?.Column is null)
            {
                return;
            }

            if (this.AssociatedObject.GetColumnWrapper(cell.Column) is not KnittingElementColumnPropertyWrapper columnDefinition)
            {
                return;
            }

            var dropKnittingActionHandler = GetValue<IDropKnittingActionHandler>(columnDefinition.PopupContentBindingPath, cell.DataContext);
            if (dropKnittingActionHandler is not null)
            {
                DropKnittingActionHelper.OnDrop(dropKnittingActionHandler, e);
            }
        }
    }
}
