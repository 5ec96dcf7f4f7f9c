/*
 * Draws a one-pixel vertical separator at the right edge of each column in a GridView row, and
 * sets each cell's horizontal alignment from its MyGridViewColumn. The row listens to its column
 * collection and to the PropertyChanged event of each column. It redraws when columns are added or
 * removed and when a column's ActualWidth changes. Loaded and Unloaded attach and detach these
 * handlers, and attachedHandlers records which columns currently hold one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool;

public class GridViewRowPresenterWithColumnSeparationLines : GridViewRowPresenter
{
    /// <summary>
    /// AddOwner on the inherited Columns property adds a change callback and AffectsRender.
    /// Replacing the collection then moves the handlers to the new collection and triggers a
    /// redraw.
    /// </summary>
    private static readonly DependencyProperty MyColumnProperty =
        GridViewRowPresenterBase.ColumnsProperty.AddOwner(typeof(GridViewRowPresenterWithColumnSeparationLines),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                PropertyChangedCallback));

    /// <summary>
    /// RemovePropertyHandler detaches from this list rather than from Columns, so columns already
    /// removed from the collection are still unsubscribed.
    /// </summary>
    private readonly List<GridViewColumn> attachedHandlers =
        new List<GridViewColumn>();

    /// <summary>
    /// Can be set with Xaml.
    /// </summary>
    public static readonly DependencyProperty LineBrushColorProperty =
        DependencyProperty.Register(nameof(LineBrush), typeof(Brush), typeof(GridViewRowPresenterWithColumnSeparationLines), new PropertyMetadata(null));
    public Brush LineBrush
    {
        get { return (Brush)GetValue(LineBrushColorProperty); }
        set { SetValue(LineBrushColorProperty, value); }
    }

    public GridViewRowPresenterWithColumnSeparationLines()
    {
        this.Unloaded += new RoutedEventHandler(OnUnloaded);
        this.Loaded += new RoutedEventHandler(OnLoaded);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (this.Columns != null)
        {
            // Removing before adding stops a repeated Loaded event from subscribing twice.
            // Removing a handler that is not attached has no effect.
            this.Columns.CollectionChanged -= OnColumnCollectionChanged!;
            this.Columns.CollectionChanged += OnColumnCollectionChanged!;
            RemovePropertyHandler();
            AddPropertyHandler();
        }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // x is the running sum of column widths. For example, widths of 100 and 50 put one-pixel
        // lines at x 99 and 149, each the full row height.
        double x = 0;

        foreach (GridViewColumn column in this.Columns)
        {
            x += column.ActualWidth;
            drawingContext.DrawRectangle(this.LineBrush, null,
                new Rect(new Point(x - 1, 0), new Size(1, this.ActualHeight)));

            MyGridViewColumn? myColumn = column as MyGridViewColumn;
            if (myColumn != null)
            {
                ApplyColumnAlignment(myColumn);
            }
        }

        base.OnRender(drawingContext);
    }

    private void ApplyColumnAlignment(MyGridViewColumn column)
    {
        // The visual child at the column's ActualIndex is taken to be that column's cell. Children
        // that are not FrameworkElements are skipped.
        if (VisualTreeHelper.GetChild(this, column.GetIndex()) is FrameworkElement element)
        {
            element.HorizontalAlignment = column.CellHorizontalAlignment;
        }
    }

    private static void PropertyChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        GridViewRowPresenterWithColumnSeparationLines gridViewRowPresenter =
          (GridViewRowPresenterWithColumnSeparationLines)d;

        if (e.OldValue is GridViewColumnCollection oldColumnCollection)
        {
            oldColumnCollection.CollectionChanged -=
                gridViewRowPresenter.OnColumnCollectionChanged!;
            gridViewRowPresenter.RemovePropertyHandler();
        }

        if (e.NewValue is GridViewColumnCollection newColumnCollection)
        {
            newColumnCollection.CollectionChanged +=
                gridViewRowPresenter.OnColumnCollectionChanged!;
            gridViewRowPresenter.AddPropertyHandler();
        }
    }

    private void AddPropertyHandler()
    {
        foreach (var column in this.Columns)
        {
            ((INotifyPropertyChanged)column).PropertyChanged +=
                new PropertyChangedEventHandler(OnColumnPropertyChanged);
            this.attachedHandlers.Add(column);
        }
    }

    private void OnColumnPropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
        MyGridViewColumn? dummyColumn = null;

        // Only ActualWidth changes trigger a redraw, so the lines follow column resizing.
        // dummyColumn only serves to name the property inside the expression.
        if (e.PropertyName== Property.NameOf(() =>dummyColumn!.ActualWidth))
        {
            this.InvalidateVisual();
        }
    }

    private void OnColumnCollectionChanged(object sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Rebuilding every subscription handles added, removed, moved and replaced columns the
        // same way.
        RemovePropertyHandler();
        AddPropertyHandler();
        this.InvalidateVisual();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (this.Columns != null)
        {
            this.Columns.CollectionChanged -= OnColumnCollectionChanged!;
        }
        // This runs even when Columns is null, because attachedHandlers tracks the subscribed
        // columns on its own.
        RemovePropertyHandler();
    }

    private void RemovePropertyHandler()
    {
        foreach (var column in this.attachedHandlers)
        {
            ((INotifyPropertyChanged)column).PropertyChanged -=
                new PropertyChangedEventHandler(OnColumnPropertyChanged);
        }
        this.attachedHandlers.Clear();
    }
}
