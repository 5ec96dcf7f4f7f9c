/*
 * Declares dependency properties for row drag and drop, row headers, row style inputs, selection
 * context menus, deletion hooks and copy/paste switches. Several carry change callbacks from the
 * events part. DropRow attaches or detaches the drag handlers, and IsDynamicRowHeight switches
 * rows to auto height. RowHeaderContentBindingPath rebuilds RowHeaderStyle, and the tooltip,
 * subline and is-selected paths rebuild RowStyle.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Converter;
using JetBrains.Annotations;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    public partial class DataGridBase
    {
        #region DropTarget

        /// <summary>
        /// Command run after a completed row drop with a DropParameter of the dragged item and the
        /// target item. Setting it attaches the drag and drop handlers; clearing it detaches them.
        /// </summary>
        public static readonly DependencyProperty DropRowProperty =
            DependencyProperty.Register("DropRow", typeof(ICommand), typeof(DataGridBase),
                new UIPropertyMetadata(null, OnDropRowChanged));

        /// <summary>
        /// Elements that accept dropped rows. While the collection is empty, the grid itself is the
        /// drop area. The default collection instance is created once in the metadata and is
        /// therefore shared by all grids that do not assign their own.
        /// </summary>
        public static readonly DependencyProperty DropTargetsProperty =
            DependencyProperty.Register("DropTargets", typeof(Collection<UIElement>), typeof(DataGridBase),
                new UIPropertyMetadata(new Collection<UIElement>()));

        /// <summary>
        /// Only true has an effect: it sets RowHeight to NaN (auto). False keeps the current
        /// height.
        /// </summary>
        public static readonly DependencyProperty IsDynamicRowHeightProperty =
            DependencyProperty.Register("IsDynamicRowHeight", typeof(bool), typeof(DataGridBase),
                new UIPropertyMetadata(false, OnDynamicRowHeightChange));

        /// <summary>
        /// Path on the row item bound to each row's IsSelected through RowStyle. It is cleared
        /// during unload and restored on load.
        /// </summary>
        public static readonly DependencyProperty IsSelectedBindingPathProperty =
            DependencyProperty.Register("IsSelectedBindingPath", typeof(string), typeof(DataGridBase),
                new PropertyMetadata(null, OnRowStyleDependencyPropertyChanged));

        /// <summary>
        /// When set, the row header shows this bound content, and OnLoadingRow skips row numbering.
        /// </summary>
        public static readonly DependencyProperty RowHeaderContentBindingPathProperty =
            DependencyProperty.Register("RowHeaderContentBindingPath", typeof(string), typeof(DataGridBase),
                new PropertyMetadata(null, OnRowHeaderContentBindingPathChange));

        /// <summary>
        /// Added to the zero-based row index for numbering: with 1, the first row shows 1.
        /// </summary>
        public static readonly DependencyProperty RowHeaderStartNumberProperty =
            DependencyProperty.Register("RowHeaderStartNumber", typeof(int), typeof(DataGridBase),
                new UIPropertyMetadata(1));

        /// <summary>
        /// Menu for right-clicked rows. Its DataContext defaults to SelectedItems.
        /// </summary>
        public static readonly DependencyProperty RowSelectionContextMenuProperty =
            DependencyProperty.Register("RowSelectionContextMenu", typeof(ContextMenu), typeof(DataGridBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Path on the row item bound to the row tooltip. A change rebuilds RowStyle.
        /// </summary>
        public static readonly DependencyProperty RowToolTipBindingPathProperty =
            DependencyProperty.Register("RowToolTipBindingPath", typeof(string), typeof(DataGridBase),
                new PropertyMetadata(null, OnRowStyleDependencyPropertyChanged));

        /// <summary>
        /// When set, this value becomes the DataContext of every selection menu instead of the
        /// selected items, cells or column.
        /// </summary>
        public static readonly DependencyProperty SelectionContextMenuDataContextProperty =
            DependencyProperty.Register("SelectionContextMenuDataContext", typeof(object), typeof(DataGridBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Read when header styles are built. It is switched on automatically when any column
        /// defines a header name.
        /// </summary>
        public static readonly DependencyProperty ShowColumnGroupNamesProperty =
            DependencyProperty.Register("ShowColumnGroupNames", typeof(bool), typeof(DataGridBase),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ShowDefaultRowProperty = DependencyProperty.Register("ShowDefaultRow",
            typeof(bool), typeof(DataGridBase), new PropertyMetadata(false));

        /// <summary>
        /// Numbers rows from Items.Count down: with 5 items the first row shows 5 and the last
        /// shows 1.
        /// </summary>
        public static readonly DependencyProperty ShowRowHeaderNumbersDownwardProperty =
            DependencyProperty.Register("ShowRowHeaderNumbersDownward", typeof(bool), typeof(DataGridBase),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty ShowRowHeaderNumbersProperty =
            DependencyProperty.Register("ShowRowHeaderNumbers", typeof(bool), typeof(DataGridBase),
                new UIPropertyMetadata(false));


        public ICommand DropRow
        {
            get => (ICommand)GetValue(DropRowProperty);
            set => SetValue(DropRowProperty, value);
        }

        public Collection<UIElement> DropTargets
        {
            get => (Collection<UIElement>)GetValue(DropTargetsProperty);
            set => SetValue(DropTargetsProperty, value);
        }

        public bool IsDynamicRowHeight
        {
            get => (bool)GetValue(IsDynamicRowHeightProperty);
            set => SetValue(IsDynamicRowHeightProperty, value);
        }

        public string IsSelectedBindingPath
        {
            get => (string)GetValue(IsSelectedBindingPathProperty);
            set => SetValue(IsSelectedBindingPathProperty, value);
        }

        public string RowHeaderContentBindingPath
        {
            get => (string)GetValue(RowHeaderContentBindingPathProperty);
            set => SetValue(RowHeaderContentBindingPathProperty, value);
        }

        public int RowHeaderStartNumber
        {
            get => (int)GetValue(RowHeaderStartNumberProperty);
            set => SetValue(RowHeaderStartNumberProperty, value);
        }

        public ContextMenu RowSelectionContextMenu
        {
            get => (ContextMenu)GetValue(RowSelectionContextMenuProperty);
            set => SetValue(RowSelectionContextMenuProperty, value);
        }

        public string RowToolTipBindingPath
        {
            get => (string)GetValue(RowToolTipBindingPathProperty);
            set => SetValue(RowToolTipBindingPathProperty, value);
        }

        public object SelectionContextMenuDataContext
        {
            get => GetValue(SelectionContextMenuDataContextProperty);
            set => SetValue(SelectionContextMenuDataContextProperty, value);
        }

        public bool ShowColumnGroupNames
        {
            get => (bool)GetValue(ShowColumnGroupNamesProperty);
            set => SetValue(ShowColumnGroupNamesProperty, value);
        }

        public bool ShowDefaultRow
        {
            get => (bool)GetValue(ShowDefaultRowProperty);
            set => SetValue(ShowDefaultRowProperty, value);
        }

        public bool ShowRowHeaderNumbers
        {
            get => (bool)GetValue(ShowRowHeaderNumbersProperty);
            set => SetValue(ShowRowHeaderNumbersProperty, value);
        }

        public bool ShowRowHeaderNumbersDownward
        {
            get => (bool)GetValue(ShowRowHeaderNumbersDownwardProperty);
            set => SetValue(ShowRowHeaderNumbersDownwardProperty, value);
        }

        public static readonly DependencyProperty ShowOnlyColumnsProperty = DependencyProperty.Register("ShowOnlyColumns",
            typeof(bool), typeof(DataGridBase), new PropertyMetadata(false));

        /// <summary>
        /// Takes over row deletion: it receives the selected items and true, and returns the items
        /// actually to delete. An empty result deletes nothing.
        /// </summary>
        public static readonly DependencyProperty PreviewDeleteItemsProperty =
            DependencyProperty.Register("PreviewDeleteItems", typeof(Func<IList, bool, IList>), typeof(DataGridBase),
                new PropertyMetadata(null));

        public Func<IList, bool, IList> PreviewDeleteItems
        {
            get => (Func<IList, bool, IList>)GetValue(PreviewDeleteItemsProperty);
            set => SetValue(PreviewDeleteItemsProperty, value);
        }

        /// <summary>
        /// When set together with PreviewDeleteItems, it deletes the returned items instead of
        /// removing them through the editable collection view.
        /// </summary>
        public static readonly DependencyProperty DeleteItemsFunctionProperty =
            DependencyProperty.Register("DeleteItemsFunction", typeof(Func<IList, bool>), typeof(DataGridBase),
                new PropertyMetadata(null));

        public Func<IList, bool> DeleteItemsFunction
        {
            get => (Func<IList, bool>)GetValue(DeleteItemsFunctionProperty);
            set => SetValue(DeleteItemsFunctionProperty, value);
        }
        /// <summary>
        /// Path on the row item bound to ShowRowAsSubline in RowStyle.
        /// </summary>
        public static readonly DependencyProperty SubLineBindingPathProperty =
            DependencyProperty.Register("SubLineBindingPath", typeof(string), typeof(DataGridBase),
                new PropertyMetadata(null, OnRowStyleDependencyPropertyChanged));

        public string SubLineBindingPath
        {
            get => (string)GetValue(SubLineBindingPathProperty);
            set => SetValue(SubLineBindingPathProperty, value);
        }
        #endregion

        #region CanExecuteCommand

        /// <summary>
        /// Sole condition for Cut; copy and paste do not read it.
        /// </summary>
        public static readonly DependencyProperty CanExecuteCellCopyPasteProperty =
            DependencyProperty.Register("CanExecuteCellCopyPaste", typeof(bool), typeof(DataGridBase),
                new PropertyMetadata(true));

        /// <summary>
        /// Decides copy availability whenever a row is selected.
        /// </summary>
        public static readonly DependencyProperty CanExecuteRowCopyPasteProperty =
            DependencyProperty.Register("CanExecuteRowCopyPaste", typeof(bool), typeof(DataGridBase),
                new PropertyMetadata(true));

        /// <summary>
        /// Converter that PasteContent uses to turn clipboard values into property types. When it
        /// is null, paste writes nothing.
        /// </summary>
        public static readonly DependencyProperty PasteConverterProperty =
            DependencyProperty.Register("PasteConverter", typeof(DefaultPasteConverter), typeof(DataGridBase),
                new PropertyMetadata(new DefaultPasteConverter()));

        public bool CanExecuteCellCopyPaste
        {
            get => (bool)GetValue(CanExecuteCellCopyPasteProperty);
            set => SetValue(CanExecuteCellCopyPasteProperty, value);
        }

        public bool CanExecuteRowCopyPaste
        {
            get => (bool)GetValue(CanExecuteRowCopyPasteProperty);
            set => SetValue(CanExecuteRowCopyPasteProperty, value);
        }
        #endregion
    }
}
