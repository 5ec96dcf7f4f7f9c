/*
 * Lays out visible ColorItemControl children in a left-to-right grid of fixed cells, with a shared
 * details presenter shown as a band below the row that holds the child with open details. The
 * presenter comes from the owning ColorItemsControl. When a child raises the details-visibility
 * event, the handler fills or hides the presenter and invalidates layout; measure adds the band's
 * height, and arrange places it by its top margin and pushes later rows down.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.VmControls.Common.NewColorSelection
{
    /// <summary>
    /// A custom panel that is used to fit the Color Combination UI into the Color Selection UI.
    /// </summary>
    public class ColorWrapPanel : Panel
    {
        /// <summary>
        /// Cell size of the grid, 26 wide by 22 high by default; each child is measured at this
        /// size and the column count is the width divided by ChildrenWidth.
        /// </summary>
        public static readonly DependencyProperty ChildrenHeightProperty = DependencyProperty.Register("ChildrenHeight", typeof (double), typeof (ColorWrapPanel), new PropertyMetadata(22d));
        public static readonly DependencyProperty ChildrenWidthProperty = DependencyProperty.Register("ChildrenWidth", typeof (double), typeof (ColorWrapPanel), new PropertyMetadata(26d));

        #region CtorPublic

        public ColorWrapPanel()
        {
            AddHandler(ColorItemControl.DetailsVisibilityEvent, new RoutedEventHandler(HandleDetailsVisibleEvent));
        }
        
        #endregion //CtorPublic

        #region PropertiesPublic

        public double ChildrenHeight
        {
            get
            {
                return (double)GetValue(ChildrenHeightProperty);
            }
            set
            {
                SetValue(ChildrenHeightProperty, value);
            }
        }

        public double ChildrenWidth
        {
            get
            {
                return (double)GetValue(ChildrenWidthProperty);
            }
            set
            {
                SetValue(ChildrenWidthProperty, value);
            }
        }

        /// <summary>
        /// Set in OnIsItemsHostChanged; measure, arrange and the details handler use it once any
        /// child shows details, so it must be set by then.
        /// </summary>
        public ContentPresenter DetailsPresenter { get; set; }
        #endregion

        #region PropertiesProtected

        protected override Size ArrangeOverride(Size finalSize)
        {
            var visibleChildren = InternalChildren.OfType<ColorItemControl>().Where(itm => itm.Visibility == Visibility.Visible).ToList();
            var children = visibleChildren.Count;
            // Columns are the whole cells that fit, at least one; rows are children over columns
            // rounded up, e.g. 10 children at width 130 give 5 columns and 2 rows, and open
            // details add a third.
            var columnAmount = (int)System.Math.Abs(finalSize.Width / this.ChildrenWidth);

            if (columnAmount == 0)
            {
                columnAmount++;
            }
            var rowAmount = 0;
            for (var i = 0; i < children; i += columnAmount)
            {
                rowAmount++;
            }

            if (visibleChildren.FirstOrDefault(itm => itm.IsDetailsVisible) != null)
            {
                rowAmount++;
            }

            var detailsVisibility = false;
            var detailsArranged = false;
            var breakLoop = false;
            for (var row = 0; row < rowAmount; row++)
            {
                // The band starts at the top of the row after the one holding the open child: with
                // 5 columns and item 7 open, it is placed at row 2, margin 2 * 22 = 44.
                if (detailsVisibility && !detailsArranged)
                {
                    detailsArranged = true;
                    DetailsPresenter.Margin = new(0, row * this.ChildrenHeight, 0, 0);
                }
                for (var column = 0; column < columnAmount; column++)
                {
                    var index = row * columnAmount + column;
                    if (visibleChildren.Count > index)
                    {
                        var element = visibleChildren[index];

                        if (element is ColorItemControl control && !detailsVisibility)
                            detailsVisibility = control.IsDetailsVisible;
                        
                        var rowHeight = row * this.ChildrenHeight;
                        // Children after the band move down by the presenter's height.
                        if (detailsArranged)
                            rowHeight += DetailsPresenter.GetCurrentSize().Height;

                        var left = column * this.ChildrenWidth;
                        element.Arrange(new(new Point(left, rowHeight), element.DesiredSize));
                    }
                    else
                    {
                        // Past the last child, rowAmount is reset to the current row and both
                        // loops stop, which also ends the extra row reserved for the band.
                        rowAmount = row;
                        breakLoop = true;
                    }

                    if (breakLoop)
                    {
                        rowAmount = row;
                        break;
                    }
                }

                if (breakLoop)
                {
                    rowAmount = row;
                    break;
                }
            }
            
            // If the open child is in a partly filled last row, the loop stopped before placing
            // the band: with 8 children in 5 columns it stops at row 1, rowAmount becomes 2 and
            // the margin is 44.
            if (detailsVisibility && !detailsArranged)
            {
                rowAmount++;
                DetailsPresenter.Margin = new(0, rowAmount * this.ChildrenHeight, 0, 0);
            }

            return finalSize;
        }
        

        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded size, as inside a ScrollViewer, is replaced with a large finite value
            // so the column count comes from a finite width.
            if (double.IsInfinity(availableSize.Width))
            {
                availableSize.Width = 999999;
            }
            if (double.IsInfinity(availableSize.Height))
            {
                availableSize.Height = 999999;
            }

            var children = InternalChildren.OfType<ColorItemControl>().ToList().Count(itm => itm.Visibility == Visibility.Visible);
            
            var columnAmount = (int)System.Math.Abs(availableSize.Width / ChildrenWidth);
            if (columnAmount == 0)
            {
                columnAmount++;
            }
            var rowAmount = 0;
            for (var i = 0; i < children; i = i + columnAmount)
            {
                rowAmount++;
            }

            // Desired size is the whole grid, e.g. width 100 with 7 visible children gives 3
            // columns and 3 rows, 78 by 66, before any details height.
            var size = new Size(columnAmount*ChildrenWidth, this.ChildrenHeight*rowAmount);

            if (InternalChildren.OfType<ColorItemControl>().Any(itm => itm.IsDetailsVisible))
            {
                this.DetailsPresenter.Measure(availableSize);
                size.Height += this.DetailsPresenter.GetCurrentSize().Height;
            }

            var childSize = new Size(ChildrenWidth, ChildrenHeight);
            // Every child is measured at the cell size; arrange then places each at its
            // DesiredSize.
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childSize);
            }

            return size;
        }


        protected override void OnIsItemsHostChanged(bool oldIsItemsHost, bool newIsItemsHost)
        {
            base.OnIsItemsHostChanged(oldIsItemsHost, newIsItemsHost);
            // Owners other than a ColorItemsControl leave DetailsPresenter unchanged.
            if (ItemsControl.GetItemsOwner(this) is ColorItemsControl colorItemsControl)
            {
                DetailsPresenter = colorItemsControl.DetailsPresenter;
            }
        }

        #endregion // PropertiesProtected

        #region EventHandlersControl

        /// <summary>
        /// Handles the event when a details control opens.
        /// </summary>
        private void HandleDetailsVisibleEvent(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only events raised inside this panel's visual tree are handled.
            if (VisualHelperClass.ContainsElement(this, routedEventArgs.OriginalSource as DependencyObject))
            {
                // The first child with open details supplies its DataContext as the presenter's
                // content; with none open the presenter is hidden.
                var visibleChild = InternalChildren.OfType<ColorItemControl>().ToList().FirstOrDefault(itm => itm.IsDetailsVisible);
                if (visibleChild == null)
                {
                    DetailsPresenter.Visibility = Visibility.Hidden;
                }
                else
                {
                    DetailsPresenter.Content = visibleChild.DataContext;
                    DetailsPresenter.Visibility = Visibility.Visible;

                }

                // Layout is redone so the band is added or removed, and marking the event handled
                // stops further routing.
                InvalidateMeasure();
                InvalidateArrange();
                routedEventArgs.Handled = true;
            }
        }
        #endregion //Event Handlers Control
    }
}
